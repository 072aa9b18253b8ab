/*
 * Opens an email to support from the contact command, with a subject naming the app and a body
 * filled with the app version and basic device details. The version comes asynchronously from the
 * app service and the device details from Xamarin.Essentials; the sharing service then sends the
 * composed message, and any failure is logged.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalKj.Core.PageModels
{
  [AnalyticsViewName("Support")]
  public class SupportPageModel : BasePageModel
  {
    readonly IAppService _appService;
    readonly IShareService _shareService;

    public SupportPageModel(IAppService appService, IShareService shareService)
    {
      _appService = appService;
      _shareService = shareService;
    }

    ICommand _contactUsTapped;
    /// <summary>
    /// The command parameter is ignored; every tap runs the same email composition.
    /// </summary>
    public ICommand ContactUsTapped => _contactUsTapped ??
      (_contactUsTapped = new Command<object>(async (arg) => await ContactUs_Tapped()));

    async Task ContactUs_Tapped()
    {
      try
      {
        //eg. 
        //[{AppName} Support]
        var subject = AppText.SupportRequestSubject.FormatWith(GeneralUtils.GetAppName());

        //iPhone X Series,Unknown
        //Apple iPhone9,3
        var deviceInfoText = string.Format("{0}, {1}\n {2} {3}", DeviceInfo.DeviceType, DeviceInfo.Platform, DeviceInfo.Manufacturer, DeviceInfo.Model);

        //eg. 
        //App version #.##
        var appVersionText = GeneralUtils.GetAppName() + " " + AppText.AppVersionText.FormatWith(await _appService.GetFormattedAppVersion());

        //compose the message with device information, app version
        var body = AppText.SupportRequestBody.FormatWith(appVersionText, deviceInfoText);

        // The address is fixed here, and only the subject and body vary with the app and device.
        await _shareService.ShareToEmail("info@support.example", subject, body);
      }
      catch (Exception ex)
      {
        Logging.LogError(ex);
      }
    }
  }
}
