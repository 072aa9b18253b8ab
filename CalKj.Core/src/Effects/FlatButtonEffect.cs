/*
 * Routing effect that Xamarin.Forms resolves to the platform effect registered as
 * CalKj.FlatButtonEffect.
 */
using Xamarin.Forms;

namespace CalKj.Core.Effects
{
    public class FlatButtonEffect : RoutingEffect
    {
        public FlatButtonEffect() : base("CalKj.FlatButtonEffect")
        {

        }
    }
}
