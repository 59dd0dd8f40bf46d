/*
 * Listens to ProfileBar.onBarHeightChanged only while enabled, subscribing in OnEnable and
 * unsubscribing in OnDisable.
 */
using UnityEngine;

public class ProfileBarHeight : MonoBehaviour
{
    RectTransform myTr
    {
        get
        {
            return (RectTransform)transform;
        }
    }

    void OnEnable()
    {
        Debug.Log("Profile Bar Heght", gameObject);
        ProfileBar.onBarHeightChanged += SetHeight;
    }

    void SetHeight(float barHeight)
    {
    }

    void OnDisable()
    {
        ProfileBar.onBarHeightChanged -= SetHeight;
    }
}
