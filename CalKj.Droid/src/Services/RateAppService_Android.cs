/*
 * Opens the app's store page and shows the rate-this-app prompt on Android. It builds on the
 * shared rate-app base class, which provides the prompt texts, the app id and the saving of the
 * user's choice. The prompt is built on the UI thread, and its three buttons complete a
 * TaskCompletionSource, so ShowPromptRateDialog finishes only after the user answers or cancels.
 * Choosing to rate calls RateApp, which runs the base logic before launching the store.
 */
using Android.App;
using Android.Content;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Implementations;
using System;
using System.Threading.Tasks;

namespace CalKj.Droid.Services
{
    public class RateAppService_Android : BaseRateAppService, IRateAppService
    {
        private Context _context;

        public RateAppService_Android(
            Context context,
            string appId,
            string appName,
            string appVersion,
            bool promptForEachNewVersion = false)
            : base(appId, appName, appVersion, promptForEachNewVersion)
        {
            _context = context;
        }

        public override async Task RateApp()
        {
            // The base logic runs before the store page opens.
            await base.RateApp();
            var uri = Android.Net.Uri.Parse("market://details?id=" + AppId);
            var intent = new Intent(Intent.ActionView, uri);
            // The NewTask flag lets the store activity start even when the stored context is not
            // an Activity.
            intent.SetFlags(ActivityFlags.NewTask);
            _context.StartActivity(intent);
        }

        public override async Task<PromptRateAppResult> ShowPromptRateDialog()
        {
            var taskCompletion = new TaskCompletionSource<PromptRateAppResult>();

            (_context as Activity).RunOnUiThread(() =>
            {
                try
                {
                    // The dialog is built inside RunOnUiThread because Android dialogs must be
                    // created and shown on the UI thread.
                    var dlgAlert = new AlertDialog.Builder(_context);
                    dlgAlert.SetTitle(TitleText);
                    dlgAlert.SetMessage(MessageText);
                    dlgAlert.SetIcon(Resource.Drawable.icon);
                    var alert = dlgAlert.Create();

                    // The positive, negative and neutral button slots hold don't-ask-again,
                    // remind-me-later and rate, in that order.
                    alert.SetButton(DontAskAgainText, async (s, e) =>
                    {
                        // The choice is saved before the awaiting caller resumes.
                        await SavePromptResult(PromptRateAppResult.DontAskAgain);
                        taskCompletion.SetResult(PromptRateAppResult.DontAskAgain);
                    });

                    alert.SetButton2(RemindMeLaterText, async (s, e) =>
                    {
                        await SavePromptResult(PromptRateAppResult.RemindMeLater);
                        taskCompletion.SetResult(PromptRateAppResult.RemindMeLater);
                    });

                    alert.SetButton3(RateAppText, async (s, e) =>
                    {
                        // No prompt result is saved here; the handler calls RateApp, which also
                        // runs the base RateApp.
                        await RateApp();
                        taskCompletion.SetResult(PromptRateAppResult.RateApp);
                    });

                    // Back or a tap outside the dialog answers nothing, so the caller need not wait.
                    alert.CancelEvent += (s, e) => taskCompletion.TrySetResult(PromptRateAppResult.NA);

                    alert.Show();
                }
                catch (Exception ex)
                {
                    // A failure while building the dialog reaches the caller as an exception from
                    // the awaited task.
                    taskCompletion.SetException(ex);
                }
            });

            // Resumes only after a button handler or the cancel handler has set the result.
            return await taskCompletion.Task;
        }

    }
}
