/*
 * Checks the catalogue and ownership state that GameManager, ShopData and PlayerData read from a
 * new save. xUnit makes a new instance for each fact, so the constructor's GameReset.NewSave
 * clears those singletons and points the save at an empty folder before every fact. Tests in the
 * Engine collection run one at a time, since they share these statics.
 */
using UnityEngine;
using Xunit;
using Shop = LiftOff.Shop;

// The shop catalogue (Resources/ShopData.xml) as the game reads it, on a fresh save of its own.
[Collection("Engine")]
public class CatalogTests
{
	public CatalogTests()
	{
		GameReset.NewSave();
	}

	[Fact]
	public void FirstStartOnAFreshSave_EquipsTheFreeFireworksAndTheNeckerchief()
	{
		GameManager manager = GameManager.instance;

		Assert.Equal(new[] { "Particle Textures/particle_spark", "Particle Textures/particle_star" }, manager.ActiveParticlePaths);
		Assert.Equal(new[] { "Burst Effect Models/fireworks_torusShape" }, manager.ActiveBurstPaths);
		Assert.Equal(10, manager.ActiveColors.Count);
		Assert.Equal(ColorData.Unpack("ff6600").r, manager.ActiveColors[0].r);
		Assert.True(manager.CheckOwned(5000));
		Assert.False(manager.CheckOwned(2));
		Assert.Equal("Neckerchief", ShopData.instance.UpperItems[ShopData.instance.SelectedUpperItemIndex].Name);
		Assert.Empty(Engine.Errors);

		// What the shop and the stages load from the equipped items is there.
		Assert.NotNull(Resources.Load(manager.PickRandomParticleShape(), typeof(Texture)));
		Assert.NotNull(Resources.Load(manager.PickRandomBurstEffectShape(), typeof(MeshFilter)));
	}

	[Fact]
	public void ShopListsTheUnlockedItemsWithTheirFoxfirePrice_AWorldUnlocksMore()
	{
		Assert.Equal(8, ShopData.instance.Particles.Count);
		Assert.Equal(4, ShopData.instance.BurstEffects.Count);
		Assert.Equal(6, ShopData.instance.Colors.Count);
		Assert.Equal(3, ShopData.instance.UpperItems.Count);

		ConsumableData heart = ShopData.instance.LookupByListIndex(ShopData.instance.Particles, 2);
		Assert.Equal("Heart", heart.Name);
		Assert.Equal(70, heart.Cost);
		Assert.Equal(0, ShopData.instance.LookupByUID(1000).Cost);

		// Bought as the fireworks shop does: priced in foxfire against the wallet.
		Assert.True(PlayerData.instance.modifyFoxfire(100));
		Assert.True(PlayerData.instance.AddToDebt(heart.Cost));
		Assert.False(PlayerData.instance.CheckTransaction(ShopData.instance.LookupByUID(7).Cost));
		// PayBalance settles the debt: 100 foxfire less Heart's 70 leaves the 30 checked next.
		Assert.True(PlayerData.instance.PayBalance());
		Assert.Equal(30, PlayerData.instance.Foxfire);

		// Unlocking world 0 is expected to add four particles (8 to 12) and to put Coral at the
		// end of the colours.
		GameManager.instance.SetUnlockedUIDsForWorld(0);
		Assert.Equal(12, ShopData.instance.Particles.Count);
		Assert.Equal("Coral", ShopData.instance.Colors[ShopData.instance.Colors.Count - 1].Name);
	}

	[Fact]
	public void CompletingEachWorldGivesItsFreeItems()
	{
		GameManager manager = GameManager.instance;
		// Keeps the unlock strings of the last world the loop reaches, so the check after the loop
		// compares that final world's second entry with the packed colours of UID 2036.
		string[] unlocks = null;
		for (int world = 0; world < manager.GlobalGameData.FreeItemsPerWorldCompletion.Length; world++)
		{
			manager.SetFreebieUnlocksForWorld(world);
			foreach (int uid in manager.GlobalGameData.FreeItemsPerWorldCompletion[world])
				Assert.True(manager.CheckOwned(uid), "free item " + uid);
			unlocks = manager.GetUnlocks();
			Assert.Equal(3, unlocks.Length);
		}
		Assert.Equal(ColorData.PackArray(ColorData.FixedArrayFromString(ShopData.instance.LookupByUID(2036).AssetData)), unlocks[1]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheBarnesAndNobleShirtShowsOnlyOnANookThatVisitedTheShop()
	{
		// BarnesAndNoble_isAvailable is static and GameReset does not reset it, so its value is
		// saved here and put back in the finally block, keeping it from carrying into other tests.
		bool wasNook = GameManager.BarnesAndNoble_isAvailable;
		try
		{
			GameManager manager = GameManager.instance;
			GameManager.BarnesAndNoble_isAvailable = true;
			// With the flag set but makeBarnesAndNobleTShirtAvailable not yet called, the shirt
			// must not be among the shirt items.
			Assert.DoesNotContain(ShopData.instance.ShirtItems, c => c.UID == GameManager.BarnesAndNoble_unlockableUId);

			GameManager.makeBarnesAndNobleTShirtAvailable();
			ConsumableData shirt = ShopData.instance.ShirtItems.Find(c => c.UID == GameManager.BarnesAndNoble_unlockableUId);
			Assert.NotNull(shirt);
			Assert.Equal(1, shirt.AccFlags);
			Assert.NotNull(Resources.Load("Guy/Accessories/" + shirt.TexturePath, typeof(Texture)));
		}
		finally
		{
			GameManager.BarnesAndNoble_isAvailable = wasNook;
		}
	}
}
