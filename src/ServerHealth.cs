/*
 * Server and app status payloads. ServerHealth picks the module whose apiVersion matches
 * HTTPCall.Version, AppHealth picks the installed and latest front-end versions by type, and the
 * enum getters turn status strings into enums through EnumsHelper.TryParse, logging and returning
 * a default when parsing fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ServerHealth {

    public List<ServerModuleHealth> status;

    public ServerModuleHealth mainStatus {
        get {
            // A null or empty status gives null, as does a list with no entry for the current
            // version; the first match wins.
            if (status == null || status.Count == 0)
            {
                return null;
            }
            return status.Find(temp => temp.apiVersion == HTTPCall.Version);
        }
    }
}

[Serializable]
public class ServerModuleHealth {

	public string module;		// e.g. "SOLMEBEX", "notifications", "account"
	public string apiVersion;
	public string currentStatus;
	public string expectedEnd;

    public ServerState currentStatusEnum {
        get {
            ServerState? parsed = EnumsHelper.TryParse<ServerState>(currentStatus);
            if (parsed == null)
            {
                Debug.LogError("Unable to parse server state: " + currentStatus);
                // Unparseable or null status is treated as ok.
                return ServerState.ok;
            }
            return (ServerState)parsed;
        }
    }
}

[Serializable]
public class AppHealth {

	public List<VersionHealth> versions;

	public VersionHealth installedVersion {
		get {
			// First entry with type "installed", or null when none matches; latestVersion works
			// the same way for "latest".
			return versions.Find(vh => vh.type == "installed");
		}
	}

    public VersionHealth latestVersion {
        get {
            return versions.Find(vh => vh.type == "latest");
        }
    }

}

[Serializable]
public class VersionHealth {

	public string type;
	public FrontEndVersion front;
}

[Serializable]
public class FrontEndVersion {

	public string type;
	public string version;
	public string number;
	public string stage;
	public string currentStatus;
	public IdDescription[] changes;

    public System.Version GetVersion ()
    {
        System.Version version = null;
        try
        {
            // System.Version needs two to four numeric parts, e.g. "1.2.3"; a null or malformed
            // number such as "1.2-beta" throws, and the method returns null.
            version = new System.Version(number);
        } catch (Exception)
        {
        }
        return version;
    }

    public FrontEnd_Stage stageEnum
    {
        get
        {
            FrontEnd_Stage? parsed = EnumsHelper.TryParse<FrontEnd_Stage>(stage);
            if (parsed == null)
            {
                Debug.LogError("Unable to parse FrontEnd Stage: " + stage);
                // An unparsed stage falls back to production.
                return FrontEnd_Stage.production;
            }
            return (FrontEnd_Stage)parsed;
        }
    }

	public FrontEnd_Status currentStatusEnum {
		get {
			FrontEnd_Status? parsed = EnumsHelper.TryParse<FrontEnd_Status>(currentStatus);
            if (parsed == null) {
				Debug.LogError("Unable to parse FrontEnd Current Status: " + currentStatus);
				// An unparsed status falls back to latest.
				return FrontEnd_Status.latest;
			}
			return (FrontEnd_Status)parsed;
		}
	}
}

[Serializable]
public class IdDescription {

	public string id;
	public string description;
}
