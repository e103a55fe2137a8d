using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The shop, opened from the HUD's store button in a game booted through SceneRoots: its tabs,
/// its rows as the shop makes them from the master data, and their buy buttons.
/// </summary>
public class ShopTests
{
	/// <summary>The store opened on a tab (its toggle pressed); the shop's row for a master-data item there.</summary>
	internal static ShopItem OpenStoreAt(string tab, string code)
	{
		Meta.HudButton(Meta.Store).Press();
		GameObject shop = Meta.Hud.go_Shop;
		Assert.True(shop.activeInHierarchy);
		shop.transform.Find("Parent/Panel/Tabs/" + tab).GetComponent<Toggle>().Flip(true);
		Meta.Run();
		Transform content = shop.transform.Find("Parent/Panel/Scroll View/Viewport/" + tab);
		Assert.True(content.gameObject.activeSelf);
		return content.GetComponentsInChildren<ShopItem>().Single(item => item.code == code);
	}

	[Fact]
	public void Buy_a_command_pack_with_dilithium()
	{
		Hud hud = Meta.Player();
		hud._commandTotal = 500; hud._CollectibleCommand = 0;
		ShopItem pack = OpenStoreAt("Command", "o902"); // a command pack; its size and price follow the storage
		int cost = int.Parse(pack.shopItemDetail.packCost), size = pack.packValue;
		Assert.True(size > 0 && size <= 500 && cost > 0, size + " command for " + cost);   // even the smallest storage's pack has a price
		hud._CollectibleDilithium = cost + 5;

		pack.dilithiumButton.Press();
		Assert.Equal(5, hud._CollectibleDilithium);
		Assert.Equal(size, hud._CollectibleCommand);
		// The box opens over the HUD and its icons fly to the command bar; then it is gone.
		Transform opening = hud.purchaseContent.transform.Find("purchaseContent");
		Assert.True(hud.purchaseContent.activeSelf && opening.childCount == 1);
		Meta.Run(300);
		Assert.False(hud.purchaseContent.activeSelf);
		Assert.Equal(0, opening.childCount);

		// Too little dilithium: the shortage popup for the missing dilithium, nothing changes.
		hud._CollectibleCommand = 0; hud._CollectibleDilithium = cost - 1;
		pack.dilithiumButton.Press();
		Assert.Equal(cost - 1, hud._CollectibleDilithium);
		Assert.Equal(0, hud._CollectibleCommand);
		Transform shortage = PopUp.Instance()._popupObject.transform.Find("Panel/CostPanel/Scroll View/Viewport/Content/dilithium");
		Assert.True(shortage.gameObject.activeSelf);
		Assert.Equal("1", shortage.Find("dilithiumText").GetComponent<Text>().text);
		Meta.Run();
	}

	[Fact]
	public void A_real_money_pack_is_refused_while_billing_answers_unpaid_and_the_receipt_is_not_valid()
	{
		Hud hud = Meta.Player();
		hud._CollectibleDilithium = 5;
		ShopItem pack = OpenStoreAt("Dilithium", "o901"); // dilithium for real money
		Assert.True(pack.packcostButton.gameObject.activeSelf && !pack.dilithiumButton.gameObject.activeSelf);

		UnityPurchasing.StandIn.requested.Clear();
		pack.packcostButton.Press();
		Meta.Run(10);
		Assert.Contains("dilithium_small", UnityPurchasing.StandIn.requested);
		Assert.Equal(5, hud._CollectibleDilithium);
		Assert.Equal(LocalizationManager.Instance.GetText("PURCHASE_NOT_SUCCESS"), PopUp.Instance()._popupObject.transform.Find("Panel/descText").GetComponent<Text>().text);
		PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>().Press();
		Meta.Run();

		// Paid by the store (a test's own call), but the receipt check answers INVALID: still nothing.
		UnityPurchasing.StandIn.SetPaid(true);
		try
		{
			pack.packcostButton.Press();
			Meta.Run(10);
			Assert.Equal(5, hud._CollectibleDilithium);
		}
		finally { UnityPurchasing.StandIn.SetPaid(false); }
	}

	[Fact]
	public void Medium_officer_chance_is_medium_over_basic_times_officers_capped_at_one()
	{
		Hud hud = Meta.Player();
		ShopPurchaseController spc = hud.purchaseContent.GetComponent<ShopPurchaseController>();
		MethodInfo chance = typeof(ShopPurchaseController).GetMethod("MediumOrbasicPercentagecalculate", BindingFlags.NonPublic | BindingFlags.Instance);
		bool Medium(int basic, int medium, int n, bool unique) => (bool)chance.Invoke(spc, new object[] { basic, medium, n, unique });

		Assert.False(Medium(80, 20, 3, false)); // 0.75 is not more than 0.75
		Assert.True(Medium(80, 20, 4, false));  // 1.0
		Assert.True(Medium(80, 20, 40, true));  // capped at 1: any roll below 1 gives medium
		Assert.False(Medium(80, 0, 4, true));   // no chance at all
	}

	[Fact]
	public void A_combo_pack_is_refused_when_a_reward_exceeds_free_storage_dilithium_never_counts()
	{
		Hud hud = Meta.Player();
		hud._commandTotal = hud._researchTotal = hud._powerTotal = 1000;
		hud._CollectibleCommand = 900; hud._CollectibleResearch = hud._CollectiblePower = 0;
		// The shop's combo-pack row (the master data holds none to show, so its template).
		ComboPackItem combo = hud.go_Shop.GetComponent<ShopController>().comboPackItem.GetComponent<ComboPackItem>();
		MethodInfo enough = typeof(ComboPackItem).GetMethod("IsEnoughStorage", BindingFlags.NonPublic | BindingFlags.Instance);
		ComboPackDataClass data = (ComboPackDataClass)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ComboPackDataClass));
		combo.dataRef = data;
		bool Enough() => (bool)enough.Invoke(combo, null);

		data.commandValue = 100; Assert.True(Enough());
		data.commandValue = 101; Assert.False(Enough());
		data.commandValue = 0; data.dilithiumValue = 100000; Assert.True(Enough());
	}
}
