/*
 * Renders one driver's infraction report as a QuestPDF document from data the caller has already
 * gathered: the driver, the daily logs, the precomputed totals and the date range. QuestPDF calls
 * Compose, which sets up a landscape Letter page and hands the header and body to ComposeHeader
 * and ComposeContent. The body draws a four-cell totals table and then a per-date table with one
 * row per log. Every data cell gets one of the shared cell styles, chosen by whether its value
 * counts as an infraction. Nothing here computes totals or filters logs; the values passed to the
 * constructor are printed as given.
 */
using InfractionTracker.Models;
using QuestPDF.Drawing;
using QuestPDF.Elements.Table;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace InfractionTracker.Reports;

public class DriverInfractionReport : IDocument
{
    private readonly Driver driver;
    /// <summary>
    /// Rows appear in list order. An empty list yields a table with only its header row, and a null
    /// list throws when the per-date table enumerates it.
    /// </summary>
    private readonly List<DriverLog> logs;
    /// <summary>
    /// Each Any* flag picks a cell's color and the matching count supplies its text. They are read
    /// independently, so a nonzero count beside a false flag still shows green.
    /// </summary>
    private readonly InfractionTotal total;
    private readonly DateTime startDate;
    private readonly DateTime endDate;
    /// <summary>
    /// This is printed verbatim in the header and is not derived from startDate and endDate, so the
    /// caller must keep the three consistent.
    /// </summary>
    private readonly int totalDays;

    public DriverInfractionReport(
        Driver driver,
        List<DriverLog> logs,
        InfractionTotal total,
        DateTime startDate,
        DateTime endDate,
        int totalDays
        )
    {
        this.driver = driver;
        this.logs = logs;
        this.total = total;
        this.startDate = startDate;
        this.endDate = endDate;
        this.totalDays = totalDays;
    }

    public DocumentMetadata GetMetadata() => DocumentMetadata.Default;

    public void Compose(IDocumentContainer container)
    {
        container.Page(page =>
        {
            page.DefaultTextStyle(Typography.Normal);
            // Landscape Letter is 792 points wide, which leaves 692 inside the 50-point margins.
            // The per-date table splits that into 100 for the date column and about 49 for each of
            // its 12 relative columns.
            page.Size(PageSizes.Letter.Landscape());
            page.Margin(50);

            // The header is drawn on every page. The footer prints the page position as, for
            // example, "2 / 3".
            page.Header().Element(ComposeHeader);
            page.Content().Element(ComposeContent);

            page.Footer().AlignCenter().Text(text =>
            {
                text.CurrentPageNumber();
                text.Span(" / ");
                text.TotalPages();
            });
        });
    }

    private void ComposeHeader(IContainer container)
    {
        container.Column(column =>
        {
            column.Item().Row(row =>
            {
                row.RelativeItem().Column(b =>
                {
                    b.Item().Text("Driver Infraction Report").Style(Typography.Title).SemiBold().FontColor("#212121");
                });
            });
            column.Item().Row(row =>
            {
                row.RelativeItem().Column(d =>
                {
                    d.Item().Text(text =>
                    {
                        text.Span("Driver: ").FontSize(12).SemiBold();
                        text.Span(driver.FullName).FontSize(12);
                    });
                    d.Item().Text(text =>
                    {
                        // The custom "MM/dd/yyyy" formats below replace "/" with the current
                        // culture's date separator, so the output is not fixed to slashes.
                        text.Span($"{totalDays}").FontSize(12).SemiBold();
                        text.Span(" driving days between").FontSize(12);
                    });
                    d.Item().Text(text =>
                    {
                        text.Span($"{startDate:MM/dd/yyyy}").FontSize(12).SemiBold();
                        text.Span(" and ").FontSize(12);
                        text.Span($"{endDate:MM/dd/yyyy}").FontSize(12).SemiBold();
                    });
                });
                row.RelativeItem().Column(e =>
                {
                    e.Item().Text("Report prepared on:").FontSize(12);
                    // This is local time at render time, so rendering the same data on another day
                    // changes this line.
                    e.Item().Text($"{DateTime.Now:MM/dd/yyyy}").FontSize(12);
                });
            });
        });
    }

    private void ComposeContent(IContainer container)
    {
        // The 40-point vertical padding keeps the body clear of the header and footer. The
        // 20-point spacing separates the headings and the two tables.
        container.PaddingVertical(40).Column(column =>
        {
            column.Spacing(20);

            column.Item().Row(row =>
            {
                row.RelativeItem().Column(b =>
                {
                    b.Item().Text("Infraction Totals").Style(Typography.Headline);
                });
            });

            column.Item().Element(ComposeHeaderTable);

            column.Item().Text("Infractions by Date").Style(Typography.Headline);

            column.Item().Element(ComposeViolationTablePart1);
        });
    }

    private void ComposeHeaderTable(IContainer container)
    {
        container.MinimalBox().Table(table =>
        {
            table.ColumnsDefinition(col =>
            {
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
            });

            table.Header(header =>
            {
                header.Cell().Element(HeaderCellStyle).Text("DVIR Count").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("EQ Insp. Count").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("Spot Check Count").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("SHL Count").Style(headerStyle);
            });

            // A true Any* flag selects the yellow bad style and a false one the green good style.
            // The cell text is the count itself, for example "3".
            table.Cell().Element(total.AnyDVIR
                ? BadCellStyle
                : GoodCellStyle).Text($"{total.DVIR}");
            table.Cell().Element(total.AnyEqInsp
                ? BadCellStyle
                : GoodCellStyle).Text($"{total.EqInsp}");
            table.Cell().Element(total.AnySpotCheck
                ? BadCellStyle
                : GoodCellStyle).Text($"{total.SpotCheck}");
            table.Cell().Element(total.AnyShl
                ? BadCellStyle
                : GoodCellStyle).Text($"{total.Shl}");
        });
    }

