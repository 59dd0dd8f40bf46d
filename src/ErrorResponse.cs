/*
 * Error payload returned by the server, plus the validation wrapper that lists errors per
 * registration field; ToString renders one error for logs.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

[Serializable]
public class ErrorResponse {

	public int httpStatus;
	public int errorTypeCode;
	public int errorCode;
	public string errorTypeDescription;
	public string field;
	public string shortDescription;
	public string developerDescription;
	public string requestId;

	public override string ToString ()
	{
		// Placeholders follow argument position, not text order: {4} is developerDescription, {5}
		// shortDescription, {6} requestId, and errorTypeDescription is not printed.
		return string.Format ("SOLMEBEX Error {0}: (Type: \"{1}\" Code: {2} Field: \"{3}\" ReqId: {6})\nShortDesc: {5}\nDevDesc: {4}", httpStatus, errorTypeCode, errorCode, field, developerDescription, shortDescription, requestId);
	}
}

[Serializable]
public class UserRegisterErrors {

	public ValidationErrors validationErrors;

}

[Serializable]
public class ValidationErrors {

	public List<ErrorResponse> pClubNameErrors;
	public List<ErrorResponse> pManagerNameErrors;

}
