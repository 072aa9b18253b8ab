/*
 * Store product identifiers for the Plus upgrade, one per platform, in different forms.
 */
namespace CalKj.Core.Helpers
{
    public static class PurchasingConstants
    {
        public const string AndroidPlusUpgradeProductId = "upgrade_plus";
        public const string IosPlusUpgradeProductId = "nonconsumable.com.examplevendor.pocketcalkj.plusupgrade";
    }
}
