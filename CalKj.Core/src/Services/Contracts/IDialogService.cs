/*
 * Asynchronous user messages: the four-argument ShowAlert returns a bool, unlike the overload
 * whose button text defaults to OK, and toasts default to 1000 ms.
 */
using System.Threading.Tasks;

namespace CalKj.Core.Services.Contracts
{
    /// <summary>
    /// Shows alerts and toasts
    /// </summary>
    public interface IDialogService
    {
        Task ShowAlert(string title, string message, string okText = "OK");
        Task<bool> ShowAlert(string title, string message, string okText, string cancelText);
        Task ShowToast(string message, int timeoutMs = 1000);
        Task ShowSuccessHUD(string message);
        Task ShowErrorHUD(string message);
    }
}
