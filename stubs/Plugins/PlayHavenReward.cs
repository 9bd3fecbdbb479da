// Stand-in for the PlayHaven SDK's Reward: the reward a PlayHaven content unit grants, handed to a
// RewardTriggerHandler. No content unit is ever shown here, so none is made; the game reads nothing
// of it.
namespace PlayHaven
{
	public class Reward
	{
	}
}
