using System;
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace Zaltavan.School.Students.BackgroundJobs;

/// <summary>
/// Places the texts and the stamp of a certificate on its background image. Paddings are in
/// pixels of the background image.
/// </summary>
public static class CertificateDrawingExtensions
{
    /// <summary>
    /// Scales the font so the text fills the image less the padding on each side. A wrapped text
    /// is a block in the upper part of the image, above the lines drawn lower down (from 0.66 of
    /// the height); a single line is written across the lower part.
    /// </summary>
    public static IImageProcessingContext ApplyScalingWaterMark(this IImageProcessingContext context,
        Font font, string text, Color color, float padding, bool wordWrap)
    {
        if (string.IsNullOrEmpty(text))
        {
            return context;
        }
        var size = context.GetCurrentSize();
        var targetWidth = Math.Max(size.Width - padding * 2, 1);
        if (!wordWrap)
        {
            var line = TextMeasurer.MeasureSize(text, new TextOptions(font));
            var lineFont = new Font(font, font.Size * Math.Min(targetWidth / line.Width, size.Height / 16f / line.Height));
            line = TextMeasurer.MeasureSize(text, new TextOptions(lineFont));
            return context.DrawText(text, lineFont, color, new PointF((size.Width - line.Width) / 2, size.Height * 0.8f));
        }

        var targetHeight = Math.Max(size.Height * 0.62f - padding, 1);
        var measured = TextMeasurer.MeasureSize(text, new TextOptions(font));
        var scaled = new Font(font, font.Size * MathF.Sqrt(targetWidth * targetHeight / (measured.Width * measured.Height)));
        var block = TextMeasurer.MeasureSize(text, new TextOptions(scaled) { WrappingLength = targetWidth });
        while (block.Height > targetHeight || block.Width > targetWidth)
        {
            scaled = new Font(scaled, scaled.Size * 0.9f);
            block = TextMeasurer.MeasureSize(text, new TextOptions(scaled) { WrappingLength = targetWidth });
        }
        return context.DrawText(text, scaled, color, new PointF(padding, padding + (targetHeight - block.Height) / 2), targetWidth);
    }

    /// <summary>The issuing authority, from the left offset to the right edge, above the issue date.</summary>
    public static IImageProcessingContext ApplyIssuingAuthority(this IImageProcessingContext context,
        Font font, string text, Color color, float padding)
    {
        return ApplyRightColumnLine(context, font, text, color, padding, 0.66f);
    }

    /// <summary>The issue date, from the left offset to the right edge, below the issuing authority.</summary>
    public static IImageProcessingContext ApplyIssueDate(this IImageProcessingContext context,
        Font font, string text, Color color, float padding)
    {
        return ApplyRightColumnLine(context, font, text, color, padding, 0.72f);
    }

    /// <summary>Draws the stamp, scaled to fit a square of the padding's side, in the lower right corner.</summary>
    public static IImageProcessingContext ApplyScalingWaterMarkImage(this IImageProcessingContext context, Image image, float padding)
    {
        var size = context.GetCurrentSize();
        var scale = Math.Min(padding / image.Width, padding / image.Height);
        using var stamp = image.Clone(x => x.Resize(Math.Max((int)(image.Width * scale), 1), Math.Max((int)(image.Height * scale), 1)));
        var location = new Point(Math.Max(size.Width - (int)padding - stamp.Width / 2, 0), Math.Max(size.Height - (int)padding, 0));
        return context.DrawImage(stamp, location, 1f);
    }

    private static IImageProcessingContext ApplyRightColumnLine(IImageProcessingContext context,
        Font font, string text, Color color, float padding, float top)
    {
        if (string.IsNullOrEmpty(text))
        {
            return context;
        }
        var size = context.GetCurrentSize();
        var width = Math.Max(size.Width - padding - size.Width * 0.05f, 1);
        var line = TextMeasurer.MeasureSize(text, new TextOptions(font));
        var scaled = new Font(font, font.Size * Math.Min(width / line.Width, size.Height / 20f / line.Height));
        return context.DrawText(text, scaled, color, new PointF(padding, size.Height * top));
    }
}
