/*
 * Refreshes the user data once after the network comes back, and then removes itself whether the
 * refresh worked or not.
 */
using UnityEngine;

public class AuthSeq_NetworkChange : AuthSequence
{
    private Auth_RefreshUserData ref_userData;

    public static AuthSeq_NetworkChange Instantiate()
    {
        AuthSeq_NetworkChange seq = new GameObject("NetworkChange").AddComponent<AuthSeq_NetworkChange>();
        seq.transform.SetParent(AuthManager.instance.transform);
        return seq;
    }

    private void Awake()
    {
        ref_userData = gameObject.AddComponent<Auth_RefreshUserData>();
        // Both callbacks end the sequence, so it never lingers after the single request.
        ref_userData.Execute(success =>
        {
            //Refresh for current user data
            Debug.Log($"{nameof(AuthManager)}: Network Change updated user data", gameObject);

            Destroy();
        }, failReason =>
        {
            Debug.LogWarning($"{nameof(AuthManager)}: Network Change FAILED user data update", gameObject);

            Destroy();
        });
    }
}
