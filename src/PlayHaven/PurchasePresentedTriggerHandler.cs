/*
 * Callback taking a request id and a Purchase value; it returns nothing.
 */
namespace PlayHaven {
    public delegate void PurchasePresentedTriggerHandler(int requestId, Purchase purchase);
}
