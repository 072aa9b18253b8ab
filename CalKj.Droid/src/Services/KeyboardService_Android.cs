/*
 * Hides the soft keyboard for whichever view has focus in the hosting activity. The work runs on
 * the UI thread, and the returned task completes only after it has run, or at once if scheduling
 * it fails, so callers can await the dismissal.
 */
using Android.Content;
using Android.Views.InputMethods;
using CalKj.Core;
using CalKj.Core.Services.Contracts;
using System;
using System.Threading.Tasks;
using Activity = Android.App.Activity;

namespace CalKj.Droid.Services
{
    public class KeyboardService_Android : IKeyboardService
    {
        /// <summary>
        /// This is expected to be an Activity, and the cast below gives null otherwise.
        /// </summary>
        private readonly Context _context;

        public KeyboardService_Android(Context context)
        {
            _context = context;
        }

        public Task ForceDismissKeyboard()
        {
            var tcs = new TaskCompletionSource<int>();

            try
            {
                // If the context is not an Activity, the call on the null reference below throws,
                // and the catch completes the task so the caller does not hang.
                var activity = _context as Activity;

                activity.RunOnUiThread(() =>
                {
                    var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                    var view = activity?.Window?.CurrentFocus;

                    // With no focused view there is nothing to hide, but the task is still
                    // completed.
                    if (view != null)
                    {
                        inputMethodManager?.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
                    }

                    // The integer result has no meaning, because the task only signals completion.
                    tcs.SetResult(0);
                });
            }
            catch (Exception ex)
            {
                Logging.Log(ex, LogLevel.Error, false);
                tcs.SetResult(0);
            }

            return tcs.Task;
        }
    }
}
