/*
 * A Label subtype with no members of its own, so it behaves as a Label.
 */
using Xamarin.Forms;

namespace CalKj.Core.Controls.Localization
{
    public class LocalizedLabel : Label
    {
    }
}
