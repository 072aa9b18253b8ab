/*
 * Code-behind for the gender choice page. It shows male and female images and highlights whichever
 * matches the GenderPageModel value or the last tapped image.
 */
using System;
using CalKj.Core.Models;
using CalKj.Core.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class GenderPage : BasePage
    {
        public GenderPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewmodel = PageModelAs<GenderPageModel>();
            
            SetImages(viewmodel.Gender);
        }

        /// <summary>
        /// Any sender other than the male image counts as a female tap.
        /// </summary>
        void Gender_Tapped(object sender, EventArgs e)
        {
            if(sender == this.maleImage)
            {
                SetImages(Gender.Male);
            }
            else
            {
                SetImages(Gender.Female);
            }
        }

        /// <summary>
        /// Both images are reset before highlighting, so a null gender shows neither as selected
        /// and switching never leaves both highlighted.
        /// </summary>
        void SetImages(Gender? gender)
        {
            this.maleImage.Source = ImageSource.FromFile("male.png");
            this.femaleImage.Source = ImageSource.FromFile("female.png");

            if(gender == Gender.Male)
            {
                this.maleImage.Source = ImageSource.FromFile("maleselected.png");
            }

            if(gender == Gender.Female)
            {
                this.femaleImage.Source = ImageSource.FromFile("femaleselected.png");
            }
        }
    }
}
