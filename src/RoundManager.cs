/*
 * Fetches the current round from the prounds/current endpoint and caches it in currentRound. When
 * a callback is given, it reports whether the round has a known end time, along with that time.
 */
using System;
using UnityEngine;

public class RoundManager : MonoBehaviour {
    PRound currentRound;

    public void Initialise() {
        UpdateCurrentRound(null);
    }

    #region PRound
    public void UpdateCurrentRound(Action<bool /* roundExists */, DateTime /* roundEndTime */> onSuccess) {
        HTTPCall.APIGet("prounds/current", string.Empty, (success, header, body) => {
            // The this check stops the callback from writing to a manager Unity has already
            // destroyed.
            if (success && this) {
                try {
                    currentRound = JsonUtility.FromJson<PRound>(body);

                    if (onSuccess != null) {
                        DateTime endTime;
                        bool exists = GetCurrentRoundEnd(out endTime);

                        onSuccess(exists, endTime);
                    }
                } catch (Exception e) {
                    Debug.LogError(e);
                    Debug.LogError("Unable to get PRound\n" + body);
                }
            }
        });
    }

    public PRound GetCurrentRound() {
        return currentRound;
    }

    public bool GetCurrentRoundEnd(out DateTime endTime) {
        // A default endTime counts as no end, as does having no round yet.
        if (currentRound == null || currentRound.endTime == default(DateTime)) {
            endTime = default(DateTime);
            return false;
        } else {
            endTime = currentRound.endTime;
            return true;
        }
    }
    #endregion
}
