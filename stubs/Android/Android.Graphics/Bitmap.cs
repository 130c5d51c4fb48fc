// Stand-in for Mono.Android: Android.Graphics.Bitmap and BitmapFactory, backed by SkiaSharp.
using System.IO;
using Android.OS;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object, IParcelable
    {
        internal readonly SKBitmap Pixels;

        internal Bitmap(SKBitmap pixels)
        {
            Pixels = pixels;
        }

        internal int Width
        {
            get { return Pixels.Width; }
        }

        internal int Height
        {
            get { return Pixels.Height; }
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var encoding = format == CompressFormat.Png ? SKEncodedImageFormat.Png : format == CompressFormat.Webp ? SKEncodedImageFormat.Webp : SKEncodedImageFormat.Jpeg;
            return Pixels.Encode(stream, encoding, quality);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            return new Bitmap(src.Pixels.Resize(new SKImageInfo(dstWidth, dstHeight), sampling));
        }

        public enum CompressFormat
        {
            Jpeg,
            Png,
            Webp
        }
    }

    public static class BitmapFactory
    {
        // Returns null when the bytes are not an image, as Android does.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var pixels = SKBitmap.Decode(new System.ReadOnlySpan<byte>(data, offset, length));
            return pixels == null ? null : new Bitmap(pixels);
        }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (!File.Exists(pathName))
            {
                return null;
            }
            using (var codec = SKCodec.Create(pathName))
            {
                if (codec == null)
                {
                    return null;
                }
                if (opts != null)
                {
                    // OutWidth and OutHeight always keep the full image size here, while Android
                    // reports the scaled output size when InJustDecodeBounds is false.
                    opts.OutWidth = codec.Info.Width;
                    opts.OutHeight = codec.Info.Height;
                    if (opts.InJustDecodeBounds)
                    {
                        return null;
                    }
                }
                var pixels = SKBitmap.Decode(codec);
                // Any sample above 1 divides both sides by that value here: 3 turns 300x200 into
                // 100x66. Android rounds the sample down to a power of two, so 3 would act as 2.
                int sample = opts == null ? 1 : System.Math.Max(1, opts.InSampleSize);
                if (sample > 1)
                {
                    pixels = pixels.Resize(new SKImageInfo(System.Math.Max(1, pixels.Width / sample), System.Math.Max(1, pixels.Height / sample)), new SKSamplingOptions(SKFilterMode.Linear));
                }
                return new Bitmap(pixels);
            }
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int InSampleSize { get; set; }

            public int OutWidth { get; internal set; }

            public int OutHeight { get; internal set; }
        }
    }
}
