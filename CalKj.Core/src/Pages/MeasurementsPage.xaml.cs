/*
 * Code-behind for the measurements page, which colours two metric/imperial label pairs, one for
 * weight and one for height, to show the chosen unit. When the page model is bound, each pair is
 * painted from its WeightUoM or HeightUoM. A tap then repaints only the tapped pair. The tap
 * handlers change colours only and set no page-model value.
 */
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    public partial class MeasurementsPage : BasePage
    {
        public MeasurementsPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetUomUI(PageModelAs<MeasurementsPageModel>().WeightUoM, WeightUoMLabelMetric, WeightUoMLabelImperial);
            SetUomUI(PageModelAs<MeasurementsPageModel>().HeightUoM, HeightUoMLabelMetric, HeightUoMLabelImperial);
        }

        void HeightUoM_Tapped(object sender, System.EventArgs e)
        {
            Logging.Log($"HeightUoM_Tapped: {sender}", LogLevel.Debug);

            // Any sender other than the metric label selects Imperial.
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
        /// A null unit is shown as Metric. The chosen label gets a PrimaryBlue background with
        /// PrimaryWhite text, and the other label gets the reverse. Both keys must exist in the
        /// application resources as Color values, or the lookup or cast throws.
        /// </summary>
        void SetUomUI(UnitOfMeasurement? uom, Label metricControl, Label imperialControl)
        {
            if(!uom.HasValue)
                uom = UnitOfMeasurement.Metric;

            if (uom == UnitOfMeasurement.Metric)
            {
                metricControl.BackgroundColor = ((Color)Application.Current.Resources["PrimaryBlue"]);
                imperialControl.BackgroundColor = ((Color)Application.Current.Resources["PrimaryWhite"]);
                metricControl.TextColor = ((Color)Application.Current.Resources["PrimaryWhite"]);
                imperialControl.TextColor = ((Color)Application.Current.Resources["PrimaryBlue"]);
            }
            else
            {
                metricControl.BackgroundColor = ((Color)Application.Current.Resources["PrimaryWhite"]);
                imperialControl.BackgroundColor = ((Color)Application.Current.Resources["PrimaryBlue"]);
                metricControl.TextColor = ((Color)Application.Current.Resources["PrimaryBlue"]);
                imperialControl.TextColor = ((Color)Application.Current.Resources["PrimaryWhite"]);
            }
        }
    }
}
