// Stand-in for Prime31's StoreKit plug-in (iOS in-app purchase): only the types the game names.
// Billing here always answers unpaid; the game only names the receipt type (IAP_Binding).
namespace Prime31
{
    // Named as the type of StoreKitAppReceipt.Receipt; nothing reads or fills its members.
    public class StoreKitReceipt { }
}
