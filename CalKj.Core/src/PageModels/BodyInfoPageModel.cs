/*
 * Fills a body-information page with text for daily energy burn, BMI, weight category, ideal
 * weight range and five heart-rate figures. Each figure is a bindable string property that raises
 * a change notice only when its text differs. InitAsync runs CalculateData, and ReverseInitAsync
 * runs it again when the purchase page reports a purchase. CalculateData ends in one of three
 * states: prompt text when Plus is not purchased, unknown text when the body-info service returns
 * null, or values formatted from that service's result. Errors are logged and swallowed, so the
 * page keeps whatever values it last held.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.PageModels.Parameters;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts.Calculators;
using CalKj.Core.Services.Contracts.Data;
using FreshMvvm;
using Xamarin.Forms;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("Body information")]
    public class BodyInfoPageModel : BasePageModel
    {
        /// <summary>
        /// Supplies the current user's profile, which CalculateData passes unchanged to the
        /// body-info service.
        /// </summary>
        private readonly IProfileRepository _profileRepo;
        /// <summary>
        /// Turns a profile into the body-information result; a null result makes the page show the
        /// check-profile text instead of figures.
        /// </summary>
        private readonly IBodyInfoService _bodyInfoService;
        /// <summary>
        /// Created on the first read of PurchasePlusCommand and reused after that.
        /// </summary>
        private ICommand _purchasePlusCommand;
        private string _energyBurnedValue;
        private string _bmiValue;
        private string _weightCategoryValue;
        private string _idealWeightRangeValue;
        private string _heartRateMaxValue;
        private string _heartRateAnaerobicValue;
        private string _heartRateIntervalTrainingValue;
        private string _heartRateAerobicValue;
        private string _heartRateWeightLossValue;
        private string _purchasePlusPromptText;
        private bool _showPurchasePlus;

        public BodyInfoPageModel(IProfileRepository profileRepo, IBodyInfoService bodyInfoService)
        {
            _profileRepo = profileRepo;
            _bodyInfoService = bodyInfoService;
        }

        public string EnergyBurnedValue
        {
            get => _energyBurnedValue;
            // The ordinal comparison skips the notice when the same text is assigned again, so
            // repeated CalculateData runs cause no extra UI updates; every string property below
            // follows this pattern.
            set { if (string.Equals(_energyBurnedValue, value, StringComparison.Ordinal)) return; _energyBurnedValue = value; RaisePropertyChanged(); }
        }

        public string BmiValue
        {
            get => _bmiValue;
            set { if (string.Equals(_bmiValue, value, StringComparison.Ordinal)) return; _bmiValue = value; RaisePropertyChanged(); }
        }

        public string WeightCategoryValue
        {
            get => _weightCategoryValue;
            set { if (string.Equals(_weightCategoryValue, value, StringComparison.Ordinal)) return; _weightCategoryValue = value; RaisePropertyChanged(); }
        }

        public string IdealWeightRangeValue
        {
            get => _idealWeightRangeValue;
            set { if (string.Equals(_idealWeightRangeValue, value, StringComparison.Ordinal)) return; _idealWeightRangeValue = value; RaisePropertyChanged(); }
        }

        public string HeartRateMaxValue
        {
            get => _heartRateMaxValue;
            set { if (string.Equals(_heartRateMaxValue, value, StringComparison.Ordinal)) return; _heartRateMaxValue = value; RaisePropertyChanged(); }
        }

        public string HeartRateAnaerobicValue
        {
            get => _heartRateAnaerobicValue;
            set { if (string.Equals(_heartRateAnaerobicValue, value, StringComparison.Ordinal)) return; _heartRateAnaerobicValue = value; RaisePropertyChanged(); }
        }

        public string HeartRateIntervalTrainingValue
        {
            get => _heartRateIntervalTrainingValue;
            set { if (string.Equals(_heartRateIntervalTrainingValue, value, StringComparison.Ordinal)) return; _heartRateIntervalTrainingValue = value; RaisePropertyChanged(); }
        }

        public string HeartRateAerobicValue
        {
            get => _heartRateAerobicValue;
            set { if (string.Equals(_heartRateAerobicValue, value, StringComparison.Ordinal)) return; _heartRateAerobicValue = value; RaisePropertyChanged(); }
        }

        public string HeartRateWeightLossValue
        {
            get => _heartRateWeightLossValue;
            set { if (string.Equals(_heartRateWeightLossValue, value, StringComparison.Ordinal)) return; _heartRateWeightLossValue = value; RaisePropertyChanged(); }
        }

        public string PurchasePlusPromptText
        {
            get => _purchasePlusPromptText;
            set { if (string.Equals(_purchasePlusPromptText, value, StringComparison.Ordinal)) return; _purchasePlusPromptText = value; RaisePropertyChanged(); }
        }

        public bool ShowPurchasePlus
        {
            get => _showPurchasePlus;
            set { if (_showPurchasePlus == value) return; _showPurchasePlus = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Builds a single Command on first access that pushes the purchase advertising page;
        /// ReverseInitAsync handles a PurchasePlusParameters result that comes back to this page.
        /// </summary>
        public ICommand PurchasePlusCommand => _purchasePlusCommand ?? (_purchasePlusCommand = new Command(async () =>
        {
            await CoreMethods.PushPageModel<PurchasePlusAdvertisingPageModel>(true);
        }));

        /// <summary>
        /// Base initialisation runs first, then the values are calculated; an exception from either
        /// step is logged and not rethrown, so the returned task completes normally.
        /// </summary>
        public override async Task InitAsync(object initData)
        {
            try
            {
                await base.InitAsync(initData);

                await CalculateData();
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
            }
        }

        public override async Task ReverseInitAsync(object returnedData)
        {
            try
            {
                await base.ReverseInitAsync(returnedData);

                // Recalculates only when the returned data is a PurchasePlusParameters whose
                // PurchasedPlus flag is set; null, any other type or a declined purchase leaves
                // the displayed values unchanged.
                if (returnedData != null && returnedData is PurchasePlusParameters &&
                    (returnedData as PurchasePlusParameters).PurchasedPlus)
                    await CalculateData();
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
            }
        }

        /// <summary>
        /// Reads the purchase flag from Settings on every run instead of caching it, so a run after
        /// a purchase sees the new state.
        /// </summary>
        private async Task CalculateData()
        {
            try
            {
                // For example, when HasPurchasedPlus is false the prompt becomes visible, the four
                // main values get the longer prompt text and the five heart-rate values get the
                // short one.
                ShowPurchasePlus = !Settings.HasPurchasedPlus;

                // Returns before the repository or the service is called, so without Plus no
                // profile is read and no calculation is made.
                if (!Settings.HasPurchasedPlus)
                {
                    PurchasePlusPromptText = AppText.PurchasePlusBodyInfoPrompt;
                    EnergyBurnedValue = AppText.PlusPromptBodyInfoText;
                    BmiValue = AppText.PlusPromptBodyInfoText;
                    WeightCategoryValue = AppText.PlusPromptBodyInfoText;
                    IdealWeightRangeValue = AppText.PlusPromptBodyInfoText;
                    HeartRateMaxValue = AppText.PlusPromptBodyInfoShortText;
                    HeartRateAnaerobicValue = AppText.PlusPromptBodyInfoShortText;
                    HeartRateIntervalTrainingValue = AppText.PlusPromptBodyInfoShortText;
                    HeartRateAerobicValue = AppText.PlusPromptBodyInfoShortText;
                    HeartRateWeightLossValue = AppText.PlusPromptBodyInfoShortText;
                    return;
                }

                // The profile goes to the service without a null check; the service's null result
                // is handled below.
                var profile = await _profileRepo.GetCurrentUserProfile();

                var bodyInfo = await _bodyInfoService.CalculateBodyInformation(profile);

                // With no result, the four main fields get the check-profile message and the
                // heart-rate fields get the shorter unknown text.
                if (bodyInfo == null)
                {
                    EnergyBurnedValue = AppText.UnknownCheckProfile;
                    BmiValue = AppText.UnknownCheckProfile;
                    WeightCategoryValue = AppText.UnknownCheckProfile;
                    IdealWeightRangeValue = AppText.UnknownCheckProfile;
                    HeartRateMaxValue = AppText.Unknown;
                    HeartRateAnaerobicValue = AppText.Unknown;
                    HeartRateIntervalTrainingValue = AppText.Unknown;
                    HeartRateAerobicValue = AppText.Unknown;
                    HeartRateWeightLossValue = AppText.Unknown;
                    return;
                }

                EnergyBurnedValue = bodyInfo.DailyBurnText;
                BmiValue = bodyInfo.BmiText;
                WeightCategoryValue = bodyInfo.WeightCategoryText;
                IdealWeightRangeValue = bodyInfo.IdealWeightRangeText;
                // Max is a single figure, while each zone below fills its min and max into the
                // "{0} - {1}" pattern, so a zone of 114 and 133 reads "114 - 133".
                HeartRateMaxValue = bodyInfo.HeartRates.Max.ToString();
                HeartRateAnaerobicValue = "{0} - {1}".FormatWith(bodyInfo.HeartRates.AnaerobicMin, bodyInfo.HeartRates.AnaerobicMax);
                HeartRateIntervalTrainingValue = "{0} - {1}".FormatWith(bodyInfo.HeartRates.IntervalTrainingMin, bodyInfo.HeartRates.IntervalTrainingMax);
                HeartRateAerobicValue = "{0} - {1}".FormatWith(bodyInfo.HeartRates.AerobicMin, bodyInfo.HeartRates.AerobicMax);
                HeartRateWeightLossValue = "{0} - {1}".FormatWith(bodyInfo.HeartRates.WeightLossMin, bodyInfo.HeartRates.WeightLossMax);
            }
            catch (Exception ex)
            {
                // Properties set before a failure keep their new values, so an exception partway
                // through can leave the page showing a mix of old and new text.
                Logging.LogError(ex);
            }
        }
    }
}
