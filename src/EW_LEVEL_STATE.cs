/// <summary>
/// The state of a level at one difficulty on a player profile. E is the blank state of a level no
/// record tells of; the states from PSSSED up are the passed ones, one for each LEVEL_RANK (in its
/// order), so a better pass is a higher state.
/// </summary>
public enum EW_LEVEL_STATE
{
	E,
	LOCKED,
	NEW_UNLOCK,
	PSSSED,
	PSSSED_TWO_STARS,
	PSSSED_THREE_STARS,
	/// <summary>A finished level: passed at any rank.</summary>
	FINISHED = PSSSED,
}
