/*
 * List row for one queued message: SetNotification stores the message and callbacks and shows its
 * text, and the button handlers pass the stored message back to the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NotificationItem : MonoBehaviour {

    [SerializeField]
    private Text notificationTxt;

    ASQSMessage args;
    Action<ASQSMessage> onClick;
    Action<ASQSMessage> onRemove;

    public void SetNotification(ASQSMessage args, Action<ASQSMessage> onClick, Action<ASQSMessage> onRemove) {
        this.args = args;
        this.onClick = onClick;
        this.onRemove = onRemove;

        notificationTxt.text = args.ToString();

        // User notifications whose screenId is zero or less, or exactly 3, get a non-interactive
        // button.
        if (args.messageTypeEnum == ASQSMessageTypes.userNotification) {
            if (args.pNotification.screenId <= 0 || args.pNotification.screenId == 3) {
                if (GetComponent<Button>()) {
                    GetComponent<Button>().interactable = false;
                }
            }
        }
    }

    public void OnClick() {
        if (onClick != null) {
            onClick(args);
        }
    }

    public void Remove() {
        if (onRemove != null) {
            onRemove(args);
        }
    }

}
