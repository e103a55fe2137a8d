/*
 * Grants the officers of a bought shop or combo pack and shows them being revealed. SetData or
 * SetDataForComboPack stores the pack and calls SetUI, which saves new officers or boosts the
 * skills of ones already owned. It then hands over to LoadPurchasedOfficerfromBundle, which logs
 * analytics and an economy event, downloads any missing asset bundles and starts the LoadOfficers
 * coroutine. That coroutine waits for the officer assets, opens the pack animation and, in ship
 * view, places each new officer in a room. Purchasedofficers separately rolls which officers a
 * pack contains, using purchase counters kept on the Hud.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ShopPurchaseController : MonoBehaviour
{
	/// <summary>
	/// Both entry points need child objects named "Next" and "Share" under this transform. The
	/// officers are granted during this call, not when the animation ends.
	/// </summary>
	public void SetData(List<string> data, StructShopDetail _shopItemDetail, bool isIAP, List<string> uniqList)
	{
		this.okButton = base.transform.Find("Next").GetComponent<Button>();
		this.fShareButton = base.transform.Find("Share").gameObject;
		this.shopItemDetail = _shopItemDetail;
		this.bIsIAP = isIAP;
		this.packOfficerList = data;
		this.packName = _shopItemDetail.title;
		this.SetUI(uniqList);
	}

	/// <summary>
	/// Leaves shopItemDetail unset, so the analytics block is skipped and the combo pack's title
	/// and cost feed the economy event instead.
	/// </summary>
	public void SetDataForComboPack(List<string> data, ComboPackDataClass comboPackData, bool isIAP, List<string> uniqList)
	{
		this.okButton = base.transform.Find("Next").GetComponent<Button>();
		this.fShareButton = base.transform.Find("Share").gameObject;
		this.combopackdata = comboPackData;
		this.bIsIAP = isIAP;
		this.packOfficerList = data;
		this.packName = comboPackData.title;
		this.SetUI(uniqList);
	}

	private void ShowPackOpenAnimation(List<string> uniqList)
	{
		// The prefab must carry a PackOpen component. It receives the full pack list, so owned
		// officers are revealed alongside new ones.
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Common/OfficerPack")) as GameObject;
		gameObject.transform.SetParent(this.purchaseContent, false);
		gameObject.transform.localScale = Vector3.one;
		gameObject.GetComponent<PackOpen>().SetData(this.packOfficerList, uniqList, this.packName);
	}

	private void SetUI(List<string> uniqList)
	{
		// list collects the codes whose assets must load; list2 holds one room per new officer,
		// used only in ship view.
		List<string> list = new List<string>();
		List<RoomStateMachine> list2 = new List<RoomStateMachine>();
		string officerCode = null;
		for (int i = 0; i < this.packOfficerList.Count; i++)
		{
			officerCode = this.packOfficerList[i];
			SessionOfficerData officerData = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
			if (officerData == null)
			{
				if (MainDriver.Instance().IsInShipView())
				{
					RoomStateMachine component;
					// Picks random rooms until one is not a sickbay, so the loop ends only if at
					// least one non-sickbay room exists. The room stays at the same index as its
					// officer code in list.
					do
					{
						int index = UnityEngine.Random.Range(0, Ship.Instance()._staticRoomParentList.Count);
						component = Ship.Instance()._staticRoomParentList[index].GetComponent<RoomStateMachine>();
					}
					while (component.IsSickbayRoom());
					SessionOfficerSavedData.Instance().SaveOfficerPurchased(officerCode);
					list.Add(officerCode);
					list2.Add(component);
				}
				else
				{
					list.Add(officerCode);
					SessionOfficerSavedData.Instance().SaveOfficerPurchased(officerCode);
				}
			}
			else
			{
				// In ship view an owned officer is not reloaded or placed again; elsewhere it is
				// still loaded so the reveal can show it.
				if (!MainDriver.Instance().IsInShipView())
				{
					list.Add(officerData.code);
				}
				OfficerDataStruct officerDataStruct = GameInfoController.Instance().GetOfficerDataDict()[officerCode];
				string stringMasterValueBasedOnKey = MVController.Instance().getStringMasterValueBasedOnKey("DuplicateOfficerAMStore");
				string[] array = stringMasterValueBasedOnKey.Split(new char[]
				{
					','
				});
				// Only the second comma-separated entry of the config value is used, read as a
				// percentage of each base skill. For example 10 with baseCombatSkills 50 adds 0.1
				// × 50 = 5 combat points.
				float f = (float)int.Parse(array[1]);
				float value = f * 0.01f * officerDataStruct.baseCombatSkills;
				float value2 = f * 0.01f * officerDataStruct.baseScienceSkill;
				float value3 = f * 0.01f * officerDataStruct.baseEngineeringSkill;
				float value4 = f * 0.01f * officerDataStruct.baseDiplomacySkill;
				officerData.combatSkills += Mathf.RoundToInt(value);
				officerData.scienceSkills += Mathf.RoundToInt(value2);
				officerData.engineeringSkills += Mathf.RoundToInt(value3);
				officerData.diplomacySkills += Mathf.RoundToInt(value4);
				SessionOfficerSavedData.Instance().UpdateOfficerData(officerData);
			}
		}
		this.LoadPurchasedOfficerfromBundle(list, list2, uniqList);
	}

	private void LoadPurchasedOfficerfromBundle(List<string> _officerList, List<RoomStateMachine> _rsmList, List<string> uniqList)
	{
		// list receives two entries per officer, the bundle name then the lower-cased generation,
		// and each is resolved as a bundle link below. list2 holds only the codes.
		List<string> list = new List<string>();
		List<string> list2 = new List<string>();
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < _officerList.Count; i++)
		{
			OfficerDataStruct officerDataStruct = GameInfoController.Instance().GetOfficerDataDict()[_officerList[i]];
			list2.Add(officerDataStruct.code);
			list.Add(officerDataStruct.assetbundlename);
			list.Add(officerDataStruct.generation.ToLower());
			stringBuilder.Append(officerDataStruct.label);
			stringBuilder.Append(",");
		}
		// Drops the trailing comma, turning "A,B," into "A,B"; with no officers the builder is
		// empty and nothing is removed.
		int num = stringBuilder.Length;
		if (num > 0)
		{
			stringBuilder.Remove(num - 1, 1);
		}
		if (this.shopItemDetail != null)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{
					"Number_Officers",
					_officerList.Count
				},
				{
					"Officer_names",
					stringBuilder.ToString()
				},
				{
					"Current_level",
					Hud.Instance()._currentLevel
				},
				{
					"Pack_Name",
					this.shopItemDetail.title
				}
			};
			// IAP purchases log the same dictionary to three analytics targets plus Dilithium and
			// IAP cost; dilithium purchases log once to every target.
			if (this.bIsIAP)
			{
				dictionary.Add("Dilithium", this.shopItemDetail.resourceValue);
				dictionary.Add("IAP_Cost", this.shopItemDetail.packCost);
				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.IAP_DILITHIUM, dictionary, false);
				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.IAP_DILITHIUM, dictionary, false);
				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.UNITY, STAnalytics.EVENT_NAME.IAP_DILITHIUM, dictionary, false);
			}
			else
			{
				dictionary.Add("Dilithium_Cost", this.shopItemDetail.packCost);
				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.OFFICER_PACKPURCHASE, dictionary, false);
			}
		}
		ArrayList arrayList = new ArrayList();
		Hashtable value = new Hashtable
		{
			{
				"resource_type",
				"Officer"
			},
			{
				"resource_subtype",
				(this.shopItemDetail == null) ? this.combopackdata.title : this.shopItemDetail.title
			},
			{
				"resource_quantity",
				_officerList.Count
			}
		};
		arrayList.Add(value);
		// Only leading '$' signs are trimmed, so "$4.99" becomes 4.99 and is sent as a spend of
		// -4.99. The text must then parse as a float.
		string text = (this.shopItemDetail == null) ? this.combopackdata.packCost : this.shopItemDetail.packCost;
		if (text.Contains("$"))
		{
			text = text.TrimStart(new char[]
			{
				'$'
			});
		}
		if (this.shopItemDetail != null)
		{
			STGameManager.Instance().TriggerEconamyTransactionEvents(this.shopItemDetail.title, this.shopItemDetail.description, -float.Parse(text), 0, 0, 0, arrayList, "Officer Pack Purchase");
		}
		else
		{
			STGameManager.Instance().TriggerEconamyTransactionEvents(this.combopackdata.title, this.combopackdata.description, -float.Parse(text), 0, 0, 0, arrayList, "Officer Pack Purchase");
		}
		List<string> list3 = new List<string>();
		// Any entry whose bundle is not yet downloaded is queued for download.
		for (int j = 0; j < list.Count; j++)
		{
			StructBundle bundleLink = MainDriver.Instance()._downloadManager.GetBundleLink(list[j]);
			bool flag = MainDriver.Instance()._downloadManager.IsBundleDownloaded(bundleLink.bundleName);
			if (!flag)
			{
				list3.Add(bundleLink.bundleName);
			}
		}
		list.Clear();
		list = null;
		if (list3.Count > 0)
		{
			// Without a connection the method returns before LoadOfficers starts, so neither the
			// animation nor room placement happens, although the officers are already saved.
			if (!Utility.IsInternetAvailable())
			{
				return;
			}
			// LoadOfficers starts only from the download callback, after the missing bundles
			// exist.
			base.StartCoroutine(MainDriver.Instance().DownloadBundlesData(list3, delegate
			{
				base.StartCoroutine(this.LoadOfficers(_officerList, _rsmList, list2, uniqList));
			}));
		}
		else
		{
			base.StartCoroutine(this.LoadOfficers(_officerList, _rsmList, list2, uniqList));
		}
	}

	private IEnumerator LoadOfficers(List<string> officerList, List<RoomStateMachine> rsmList, List<string> officerCodeList, List<string> uniqList)
	{
		// The asset loader reads key 0 as the officer codes and key 1 as a flag set to false here.
		Dictionary<int, object> param = new Dictionary<int, object>
		{
			{
				0,
				officerCodeList
			},
			{
				1,
				false
			}
		};
		// The flag is cleared before loading so the loop below cannot see a value left over from
		// an earlier load.
		MainDriver.Instance().officerAssetDownloader.bundleDownloaded = false;
		MainDriver.Instance().officerAssetDownloader.LoadAssetBundle(param, null);
		while (!MainDriver.Instance().officerAssetDownloader.bundleDownloaded)
		{
			yield return null;
		}
		this.ShowPackOpenAnimation(uniqList);
		// officerList and rsmList line up index by index only in ship view, which is the only case
		// that reads rsmList.
		if (MainDriver.Instance().IsInShipView())
		{
			for (int i = 0; i < officerList.Count; i++)
			{
				ShipView.Instance().shipOfficerManager.setOfficerToShip(officerList[i], rsmList[i].roomType);
			}
		}
		yield break;
	}

	private IEnumerator EnableSkipButton(int timeToWait)
	{
		// A zero wait becomes 3, and the delay is seven times the value, so 0 waits 21 seconds and
		// 2 waits 14.
		if (timeToWait == 0)
		{
			timeToWait = 3;
		}
		yield return new WaitForSeconds((float)(timeToWait * 7));
		this.okButton.gameObject.SetActive(true);
		this.fShareButton.SetActive(true);
		yield break;
	}

	public void ShareButtonAction()
	{
		FacebookManager.Instance.ShareLinkOnFacebook(0);
	}

	public void ShareImageOnFB()
	{
		FacebookManager.Instance.ShareScreenshotOnFacebook();
	}

	private void Awake()
	{
		this.hudInstance = Hud.Instance();
	}

	/// <summary>
	/// Returns the rolled officers for one pack purchase. Candidates are split into unpurchased
	/// officers (all, rarity 1, rarity 2) and purchased officers by rarity. A unique phase may pick
	/// one officer, then a duplicate phase fills the remaining slots, and finally unpurchased
	/// medium or basic officers top up any shortfall. Hud.purchasedCount, superRareSelectedNo and
	/// rareSelectedNo carry state across calls.
	/// </summary>
	public List<OfficerStruct> Purchasedofficers(PackData PPD)
	{
		List<OfficerStruct> list = new List<OfficerStruct>();
		List<OfficerStruct> list2 = new List<OfficerStruct>();
		List<OfficerStruct> list3 = new List<OfficerStruct>();
		List<OfficerStruct> list4 = new List<OfficerStruct>();
		List<OfficerStruct> list5 = new List<OfficerStruct>();
		List<OfficerStruct> list6 = new List<OfficerStruct>();
		List<OfficerStruct> list7 = new List<OfficerStruct>();
		List<OfficerStruct> list8 = new List<OfficerStruct>();
		List<OfficerStruct> list9 = new List<OfficerStruct>();
		List<OfficerStruct> list10 = new List<OfficerStruct>();
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		bool flag = false;
		bool flag2 = false;
		bool flag3 = false;
		Dictionary<string, OfficerDataStruct> officerDataDict = GameInfoController.Instance().GetOfficerDataDict();
		SessionOfficerSavedData sessionOfficerSavedData = SessionOfficerSavedData.Instance();
		foreach (string text in officerDataDict.Keys)
		{
			OfficerDataStruct officerDataStruct = officerDataDict[text];
			if (!sessionOfficerSavedData.IsPurchased(text))
			{
				OfficerStruct officerStruct = new OfficerStruct(text, officerDataStruct.rarity);
				list.Add(officerStruct);
				if (officerDataStruct.rarity == 1)
				{
					list7.Add(officerStruct);
				}
				if (officerDataStruct.rarity == 2)
				{
					list8.Add(officerStruct);
				}
			}
			else
			{
				OfficerStruct officerStruct2 = new OfficerStruct(text, officerDataStruct.rarity);
				list2.Add(officerStruct2);
				switch ((Const.OFFICER_RARITY)officerDataStruct.rarity)
				{
				case Const.OFFICER_RARITY.SuperRare:
					list3.Add(officerStruct2);
					break;
				case Const.OFFICER_RARITY.Rare:
					list4.Add(officerStruct2);
					break;
				case Const.OFFICER_RARITY.Medium:
					list5.Add(officerStruct2);
					break;
				case Const.OFFICER_RARITY.Basic:
					list6.Add(officerStruct2);
					break;
				}
			}
		}
		OfficerPackBuild officerPackBuild = new OfficerPackBuild();
		this.uniqueOfficerLimit = officerPackBuild.GetUniqueLimit();
		this.duplicateOfficerLimit = officerPackBuild.GetDuplicateLimit();
		// The Hud counters cycle: once purchasedCount reaches the duplicate limit they reset, and
		// fresh super-rare and rare purchase numbers are drawn below.
		if (this.hudInstance.purchasedCount == this.duplicateOfficerLimit)
		{
			this.hudInstance.purchasedCount = 0;
			this.hudInstance.superRareSelectedNo = 0;
			this.hudInstance.rareSelectedNo = 0;
		}
		if (this.hudInstance.superRareSelectedNo == 0)
		{
			// The int form of Random.Range excludes its maximum, so the chosen purchase number
			// lies in [low, max - 1].
			this.hudInstance.superRareSelectedNo = UnityEngine.Random.Range(PPD.GetSRPLowLimit(), PPD.GetSRPMaxLimit());
			SessionCommon.Instance().UpdateRareSuperRareIndex();
		}
		if (this.hudInstance.rareSelectedNo == 0)
		{
			this.hudInstance.rareSelectedNo = UnityEngine.Random.Range(PPD.GetRPClowLimit(), PPD.GetRPCMaxLimit());
			SessionCommon.Instance().UpdateRareSuperRareIndex();
		}
		// A mandatory pack forces either the unique phase (flag2) or the duplicate phase (flag3).
		// flag3 is forced once the unique limit is reached. num2 is the forced rarity and num3 the
		// mandatory count.
		if (PPD.GetMandatoryOrOptional() == 1)
		{
			if (this.hudInstance.purchasedCount >= this.uniqueOfficerLimit)
			{
				flag3 = true;
			}
			else if (UnityEngine.Random.Range(1, 0) > 0.5f)
			{
				flag2 = true;
			}
			else
			{
				flag3 = true;
			}
			// Adding 1 makes the upper rarity limit inclusive for the int Range.
			num2 = UnityEngine.Random.Range(PPD.GetMandatoryRarityLimitOne(), PPD.GetMandatoryRarityLimitTwo() + 1);
			num3 = PPD.GetMandatoryCount();
		}
		// Runs while purchases are still below the unique limit, or when forced, and adds at most
		// one officer. Rarity is chosen from most to least rare.
		if ((this.hudInstance.purchasedCount < this.uniqueOfficerLimit && !flag) || flag2)
		{
			if ((flag2 && num2 == 1) || this.SuperRareCalculation(PPD.GetSRPLowLimit(), PPD.GetSRPMaxLimit(), this.hudInstance.purchasedCount))
			{
				// Find on a struct list returns a default OfficerStruct with a null code when
				// nothing matches. In that case a random owned officer of the matching rarity is
				// given as a duplicate. A new officer is also recorded in list10.
				OfficerStruct item = list.Find((OfficerStruct obj) => obj.rarity == 1);
				if (string.IsNullOrEmpty(item.code))
				{
					int count = list3.Count;
					int index = UnityEngine.Random.Range(0, count);
					list9.Add(list3[index]);
				}
				else
				{
					list9.Add(item);
					list10.Add(item);
				}
			}
			else if ((flag2 && num2 == 2) || this.RareCalculation(PPD.GetRPClowLimit(), PPD.GetRPCMaxLimit(), this.hudInstance.purchasedCount))
			{
				OfficerStruct item2 = list.Find((OfficerStruct obj) => obj.rarity == 2);
				if (string.IsNullOrEmpty(item2.code))
				{
					int count2 = list4.Count;
					int index2 = UnityEngine.Random.Range(0, count2);
					list9.Add(list4[index2]);
				}
				else
				{
					list9.Add(item2);
					list10.Add(item2);
				}
			}
			else if ((flag2 && num2 == 3) || this.MediumOrbasicPercentagecalculate(PPD.GetBpPercentage(), PPD.GetMpPercentage(), PPD.Getnumber(), true))
			{
				OfficerStruct item3 = list.Find((OfficerStruct obj) => obj.rarity == 3);
				if (string.IsNullOrEmpty(item3.code))
				{
					int count3 = list5.Count;
					int index3 = UnityEngine.Random.Range(0, count3);
					list9.Add(list5[index3]);
				}
				else
				{
					list9.Add(item3);
					list10.Add(item3);
				}
			}
			else
			{
				OfficerStruct item4 = list.Find((OfficerStruct obj) => obj.rarity == 4);
				if (string.IsNullOrEmpty(item4.code))
				{
					int count4 = list6.Count;
					int index4 = UnityEngine.Random.Range(0, count4);
					list9.Add(list6[index4]);
				}
				else
				{
					list9.Add(item4);
					list10.Add(item4);
				}
			}
			// num counts the slots already filled, so the duplicate phase fills Getnumber() - num
			// more.
			num++;
			if (!flag2 || num3 >= num)
			{
				flag = true;
			}
		}
		// Also runs when the purchase count lies between the unique and duplicate limits,
		// inclusive.
		if (num < PPD.Getnumber() || (this.hudInstance.purchasedCount >= this.uniqueOfficerLimit && this.hudInstance.purchasedCount <= this.duplicateOfficerLimit))
		{
			bool flag4 = false;
			// flag4 allows at most one super-rare or rare officer in this loop. After that those
			// branches fall through to the medium and basic checks.
			for (int i = 0; i < PPD.Getnumber() - num; i++)
			{
				if ((flag3 && num2 == 1) || this.SuperRareCalculation(PPD.GetSRPLowLimit(), PPD.GetSRPMaxLimit(), this.hudInstance.purchasedCount))
				{
					if (!flag4)
					{
						if (list3.Count > 0)
						{
							int index5 = UnityEngine.Random.Range(0, list3.Count);
							// If the random pick is already in the pack, flag4 stays false and
							// continue leaves this slot empty for the top-up step.
							if (!list9.Contains(list3[index5]))
							{
								list9.Add(list3[index5]);
								flag4 = true;
							}
						}
						else
						{
							// With no owned super-rare officers, an unpurchased rarity 1 officer
							// is used instead.
							int index6 = UnityEngine.Random.Range(0, list7.Count);
							list9.Add(list7[index6]);
							flag4 = true;
						}
						continue;
					}
				}
				if ((flag3 && num2 == 2) || this.RareCalculation(PPD.GetRPClowLimit(), PPD.GetRPCMaxLimit(), this.hudInstance.purchasedCount))
				{
					if (!flag4)
					{
						if (list4.Count > 0)
						{
							int index7 = UnityEngine.Random.Range(0, list4.Count);
							if (!list9.Contains(list4[index7]))
							{
								list9.Add(list4[index7]);
								flag4 = true;
							}
						}
						else
						{
							int index8 = UnityEngine.Random.Range(0, list8.Count);
							list9.Add(list8[index8]);
							flag4 = true;
						}
						continue;
					}
				}
				// Passing the slots still left makes medium likelier for earlier slots; see
				// MediumOrbasicPercentagecalculate.
				if ((flag3 && num2 == 3) || this.MediumOrbasicPercentagecalculate(PPD.GetBpPercentage(), PPD.GetMpPercentage(), PPD.Getnumber() - (num + i), false))
				{
					if (list5.Count > 0)
					{
						int index9 = UnityEngine.Random.Range(0, list5.Count);
						if (!list9.Contains(list5[index9]))
						{
							list9.Add(list5[index9]);
						}
						else
						{
							// When the random medium officer repeats, the first medium officer not
							// yet in the pack is taken instead.
							for (int j = 0; j < list5.Count; j++)
							{
								if (!list9.Contains(list5[j]))
								{
									list9.Add(list5[j]);
									break;
								}
							}
						}
					}
				}
				else if (list6.Count > 0)
				{
					// Makes up to Count random attempts. A chosen basic officer is removed from
					// list6 so it cannot be drawn again in this call.
					for (int k = 0; k < list6.Count; k++)
					{
						int index10 = UnityEngine.Random.Range(0, list6.Count);
						OfficerStruct officerStruct3 = list6[index10];
						if (!list9.Contains(officerStruct3))
						{
							list9.Add(officerStruct3);
							list6.Remove(officerStruct3);
							break;
						}
					}
				}
			}
		}
		// Fills any shortfall with unpurchased rarity 3 or 4 officers not already chosen, in
		// dictionary order.
		if (list9.Count < PPD.Getnumber())
		{
			List<OfficerStruct> list11 = new List<OfficerStruct>();
			for (int l = 0; l < list.Count; l++)
			{
				if (!list9.Contains(list[l]))
				{
					if (list[l].rarity == 3 || list[l].rarity == 4)
					{
						list11.Add(list[l]);
					}
				}
			}
			int count5 = list9.Count;
			for (int index11 = 0; index11 < PPD.Getnumber() - count5; index11++)
			{
				list9.Add(list11[index11]);
			}
		}
		list2.Clear();
		list.Clear();
		list6.Clear();
		// Every call advances the purchase counter, which drives the super-rare, rare and limit
		// checks of the next call.
		this.hudInstance.purchasedCount++;
		return list9;
	}

	private bool SuperRareCalculation(int lowLimit, int highLimit, int count)
	{
		// True only on the single purchase whose count equals the preselected super-rare number
		// inside the limits. For example, with limits 3–8 and a selected number of 5, only the
		// sixth purchase (count 5) qualifies.
		return count >= lowLimit && count <= highLimit && this.hudInstance.superRareSelectedNo == count;
	}

	private bool RareCalculation(int lowLimit, int highLimit, int count)
	{
		return count >= lowLimit && count <= highLimit && this.hudInstance.rareSelectedNo == count;
	}

	private bool MediumOrbasicPercentagecalculate(int basic, int medium, int noOfOfficer, bool isUniqofficer = false)
	{
		// The ratio is the medium-to-basic weight times the officer count, capped at 1. For
		// example, medium 20 and basic 80 give 0.25 per officer: 2 officers give 0.5 and 4 give
		// 1.0. Unique picks compare this against a random roll; duplicate picks compare it against
		// a fixed 0.75, so 0.5 yields basic and 1.0 yields medium.
		float num = (float)medium / (float)basic * (float)noOfOfficer;
		if (num > 1f)
		{
			num = 1f;
		}
		float value;
		float randomValue = UnityEngine.Random.Range(0f, 1f);
		if (isUniqofficer)
		{
			value = randomValue;
		}
		else
		{
			value = 0.75f;
		}
		return num > value;
	}

	public GameObject collectItem;

	public Transform content;

	private List<string> packOfficerList;

	public Transform purchaseContent;

	private bool bIsIAP;

	private StructShopDetail shopItemDetail;

	private ComboPackDataClass combopackdata;

	public Button okButton;

	public GameObject fShareButton;

	public string packName;

	private Hud hudInstance;

	private int uniqueOfficerLimit;

	private int duplicateOfficerLimit;
}
public struct OfficerStruct
{
	public OfficerStruct(string _code, int _rarity)
	{
		this.code = _code;
		this.rarity = _rarity;
	}

	public string code;

	public int rarity;
}
