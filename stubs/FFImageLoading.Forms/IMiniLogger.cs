// Stand-in for FFImageLoading.Helpers.IMiniLogger: the logger interface the app implements.
using System;

namespace FFImageLoading.Helpers
{
    public interface IMiniLogger
    {
        void Debug(string message);
        void Error(string errorMessage);
        void Error(string errorMessage, Exception ex);
    }
}
