// Stand-in for AndroidHUD's AndHUD: toast, success and error HUDs, shown by the device as
// HUD toast|success|error "message".
using System;
using Android.Content;

namespace AndroidHUD
{
    public enum MaskType
    {
        Clear = 2,
        Black
    }

    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        public void ShowToast(Context context, string text, MaskType maskType = MaskType.Black, TimeSpan? timeout = null)
            => Show("toast", text);

        public void ShowSuccess(Context context, string status = null, MaskType maskType = MaskType.Black, TimeSpan? timeout = null)
            => Show("success", status);

        public void ShowError(Context context, string status = null, MaskType maskType = MaskType.Black, TimeSpan? timeout = null)
            => Show("error", status);

        /// <summary>
        /// Ignores context, mask type and timeout and draws nothing; AndroidHUD shows an overlay.
        /// </summary>
        static void Show(string kind, string text)
            => (AppContext.GetData("device.log") as Action<string> ?? Console.WriteLine)($"HUD {kind} \"{text}\"");
    }
}
