/*
 * A popup built on Rg.Plugins.Popup's PopupPage rather than BasePage, so it gets no PageModel
 * capture and no title upper-casing.
 */
using System.Runtime.CompilerServices;
using CalKj.Core.Constants;
using CalKj.Core.Controls;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class FavouriteExercisePage : PopupPage
    {
        public FavouriteExercisePage()
        {
            InitializeComponent();
        }
        
    }
}
