namespace LiftOff.Defs
{
	public enum eTypeSFX
	{
		eTypeSFX_MusicRound,	// The music track of a round (SoundManager.setMusic)
	}
}
