/*
 * Drives a team's formation dropdown. Initialise takes the club's default team, fills one
 * FormationOption for each formation, sets the main button's label and leaves the list hidden.
 * Picking an option finds the matching formation record and sends its id to the server. On reply
 * it stores the team's new formation list, raises onFormationChanged, refreshes the label and
 * closes the list. If the request fails, the options are set up again from the stored list, so
 * their toggles return to the saved state. The main button works only with full modification
 * rights.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using RenneVo.Tools;

public class FormationsUI : MonoBehaviour
{
    [SerializeField]
    private FormationOption[] formationOptions;
    [SerializeField]
    private GameObject content;
    [SerializeField]
    private GameObject dropdownBack;
    [SerializeField]
    private GameObject fadedBack;
    [SerializeField]
    private Button button;
    [SerializeField]
    private Text buttonTxt;

    private List<PFormation> formations;
    private PClub currentClub;

    public Action<PFormation, PTeam> onFormationChanged;

    public void Initialise(PClub currentClub, TeamModificationLevel modLevel)
    {
        this.currentClub = currentClub;
        formations = currentClub.GetDefaultTeam().pFormations;
        if (formations != null && formations.Count > 0)
        {
            SetFormationButtons();
        }

        buttonTxt.text = currentClub.GetDefaultTeam().currentFormation.ToDescription();
        button.interactable = modLevel == TeamModificationLevel.FullModification;
        Show(false);
    }

    private void SetFormationButtons()
    {
        // Indexes formationOptions with the same index as formations, so the serialized array
        // needs at least as many entries as there are formations.
        for (int i = 0; i < formations.Count; i++)
        {
            var formation = formations[i];
            var formationOption = formationOptions[i];
            formationOption.onFormationChanged = FormationChanged;

            var state = formation.stateEnum;
            formationOption.Setup(formation.formation, state);
        }
    }

    private void SetMainButtonText()
    {
        var formation = currentClub.GetDefaultTeam().currentFormation;
        buttonTxt.text = formation.ToDescription();
    }

    public void Toggle()
    {
        Show(!content.activeSelf);
    }

    public void Show(bool show)
    {
        content.SetActive(show);
        dropdownBack.SetActive(show);
        fadedBack.SetActive(show);
    }

    public void LockClicked()
    {
        MasterSoundController.instance.PlayClick();
        if (currentClub.isSetupFinished)
        {
            UpgradePerksController.instance.Show(Perks.trainingComplex);
        }
        else
        {
            GameManager.ShowMessage(LanguageManager.Get("fail_unlock_formation"), LanguageManager.Get("notif_fail_unlock_formations"),
                LanguageManager.Get("continue"));
        }
    }

    public void FormationChanged(Formations formation)
    {
        // The option reports only the enum value, so the record that carries the server id is
        // looked up by matching formation.
        var pFormation = formations.Find((temp) => { return temp.formation == formation; });
        string id = pFormation.id;

        GameManager.ShowLoading();
        TeamViewHTTPCalls.ChangeFormation(id, (pTeam) =>
         {
             formations = pTeam.pFormations;
             if (onFormationChanged != null)
             {
                 onFormationChanged(pFormation, pTeam);
             }
             SetMainButtonText();
             Show(false);
             GameManager.CloseLoading();
         }, () =>
         {
             SetFormationButtons();
         });
    }
}
