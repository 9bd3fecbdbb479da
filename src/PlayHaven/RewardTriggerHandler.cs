/*
 * Callback taking a request id and a Reward value; it returns nothing.
 */
namespace PlayHaven {
    public delegate void RewardTriggerHandler(int requestId, Reward reward);
}
