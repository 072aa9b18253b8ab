/*
 * Shares an email draft or a URL through Android's share chooser, using ACTION_SEND intents
 * started from the hosting activity. When no chooser title is given, both methods use a localized
 * one. They return true once the chooser starts, or log the error and return false.
 */
using Android.App;
using Android.Content;
using CalKj.Core;
using CalKj.Core.Extensions;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Resources;
using System.Threading.Tasks;
using System;

namespace CalKj.Droid.Services
{
    public class ShareService_Android : IShareService
    {
        private Context _context;

        public ShareService_Android(Context context)
        {
            _context = context;
        }

        public Task<bool> ShareToEmail(string to, string subject, string body, string chooserTitle = "")
        {
            try
            {
                // An empty title, which is the default, is replaced by the localized email chooser
                // title.
                if (chooserTitle.IsNullOrEmpty())
                    chooserTitle = AppText.DefaultEmailChooserTitle;

                // A context that is not an Activity gives null here, so StartActivity throws and
                // the method returns false.
                var activity = _context as Activity;
                var uri = Android.Net.Uri.Parse("mailto:" + to);
                var intent = new Intent(Intent.ActionSend, uri);
                // The message/rfc822 type narrows the chooser to apps that handle email.
                intent.SetType("message/rfc822");
                // The recipient goes into ExtraEmail as a one-element array, as well as into the
                // mailto URI.
                intent.PutExtra(Intent.ExtraEmail, new[] { to });
                intent.PutExtra(Intent.ExtraSubject, subject);
                intent.PutExtra(Intent.ExtraText, body);
                activity.StartActivity(Intent.CreateChooser(intent, chooserTitle));
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
                return Task.FromResult(false);
            }
        }

        public Task<bool> ShareUrl(Uri uri, string chooserTitle = "")
        {
            try
            {
                if (chooserTitle.IsNullOrEmpty())
                    chooserTitle = AppText.DefaultShareChooserTitle;

                var activity = _context as Activity;
                var intent = new Intent(Intent.ActionSend);
                intent.SetType("text/plain");
                // NewDocument opens the share target as a separate document task.
                intent.AddFlags(ActivityFlags.NewDocument);
                // Only the URL's text form is sent, as plain text.
                intent.PutExtra(Intent.ExtraText, uri.ToString());
                activity.StartActivity(Intent.CreateChooser(intent, chooserTitle));

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
                return Task.FromResult(false);
            }
        }
    }
}
