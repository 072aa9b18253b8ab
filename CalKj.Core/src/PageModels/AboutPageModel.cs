using System;
using System.Threading.Tasks;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Utilities;

namespace CalKj.Core.PageModels
{
  [AnalyticsViewName("About")]
  public class AboutPageModel : BasePageModel
  {
    readonly IAppService _appService;
    string _versionNameText;
    string _versionInfoText;
    string _creditsText;
    string _copyrightText;

    /// <summary>
    /// The app service arrives through the constructor, so it must be registered wherever page
    /// models are resolved.
    /// </summary>
    public AboutPageModel(IAppService appService)
    {
      _appService = appService;
    }

    public string VersionNameText { get => _versionNameText;
      set
      {
        if (string.Equals(_versionNameText, value))
          return;

        _versionNameText = value;
        RaisePropertyChanged();
      }
    }

    public string VersionInfoText { get => _versionInfoText;
      set
      {
        if (string.Equals(_versionInfoText, value))
          return;

        _versionInfoText = value;
        RaisePropertyChanged();
      }
    }

    public string CreditsText { get => _creditsText;
      set
      {
        if (string.Equals(_creditsText, value))
          return;

        _creditsText = value;
        RaisePropertyChanged();
      }
    }

    public string CopyrightText { get => _copyrightText;
      set
      {
        if (string.Equals(_copyrightText, value))
          return;

        _copyrightText = value;
        RaisePropertyChanged();
      }
    }
    public override async Task InitAsync(object initData)
    {
      try
      {
        await base.InitAsync(initData);

        // The name shown is always the free edition's name, whatever has been purchased.
        VersionNameText = AppText.AppNameFree;

        var version = await _appService.GetShortAppVersion();
        var versionBuildNumber = await _appService.GetAppVersion();
        // For example, a short version of 1.2 and a build number of 34 give "1.2 (build 34)",
        // which is then placed into the localised version template.
        var fullVersionString = version + " (build " + versionBuildNumber + ")";

        VersionInfoText = AppText.AppVersionText.FormatWith(fullVersionString);
        CopyrightText = AppText.CopyrightText.FormatWith(DateUtils.CurrentDateTime().Year);
        CreditsText = AppText.Credits;
      }
      catch (Exception ex)
      {
        // The texts are set in order, so a failure leaves the ones after the failing step unset
        // and the page shows them empty.
        Logging.LogError(ex);
      }
    }
  }
}
