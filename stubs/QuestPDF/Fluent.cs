// Replacement for the QuestPDF library, which the package registry does not serve: the fluent
// calls that the reports make, building the layout elements, and GeneratePdf, which lays the pages
// out and hands the drawing to SkiaSharp's PDF document.
using QuestPDF.Elements;
using QuestPDF.Elements.Table;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Fluent
{
    public class PageDescriptor
    {
        /// <summary>
        /// Pages default to US Letter here, whereas QuestPDF itself uses A4 when Size is never
        /// called.
        /// </summary>
        internal PageSize PageSize = PageSizes.Letter;
        internal float PageMargin;
        internal TextStyle Style = TextStyle.Default;
        internal readonly Box HeaderSlot = new(), ContentSlot = new(), FooterSlot = new();

        public void DefaultTextStyle(TextStyle style) => Style = style;
        public void Size(PageSize size) => PageSize = size;
        public void Margin(float value) => PageMargin = value;
        public IContainer Header() => HeaderSlot;
        public IContainer Content() => ContentSlot;
        public IContainer Footer() => FooterSlot;
    }

    public class ColumnDescriptor
    {
        internal readonly ColumnElement Column = new();

        public void Spacing(float value) => Column.Spacing = value;

        public IContainer Item()
        {
            var slot = new Box();
            Column.Items.Add(slot);
            return slot;
        }
    }

    public class RowDescriptor
    {
        internal readonly RowElement Row = new();

        public IContainer RelativeItem(float size = 1)
        {
            var slot = new Box();
            Row.Items.Add((size, slot));
            return slot;
        }
    }

    public class TextSpanDescriptor
    {
        private readonly List<(Func<PageContext, string> Text, TextStyle Style)> spans;
        private readonly int index;

        internal TextSpanDescriptor(TextElement text, Func<PageContext, string> content)
        {
            spans = text.Spans;
            index = spans.Count;
            spans.Add((content, TextStyle.Default));
        }

        private TextSpanDescriptor Apply(Func<TextStyle, TextStyle> change)
        {
            spans[index] = (spans[index].Text, change(spans[index].Style));
            return this;
        }

        public TextSpanDescriptor Style(TextStyle style) => Apply(s => style.Over(s));
        public TextSpanDescriptor FontSize(float value) => Apply(s => s.FontSize(value));
        public TextSpanDescriptor SemiBold() => Apply(s => s.SemiBold());
        public TextSpanDescriptor FontColor(string color) => Apply(s => s.FontColor(color));
    }

    public class TextDescriptor
    {
        internal readonly TextElement Text = new();

        public TextSpanDescriptor Span(string text) => new(Text, _ => text);
        public TextSpanDescriptor CurrentPageNumber() => new(Text, page => page.PageNumber.ToString());
        public TextSpanDescriptor TotalPages() => new(Text, page => page.TotalPages.ToString());
    }

    public static class TextStyleExtensions
    {
        public static TextStyle FontColor(this TextStyle style, string color) => style with { Color = color };
        public static TextStyle FontSize(this TextStyle style, float value) => style with { Size = value };
        public static TextStyle Bold(this TextStyle style) => style with { Weight = (int)SKFontStyleWeight.Bold };
        public static TextStyle SemiBold(this TextStyle style) => style with { Weight = (int)SKFontStyleWeight.SemiBold };
        public static TextStyle LineHeight(this TextStyle style, float factor) => style with { LineHeight = factor };
    }

    public static class ContainerExtensions
    {
        private static T Place<T>(IContainer container, T element) where T : Element
        {
            container.Child = element;
            return element;
        }

        public static IContainer Element(this IContainer container, Func<IContainer, IContainer> handler) => handler(container);
        public static void Element(this IContainer container, Action<IContainer> handler) => handler(container);

        public static IContainer AlignCenter(this IContainer container) => Place(container, new Box { Center = true });
        public static IContainer PaddingVertical(this IContainer container, float value) => Place(container, new Box { Top = value, Bottom = value });
        /// <summary>
        /// The unit argument is ignored and the value is always read as points. QuestPDF converts
        /// the value from the unit given.
        /// </summary>
        public static IContainer Padding(this IContainer container, float value, Unit unit = Unit.Point)
            => Place(container, new Box { Left = value, Top = value, Right = value, Bottom = value });

        /// <summary>
        /// Elements here already take only the height their content needs, so this is a plain
        /// slot.
        /// </summary>
        public static IContainer MinimalBox(this IContainer container) => Place(container, new Box());
        /// <summary>
        /// As with Padding, the unit is ignored here, so a width given in another unit is read as
        /// points.
        /// </summary>
        public static IContainer Border(this IContainer container, float value, Unit unit = Unit.Point) => Place(container, new Box { BorderWidth = value });
        public static IContainer Background(this IContainer container, string color) => Place(container, new Box { Fill = color });

        /// <summary>
        /// Colours the border that the previous call drew.
        /// </summary>
        public static IContainer BorderColor(this IContainer container, string color)
        {
            if (container is Box box) box.BorderColor = color;
            return container;
        }

        public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
        {
            var descriptor = new ColumnDescriptor();
            handler(descriptor);
            Place(container, descriptor.Column);
        }

        public static void Row(this IContainer container, Action<RowDescriptor> handler)
        {
            var descriptor = new RowDescriptor();
            handler(descriptor);
            Place(container, descriptor.Row);
        }

        public static void Table(this IContainer container, Action<TableDescriptor> handler)
        {
            var descriptor = new TableDescriptor();
            handler(descriptor);
            Place(container, descriptor.Table);
        }

        public static TextSpanDescriptor Text(this IContainer container, object? text)
            => new(Place(container, new TextElement()), _ => text?.ToString() ?? string.Empty);

        public static void Text(this IContainer container, Action<TextDescriptor> content)
        {
            var descriptor = new TextDescriptor();
            content(descriptor);
            Place(container, descriptor.Text);
        }
    }

    public static class GenerateExtensions
    {
        private sealed class DocumentContainer : IDocumentContainer
        {
            public readonly List<PageDescriptor> Pages = new();

            public void Page(Action<PageDescriptor> handler)
            {
                var page = new PageDescriptor();
                handler(page);
                Pages.Add(page);
            }
        }

        /// <summary>
        /// Lays every page out first, splitting the content where a page is full, so the footer's
        /// total page count is known before anything is drawn.
        /// </summary>
        public static void GeneratePdf(this IDocument document, string filePath)
        {
            var container = new DocumentContainer();
            document.Compose(container);

            var pages = new List<(PageDescriptor Page, PageContext Context, Element? Content)>();
            foreach (var page in container.Pages)
            {
                var width = page.PageSize.Width - 2 * page.PageMargin;
                var layout = new PageContext { DefaultStyle = page.Style };
                var height = page.PageSize.Height - 2 * page.PageMargin - page.HeaderSlot.Measure(width, layout) - page.FooterSlot.Measure(width, layout);
                Element? rest = page.ContentSlot;
                do
                {
                    // Content that cannot fit even on a fresh page is placed anyway and overflows.
                    // QuestPDF instead stops with a layout exception.
                    var (fit, next) = rest.Split(width, height, true, layout);
                    pages.Add((page, new PageContext { DefaultStyle = page.Style }, fit));
                    rest = next;
                }
                while (rest != null);
            }

            using var stream = File.Create(filePath);
            using var pdf = SKDocument.CreatePdf(stream);
            for (var i = 0; i < pages.Count; i++)
            {
                var (page, context, content) = pages[i];
                context.PageNumber = i + 1;
                context.TotalPages = pages.Count;
                var margin = page.PageMargin;
                var width = page.PageSize.Width - 2 * margin;
                var headerHeight = page.HeaderSlot.Measure(width, context);
                var footerHeight = page.FooterSlot.Measure(width, context);

                var canvas = pdf.BeginPage(page.PageSize.Width, page.PageSize.Height);
                page.HeaderSlot.Draw(canvas, SKRect.Create(margin, margin, width, headerHeight), context);
                content?.Draw(canvas, SKRect.Create(margin, margin + headerHeight, width, content.Measure(width, context)), context);
                page.FooterSlot.Draw(canvas, SKRect.Create(margin, page.PageSize.Height - margin - footerHeight, width, footerHeight), context);
                pdf.EndPage();
            }
            pdf.Close();
        }
    }
}

namespace QuestPDF.Elements.Table
{
    public class TableColumnsDefinitionDescriptor
    {
        internal readonly List<(bool Constant, float Value)> Columns = new();

        public void RelativeColumn(float size = 1) => Columns.Add((false, size));
        public void ConstantColumn(float width) => Columns.Add((true, width));
    }

    public class TableCellDescriptor
    {
        internal readonly List<Element> Cells = new();

        public IContainer Cell()
        {
            var slot = new Box();
            Cells.Add(slot);
            return slot;
        }
    }

    public class TableDescriptor
    {
        internal readonly TableElement Table = new();

        public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler)
        {
            var descriptor = new TableColumnsDefinitionDescriptor();
            handler(descriptor);
            Table.Columns = descriptor.Columns;
        }

        public void Header(Action<TableCellDescriptor> handler)
        {
            var descriptor = new TableCellDescriptor();
            handler(descriptor);
            Table.HeaderCells = descriptor.Cells;
        }

        public IContainer Cell()
        {
            var slot = new Box();
            Table.Cells.Add(slot);
            return slot;
        }
    }
}
