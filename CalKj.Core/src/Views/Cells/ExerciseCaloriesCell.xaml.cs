/*
 * Code-behind for a list cell compiled from XAML; the constructor just loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseCaloriesCell : BaseCell
    {
        public ExerciseCaloriesCell ()
        {
            InitializeComponent ();
        }
    }
}
