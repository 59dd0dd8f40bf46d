/*
 * Base for the challenge list pages. Initialise stores the club and data manager, points the
 * manager's failure and list-updated callbacks at this page, and requests current or previous
 * challenges depending on whether this page is a ChallengesCurrent. Subclasses fill the list
 * through a pool: MarkToHide collects every child item as unused, GetChallengeItem reuses one or
 * creates a new one at the end, and HideUnusedRecords deactivates those not reused. On failure the
 * page loads locally stored challenges when working offline, and otherwise offers a retry dialog.
 */
using System.Collections.Generic;
using ExtensionMethods;
using RenneVo.Tools;
using UnityEngine;

[RequireComponent(typeof(NavigationPage))]
public abstract class ChallengesUIParent : MonoBehaviour
{
	public RectTransform content;
	protected ChallengesDataManager dataManager;
	public GameObject challengeItemGO;
	protected List<ChallengeItem> unusedItems = new List<ChallengeItem>();
	protected PClub userClub;

	public NavigationPage navPage { get { return GetComponent<NavigationPage>(); } }

	public virtual void Initialise(PClub userClub, ChallengesDataManager dataManager)
	{
		this.userClub = userClub;
		this.dataManager = dataManager;
		// Plain assignment replaces callbacks set by any earlier Initialise on the same manager,
		// so the page initialised last receives the results.
		this.dataManager.onFail = FailedGettingChallenges;
		this.dataManager.onListUpdated = ChallengesListChanged;

		if(userClub != null)
		{
			// Without a club nothing is requested, and the list is left as it was.
			dataManager.UpdateChallenges(this as ChallengesCurrent != null, userClub.identityId);
		}
	}

	public void Show(bool show)
	{
		if(show)
			navPage.Showing();

		gameObject.SetActive(show);
	}

	protected abstract void ChallengesListChanged(List<PChallenge> challenges, bool resetList);
	protected abstract void OnChallengeClicked(PChallenge challenge);

	protected void FailedGettingChallenges(string reason)
	{
		// if the fail happens after the player have left the scene then do nothing!
		bool isCurrent = this as ChallengesCurrent != null;
		if(isCurrent && NavigationManager.CurrentNavItem().state != NavigationState.Challenges_Current)
		{
			GameManager.CloseLoading();
			return;
		}

		// working offline
		if(NetworkCheck.IsWorkingOffline())
		{
			// Local data replaces the list; true asks the subclass to reset it.
			ChallengesListChanged(dataManager.LoadChallengesLocal(isCurrent), true);
		}
		else if(NetworkCheck.HasConnection())
		{
			// With a connection, a message offers cancel and try again, and try again reruns
			// Initialise with the same club and manager.
			GameManager.ShowMessage(
				LanguageManager.Get("fail_get_chall"),
				LanguageManager.Format("notif_fail_get_chall",
					isCurrent ? LanguageManager.Get("current", ModifierType.LowerCase) : LanguageManager.Get("previous", ModifierType.LowerCase),
					FailedReason(reason)
				),
				LanguageManager.Get("cancel"),
				LanguageManager.Get("try_again"),
				string.Empty,
				null,
				(obj) =>
				{
					Initialise(userClub, dataManager);
				},
				null,
				null,
				null,
				null
			);
		}
		else
		{
			// Without a connection, one callback switches to offline work and shows local
			// challenges, and the other reruns Initialise.
			NetworkCheck.OfflineWarning(
				LanguageManager.Get("fail_get_chall"),
				LanguageManager.Format("notif_fail_get_chall",
					isCurrent ? LanguageManager.Get("current", ModifierType.LowerCase) : LanguageManager.Get("previous", ModifierType.LowerCase),
					FailedReason(reason)
				),
				LanguageManager.Get("try_again"),
				(obj) =>
				{
					NetworkCheck.WorkOffline(true);
					ChallengesListChanged(dataManager.LoadChallengesLocal(isCurrent), true);
				},
				(obj) =>
				{
					Initialise(userClub, dataManager);
				}
			);
		}
	}

	private string FailedReason(string reason)
	{
		// Adds a no-internet line only when no reason was given and there is no connection;
		// otherwise adds nothing.
		if(string.IsNullOrEmpty(reason) && !NetworkCheck.HasConnection())
		{
			return "\n"+LanguageManager.Get("no_internet");
		}
		else
		{
			return string.Empty;
		}
	}

	protected ChallengeItem GetChallengeItem()
	{
		ChallengeItem item = null;
		if(unusedItems != null && unusedItems.Count > 0)
		{
			item = unusedItems.Pop();
		}

		// Creates a new item when the pool is empty or gives back a null entry, which happens for
		// children without a ChallengeItem.
		if(item == null)
		{
			item = Instantiate(challengeItemGO, content).GetComponent<ChallengeItem>();
		}
		else
		{
			item.gameObject.SetActive(true);
		}

		// Moving each handed-out item to the end keeps the items in the order they were requested.
		item.transform.SetAsLastSibling();

		return item;
	}

	protected virtual void MarkToHide()
	{
		if(unusedItems == null)
		{
			unusedItems = new List<ChallengeItem>();
		}
		else
		{
			unusedItems.Clear();
		}

		// Every current child counts as unused until GetChallengeItem hands it out again. A child
		// without a ChallengeItem adds null, which HideUnusedRecords skips.
		foreach(Transform child in content)
		{
			unusedItems.Add(child.GetComponent<ChallengeItem>());
		}
	}

	protected void HideUnusedRecords()
	{
		foreach(var item in unusedItems)
		{
			if(item != null)
			{
				item.gameObject.SetActive(false);
			}
		}
	}
}
