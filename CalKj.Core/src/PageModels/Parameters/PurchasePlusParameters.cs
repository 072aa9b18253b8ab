/*
 * Return payload telling the previous page whether Plus was just purchased.
 */
namespace CalKj.Core.PageModels.Parameters
{
    public class PurchasePlusParameters
    {
        public PurchasePlusParameters(bool purchasePlus)
        {
            PurchasedPlus = purchasePlus;
        }

        public bool PurchasedPlus { get; set; }
    }
}
