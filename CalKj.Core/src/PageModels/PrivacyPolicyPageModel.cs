/*
 * Loads the privacy policy text from a resource embedded in the assembly when the page model is
 * initialised; a failure is logged and leaves the text empty.
 */
using System;
using System.Threading.Tasks;
using CalKj.Core.Attributes;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Utilities;

namespace CalKj.Core.PageModels
{
  [AnalyticsViewName("Privacy policy")]

  public class PrivacyPolicyPageModel : BasePageModel
  {
    string _privacyPolicyText;
    public string PrivacyPolicyText { get => _privacyPolicyText;
      set
      {
        if (string.Equals(_privacyPolicyText, value))
          return;

        _privacyPolicyText = value;
        RaisePropertyChanged();
      }
    }

    public override async Task InitAsync(object initData)
    {
      try
      {
        await base.InitAsync(initData);
        // The resource is looked up by its full manifest name, so renaming or moving the file
        // requires changing this string.
        PrivacyPolicyText = GeneralUtils.ReadAllTextFromEmbeddedResource("CalKj.Data.PrivacyPolicy.txt");
      }
      catch (Exception ex)
      {
        Logging.LogError(ex);
      }
    }
  }
}
