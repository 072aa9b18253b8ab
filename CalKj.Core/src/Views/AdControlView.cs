using Xamarin.Forms;

namespace CalKj.Core.Views
{
    /// <summary>
    /// Has no members of its own, so it shows nothing unless platform code supplies content for it.
    /// </summary>
    public class AdControlView : View
    {
        public AdControlView() : base()
        {
            // Empty class, just used to allow views in XAMARIN.Forms
        }
    }
}
