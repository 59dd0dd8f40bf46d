using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.SQS;
using Amazon.SQS.Model;
using UnityEngine;

/// <summary>
/// Polls the club's SQS queue for live notifications and keeps the received messages until the
/// user opens or removes them. The SDK's tasks are awaited from a coroutine, so all results are
/// handled on the main thread. The endpoint follows the SDK's AWS_ENDPOINT_URL_SQS setting.
/// </summary>
public class AmazonSQS : MonoBehaviour
{
    public static event Action onMessageListChanged;

    private static AmazonSQS _instance;

    public static AmazonSQS instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("AmazonSQS").AddComponent<AmazonSQS>();
            }
            return _instance;
        }
    }

    private List<ASQSMessage> messages = new List<ASQSMessage>();
    private AmazonSQSClient client;
    private string queueUrl;
    private Coroutine polling;
    private string identityId;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Restarts polling with these credentials (they change with every token refresh), waiting
    /// delaySeconds between polls. Messages already received are kept for the same club.
    /// </summary>
    public void StartSQS(PAuth auth, float delaySeconds)
    {
        StopSQS();

        if (auth != null && auth.identityId != identityId)
        {
            identityId = auth.identityId;
            messages.Clear();
            if (onMessageListChanged != null)
                onMessageListChanged();
        }

        if (auth == null || auth.sqsCredentials == null || string.IsNullOrEmpty(auth.sqsCredentials.queueName))
        {
            Debug.LogWarning("SQS: no queue credentials");
            return;
        }

        SQSCredentials credentials = auth.sqsCredentials;
        AmazonSQSConfig config = new AmazonSQSConfig();
        config.RegionEndpoint = RegionEndpoint.EUWest1;
        client = new AmazonSQSClient(new SessionAWSCredentials(credentials.accessKeyId, credentials.secretAccessKey, credentials.sessionToken), config);
        polling = StartCoroutine(Poll(client, credentials.queueName, delaySeconds));
    }

    public void StopSQS()
    {
        if (polling != null)
        {
            StopCoroutine(polling);
            polling = null;
        }
        if (client != null)
        {
            client.Dispose();
            client = null;
        }
        queueUrl = null;
    }

    public List<ASQSMessage> GetMessages()
    {
        return new List<ASQSMessage>(messages);
    }

    /// <summary>
    /// Acknowledges the message on the queue, drops it and opens the screen it names.
    /// </summary>
    public void HandleMessage(ASQSMessage message)
    {
        RemoveMessageLocal(message);

        if (message.messageTypeEnum == ASQSMessageTypes.userNotification && message.pNotification != null && message.pNotification.screenId > 0)
        {
            NavigationManager.LoadScene((NotificationScenes)message.pNotification.screenId);
        }
    }

    /// <summary>
    /// Drops the message from the list. It is deleted on the queue as well, or SQS would deliver
    /// it again.
    /// </summary>
    public void RemoveMessageLocal(ASQSMessage message)
    {
        if (messages.RemoveAll(m => m.messageId == message.messageId) > 0 && onMessageListChanged != null)
        {
            onMessageListChanged();
        }

        if (client != null && !string.IsNullOrEmpty(queueUrl) && !string.IsNullOrEmpty(message.receiptHandle))
        {
            StartCoroutine(Delete(client, queueUrl, message.receiptHandle));
        }
    }

    private IEnumerator Poll(AmazonSQSClient sqs, string queueName, float delaySeconds)
    {
        while (true)
        {
            if (string.IsNullOrEmpty(queueUrl))
            {
                Task<GetQueueUrlResponse> urlTask = sqs.GetQueueUrlAsync(queueName);
                while (!urlTask.IsCompleted)
                    yield return null;

                if (urlTask.IsFaulted || urlTask.IsCanceled)
                    Debug.LogWarning("SQS: unable to find queue " + queueName + "\n" + urlTask.Exception);
                else
                    queueUrl = urlTask.Result.QueueUrl;
            }

            if (!string.IsNullOrEmpty(queueUrl))
            {
                ReceiveMessageRequest request = new ReceiveMessageRequest();
                request.QueueUrl = queueUrl;
                request.MaxNumberOfMessages = 10;
                Task<ReceiveMessageResponse> receiveTask = sqs.ReceiveMessageAsync(request);
                while (!receiveTask.IsCompleted)
                    yield return null;

                if (receiveTask.IsFaulted || receiveTask.IsCanceled)
                    Debug.LogWarning("SQS: unable to receive messages\n" + receiveTask.Exception);
                else
                    Received(receiveTask.Result.Messages);
            }

            yield return new WaitForSecondsRealtime(delaySeconds);
        }
    }

    /// <summary>
    /// A message delivered again replaces the one with its id, taking its new receipt handle.
    /// </summary>
    private void Received(List<Message> received)
    {
        if (received == null || received.Count == 0)
            return;

        foreach (Message sqsMessage in received)
        {
            try
            {
                ASQSMessage message = JsonUtility.FromJson<ASQSMessage>(sqsMessage.Body);
                // A message the list could not show (unknown type, missing payload) throws here.
                message.ToString();
                message.messageId = sqsMessage.MessageId;
                message.receiptHandle = sqsMessage.ReceiptHandle;

                int index = messages.FindIndex(m => m.messageId == message.messageId);
                if (index >= 0)
                    messages[index] = message;
                else
                    messages.Add(message);
            }
            catch (Exception e)
            {
                Debug.LogWarning("SQS: unreadable message " + sqsMessage.MessageId + "\n" + e.Message);
            }
        }

        if (onMessageListChanged != null)
            onMessageListChanged();
    }

    private IEnumerator Delete(AmazonSQSClient sqs, string url, string receiptHandle)
    {
        Task<DeleteMessageResponse> deleteTask = sqs.DeleteMessageAsync(url, receiptHandle);
        while (!deleteTask.IsCompleted)
            yield return null;

        if (deleteTask.IsFaulted || deleteTask.IsCanceled)
            Debug.LogWarning("SQS: unable to delete message\n" + deleteTask.Exception);
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            StopSQS();
            _instance = null;
        }
    }
}
