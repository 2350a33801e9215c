// Stand-in for ImageSharp.Drawing's text drawing (DrawText), whose licence rules it out: the text is laid out with
// SixLabors.Fonts, its glyph outlines flattened to polygons and filled by scanline (non-zero winding, 4 sub-scanlines
// per pixel row for anti-aliasing), the colour alpha-blended over the image.
using System;
using System.Collections.Generic;
using System.Numerics;
using SixLabors.Fonts;
using SixLabors.ImageSharp.PixelFormats;

namespace SixLabors.ImageSharp.Processing;

public static class TextDrawingExtensions
{
    private const int SubScanlines = 4;

    public static IImageProcessingContext DrawText(this IImageProcessingContext ctx, string text, Font font, Color color, PointF location, float wrappingLength = -1)
    {
        return ctx.DrawText(new TextOptions(font) { Origin = location, WrappingLength = wrappingLength }, text, color);
    }

    /// <summary>
    /// Unlike ImageSharp.Drawing, this ignores the context's GraphicsOptions: it always
    /// anti-aliases and always blends source-over, whatever antialias or blend mode is set.
    /// </summary>
    public static IImageProcessingContext DrawText(this IImageProcessingContext ctx, TextOptions options, string text, Color color)
    {
        var outline = new OutlineRenderer();
        TextRenderer.RenderTextTo(outline, text, options);
        var edges = outline.Edges;
        if (edges.Count == 0)
        {
            return ctx;
        }

        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (var (a, b) in edges)
        {
            minX = Math.Min(minX, Math.Min(a.X, b.X));
            maxX = Math.Max(maxX, Math.Max(a.X, b.X));
            minY = Math.Min(minY, Math.Min(a.Y, b.Y));
            maxY = Math.Max(maxY, Math.Max(a.Y, b.Y));
        }
        var bounds = Rectangle.Intersect(
            Rectangle.FromLTRB((int)MathF.Floor(minX), (int)MathF.Floor(minY), (int)MathF.Ceiling(maxX) + 1, (int)MathF.Ceiling(maxY) + 1),
            new Rectangle(Point.Empty, ctx.GetCurrentSize()));
        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return ctx;
        }

        var rows = new List<int>[bounds.Height];
        for (var i = 0; i < edges.Count; i++)
        {
            var (a, b) = edges[i];
            if (a.Y == b.Y)
            {
                continue;
            }
            var first = Math.Max(bounds.Top, (int)MathF.Floor(Math.Min(a.Y, b.Y)));
            var last = Math.Min(bounds.Bottom - 1, (int)MathF.Floor(Math.Max(a.Y, b.Y)));
            for (var y = first; y <= last; y++)
            {
                (rows[y - bounds.Top] ??= new List<int>()).Add(i);
            }
        }

        var paint = color.ToPixel<RgbaVector>().ToVector4();
        ctx.ProcessPixelRowsAsVector4((row, start) =>
        {
            var rowEdges = rows[start.Y - bounds.Top];
            if (rowEdges == null)
            {
                return;
            }
            var coverage = Coverage(edges, rowEdges, start.Y, start.X, row.Length);
            for (var x = 0; x < row.Length; x++)
            {
                var alpha = Math.Min(coverage[x], 1f) * paint.W;
                if (alpha <= 0)
                {
                    continue;
                }
                var under = row[x];
                var outAlpha = alpha + under.W * (1 - alpha);
                var rgb = (new Vector3(paint.X, paint.Y, paint.Z) * alpha + new Vector3(under.X, under.Y, under.Z) * under.W * (1 - alpha)) / outAlpha;
                row[x] = new Vector4(rgb, outAlpha);
            }
        }, bounds);
        return ctx;
    }

    private static float[] Coverage(List<(Vector2 A, Vector2 B)> edges, List<int> rowEdges, int y, int left, int width)
    {
        var coverage = new float[width];
        var crossings = new List<(float X, int Winding)>();
        for (var s = 0; s < SubScanlines; s++)
        {
            var sampleY = y + (s + 0.5f) / SubScanlines;
            crossings.Clear();
            foreach (var i in rowEdges)
            {
                var (a, b) = edges[i];
                if ((a.Y <= sampleY && b.Y > sampleY) || (b.Y <= sampleY && a.Y > sampleY))
                {
                    crossings.Add((a.X + (sampleY - a.Y) * (b.X - a.X) / (b.Y - a.Y), b.Y > a.Y ? 1 : -1));
                }
            }
            crossings.Sort((p, q) => p.X.CompareTo(q.X));
            var winding = 0;
            for (var c = 0; c < crossings.Count - 1; c++)
            {
                winding += crossings[c].Winding;
                if (winding != 0)
                {
                    AddSpan(coverage, crossings[c].X - left, crossings[c + 1].X - left);
                }
            }
        }
        return coverage;
    }

    private static void AddSpan(float[] coverage, float from, float to)
    {
        from = Math.Max(from, 0);
        to = Math.Min(to, coverage.Length);
        for (var x = (int)from; x < to; x++)
        {
            coverage[x] += (Math.Min(x + 1, to) - Math.Max(x, from)) / SubScanlines;
        }
    }

    private class OutlineRenderer : IGlyphRenderer
    {
        public List<(Vector2 A, Vector2 B)> Edges { get; } = new();
        private Vector2 _start, _current;

        public void MoveTo(Vector2 point)
        {
            EndFigure();
            _start = _current = point;
        }

        public void LineTo(Vector2 point)
        {
            Edges.Add((_current, point));
            _current = point;
        }

        public void QuadraticBezierTo(Vector2 secondControlPoint, Vector2 point)
        {
            var p0 = _current;
            var steps = Steps(Vector2.Distance(p0, secondControlPoint) + Vector2.Distance(secondControlPoint, point));
            for (var i = 1; i <= steps; i++)
            {
                var t = (float)i / steps;
                LineTo((1 - t) * (1 - t) * p0 + 2 * (1 - t) * t * secondControlPoint + t * t * point);
            }
        }

        public void CubicBezierTo(Vector2 secondControlPoint, Vector2 thirdControlPoint, Vector2 point)
        {
            var p0 = _current;
            var steps = Steps(Vector2.Distance(p0, secondControlPoint) + Vector2.Distance(secondControlPoint, thirdControlPoint) + Vector2.Distance(thirdControlPoint, point));
            for (var i = 1; i <= steps; i++)
            {
                var t = (float)i / steps;
                var u = 1 - t;
                LineTo(u * u * u * p0 + 3 * u * u * t * secondControlPoint + 3 * u * t * t * thirdControlPoint + t * t * t * point);
            }
        }

        public void EndFigure()
        {
            if (_current != _start)
            {
                LineTo(_start);
            }
        }

        private static int Steps(float length) => Math.Clamp((int)(length / 2), 1, 32);

        public void BeginFigure()
        {
        }

        public bool BeginGlyph(in FontRectangle bounds, in GlyphRendererParameters parameters) => true;

        public void EndGlyph() => EndFigure();

        public void BeginText(in FontRectangle bounds)
        {
        }

        public void EndText()
        {
        }

        /// <summary>
        /// No decorations are reported, so underline or strikeout asked for in the text options is
        /// never drawn, unlike ImageSharp.Drawing.
        /// </summary>
        public TextDecorations EnabledDecorations() => TextDecorations.None;

        public void SetDecoration(TextDecorations textDecorations, Vector2 start, Vector2 end, float thickness)
        {
        }
    }
}
