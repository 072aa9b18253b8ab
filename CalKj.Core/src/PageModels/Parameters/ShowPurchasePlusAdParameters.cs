/*
 * Navigation payload stating whether the Plus ad page was opened automatically rather than by the
 * user.
 */
namespace CalKj.Core.PageModels.Parameters
{
    public class ShowPurchasePlusAdParameters
    {
        public ShowPurchasePlusAdParameters(bool loadedAutomatically)
        {
            LoadedAutomatically = loadedAutomatically;
        }

        public bool LoadedAutomatically { get; set; }
    }
}
