using System.IO;
using System.Threading.Tasks;
using FFImageLoading.Forms;

namespace CalKj.Core.Constants
{
    public static class ImageConstants
    {
        // The logo pictures are not part of the code: a blank placeholder stream stands for each
        public static readonly StreamItemSourceHandler JustCalKjLogo = token => Task.FromResult<Stream>(new MemoryStream());
        public static readonly StreamItemSourceHandler OnlyPlusGradientLogo = token => Task.FromResult<Stream>(new MemoryStream());
        public const string WhiteSpendMoneyLogo = "whitespendmoney.png";
    }
}
