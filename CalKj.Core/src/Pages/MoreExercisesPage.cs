/*
 * Code-behind for a page with an exercise list; after each pick the selection is cleared so the
 * same row can be tapped again.
 */
using CalKj.Core.Constants;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class MoreExercisesPage : BasePage
    {
        public MoreExercisesPage()
        {
            InitializeComponent();
        }
        
        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ExercisesListView.SelectedItem = null;
        }
    }
}
