/*
 * Sign-in payload holding a club's identity, tokens and provider data, with the SQSCredentials
 * object carrying temporary access keys, their expiration and the queue name used for live
 * updates.
 */
using System;

[Serializable]
public class PAuth {

	public string email;
	public string emailVerified;
	public string providerId;
	public string providerData;
	public string identityId;
	public string pClubId;
	public string idToken;
	public string encPw;
	public string fbId;

	public SQSCredentials sqsCredentials; // For Live Updates
}

[Serializable]
public class SQSCredentials {
	public string expiration;
	public string accessKeyId;
	public string secretAccessKey;
	public string sessionToken;

	public string queueName; 
}
