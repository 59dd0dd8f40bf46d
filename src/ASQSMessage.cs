using System;

[Serializable]
public class ASQSMessage {

	public string messageType;
	public string messageId;		// Id of this message, required to acknowledge receipt
	public string receiptHandle;	// Receipt Handle of this message, required to acknowledge receipt
	public SQS_PPoint pPoint;
	public SQS_UserNotif pNotification;

	/// <summary>
	/// The cast throws when messageType does not parse, because TryParse then returns null.
	/// </summary>
	public ASQSMessageTypes messageTypeEnum {
		get {
				return (ASQSMessageTypes)EnumsHelper.TryParse<ASQSMessageTypes>(messageType);
		}
	}

	public override string ToString ()
	{
		switch (messageTypeEnum) {

			case ASQSMessageTypes.liveScore:
				// Each branch reads only the payload matching its type; the other payload may be
				// null.
				return pPoint.description;

			case ASQSMessageTypes.userNotification:
				return string.Format("<b>{0}</b>\n{1}", pNotification.title, pNotification.message);

			default:
				return "Message Type: " + messageType;
		}
	}
}

[Serializable]
public class SQS_PPoint {

	public string href;		// Points API
	public string id;		// Points Id
	public string description;
	public string timestamp;
	public string rlPlayerId;
	public string roundId;
	public int category;
	public int pointsGiven;

}

[Serializable]
public class SQS_UserNotif {
	public string href;		// User Notification API
	public string id;
	public string title;
	public string message;
	public int screenId;	// Unity screen to redirect the user too
}
