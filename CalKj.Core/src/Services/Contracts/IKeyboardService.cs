/*
 * Asynchronously forces the on-screen keyboard to close, taking no arguments.
 */
using System.Threading.Tasks;

namespace CalKj.Core.Services.Contracts
{
    public interface IKeyboardService
    {
        Task ForceDismissKeyboard();
    }
}
