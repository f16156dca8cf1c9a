// Stand-in for WPF's PresentationCore, which Mono lacks: only the image types that the ribbon's
// buttons hold and that BitApp loads its icons with. It is copied into the test and example output
// only; everything compiles against the real assembly, which wins from the GAC on Windows.
using System.IO;

namespace System.Windows.Media
{
    public abstract partial class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract partial class BitmapSource : ImageSource
    {
    }

    public partial class BitmapImage : BitmapSource
    {
        /// <summary>
        /// Loads the image at once, as WPF does: a file that isn't there throws.
        /// </summary>
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource ?? throw new ArgumentNullException(nameof(uriSource));
            if (uriSource.IsFile && !File.Exists(uriSource.LocalPath))
            {
                throw new FileNotFoundException($"Could not find file '{uriSource.LocalPath}'.", uriSource.LocalPath);
            }
        }

        public Uri UriSource { get; }
    }
}
