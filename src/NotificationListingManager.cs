/*
 * Keeps a pooled list of notification rows in sync with the messages from AmazonSQS, rebuilding it
 * on start and whenever the message list changes. Clicking a row hides the panel and hands the
 * message to AmazonSQS; removing a row asks AmazonSQS to remove it locally.
 */
using UnityEngine;
using System.Collections.Generic;
using ExtensionMethods;
using UnityEngine.EventSystems;

public class NotificationListingManager : MonoBehaviour {

    [SerializeField]
    private GameObject notificationItemGO;
    [SerializeField]
    private GameObject button;
    [SerializeField]
    private RectTransform content;

    private List<NotificationItem> unusedItems = new List<NotificationItem>();

    void Start() {
        Setup(AmazonSQS.instance.GetMessages());
        AmazonSQS.onMessageListChanged += MessageListChanged;
    }

    /// <summary>
    /// An empty list hides the clear button and the panel. Otherwise every existing row is
    /// deactivated and pooled, then one row per message is taken from the pool or instantiated, and
    /// surplus pooled rows stay hidden. Clearing the pool first stops rows from being collected
    /// twice across rebuilds.
    /// </summary>
    private void Setup(List<ASQSMessage> messages) {
        if (messages.Count == 0) {
            button.SetActive(false);
            Hide();
            return;
        }

        button.SetActive(true);
        //Pools
        unusedItems.Clear();
        foreach (Transform child in content) {
            unusedItems.Add(child.GetComponent<NotificationItem>());
            child.gameObject.SetActive(false);
        }

        messages.ForEach((message) => {
            NotificationItem item = GetNotificationItem();
            item.SetNotification(message, NotificationClicked, RemoveClicked);
        });
    }

    private void MessageListChanged() {
        Setup(AmazonSQS.instance.GetMessages());
    }

    private void NotificationClicked(ASQSMessage message) {
        Hide();
        AmazonSQS.instance.HandleMessage(message);
    }

    private void RemoveClicked(ASQSMessage message) {
        AmazonSQS.instance.RemoveMessageLocal(message);
    }

    void OnDestroy() {
        if (GameManager.exists) {
            AmazonSQS.onMessageListChanged -= MessageListChanged;
        }
    }

    private NotificationItem GetNotificationItem() {
        if(unusedItems.Count > 0) {
            NotificationItem item = unusedItems.Pop();
            item.gameObject.SetActive(true);
            return item;
        }
        return Instantiate(notificationItemGO, Vector3.zero, Quaternion.identity, content).GetComponent<NotificationItem>();
    }

    #region AnimationEvents
    public void Toggle() {
        GetComponent<Animator>().SetTrigger("trigger");
    }

    public void Hide() {
        if (content.gameObject.activeInHierarchy) {
            GetComponent<Animator>().SetTrigger("hide");
        }
    }
    #endregion AnimationEvents

    #region ButtonCallbacks
    /// <summary>
    /// Finds active rows by the Notification tag, so hidden pooled rows are skipped; each Remove
    /// goes through RemoveClicked.
    /// </summary>
    public void ClearAllNotifications() {
        var items = GameObject.FindGameObjectsWithTag("Notification");
        for (int i = 0; i < items.Length; i++) {
            items[i].GetComponent<NotificationItem>().Remove();
        }
        button.SetActive(false);
        Hide();
    }
    #endregion ButtonCallbacks

}
