/*
 * Code-behind for a XAML content view; the constructor only loads its markup.
 */
using CalKj.Core.Services.Contracts;
using Xamarin.Forms;

namespace CalKj.Core.Views
{
    public partial class PurchasePlusInlinePromptView : ContentView
    {
        public PurchasePlusInlinePromptView()
        {
            InitializeComponent();
        }
    }
}
