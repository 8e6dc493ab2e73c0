/*
 * Loads images packed into this assembly under Components/Images, and encodes System.Drawing
 * bitmaps as PNG bytes.
 */
using System;
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Media.Imaging;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    public static class ResourceHelpers
    {
        public static BitmapImage ImageFromResource(string resourceFilename)
        {
            // The pack URI resolves the file name inside this assembly's Components/Images folder.
            // The image must be compiled in as a resource there.
            return new BitmapImage(new Uri("pack://application:,,,/MILAVEX.CaseDesigner.Modules.ModelRenderer;component/Components/Images/" + resourceFilename));
        }

        /// <summary>
        /// The bitmap as PNG bytes.
        /// </summary>
        public static byte[] ToByteArray(this System.Drawing.Bitmap bitmap)
        {
            // The stream is disposed when the method returns, after ToArray has copied its bytes
            // out.
            using var stream = new System.IO.MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            return stream.ToArray();
        }
    }
}
