// Stand-in for FFImageLoading.Forms' CachedImage and SvgImageSource: an image whose SVG source is
// read from a stream handler (the pictures of the Plus prompt).
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public delegate Task<Stream> StreamItemSourceHandler(CancellationToken token);

    public class CachedImage : Image
    {
    }

    public class SvgImageSource : ImageSource
    {
        public StreamItemSourceHandler Stream { get; set; }
    }
}
