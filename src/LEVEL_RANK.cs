/// <summary>
/// The grade of a finished level, from the slowest finish to the fastest: one star, two stars
/// within the level's _timeOfMinScore, three stars within its _timeOfMaxScore.
/// </summary>
public enum LEVEL_RANK
{
	ONE_STAR,
	TWO_STARS,
	THREE_STARS,
}
