// Stand-in for the PlayHaven SDK's Purchase: the purchase a PlayHaven content unit offers, handed to a
// PurchasePresentedTriggerHandler. No content unit is ever shown here, so none is made; the game reads
// nothing of it.
namespace PlayHaven
{
	public class Purchase
	{
	}
}
