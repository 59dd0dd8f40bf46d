/*
 * Shows one formation as a toggle in a list, with a lock marker and a label that Setup fills in
 * from the formation's state. Setup must run before the toggle is used, because ValueChanged
 * reports the formation it stored. Only a switch to on is passed on, through onFormationChanged,
 * together with a click sound. When Setup turns the toggle on from code for the current formation,
 * that change is not reported.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class FormationOption : MonoBehaviour
{
    private Formations formation;

    [SerializeField]
    private GameObject formationLock;
    [SerializeField]
    private Text formationText;

    public Sprite sprite
    {
        get { return GetComponent<Toggle>().image.sprite; }
    }

    public Action<Formations> onFormationChanged;

    public void Setup(Formations formation, FormationState state)
    {
        this.formation = formation;
        formationText.text = formation.ToDescription();

        switch (state)
        {
            case FormationState.available:
                formationLock.SetActive(false);
                GetComponent<Toggle>().interactable = true;
                GetComponent<Toggle>().isOn = false;
                break;
            case FormationState.current:
                //display as current
                formationLock.SetActive(false);
                GetComponent<Toggle>().interactable = true;
                // Makes the next ValueChanged call return early, so marking the current formation
                // as on during Setup does not send a change request back.
                blockValueChange = true;
                GetComponent<Toggle>().isOn = true;
                break;
            case FormationState.locked:
                formationLock.SetActive(true);
                GetComponent<Toggle>().interactable = false;
                GetComponent<Toggle>().isOn = false;
                break;
            case FormationState.unavailable:
                formationLock.SetActive(false);
                GetComponent<Toggle>().interactable = false;
                GetComponent<Toggle>().isOn = false;
                break;
        }
    }

    private bool blockValueChange;
    public void ValueChanged(bool isOn)
    {
        if (blockValueChange)
        {
            blockValueChange = false;
            return;
        }

        if (isOn && onFormationChanged != null)
        {
            MasterSoundController.instance.PlayClick();
            onFormationChanged(formation);
        }
    }
}
