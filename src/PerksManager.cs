/*
 * Keeps the perk catalogue and answers cost and upgrade questions from it. Initialise fetches the
 * list from the pperks endpoint, SortPerks files each entry into perksAll by type and level, and
 * the result is cached to a local file that is read back when the request or parsing fails. The
 * club's current perk is found by matching the id in its pPerk1 to pPerk7 slot against that type's
 * row. The finance perk's discountRate then sets player prices, and upgrades read the next cell of
 * the same row before a PUT request. Lookups need loaded to be true first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RenneVo.Tools;

public class PerksManager : MonoBehaviour {
    /// <summary>
    /// Rows are Perks enum values and columns are levels 1 to 6 at index level - 1, so stadium
    /// level 3 sits at [(int)Perks.stadium, 2].
    /// </summary>
    private PPerk[,] perksAll;

    [SerializeField] private Sprite[] physio;
    [SerializeField] private Sprite[] scouting;
    [SerializeField] private Sprite[] training;
    [SerializeField] private Sprite[] stadium;
    [SerializeField] private Sprite[] merchandise;
    [SerializeField] private Sprite[] medical;
    [SerializeField] private Sprite[] finance;

    [SerializeField] private Sprite airportComingSoon;
    [SerializeField] private Sprite bankComingSoon;

    public bool loaded {
        get {
            return perksAll != null;
        }
    }

    /// <summary>
    /// Asynchronous: loaded stays false until the callback runs. The cache is written only after
    /// SortPerks succeeds, so an entry that makes sorting throw lands in the catch and leaves the
    /// previous cache untouched.
    /// </summary>
    public void Initialise() {
        HTTPCall.APIGet("pperks", string.Empty, (success, headers, body) => {
            if (success) {
                try {
                    PPerkList perks = JsonUtility.FromJson<PPerkList>(body);

                    SortPerks(perks);

                    SavePerksLocal(perks);

                    Debug.Log("GOT PERKS");
                } catch (Exception e) {
                    Debug.LogError(e);
                    Debug.LogError("Failed to parse Perks\n" + body);

                    LoadPerksLocal();
                }
            } else {
                Debug.LogError("Failed to get Perks");

                LoadPerksLocal();
            }
        });
    }

    private void SortPerks(PPerkList unsortedPerks) {
        // Rebuilt from scratch each time, so levels missing from the list leave null cells. The
        // table replaces perksAll only once every perk is in.
        PPerk[,] sorted = new PPerk[EnumsHelper.Count<Perks>(), 6];

        foreach (PPerk perk in unsortedPerks.pPerks) {
            Perks? perkType = EnumsHelper.TryParse<Perks>(perk.type);

            if (perkType != null) {
                perk.perkType = (Perks)perkType;

                // A level outside 1 to 6 throws and aborts the whole sort; a duplicate type and
                // level keeps the later entry.
                sorted[(int)perkType, perk.level - 1] = perk;
            } else {
                Debug.LogError("Unable to parse Perk " + perk.type);
            }
        }
        perksAll = sorted;
    }

    /// <summary>
    /// Each perk type maps to one pPerk slot on the club. No id yields null; otherwise the id is
    /// compared against all six levels of that row.
    /// </summary>
    public PPerk GetCurrentPerk(Perks perkType) {
        string perkId = string.Empty;
        switch (perkType) {
            case Perks.physioTeam:
                perkId = GameManager.instance.user.club.pPerk1.id;
                break;
            case Perks.scoutingTeam:
                perkId = GameManager.instance.user.club.pPerk2.id;
                break;
            case Perks.trainingComplex:
                perkId = GameManager.instance.user.club.pPerk3.id;
                break;
            case Perks.stadium:
                perkId = GameManager.instance.user.club.pPerk4.id;
                break;
            case Perks.merchandiseStore:
                perkId = GameManager.instance.user.club.pPerk5.id;
                break;
            case Perks.medicalTeam:
                perkId = GameManager.instance.user.club.pPerk6.id;
                break;
            case Perks.financeTeam:
                perkId = GameManager.instance.user.club.pPerk7.id;
                break;
        }

        if (string.IsNullOrEmpty(perkId)) {
            return null;
        }

        int builingAx = (int)perkType;

        for (int i = 0; i < 6; i++) {
            if (perksAll[builingAx, i].id == perkId) {
                return perksAll[builingAx, i];
            }
        }

        return null;
    }

    /// <summary>
    /// Scans every type and level and returns the first entry with the id, or null.
    /// </summary>
    public PPerk GetCurrentPerk(string perkId) {
        for (int a = 0; a < EnumsHelper.Count<Perks>(); a++) {
            for (int b = 0; b < 6; b++) {
                if (perksAll[a, b].id == perkId) {
                    return perksAll[a, b];
                }
            }
        }

        return null;
    }

    public int GetCurrentPerkBuildingLevel(string perkId) {
        PPerk perk = GetCurrentPerk(perkId);
        // justUpgraded is consumed here: a perk just raised to level 4 reports 3 on the first call
        // and 4 afterwards, because the first call clears the flag.
        if (perk.justUpgraded) {
            perk.justUpgraded = false;
            return perk.level - 1;
        }

        return perk.level;
    }

    private void LoadPerksLocal() {
        Serializer<PPerkList> testSerializer = new Serializer<PPerkList>("REPLACE_WITH_32_CHAR_SECRET_KEY!");
        PPerkList perks = testSerializer.LoadSerialized(Application.persistentDataPath + "/p.pmb", true);

        // When nothing is loaded, perksAll keeps its previous value, so loaded may stay false.
        if (perks != null) {
            Debug.Log("Loaded Perks Local");

            SortPerks(perks);
        }
    }

    private void SavePerksLocal(PPerkList perks) {
        if (perks == null) {
            return;
        }

        Serializer<PPerkList> testSerializer = new Serializer<PPerkList>("REPLACE_WITH_32_CHAR_SECRET_KEY!");
        testSerializer.SaveSerialized(Application.persistentDataPath + "/p.pmb", perks, true);
    }

    public Sprite GetPerkImage(PPerk perk, int level) {
        if (perk == null) {
            Debug.LogError("Perk is null");
            return null;
        }

        return GetPerkImage(perk.perkType, level);
    }

    public Sprite GetPerkImage(Perks perkType, int level) {
        // Callers pass the 1-based level, while stored sprites are 0-based. An index out of range
        // is logged and gives null, as does a perk type outside the switch.
        level--;
        try {
            switch (perkType) {
                case Perks.physioTeam:
                    return physio[level];
                case Perks.scoutingTeam:
                    return scouting[level];
                case Perks.trainingComplex:
                    return training[level];
                case Perks.stadium:
                    return stadium[level];
                case Perks.merchandiseStore:
                    return merchandise[level];
                case Perks.medicalTeam:
                    return medical[level];
                case Perks.financeTeam:
                    return finance[level];
            }
        } catch (IndexOutOfRangeException) {
            Debug.LogErrorFormat("Index out of Bounds: Trying to get index {0} for PerkType {1}", level, perkType);
        }

        return null;
    }

    /// <summary>
    /// Only Bank and Airport have a coming-soon sprite; other buildings get null.
    /// </summary>
    public Sprite GetComingSoonImage(Building buildingType) {
        switch(buildingType) {
            case Building.Bank:
                return bankComingSoon;
            case Building.Airport:
                return airportComingSoon;
        }

        return null;
    }

    public int GetPlayerCost(int normalCost, bool buy) {
        if (buy) {
            return GetPlayerBuyingCost(normalCost);
        } else {
            return GetPlayerSellingCost(normalCost);
        }
    }

    public int GetPlayerBuyingCost(int normalCost) {
        // Before club setup is finished, prices are not discounted.
        if (!GameManager.instance.user.club.isSetupFinished) {
            return normalCost;
        }

        PPerk discountPerk = GetCurrentPerk(Perks.financeTeam);

        // Buying pays (100 - discountRate) percent, floored: 1000 at rate 25 costs 750, and at
        // rate 0 it stays 1000.
        return Mathf.FloorToInt((normalCost * ((100 - discountPerk.discountRate) / 100f)));
    }

    public int GetPlayerSellingCost(int normalCost) {
        if (!GameManager.instance.user.club.isSetupFinished) {
            return normalCost;
        }

        PPerk discountPerk = GetCurrentPerk(Perks.financeTeam);

        // Selling earns (50 + discountRate) percent, floored: 1000 at rate 0 sells for 500, and at
        // rate 25 for 750.
        return Mathf.FloorToInt((normalCost * ((50 + discountPerk.discountRate) / 100f)));
    }

    public string GetPlayerBuyingCost(RlPlayer rlPlayer) {
        // Players with a coins price show both amounts, the discounted price first; the coins
        // price is not discounted.
        if (rlPlayer.coinsPrice > 0) {
            return string.Format("{0} + {1} {2}", GetPlayerBuyingCost(rlPlayer.price).MoneyToString(true, false), rlPlayer.coinsPrice.MoneyToString(true, false), LanguageManager.Get("coins", ModifierType.LowerCase));
        } else {
            return GetPlayerBuyingCost(rlPlayer.price).MoneyToString(true, false);
        }
    }

    #region UpgradePerks
    public void UpgradePerk(PPerk perk, Action<PPerk> perkUpgraded = null) {
        if (perk == null) {
            Debug.LogError("Perk is null");
            return;
        }

        UpgradePerk(perk.perkType, perkUpgraded);
    }

    public void UpgradePerk(Perks perkType, Action<PPerk> perkUpgraded = null) {
        // Loading is shown before any check, including the maxed and no-coins branches.
        GameManager.ShowLoading();

        PPerk currentPerk = GetCurrentPerk(perkType);

        // Level n's next entry sits at column n, so a level 2 perk reads column 2, which holds
        // level 3; level 6 is the cap.
        if (currentPerk.level < 6) {
            //Matches currentIndex with Level
            PPerk upgradePerk = perksAll[(int)perkType, currentPerk.level];

            // The price is compared with the club's pCoinsBalance held on the client; with too few
            // coins the shop is offered instead of sending the request.
            if (upgradePerk.price <= GameManager.instance.user.club.pCoinsBalance) {
                string perkId = upgradePerk.id;

                // Doubled braces in the format string give literal JSON braces around the club
                // identityId and the perk id.
                string body = string.Format(@"{{""pClubId"": ""{0}"",""pPerkId"": ""{1}""}}", GameManager.instance.user.club.identityId, perkId);

                HTTPCall.APIPut("pperks/clubassociations", body, (success, headers, body2) => {
                    Debug.Log(body2);
                    if (success) {
                        try {
                            PClub returnedClub = JsonUtility.FromJson<PClub>(body2);
                            // GetUpgrade runs before UpdateUserClub, while the club still holds
                            // the old perk id, so it returns the newly bought level. The flag
                            // makes GetCurrentPerkBuildingLevel report the old level once.
                            currentPerk = GetUpgrade(perkType);
                            currentPerk.justUpgraded = true;

                            GameManager.instance.user.UpdateUserClub(returnedClub);

                            if (perkUpgraded != null) {
                                perkUpgraded(currentPerk);
                            }
                        } catch (Exception e) {
                            GameManager.ShowErrorException(LanguageManager.Get("fail_perk_upgrade_1"), e, body2, "defaultErrorMessage", null, null, string.Empty);
                        }
                    } else {
                        GameManager.ShowError(LanguageManager.Get("fail_perk_upgrade_2"), body2, default(System.Action<object>), null, string.Empty);
                    }
                });
            } else {
                GameManager.ShowMessage(LanguageManager.Get("no_coins"), LanguageManager.Get("notif_no_coins"), LanguageManager.Get("open_shop"), LanguageManager.Get("cancel"), string.Empty, (obj) => {
                    //Open Shop
                    NavigationManager.LoadScene(SolmebexScenes.Shop, NavigationState.Default);
                });
            }
        } else {
            // At level 6 a maxed notice is shown instead.
            GameManager.ShowMessage(LanguageManager.Get("perk_maxed"), LanguageManager.Format("notif_perk_maxed", perkType.ToDescription()), LanguageManager.Get("continue"), string.Empty);
        }
    }

    public PPerk GetUpgrade(PPerk currentPerk) {
        if (currentPerk == null) {
            return null;
        }

        return GetUpgrade(currentPerk.perkType);
    }

    /// <summary>
    /// Returns the next level's entry through the same index rule as UpgradePerk, or null at level
    /// 6.
    /// </summary>
    public PPerk GetUpgrade(Perks perkType) {
        PPerk currentPerk = GetCurrentPerk(perkType);

        if (currentPerk.level < 6) {
            //Matches currentIndex with Level
            PPerk upgradePerk = perksAll[(int)perkType, currentPerk.level];

            return upgradePerk;
        }

        return null;
    }

    public int GetUpgradeCost(PPerk currentPerk) {
        if (currentPerk == null) {
            return 0;
        }

        return GetUpgradeCost(currentPerk.perkType);
    }

    public int GetUpgradeCost(Perks perkType) {
        PPerk currentPerk = GetCurrentPerk(perkType);

        // Returns the next level's price, or 0 at level 6.
        if (currentPerk.level < 6 && perksAll != null) {
            //Matches currentIndex with Level
            PPerk upgradePerk = perksAll[(int)perkType, currentPerk.level];

            return upgradePerk.price;
        }

        return 0;
    }

    public bool IsUpgradeable(Perks perkType) {
        PPerk currentPerk = GetCurrentPerk(perkType);

        // True below the level 6 cap; ShowPerkUpgrade relies on this to decide whether to prompt.
        return currentPerk.level < 6;
    }
    #endregion
}
