/*
 * Shows alerts, toasts and success or error HUDs on Android for the shared code. Alerts go through
 * the current Xamarin.Forms main page. Toasts and HUDs use AndHUD with the stored Context and are
 * queued onto the UI thread. The toast and HUD methods return a completed task as soon as the work
 * is queued, not when anything appears on screen.
 */
using Android.App;
using Android.Content;
using CalKj.Core;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using System;
using System.Threading.Tasks;
using AndroidHUD;
using Xamarin.Forms;

namespace CalKj.Droid.Services
{
    public class DialogService_Android : IDialogService
    {
        private Context _context;

        public DialogService_Android(Context context)
        {
            _context = context;
        }

        public async Task ShowAlert(string title, string message, string okText = "OK")
        {
            try
            {
                // The default "OK" label is replaced by the localized AppText.OK, and any other
                // label is shown as given.
                if (okText == "OK")
                    okText = AppText.OK;

                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, okText);
            }
            catch (Exception ex)
            {
                // Failures, such as no current main page, are logged and swallowed, so the
                // caller's await completes normally.
                Logging.Log(ex);
            }
        }

        public async Task<bool> ShowAlert(string title, string message, string okText, string cancelText)
        {
            try
            {
                // DisplayAlert yields true when the OK button is chosen and false for cancel.
                return await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, okText, cancelText);
            }
            catch (Exception ex)
            {
                Logging.Log(ex);
                // Unlike the one-button overload, this one logs errors and then rethrows them to
                // the caller.
                throw;
            }
        }

        public Task ShowToast(string message, int timeoutMs = 1000)
        {
            try
            {
                // The try covers only the queuing, so an exception raised later inside the lambda
                // on the UI thread is not caught here.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The toast stays on screen for timeoutMs milliseconds, which defaults to one
                    // second.
                    AndHUD.Shared.ShowToast(_context, message, MaskType.Clear, TimeSpan.FromMilliseconds(timeoutMs));
                });
            }
            catch (Exception ex)
            {
                Logging.Log(ex);
            }

            return Task.CompletedTask;
        }

        public Task ShowSuccessHUD(string message)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The success and error HUDs both use a fixed two-second display time.
                    AndHUD.Shared.ShowSuccess(
                        _context, 
                        message, 
                        MaskType.Clear, 
                        TimeSpan.FromSeconds(2));
                });
            }
            catch (Exception ex)
            {
                Logging.Log(ex);
            }

            return Task.CompletedTask;
        }

        public Task ShowErrorHUD(string message)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    AndHUD.Shared.ShowError(
                        _context,
                        message,
                        MaskType.Clear,
                        TimeSpan.FromSeconds(2));
                });
            }
            catch (Exception ex)
            {
                Logging.Log(ex);
            }

            return Task.CompletedTask;
        }
    }
}
