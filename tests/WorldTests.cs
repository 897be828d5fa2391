using UnityEngine;
using Xunit;
using Defs = LiftOff.Defs;

// A world's stages, read back from the save.
[Collection("Engine")]
public class WorldTests
{
	public WorldTests()
	{
		GameReset.NewSave();
	}

	// World.CheckUnlocked() (GameData.TryUnlockSpecial's call, without includeSecret): read back from the save,
	// a world is unlocked once every normal stage is; its secret stages, saved still hidden, don't hold it back.
	[Fact]
	public void WorldReadBackFromItsSaveIsUnlockedOnceItsNormalStagesAre_SecretStagesStayHidden()
	{
		GameData data = new GameData();
		World first = data.FirstWorld;
		// Every normal stage but the last is unlocked, so the world must still read back as
		// locked.
		first.Stages.ForEach(s => { if (s.DefaultStatus != Defs.StageStatus.SECRET && s != first.LastStageWithoutSecret) s.Unlock(); });
		first.SaveAll();

		// A new GameData reads the save, so only what SaveAll wrote is checked.
		World reread = new GameData().FirstWorld;
		Assert.False(reread.CheckUnlocked());
		Assert.True(reread.LastStageWithoutSecret.Locked);

		reread.LastStageWithoutSecret.Unlock();
		reread.SaveAll();

		reread = new GameData().FirstWorld;
		Assert.True(reread.CheckUnlocked());
		Stage secret = reread.Stages.Find(s => s.DefaultStatus == Defs.StageStatus.SECRET);
		Assert.Equal(Defs.StageStatus.SECRET, secret.Status);
		Assert.True(secret.Secret);
		// A hidden secret stage shows "?" in place of its number.
		Assert.Equal("1-?", secret.Label);
	}
}
