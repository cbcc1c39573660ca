/*
 * An App Store purchase kept until the server confirms it: the account that bought, the product,
 * the transaction id and the receipt (config/user/userreceipt.xml).
 */
namespace Game.Logic
{
    public class PaymentReceipt
    {
        public ulong EnterGameAccount;
        public string ProductId;
        public string TransactionIdentifier;
        public string Receipt;
    }
}
