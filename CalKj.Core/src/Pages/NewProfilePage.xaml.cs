/*
 * Code-behind for the new-profile form, which mirrors the user's choices in how its controls look.
 * The selected gender image switches to its "selected" file. In each unit pair, the chosen unit's
 * label turns PrimaryBlue and the other turns gray. The height and weight entries show black text
 * while focused. The starting looks come from the page model's Gender, WeightUoM and HeightUoM
 * once it is bound, and the tap handlers then update only the visuals. The date-of-birth button
 * opens the date picker.
 */
using System;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.PageModels;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Pickers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CalKj.Core.Pages
{
    public partial class NewProfilePage : BasePage
    {
        public NewProfilePage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetImages(PageModelAs<NewProfilePageModel>().Gender);
            SetUomUI(PageModelAs<NewProfilePageModel>().WeightUoM, WeightUoMLabelMetric, WeightUoMLabelImperial);
            SetUomUI(PageModelAs<NewProfilePageModel>().HeightUoM, HeightUoMLabelMetric, HeightUoMLabelImperial);
        }

        private void Gender_Tapped(object sender, EventArgs e)
        {
            // Any sender other than maleImage counts as a Female tap.
            if(sender == maleImage)
                SetImages(Gender.Male);
            else
                SetImages(Gender.Female);
        }

        /// <summary>
        /// Both images are first reset to their unselected files, so at most one appears selected;
        /// a null gender leaves both unselected.
        /// </summary>
        private void SetImages(Gender? gender)
        {
            maleImage.Source = ImageSource.FromFile("male.png");
            femaleImage.Source = ImageSource.FromFile("female.png");

            if(gender == Gender.Male)
                maleImage.Source = ImageSource.FromFile("maleselected.png");

            if(gender == Gender.Female)
                femaleImage.Source = ImageSource.FromFile("femaleselected.png");
        }

        void HeightUoM_Tapped(object sender, System.EventArgs e)
        {
            Logging.Log($"HeightUoM_Tapped: {sender}", LogLevel.Debug);

            if(sender == HeightUoMLabelMetric)
                SetUomUI(UnitOfMeasurement.Metric, HeightUoMLabelMetric, HeightUoMLabelImperial);
            else
                SetUomUI(UnitOfMeasurement.Imperial, HeightUoMLabelMetric, HeightUoMLabelImperial);
        }

        void WeightUoM_Tapped(object sender, System.EventArgs e)
        {
            Logging.Log($"WeightUoM_Tapped: {sender}", LogLevel.Debug);

            if(sender == WeightUoMLabelMetric)
                SetUomUI(UnitOfMeasurement.Metric, WeightUoMLabelMetric, WeightUoMLabelImperial);
            else
                SetUomUI(UnitOfMeasurement.Imperial, WeightUoMLabelMetric, WeightUoMLabelImperial);
        }

        /// <summary>
        /// Only text colours change here, unlike the measurements page: the chosen label turns
        /// PrimaryBlue, the other turns gray, and a null unit is treated as Metric.
        /// </summary>
        void SetUomUI(UnitOfMeasurement? uom, Label metricControl, Label imperialControl)
        {
            if(!uom.HasValue)
                uom = UnitOfMeasurement.Metric;

            if (uom == UnitOfMeasurement.Metric)
            {
                metricControl.TextColor = ((Color)Application.Current.Resources["PrimaryBlue"]);
                imperialControl.TextColor = Color.Gray;
            }
            else
            {
                imperialControl.TextColor = ((Color)Application.Current.Resources["PrimaryBlue"]);
                metricControl.TextColor = Color.Gray;
            }
        }

        /// <summary>
        /// Only sets the picker open; nothing in this file reads the selected date.
        /// </summary>
        void dobPicker_Clicked(object sender, EventArgs e)
        {
            datepicker.IsOpen = true;
        }

        /// <summary>
        /// The entry text is gray while not focused and black while being edited, paired with the
        /// Focused handler below.
        /// </summary>
        void HeightEntry_Unfocused(object sender, FocusEventArgs e)
        {
            HeightEntry.TextColor = Color.Gray;
        }

        void HeightEntry_Focused(object sender, FocusEventArgs e)
        {
            HeightEntry.TextColor = Color.Black;
        }

        void WeightEntry_Unfocused(object sender, FocusEventArgs e)
        {
            WeightEntry.TextColor = Color.Gray;
        }

        void WeightEntry_Focused(object sender, FocusEventArgs e)
        {
            WeightEntry.TextColor = Color.Black;
        }
    }
}
