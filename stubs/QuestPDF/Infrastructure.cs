// Replacement for the QuestPDF library, which the package registry does not serve: the document
// interfaces, text styles, units and page sizes that the reports use, and nothing more.
using QuestPDF.Drawing;
using QuestPDF.Elements;
using QuestPDF.Fluent;

namespace QuestPDF.Infrastructure
{
    public interface IDocument
    {
        DocumentMetadata GetMetadata();
        void Compose(IDocumentContainer container);
    }

    public interface IDocumentContainer
    {
        void Page(Action<PageDescriptor> handler);
    }

    /// <summary>
    /// A place in the layout that holds one element; every fluent call fills it.
    /// </summary>
    public interface IContainer
    {
        Element? Child { get; set; }
    }

    public enum Unit
    {
        Point
    }

    /// <summary>
    /// Unset values (null) fall back to the style beneath, so a style only overrides what it sets.
    /// </summary>
    public record TextStyle
    {
        internal float? Size { get; init; }
        internal string? Color { get; init; }
        internal int? Weight { get; init; }
        internal float? LineHeight { get; init; }

        public static TextStyle Default { get; } = new();

        internal TextStyle Over(TextStyle below) => new()
        {
            Size = Size ?? below.Size,
            Color = Color ?? below.Color,
            Weight = Weight ?? below.Weight,
            LineHeight = LineHeight ?? below.LineHeight
        };
    }
}

namespace QuestPDF.Drawing
{
    public class DocumentMetadata
    {
        public static DocumentMetadata Default => new();
    }
}

namespace QuestPDF.Helpers
{
    /// <summary>
    /// Page width and height in points.
    /// </summary>
    public record PageSize(float Width, float Height)
    {
        public PageSize Landscape() => new(Math.Max(Width, Height), Math.Min(Width, Height));
    }

    public static class PageSizes
    {
        public static PageSize Letter => new(612, 792);
    }
}
