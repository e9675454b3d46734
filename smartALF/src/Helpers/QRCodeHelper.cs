/*
 * Produces QR code images with QRCoder and converts the resulting GDI+ Bitmap into a WPF
 * ImageSource, passing it through an in-memory PNG.
 */
using System.Drawing;
using System.IO;
using QRCoder;

namespace smartALF.Helpers
{
    public class QRCodeHelper
    {
        public Bitmap GenerateQr(string url)
        {
            var genertor = new QRCodeGenerator();
            var data = genertor.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q);
            var code = new QRCode(data);
            // Draws each QR module as a 20-pixel square; the caller owns the returned Bitmap.
            return code.GetGraphic(20);
        }

        public System.Windows.Media.ImageSource ConvertBitmapToImageSource(Bitmap bitmap)
        {
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                // Rewinds after writing, otherwise BitmapImage would start reading at the end of
                // the stream.
                memory.Position = 0;

                var imageSource = new System.Windows.Media.Imaging.BitmapImage();
                imageSource.BeginInit();
                // OnLoad decodes the whole image during EndInit, which allows the MemoryStream to
                // be disposed when the using block ends.
                imageSource.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                imageSource.StreamSource = memory;
                imageSource.EndInit();
                imageSource.Freeze(); // Wichtig für Threadsicherheit
                return imageSource;
            }
        }
    }
}
