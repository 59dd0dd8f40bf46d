/*
 * Reports a changed search term when editing ends. The callback fires only if the text differs
 * from the stored term, so finishing an edit without changes triggers no reload.
 */
using UnityEngine;
using TMPro;
using System;

/// <summary>
/// Player market search field.
/// </summary>
public class PlayerMarketSearchField : MonoBehaviour {

    [HideInInspector]
    public string searchTerm;
    public Action<string> OnSearchChange;

    public void OnEndEdit (string s) {
        if(searchTerm != s) {
            searchTerm = s;
            OnSearchChange(searchTerm);
        }
    }
}
