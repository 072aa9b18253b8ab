// Stand-in for Syncfusion.XForms.Buttons: the SfButton that the pages' namespace imports name.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : Button
    {
    }
}
