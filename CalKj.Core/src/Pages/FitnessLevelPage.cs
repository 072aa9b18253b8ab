/*
 * Code-behind for the fitness-level choice page. It shows three images and swaps each to its
 * "selected" file when it matches the current level. The level comes from FitnessLevelPageModel
 * when the binding context changes, and from taps on an image afterwards. Both paths log
 * exceptions instead of letting them propagate.
 */
using System;
using CalKj.Core.Models;
using CalKj.Core.Pages;
using CalKj.Core.PageModels;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class FitnessLevelPage : BasePage
    {
        
        public FitnessLevelPage()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// The model cast sits inside the try, so a wrong model type or a null PageModel is logged
        /// and the images keep their XAML sources.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            try
            {
                base.OnBindingContextChanged();
                var viewmodel = PageModelAs<FitnessLevelPageModel>();
                
                SetImages(viewmodel.FitnessLevel);
            }
            catch (Exception ex)
            {
                Logging.Log(ex);
            }
        }

        /// <summary>
        /// A tap from any element other than the three images changes nothing.
        /// </summary>
        void FitnessLevel_Tapped(object sender, EventArgs e)
        {
            try
            {
                if(sender == this.belowAverageImage)
                {
                    SetImages(FitnessLevel.BelowAverage);
                }
                else if(sender == this.averageImage)
                {
                    SetImages(FitnessLevel.Average);
                }
                else if(sender == this.aboveAverageImage)
                {
                    SetImages(FitnessLevel.AboveAverage);
                }
            }
            catch (Exception ex)
            {
                Logging.Log(ex);
            }
        }

        /// <summary>
        /// Each image picks its selected file only when the level matches. A null level leaves all
        /// three unselected, and Average, for example, selects only the middle image.
        /// </summary>
        void SetImages(FitnessLevel? fitnessLevel)
        {
            var lowFitnessIcon = fitnessLevel == FitnessLevel.BelowAverage ? "lowfitnessselected.png" : "lowfitness.png";
            var mediumFitnessIcon = fitnessLevel == FitnessLevel.Average ? "mediumfitnessselected.png" : "mediumfitness.png";
            var highFitnessIcon = fitnessLevel == FitnessLevel.AboveAverage ? "highfitnessselected.png" : "highfitness.png";

            this.belowAverageImage.Source = ImageSource.FromFile(lowFitnessIcon);
            this.averageImage.Source = ImageSource.FromFile(mediumFitnessIcon);
            this.aboveAverageImage.Source = ImageSource.FromFile(highFitnessIcon);
        }
    }
}
