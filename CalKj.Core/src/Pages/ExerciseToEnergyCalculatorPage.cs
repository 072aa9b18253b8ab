/*
 * Code-behind for the exercise-to-energy calculator page, with the same direction toggle as the
 * calculator page. When the binding context arrives it reads the direction from
 * ExerciseToEnergyCalculatorPageModel and colours the two labels to match. Taps on a label
 * recolour them again. If PageModel holds a different model type, the cast in
 * OnBindingContextChanged throws, and nothing here catches it.
 */
using System;
using CalKj.Core.Models;
using CalKj.Core.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class ExerciseToEnergyCalculatorPage : BasePage
    {
        public ExerciseToEnergyCalculatorPage()
        {
            InitializeComponent();
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewmodel = PageModelAs<ExerciseToEnergyCalculatorPageModel>();
            
            SetConversionDirectionUI(viewmodel.ConversionDirection);
        }
        
        /// <summary>
        /// Any sender other than the calories label counts as kilojoules-to-calories; the handler
        /// only changes label colours and does not update the model.
        /// </summary>
        void ConversionDirection_Tapped(object sender, EventArgs e)
        {
            Logging.Log($"ConversionDirection_Tapped: {sender}");
            if (sender == this.FromCaloriesLabel)
            {
                SetConversionDirectionUI(ConversionDirection.CaloriesToKilojoules);
            }
            else
            {
                SetConversionDirectionUI(ConversionDirection.KiloJoulesToCalories);
            }
        }

        /// <summary>
        /// The selected direction's label gets a PrimaryBlue background with PrimaryWhite text and
        /// the other label the inverse, so exactly one always looks selected.
        /// </summary>
        void SetConversionDirectionUI(ConversionDirection conversionDirection)
        {
            if (conversionDirection == ConversionDirection.CaloriesToKilojoules)
            {
                FromCaloriesLabel.BackgroundColor = (Color)App.Current.Resources["PrimaryBlue"];
                FromKiloJoulesLabel.BackgroundColor = (Color)App.Current.Resources["PrimaryWhite"];
                FromCaloriesLabel.TextColor = (Color)App.Current.Resources["PrimaryWhite"];
                FromKiloJoulesLabel.TextColor = (Color)App.Current.Resources["PrimaryBlue"];
            }
            else
            {
                FromCaloriesLabel.BackgroundColor = (Color)App.Current.Resources["PrimaryWhite"];
                FromKiloJoulesLabel.BackgroundColor = (Color)App.Current.Resources["PrimaryBlue"];
                FromCaloriesLabel.TextColor = (Color)App.Current.Resources["PrimaryBlue"];
                FromKiloJoulesLabel.TextColor = (Color)App.Current.Resources["PrimaryWhite"];
            }
        }
    }
}
