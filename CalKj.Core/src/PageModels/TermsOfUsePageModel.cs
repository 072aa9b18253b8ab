/*
 * Fills the terms of use text when the page model is initialised, inserting the current year into
 * the localised template; a failure is logged and leaves the text empty.
 */
using System;
using System.Threading.Tasks;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Utilities;

namespace CalKj.Core.PageModels
{
  [AnalyticsViewName("Terms")]
  public class TermsOfUsePageModel : BasePageModel
  {
    string _termsOfUseText;
    public string TermsOfUseText { get => _termsOfUseText;
      set
      {
        if (string.Equals(_termsOfUseText, value))
          return;

        _termsOfUseText = value;
        RaisePropertyChanged();
      }
    }

    public override async Task InitAsync(object initData)
    {
      try
      {
        await base.InitAsync(initData);
        // The year comes from the app's date utility, so the text shows that year, not a fixed
        // one.
        TermsOfUseText = AppText.TermsOfUseText.FormatWith(DateUtils.CurrentDateTime().Year);
      }
      catch (Exception ex)
      {
        Logging.LogError(ex);
      }
    }
  }
}
