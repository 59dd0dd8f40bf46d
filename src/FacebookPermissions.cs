/*
 * Checks Facebook read permissions on the current access token and requests one that is missing.
 * Both CheckPermission forms end in the string form, which first ensures a link through
 * FacebookConnect.CheckConnected, passing the permission along, then reports "success" or asks
 * through AskPermission. Callbacks receive "success", "failed_FB", "not_granted" or
 * CheckConnected's failure reason.
 */
using RenneVo.Tools;
using System;
using System.Linq;
using System.ComponentModel;
using Facebook.Unity;

public class FacebookPermissions
{
    /// <summary>
    /// Each value's Description attribute holds the permission name the SDK uses, read back by
    /// EnumsHelper.ToDescription.
    /// </summary>
    public enum Permission
    {
        [Description("public_profile")]
        PublicProfile,
        [Description("email")]
        Email,
        [Description("user_friends")]
        UserFriends,
        [Description("user_likes")]
        UserLikes
    }

    public static void CheckPermission(Permission perm, Action<string> hasPermission)
    {
        CheckPermission(EnumsHelper.ToDescription(perm, ModifierType.None), hasPermission);
    }

    public static void CheckPermission(string perm, Action<string> hasPermission)
    {
        FacebookConnect.CheckConnected(() =>
        {
            if (AccessToken.CurrentAccessToken.Permissions.Contains(perm))
            {
                hasPermission("success");
            }
            else
            {
                //In rare cases, checking for permission returns as false when in fact it is true.
                AskPermission(perm, hasPermission);
            }
        }, 
        (fail) =>
        {
            hasPermission(fail);
        },
        perm);
    }

    private static void AskPermission(string perm, Action<string> callback)
    {
        if (AccessToken.CurrentAccessToken.Permissions.Contains(perm))
        {
            return;
        }

        FB.LogInWithReadPermissions(new[] { perm }, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                callback("failed_FB");
            }
            else
            {
                if (AccessToken.CurrentAccessToken.Permissions.Contains(perm))
                {
                    callback("success");
                }
                else
                {
                    callback("not_granted");
                }
            }
        });
    }

    public static bool HasPermissionNoConnect(Permission perm)
    {
        // Reads the current token without connecting or asking, so a current access token must
        // already exist.
        return AccessToken.CurrentAccessToken.Permissions.Contains(EnumsHelper.ToDescription(perm, ModifierType.None));
    }
}