    /// <summary>
    /// This table has 13 columns: a fixed 100-point date column plus 12 equal relative columns, in
    /// the same order as the header cells and the per-row cells below. Adding a column means adding
    /// a definition, a header cell and a row cell together, or later cells shift into the wrong
    /// columns. The header row repeats on each page the table spans.
    /// </summary>
    private void ComposeViolationTablePart1(IContainer container)
    {
        container.MinimalBox().Table(table =>
        {
            table.ColumnsDefinition(col =>
            {
                col.ConstantColumn(100);
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
                col.RelativeColumn();
            });

            table.Header(header =>
            {
                header.Cell().Element(HeaderCellStyle).Text("Drive Date").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("DVIR").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("EQ Insp.").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("Spot Check").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("SHL").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("Clean Truck").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("Supp. Removed").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("Eq. Organized").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("Cab Clean").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("Key Returned").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("Windows Up").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("E-Brake").Style(headerStyle);
                header.Cell().Element(HeaderCellStyle).Text("Chocks Out").Style(headerStyle);
            });

            // Each iteration fills exactly 13 cells, one full row, so the column count and the
            // cells per row must stay equal.
            foreach (var d in logs)
            {
                table.Cell().Element(GoodCellStyle).Text(d.LogDate.ToString("MM/dd/yyyy"));

                // The comparison is exact and case-sensitive, so only "NO" is marked bad. Any
                // other text, such as "no" or "N/A", is shown green.
                table.Cell().Element(d.DVIR == "NO" ? BadCellStyle : GoodCellStyle).Text(d.DVIR);

                table.Cell().Element(d.EqInsp == "NO" ? BadCellStyle : GoodCellStyle).Text(d.EqInsp);

                table.Cell().Element(d.SpotCheck == "NO" ? BadCellStyle : GoodCellStyle).Text(d.SpotCheck);

                // For SHL, both "NO" and "WRONG" count as infractions.
                table.Cell().Element(d.Shl == "NO" || d.Shl == "WRONG" ? BadCellStyle : GoodCellStyle).Text(d.Shl);

                // For these boolean checks, true is good and false is bad. The text is
                // bool.ToString(), which shows "True" or "False".
                table.Cell().Element(d.IsTruckClean ? GoodCellStyle : BadCellStyle).Text(d.IsTruckClean.ToString());

                table.Cell().Element(d.AreSuppliesRemoved ? GoodCellStyle : BadCellStyle).Text(d.AreSuppliesRemoved.ToString());

                table.Cell().Element(d.IsTruckEqOrganized ? GoodCellStyle : BadCellStyle).Text(d.IsTruckEqOrganized.ToString());

                table.Cell().Element(d.IsCabClean ? GoodCellStyle : BadCellStyle).Text(d.IsCabClean.ToString());

                table.Cell().Element(d.IsKeyReturned ? GoodCellStyle : BadCellStyle).Text(d.IsKeyReturned.ToString());

                table.Cell().Element(d.AreWindowsUp ? GoodCellStyle : BadCellStyle).Text(d.AreWindowsUp.ToString());

                table.Cell().Element(d.IsEBrakeEngaged ? GoodCellStyle : BadCellStyle).Text(d.IsEBrakeEngaged.ToString());

                table.Cell().Element(d.AreChocksOut ? GoodCellStyle : BadCellStyle).Text(d.AreChocksOut.ToString());
            }
        });
    }

    /// <summary>
    /// Builds a single-column table of log dates under a "Drive Date" header, one row per log,
    /// every cell in the good style.
    /// </summary>
    private void ComposeViolationTablePart2(IContainer container)
    {
        container.Table(table =>
        {
            table.ColumnsDefinition(col =>
            {
                col.ConstantColumn(100);
            });

            table.Header(header =>
            {
                header.Cell().Element(HeaderCellStyle).Text("Drive Date").Style(headerStyle);
            });

            foreach (var d in logs)
            {
                table.Cell().Element(GoodCellStyle).Text(d.LogDate.ToString("MM/dd/yyyy"));
            }
        });
    }

    /// <summary>
    /// The styles share the same border color, 1-point border and 3-point padding and differ only
    /// in background color, so the cells line up wherever the styles are mixed. This one gives the
    /// yellow fill used for infractions.
    /// </summary>
    private static IContainer BadCellStyle(IContainer container)
    {
        return container.Border(1)
                .BorderColor("#212121")
                .Background("#fff176")
                .Padding(3);
    }

    /// <summary>
    /// Green fill for values that are not infractions, also used for every date cell.
    /// </summary>
    private static IContainer GoodCellStyle(IContainer container)
    {
        return container.Border(1)
            .BorderColor("#212121")
            .Background("#81c784")
            .Padding(3);
    }

    /// <summary>
    /// Light fill for column header cells. It is paired with headerStyle for the text weight.
    /// </summary>
    private static IContainer HeaderCellStyle(IContainer container)
    {
        return container.Border(1)
            .BorderColor("#212121")
            .Background("#fafafa")
            .Padding(3);
    }

    /// <summary>
    /// A single static style shared by every header cell in both tables. It is the default style
    /// set to semibold.
    /// </summary>
    private static TextStyle headerStyle = TextStyle.Default.SemiBold();
}
