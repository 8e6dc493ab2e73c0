/*
 * Rasterises a vector DrawingImage into PNG bytes: it draws the image into a visual, renders that
 * visual to a bitmap and encodes it as one frame.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MILAVEX.CaseDesigner.Core;

public static class DrawingImageHelper
{
    public const int DefaultIconSize = 40;

    public static byte[] ToByteArray(this DrawingImage? drawingImage, int size = DefaultIconSize) => drawingImage.ToByteArray(size, size);
    public static byte[] ToByteArray(this DrawingImage? drawingImage, int width, int height)
    {
        if (drawingImage is null)
        {
            // A null image yields an empty array, not null.
            return [];
        }

        var drawingVisual = new DrawingVisual();
        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            drawingContext.DrawImage(drawingImage, new Rect(0, 0, width, height));
        }

        // At 96 DPI one device-independent unit is one pixel, so the default call produces a 40×40
        // pixel PNG.
        var renderTargetBitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        renderTargetBitmap.Render(drawingVisual);

        // Create an encoder and save the RenderTargetBitmap as a PNG
        var pngEncoder = new PngBitmapEncoder();
        pngEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));

        using var memoryStream = new MemoryStream();
        pngEncoder.Save(memoryStream);
        return memoryStream.ToArray();
    }

    /// <summary>
    /// Returns null when the key is missing or names a resource that is not a DrawingImage.
    /// </summary>
    public static DrawingImage? GetDrawingImage(string resourceKey) => Application.Current.TryFindResource(resourceKey) as DrawingImage;
}
