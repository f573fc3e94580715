// Replacement for the QuestPDF library, which the package registry does not serve: the layout
// elements behind the fluent calls. Each one measures itself for a width, draws itself through
// SkiaSharp, and the column and table can be split where a page ends.
using System.Text.RegularExpressions;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Elements
{
    /// <summary>
    /// What text needs to know about the page it lands on: the page's default style and the page
    /// numbers, which are known only once the whole document is laid out.
    /// </summary>
    public sealed class PageContext
    {
        public TextStyle DefaultStyle { get; init; } = TextStyle.Default;
        public int PageNumber { get; set; }
        public int TotalPages { get; set; }
    }

    public abstract class Element
    {
        internal abstract float Measure(float width, PageContext page);

        /// <summary>
        /// The width the element needs, at most the width given; only text needs less.
        /// </summary>
        internal virtual float ContentWidth(float width, PageContext page) => width;

        internal abstract void Draw(SKCanvas canvas, SKRect area, PageContext page);

        /// <summary>
        /// Splits off what fits in the height; the rest goes on to the next page. At the top of a
        /// fresh page an element is always taken, even if it overflows, so layout moves on.
        /// </summary>
        internal virtual (Element? Fit, Element? Next) Split(float width, float height, bool fresh, PageContext page)
            => fresh || Measure(width, page) <= height ? (this, null) : (null, this);
    }

    /// <summary>
    /// One slot with optional padding, border, background and centring; an empty one takes no room.
    /// </summary>
    internal sealed class Box : Element, IContainer
    {
        public Element? Child { get; set; }
        public float Left, Top, Right, Bottom, BorderWidth;
        public string BorderColor = "#000000";
        public string? Fill;
        public bool Center;

        internal override float Measure(float width, PageContext page)
            => Top + Bottom + (Child?.Measure(width - Left - Right, page) ?? 0);

        internal override float ContentWidth(float width, PageContext page)
            => Center ? width : Left + Right + (Child?.ContentWidth(width - Left - Right, page) ?? 0);

        internal override void Draw(SKCanvas canvas, SKRect area, PageContext page)
        {
            if (Fill != null)
            {
                using var paint = new SKPaint { Color = SKColor.Parse(Fill) };
                canvas.DrawRect(area, paint);
            }
            if (BorderWidth > 0)
            {
                using var paint = new SKPaint { Color = SKColor.Parse(BorderColor), Style = SKPaintStyle.Stroke, StrokeWidth = BorderWidth };
                // Drawn inside the box, so a neighbouring cell's background does not cover it.
                canvas.DrawRect(SKRect.Inflate(area, -BorderWidth / 2, -BorderWidth / 2), paint);
            }
            if (Child == null) return;
            var inner = new SKRect(area.Left + Left, area.Top + Top, area.Right - Right, area.Bottom - Bottom);
            if (Center)
            {
                var width = Child.ContentWidth(inner.Width, page);
                inner = SKRect.Create(inner.Left + (inner.Width - width) / 2, inner.Top, width, inner.Height);
            }
            Child.Draw(canvas, inner, page);
        }

        internal override (Element? Fit, Element? Next) Split(float width, float height, bool fresh, PageContext page)
        {
            // A box that paints (a table cell) stays whole; plain spacing passes the split on.
            if (Child == null || Fill != null || BorderWidth > 0) return base.Split(width, height, fresh, page);
            var (fit, rest) = Child.Split(width - Left - Right, height - Top - Bottom, fresh, page);
            return (fit == null ? null : With(fit), rest == null ? null : With(rest));
        }

        private Box With(Element child)
        {
            var box = (Box)MemberwiseClone();
            box.Child = child;
            return box;
        }
    }

    internal sealed class ColumnElement : Element
    {
        public List<Element> Items = new();
        public float Spacing;

        internal override float Measure(float width, PageContext page)
            => Items.Sum(i => i.Measure(width, page)) + Spacing * Math.Max(0, Items.Count - 1);

        internal override void Draw(SKCanvas canvas, SKRect area, PageContext page)
        {
            var y = area.Top;
            foreach (var item in Items)
            {
                var height = item.Measure(area.Width, page);
                item.Draw(canvas, SKRect.Create(area.Left, y, area.Width, height), page);
                y += height + Spacing;
            }
        }

        internal override (Element? Fit, Element? Next) Split(float width, float height, bool fresh, PageContext page)
        {
            var used = 0f;
            for (var i = 0; i < Items.Count; i++)
            {
                var top = i == 0 ? 0 : used + Spacing;
                var itemHeight = Items[i].Measure(width, page);
                if (top + itemHeight <= height)
                {
                    used = top + itemHeight;
                    continue;
                }

                var (fit, rest) = Items[i].Split(width, height - top, fresh && i == 0, page);
                var head = Items.Take(i).Concat(fit == null ? [] : [fit]).ToList();
                var tail = (rest == null ? [] : new[] { rest }).Concat(Items.Skip(i + 1)).ToList();
                if (head.Count == 0) return (null, this);
                return (new ColumnElement { Items = head, Spacing = Spacing },
                        tail.Count == 0 ? null : new ColumnElement { Items = tail, Spacing = Spacing });
            }
            return (this, null);
        }
    }

    /// <summary>
    /// Shares its width between its items by their relative sizes; as tall as its tallest item.
    /// </summary>
    internal sealed class RowElement : Element
    {
        public List<(float Size, Element Item)> Items = new();

        private IEnumerable<(float X, float Width, Element Item)> Place(float width)
        {
            var total = Items.Sum(i => i.Size);
            var x = 0f;
            foreach (var (size, item) in Items)
            {
                var itemWidth = width * size / total;
                yield return (x, itemWidth, item);
                x += itemWidth;
            }
        }

        internal override float Measure(float width, PageContext page)
            => Place(width).Select(p => p.Item.Measure(p.Width, page)).DefaultIfEmpty(0).Max();

        internal override void Draw(SKCanvas canvas, SKRect area, PageContext page)
        {
            foreach (var (x, width, item) in Place(area.Width))
            {
                item.Draw(canvas, SKRect.Create(area.Left + x, area.Top, width, area.Height), page);
            }
        }
    }

    /// <summary>
    /// Cells fill the columns left to right, row after row. Constant columns get their width, the
    /// rest is shared by the relative ones; the header rows repeat on every page the table spans.
    /// </summary>
    internal sealed class TableElement : Element
    {
        public List<(bool Constant, float Value)> Columns = new();
        public List<Element> HeaderCells = new();
        public List<Element> Cells = new();

        private float[] Widths(float width)
        {
            var fixedWidth = Columns.Where(c => c.Constant).Sum(c => c.Value);
            var relative = Columns.Where(c => !c.Constant).Sum(c => c.Value);
            return Columns.Select(c => c.Constant ? c.Value : Math.Max(0, width - fixedWidth) * c.Value / relative).ToArray();
        }

        private List<List<Element>> Rows(List<Element> cells) => cells.Chunk(Math.Max(1, Columns.Count)).Select(r => r.ToList()).ToList();

        private static float RowHeight(List<Element> row, float[] widths, PageContext page)
            => row.Select((cell, i) => cell.Measure(widths[i], page)).DefaultIfEmpty(0).Max();

        internal override float Measure(float width, PageContext page)
        {
            var widths = Widths(width);
            return Rows(HeaderCells).Concat(Rows(Cells)).Sum(r => RowHeight(r, widths, page));
        }

        internal override void Draw(SKCanvas canvas, SKRect area, PageContext page)
        {
            var widths = Widths(area.Width);
            var y = area.Top;
            foreach (var row in Rows(HeaderCells).Concat(Rows(Cells)))
            {
                var height = RowHeight(row, widths, page);
                var x = area.Left;
                for (var i = 0; i < row.Count; i++)
                {
                    row[i].Draw(canvas, SKRect.Create(x, y, widths[i], height), page);
                    x += widths[i];
                }
                y += height;
            }
        }

        internal override (Element? Fit, Element? Next) Split(float width, float height, bool fresh, PageContext page)
        {
            var widths = Widths(width);
            var used = Rows(HeaderCells).Sum(r => RowHeight(r, widths, page));
            var rows = Rows(Cells);
            var taken = 0;
            for (float rowHeight; taken < rows.Count && used + (rowHeight = RowHeight(rows[taken], widths, page)) <= height; taken++)
            {
                used += rowHeight;
            }
            if (taken == rows.Count) return (this, null);
            // A row taller than a whole page still goes somewhere, so the layout ends.
            if (taken == 0 && !fresh) return (null, this);
            taken = Math.Max(taken, 1);
            var cellCount = rows.Take(taken).Sum(r => r.Count);
            return (Part(Cells.Take(cellCount)), Part(Cells.Skip(cellCount)));
        }

        private TableElement Part(IEnumerable<Element> cells) => new() { Columns = Columns, HeaderCells = HeaderCells, Cells = cells.ToList() };
    }

    /// <summary>
    /// Spans of styled text, wrapped at spaces to the width given; a word wider than the width is
    /// broken between letters. Page numbers are filled in when the page is known.
    /// </summary>
    internal sealed class TextElement : Element
    {
        public List<(Func<PageContext, string> Text, TextStyle Style)> Spans = new();

        private sealed record Piece(string Text, SKFont Font, SKColor Color, float Width, bool Space);

        private sealed class Line
        {
            public List<Piece> Pieces = new();
            public float Height;
            public float Width => Pieces.Sum(p => p.Width) - Pieces.AsEnumerable().Reverse().TakeWhile(p => p.Space).Sum(p => p.Width);
        }

        private static readonly Dictionary<int, SKTypeface> typefaces = new();

        private static SKFont Font(TextStyle style)
        {
            var weight = style.Weight ?? (int)SKFontStyleWeight.Normal;
            lock (typefaces)
            {
                if (!typefaces.TryGetValue(weight, out var typeface))
                {
                    typeface = SKTypeface.FromFamilyName(null, weight, (int)SKFontStyleWidth.Normal, SKFontStyleSlant.Upright) ?? SKTypeface.Default;
                    typefaces[weight] = typeface;
                }
                return new SKFont(typeface, style.Size ?? 12);
            }
        }

        private List<Line> Lines(float width, PageContext page)
        {
            var lines = new List<Line> { new() };
            foreach (var (text, spanStyle) in Spans)
            {
                var style = spanStyle.Over(page.DefaultStyle);
                var font = Font(style);
                var color = SKColor.Parse(style.Color ?? "#000000");
                var lineHeight = font.Size * (style.LineHeight ?? 1.2f);
                foreach (Match match in Regex.Matches(text(page), @"\S+|\s+"))
                {
                    var space = char.IsWhiteSpace(match.Value[0]);
                    foreach (var part in space ? [" "] : Break(match.Value, font, width))
                    {
                        var piece = new Piece(part, font, color, font.MeasureText(part), space);
                        var line = lines[^1];
                        if (!space && line.Pieces.Any(p => !p.Space) && line.Pieces.Sum(p => p.Width) + piece.Width > width)
                        {
                            line = new Line();
                            lines.Add(line);
                        }
                        if (space && line.Pieces.Count == 0 && lines.Count > 1) continue;
                        line.Pieces.Add(piece);
                        line.Height = Math.Max(line.Height, lineHeight);
                    }
                }
                lines[^1].Height = Math.Max(lines[^1].Height, lineHeight);
            }
            return lines;
        }

        private static IEnumerable<string> Break(string word, SKFont font, float width)
        {
            var start = 0;
            for (var end = 1; end <= word.Length; end++)
            {
                if (end - start > 1 && font.MeasureText(word[start..end]) > width)
                {
                    yield return word[start..(end - 1)];
                    start = end - 1;
                }
            }
            yield return word[start..];
        }

        internal override float Measure(float width, PageContext page) => Lines(width, page).Sum(l => l.Height);

        internal override float ContentWidth(float width, PageContext page) => Math.Min(width, Lines(width, page).Max(l => l.Width));

        internal override void Draw(SKCanvas canvas, SKRect area, PageContext page)
        {
            var y = area.Top;
            foreach (var line in Lines(area.Width, page))
            {
                var x = area.Left;
                foreach (var piece in line.Pieces)
                {
                    if (!piece.Space)
                    {
                        var metrics = piece.Font.Metrics;
                        var baseline = y + (line.Height - metrics.Descent + metrics.Ascent) / 2 - metrics.Ascent;
                        using var paint = new SKPaint { Color = piece.Color, IsAntialias = true };
                        canvas.DrawText(piece.Text, x, baseline, SKTextAlign.Left, piece.Font, paint);
                    }
                    x += piece.Width;
                }
                y += line.Height;
            }
        }
    }
}
