// Stand-in for Android.Net.Uri, Android.Graphics.Color, Android.Runtime, Android.Resource,
// Java.IO.File and Java.Util.Zip (over System.IO.Compression).
using System.IO;
using System.IO.Compression;

namespace Android.Net
{
    public class Uri
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public override string ToString() => _text;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public static Color Transparent => default;
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android
{
    public sealed class Resource
    {
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string pathname)
        {
            AbsolutePath = Path.GetFullPath(pathname);
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Util.Zip
{
    public class ZipEntry
    {
        public ZipEntry(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class ZipOutputStream : System.IDisposable
    {
        readonly ZipArchive _archive;
        Stream _entry;

        public ZipOutputStream(Stream stream)
        {
            // Because leaveOpen is true, disposing leaves the given stream open here, whereas
            // Java's ZipOutputStream.close also closes the stream it wraps.
            _archive = new ZipArchive(stream, ZipArchiveMode.Create, true);
        }

        public void PutNextEntry(ZipEntry entry)
        {
            CloseEntry();
            _entry = _archive.CreateEntry(entry.Name).Open();
        }

        public void Write(byte[] buffer) => _entry.Write(buffer, 0, buffer.Length);

        public void CloseEntry()
        {
            _entry?.Dispose();
            _entry = null;
        }

        public void Close() => Dispose();

        public void Dispose()
        {
            CloseEntry();
            _archive.Dispose();
        }
    }
}
