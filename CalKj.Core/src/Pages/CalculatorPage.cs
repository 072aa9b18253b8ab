/*
 * Code-behind for the calories/kilojoules calculator page. It highlights the chosen conversion
 * direction and focuses the input entry when the page appears. The highlight comes from
 * CalculatorPageModel when the binding context arrives, and again whenever a direction label is
 * tapped. Focus is skipped while the page is disappearing or when the model says a purchase prompt
 * will show. On the first appearance in the process, focus waits one second.
 */
using System;
using System.Threading.Tasks;
using CalKj.Core.Extensions;
using CalKj.Core.Models;
using CalKj.Core.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class CalculatorPage : BasePage
    {
        /// <summary>
        /// Set in OnDisappearing and cleared in OnAppearing; the delayed focus callback reads it so
        /// it won't focus a page the user has left.
        /// </summary>
        bool isDisappearing;
        /// <summary>
        /// Static, so only the first CalculatorPage appearance in the process gets the delayed
        /// focus; every later one, even on a new instance, focuses at once.
        /// </summary>
        static bool _firstLoad = true;

        public CalculatorPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewmodel = PageModelAs<CalculatorPageModel>();
            
            SetConversionDirectionUI(viewmodel.ConversionDirection);
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                this.isDisappearing = false;
                
                if (_firstLoad)
                {
                    _firstLoad = false;
                    // The continuation runs after the delay and may not be on the main thread, so
                    // focusing is sent to the main thread; the surrounding try does not catch
                    // exceptions thrown inside it.
                    Task.Delay(1000).ContinueWith((t) =>
                    {
                        if (this.isDisappearing || this.PageModelAs<CalculatorPageModel>().WillPromptPurchasePlusAd)
                        {
                            return;
                        }

                        Device.BeginInvokeOnMainThread(() => { InputValueEntry.Focus(); });
                    });
                }
                else
                {
                    // Later appearances run the same checks without the delay.
                    if (this.isDisappearing || this.PageModelAs<CalculatorPageModel>().WillPromptPurchasePlusAd)
                    {
                        return;
                    }

                    Device.BeginInvokeOnMainThread(() => { InputValueEntry.Focus(); });
                }

                
            }
            catch (System.Exception ex)
            {
                Logging.Log(ex);
            }
            
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                this.isDisappearing = true;
            }
            catch (System.Exception ex)
            {
                Logging.Log(ex);
            }
        }

        /// <summary>
        /// Only the calories label is compared, so any other sender selects kilojoules-to-calories.
        /// This handler changes only label colours; it does not set the model's direction.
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
        /// The selected label gets a PrimaryBlue background and PrimaryWhite text, and the other
        /// label gets the reverse.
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
