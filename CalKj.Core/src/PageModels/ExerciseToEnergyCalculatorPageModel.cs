/*
 * Drives a calculator page that turns a number of exercise units into energy, or energy into
 * exercise, in the chosen conversion direction. Initialisation loads the user's profile and
 * enabled exercises on a background task, calculates a result line for each exercise and then
 * publishes them as PageItems, with the favourite exercise moved to the top. Changing InputValue
 * or ConversionDirection starts Recalculate on a background task; it refreshes the stored energy
 * result, which the More Info and More Exercises pages receive, and rewrites each item's text. For
 * users without Plus it rotates an advert line every 15 seconds, counts how often the page
 * appears, and on some appearances opens the purchase page instead of the rate-app check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Models.Messages;
using CalKj.Core.PageModels.Parameters;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Calculators;
using CalKj.Core.Services.Contracts.Data;
using CalKj.Core.Utilities;
using FreshMvvm;
using TinyMessenger;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CalKj.Core.PageModels
{
  [AnalyticsViewName("Exercise to Energy Calculator")]
  public class ExerciseToEnergyCalculatorPageModel : BasePageModel
  {
    readonly IEnergyCalculationService _energyCalculationService;
    readonly IExerciseCalculationService _exerciseCalculationService;
    readonly IProfileRepository _profileRepo;
    readonly IExerciseRepository _exerciseRepo;
    readonly ITinyMessengerHub _messengerHub;
    readonly IKeyboardService _keyboardService;
    /// <summary>
    /// Kept so the Plus-purchased handler can unsubscribe itself after its first run.
    /// </summary>
    TinyMessageSubscriptionToken _purchasedPlusMessageToken;
    TinyMessageSubscriptionToken _updateConversionDirectionMessageToken;

    string _foodIcon;
    string _foodText;
    string _foodDescriptionText;
    bool _isTapForMoreVisible;

    string _exerciseIcon;
    string _exerciseText;
    string _exerciseDescriptionText;
    bool _isTapForMoreExerciseVisible;

    bool _willPromptPurchasePlusAd;
    bool _showBannerAds;
    string _plusAdText;

    ObservableCollection<ExerciseItem> _pageItems;

    public string FoodIcon { get => _foodIcon; set { if (string.Equals(_foodIcon, value)) return; _foodIcon = value; RaisePropertyChanged(); } }
    public string FoodText { get => _foodText; set { if (string.Equals(_foodText, value)) return; _foodText = value; RaisePropertyChanged(); } }
    public string FoodDescriptionText
    {
      get => _foodDescriptionText;
      set
      {
        if (string.Equals(_foodDescriptionText, value)) return;
        _foodDescriptionText = value;
        RaisePropertyChanged();
      }
    }
    public bool IsTapForMoreVisible { get => _isTapForMoreVisible;
      set
      {
        if (_isTapForMoreVisible == value) return;
        _isTapForMoreVisible = value;
        RaisePropertyChanged();
      }
    }

    public string ExerciseIcon { get => _exerciseIcon; set { if (string.Equals(_exerciseIcon, value)) return; _exerciseIcon = value; RaisePropertyChanged(); } }
    public string ExerciseText { get => _exerciseText; set { if (string.Equals(_exerciseText, value)) return; _exerciseText = value; RaisePropertyChanged(); } }
    public string ExerciseDescriptionText
    {
      get => _exerciseDescriptionText;
      set
      {
        if (string.Equals(_exerciseDescriptionText, value)) return;
        _exerciseDescriptionText = value;
        RaisePropertyChanged();
      }
    }
    public bool IsTapForMoreExerciseVisible
    {
      get => _isTapForMoreExerciseVisible;
      set
      {
        if (_isTapForMoreExerciseVisible == value) return;
        _isTapForMoreExerciseVisible = value;
        RaisePropertyChanged();
      }
    }

    public bool WillPromptPurchasePlusAd
    {
      get => _willPromptPurchasePlusAd;
      set
      {
        if (_willPromptPurchasePlusAd == value) return;
        _willPromptPurchasePlusAd = value;
        RaisePropertyChanged();
      }
    }


    public bool ShowBannerAds { get => _showBannerAds; set { if (_showBannerAds == value) return; _showBannerAds = value; RaisePropertyChanged(); } }
    public string PlusAdText { get => _plusAdText; set { if (string.Equals(_plusAdText, value)) return; _plusAdText = value; RaisePropertyChanged(); } }

    public ObservableCollection<ExerciseItem> PageItems { get => _pageItems; set { if (Equals(PageItems, value)) return; _pageItems = value; RaisePropertyChanged(); } }
    /// <summary>
    /// Only filled when Plus has not been purchased at construction, and only the advert methods
    /// read it.
    /// </summary>
    readonly string[] AdTextOptions;

    public ExerciseToEnergyCalculatorPageModel(IEnergyCalculationService energyCalculationService, IExerciseCalculationService exerciseCalculationService, IProfileRepository profileRepo, IExerciseRepository exerciseRepo, ITinyMessengerHub messengerHub, IKeyboardService keyboardService)
    {
      _energyCalculationService = energyCalculationService;
      _exerciseCalculationService = exerciseCalculationService;
      _profileRepo = profileRepo;
      _exerciseRepo = exerciseRepo;
      _messengerHub = messengerHub;
      _keyboardService = keyboardService;

      if (Settings.HasPurchasedPlus == false)
      {
        // The handler recalculates once Plus is bought and then removes its own subscription, so
        // it runs at most once.
        _purchasedPlusMessageToken = _messengerHub.Subscribe<PlusPurchasedMessage>(async (message) =>
        {
          await Recalculate();
          _messengerHub.Unsubscribe<PlusPurchasedMessage>(_purchasedPlusMessageToken);
        });

        AdTextOptions = new string[]
        {
          AppText.RotatingPlusAd01, AppText.RotatingPlusAd02, AppText.RotatingPlusAd03,
          AppText.RotatingPlusAd04, AppText.RotatingPlusAd05, AppText.RotatingPlusAd06,
          AppText.RotatingPlusAd07, AppText.RotatingPlusAd08, AppText.RotatingPlusAd09,
          AppText.RotatingPlusAd10
        };

      }
    }

    /// <summary>
    /// Filled by the background load in InitAsync and passed to every exercise calculation and to
    /// the pages pushed by the info commands.
    /// </summary>
    Models.Profile _profile;
    IList<ExerciseItem> _listOfExercises;
    /// <summary>
    /// Holds the last result from a valid input, and invalid input leaves it unchanged, so the info
    /// pages see the most recent valid conversion.
    /// </summary>
    EnergyConversionResult _energyConversionResult;

    string _inputValue;
    public string InputValue
    {
      get => _inputValue;
      set
      {
        if (string.Equals(_inputValue, value))
          return;

        _inputValue = value;
        base.RaisePropertyChanged();

        // Not awaited: the setter returns at once and the recalculation runs on a pool thread.
        Task.Run(async () => await Recalculate());
      }
    }

    ConversionDirection _conversionDirection;
    public ConversionDirection ConversionDirection
    {
      get => _conversionDirection;
      set
      {
        if (_conversionDirection == value)
          return;

        _conversionDirection = value;
        base.RaisePropertyChanged();

        Task.Run(async () => await Recalculate());
      }
    }

    ICommand _conversionDirectionChangedCommand;
    /// <summary>
    /// The command parameter string is converted to the enum, and the ConversionDirection setter
    /// then triggers the recalculation.
    /// </summary>
    public ICommand ConversionDirectionChanged =>
        _conversionDirectionChangedCommand ?? (_conversionDirectionChangedCommand = new Command<string>(arg => ConversionDirection = (ConversionDirection) EnumExtensions.GetEnumFromValue<ConversionDirection>(arg)));

    /*
     * Initialise the page viewmodel
     * The page will show the calculator with the energy units
     */
    public override async Task InitAsync(object initData)
    {
      try
      {
        await base.InitAsync(initData);

        //if we receive initData with a different conversion direction, we respect that
        if (initData is CalculatorParameters parameters)
        {
          // Set before the background load starts, so the items are first calculated in this
          // direction.
          ConversionDirection = parameters.ConversionDirection;
        }

        // Not awaited, so InitAsync returns before the profile and exercises are loaded and
        // PageItems stays null meanwhile.
        Task.Run(async () =>
        {
          using (new PerfTimerLogger("Load profile and exercise on calculator"))
          {
            _profile = await _profileRepo.GetCurrentUserProfile();
            _listOfExercises = await _exerciseRepo.GetEnabledExercises();
          }

          // Setting the input starts a recalculation while PageItems is still null, so it only
          // computes the energy result and returns; the loop below uses the same value 10.
          InputValue = "10";
          // The list is filled before it is shown, so a recalculation never meets it half built.
          var pageItems = new ObservableCollection<ExerciseItem>();

          foreach (var exercise in _listOfExercises)
          {
            exercise.ResultText = await _exerciseCalculationService.CalculateEnergyFromExercise(_profile, int.Parse(InputValue), exercise, ConversionDirection);
            pageItems.Add(exercise);
          }

          // A move to index 0 shifts the earlier items down by one, and the scan carries on after
          // i; if several names match, the last match ends up first.
          for (int i = 0; i < pageItems.Count; i++)
          {
            if (pageItems[i].Name == _profile.FavouriteExerciseName)
            {
              pageItems.Move(i, 0);
            }
          }

          PageItems = pageItems;
        }).RunForget();

        // The advert rotation starts without waiting for the items to load.
        if (Settings.HasPurchasedPlus == false)
        {
          RotatePlusAds();
        }
      }
      catch (Exception ex)
      {
        Logging.Log(ex);
      }
    }

    public override async Task ReverseInitAsync(object returnedData)
    {
      try
      {
        await base.ReverseInitAsync(returnedData);
        // Only a return from the purchase page reporting a completed purchase hides the banner and
        // recalculates.
        if (returnedData != null && returnedData is PurchasePlusParameters purchasePlus)
        {
          if (purchasePlus.PurchasedPlus)
          {
            ShowBannerAds = false;
            //Plus has been purchased. recalculate to show new items.
            await Recalculate();
          }
        }
      }
      catch (Exception ex)
      {
        Logging.Log(ex);
      }
    }

    protected override async void ViewIsAppearing(object sender, EventArgs e)
    {
      try
      {
        base.ViewIsAppearing(sender, e);

        // Re-evaluated on every appearance, so a purchase or a change to the ads setting takes
        // effect when the page is next shown.
        ShowBannerAds = (Settings.HasPurchasedPlus == false && Settings.AdsEnabled);

        // The rate-app dialog is checked only when no purchase advert was pushed, so one
        // appearance never shows both.
        if (await DisplayAdsIfConditionsMet() == false)
        {
          await FreshIOC.Container.Resolve<IRateAppService>().CheckAndDisplayRateDialog();
        }
      }
      catch (Exception ex)
      {
        Logging.Log(ex);
      }
    }

    /*
     * Recalculate the energy values based on the inputs.
     */
    async Task Recalculate()
    {
      bool valid = true;
      string resultText = "";
      int input;

      // Non-numbers and values of zero or below are rejected, for example "abc", "0" or "-3", and
      // each item then reads its description followed by " = " and the invalid text.
      if (!(int.TryParse(InputValue, out input) && input > 0))
      {
        IsTapForMoreVisible = false;
        IsTapForMoreExerciseVisible = false;
        resultText = AppText.InvalidValue;
        valid = false;
      }

      // Checked after the range test so that an empty input overrides the invalid text with an
      // empty one, leaving each item as its description followed by " = ".
      if (InputValue.IsNullOrEmpty())
      {
        IsTapForMoreVisible = false;
        IsTapForMoreExerciseVisible = false;
        resultText = string.Empty;
        valid = false;
      }

      // The energy result is computed before the check for PageItems, so it stays current even
      // before the list has loaded.
      if (valid) _energyConversionResult = await _energyCalculationService.Calculate(input, ConversionDirection);

      // Until the list is loaded there is nothing to recalculate; loading calculates each item.
      if (PageItems == null) return;

      foreach (var item in PageItems)
      {
        if (valid)
        {
          item.ResultText = await _exerciseCalculationService.CalculateEnergyFromExercise(_profile, input, item, ConversionDirection);
        }
        else
        {
          // Exercise items keep their own description and only the result part shows that the
          // input is unusable.
          item.ResultText = item.LocalisedDescription + " = " + resultText;
        }
      }
    }

    ICommand _showMoreInfo;
    public ICommand ShowMoreInfo => _showMoreInfo ?? (_showMoreInfo = new Command(async () =>
    {
      // Both info pages receive the profile and the last valid energy result together.
      await CoreMethods.PushPageModel<MoreInfoPageModel>(new MoreInfoParameters(_profile, _energyConversionResult));
    }));


    ICommand _showMoreExercises;
    public ICommand ShowMoreExercises => _showMoreExercises ?? (_showMoreExercises = new Command(async () =>
    {
      await CoreMethods.PushPageModel<MoreExercisesPageModel>(new MoreInfoParameters(_profile, _energyConversionResult));
    }));

    ICommand _purchasePlusCommand;
    public ICommand PurchasePlusCommand => _purchasePlusCommand ?? (_purchasePlusCommand = new Command(async (arg) =>
    {
      await CoreMethods.PushPageModel<PurchasePlusAdvertisingPageModel>(true);
    }));

    async Task<bool> DisplayAdsIfConditionsMet()
    {
      // The counter grows on every appearance, Plus users included, before the purchase check
      // returns.
      Settings.CalculatorDisplayCount++;
      var currentDisplayCount = Settings.CalculatorDisplayCount;

      //quick short-circuit for checks
      if (Settings.HasPurchasedPlus)
        return false;

      Logging.Log($"Display Count: {Settings.CalculatorDisplayCount}");

      // With a frequency of 5, for example, the purchase advert is pushed on displays 5, 10, 15
      // and so on.
      if (currentDisplayCount % Settings.CalculatorLoadDisplayAdFrequency == 0)
      {
        WillPromptPurchasePlusAd = true;
        await _keyboardService.ForceDismissKeyboard();
        // The keyboard is dismissed first so the pushed page is not covered by it.
        await CoreMethods.PushPageModel<PurchasePlusAdvertisingPageModel>(new ShowPurchasePlusAdParameters(true), true);
        return true;
      }

      return false;
    }

    void RotatePlusAds()
    {
      // Shows a line at once rather than waiting for the first timer tick.
      PlusAdText = GetRandomPlusAdText();

      Task.Run(() =>
      {
        // The callback sets a new line first and then checks the purchase, so after buying Plus
        // one more line is shown before the timer stops by returning false.
        Device.StartTimer(TimeSpan.FromSeconds(15), () =>
        {
          PlusAdText = GetRandomPlusAdText();
          if (Settings.HasPurchasedPlus)
          {
            Logging.Log("Stopping plus ads rotation");
            return false;
          }
          return true;
        });
      }).RunForget();
    }



    string GetRandomPlusAdText()
    {
      var adText = AppText.RotatingPlusAd01;

      try
      {
        // A new generator seeded from the clock picks an index from 0 up to one less than the
        // number of advert lines.
        var randomIndex = new System.Random((int)System.DateTime.Now.Ticks).Next(0, AdTextOptions.Length);
        adText = AdTextOptions[randomIndex];

        //ensure we don't get repeated text
        if (PlusAdText == adText)
        {
          // Repeats the draw until the line differs from the one on screen, so consecutive lines
          // never match.
          adText = GetRandomPlusAdText();
        }
      }
      catch (Exception ex)
      {
        // On any failure the first advert line is returned.
        Logging.Log(ex);
      }

      return adText;
    }
  }
}
