// Stand-in for ZXing.Net.Mobile: ZXing.Mobile.BarcodeWriter, rendering with ZXing.Net into an Android Bitmap.
using Android.Graphics;
using SkiaSharp;
using ZXing.Common;

namespace ZXing.Mobile
{
    public class BarcodeWriter
    {
        public BarcodeFormat Format { get; set; }

        public EncodingOptions Options { get; set; } = new EncodingOptions();

        public Bitmap Write(string contents)
        {
            BitMatrix matrix = new MultiFormatWriter().encode(contents, Format, Options.Width, Options.Height, Options.Hints);
            var pixels = new SKBitmap(matrix.Width, matrix.Height);
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    pixels.SetPixel(x, y, matrix[x, y] ? SKColors.Black : SKColors.White);
                }
            }
            return new Bitmap(pixels);
        }
    }
}
