using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
	/// <summary>A shop row of the store screen (its prefab is not written) showing the master data's item.</summary>
	static ShopItem Item(string code)
	{
		StructShopDetail detail = GameInfoController.Instance().GetShopStructDetailList().First(d => d.code == code);
		ShopItem item = null;
		EngineLoop.Batch(() =>
		{
			GameObject row = MetaWorld.Child(MetaWorld.Hud.gameObject, "ShopItem", typeof(RectTransform));
			item = row.AddComponent<ShopItem>();
			MetaWorld.FillReferences(item);
			MetaWorld.Path(item.dilithiumButton.gameObject, "Amount", typeof(Text));
			MetaWorld.Path(item.packcostButton.gameObject, "Amount", typeof(Text));
			MetaWorld.Path(item.claimButton.gameObject, "Cost", typeof(Text));
		});
		item.SetData(detail);
		return item;
	}

	[Fact]
	public void Buy_a_command_pack_with_dilithium()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		ShopItem pack = Item("o902"); // a command pack; its size and price follow the storage
		int cost = int.Parse(pack.shopItemDetail.packCost), size = pack.packValue;
		Assert.True(size > 0 && cost > 0);
		hud._CollectibleCommand = 0; hud._CollectibleDilithium = cost + 5;

		MetaWorld.UntilPrefab(pack.BuyButtonClick);
		Assert.Equal(5, hud._CollectibleDilithium);
		Assert.Equal(size, hud._CollectibleCommand);

		// too little dilithium: nothing changes
		hud._CollectibleCommand = 0; hud._CollectibleDilithium = cost - 1;
		MetaWorld.UntilPrefab(pack.BuyButtonClick);
		Assert.Equal(cost - 1, hud._CollectibleDilithium);
		Assert.Equal(0, hud._CollectibleCommand);
	}

	[Fact]
	public void A_real_money_pack_is_refused_while_billing_answers_unpaid_and_the_receipt_is_not_valid()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		hud._CollectibleDilithium = 5;
		NorvaDor2.Purchaser.Instance.Start(); // the store is set up (a later frame answers)
		TestWorld.RunUntil(() => false, 5);
		ShopItem pack = Item("o901"); // 100 dilithium for real money

		UnityPurchasing.StandIn.requested.Clear();
		MetaWorld.UntilPrefab(pack.BuyButtonClick);
		MetaWorld.UntilPrefab(() => TestWorld.RunUntil(() => false, 10));
		Assert.Contains("dilithium_small", UnityPurchasing.StandIn.requested);
		Assert.Equal(5, hud._CollectibleDilithium);

		// Paid by the store (a test's own call), but the receipt check answers INVALID: still nothing.
		UnityPurchasing.StandIn.SetPaid(true);
		try
		{
			MetaWorld.UntilPrefab(pack.BuyButtonClick);
			MetaWorld.UntilPrefab(() => TestWorld.RunUntil(() => false, 10));
			Assert.Equal(5, hud._CollectibleDilithium);
		}
		finally { UnityPurchasing.StandIn.SetPaid(false); }
	}

	[Fact]
	public void Medium_officer_chance_is_medium_over_basic_times_officers_capped_at_one()
	{
		MetaWorld.Start();
		ShopPurchaseController spc = new GameObject("spc").AddComponent<ShopPurchaseController>();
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
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		hud._commandTotal = 1000; hud._CollectibleCommand = 900;
		ComboPackItem combo = new GameObject("combo").AddComponent<ComboPackItem>();
		FieldInfo dataRef = typeof(ComboPackItem).GetField("dataRef", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
		MethodInfo enough = typeof(ComboPackItem).GetMethod("IsEnoughStorage", BindingFlags.NonPublic | BindingFlags.Instance);
		ComboPackDataClass data = (ComboPackDataClass)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ComboPackDataClass));
		dataRef.SetValue(combo, data);
		bool Enough() => (bool)enough.Invoke(combo, null);

		data.commandValue = 100; Assert.True(Enough());
		data.commandValue = 101; Assert.False(Enough());
		data.commandValue = 0; data.dilithiumValue = 100000; Assert.True(Enough());
	}
}
