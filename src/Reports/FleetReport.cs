/*
 * Turns a list of per-driver counts into a landscape Letter-sized QuestPDF document covering a
 * date range. Compose defines a single page template. Its header, content and footer are filled by
 * ComposeHeader, ComposeContent and an inline page counter. ComposeContent uses the primaryOnly
 * flag to choose between a fifteen-column table and an eight-column table. Both tables draw one
 * row per list entry and tint each cell through the static style helpers at the bottom, according
 * to counts or the completion percentage.
 */
using InfractionTracker.Models;
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace InfractionTracker.Reports;

public class FleetReport : IDocument
{
    /// <summary>
    /// Rows are drawn in the list's order with no sorting or filtering; an empty list still
    /// produces a table, holding only its header row.
    /// </summary>
    private readonly List<FleetReportItem> fleetReports;
    private readonly DateTime startDate;
    private readonly DateTime endDate;
    /// <summary>
    /// When true, ComposeContent renders the shorter table with only the first four count columns;
    /// otherwise it renders every count column.
    /// </summary>
    private readonly bool primaryOnly;

    /// <summary>
    /// Stores the caller's list reference as is, so the tables reflect whatever the list holds when
    /// the document is composed.
    /// </summary>
    public FleetReport(List<FleetReportItem> fleetReports, DateTime startDate, DateTime endDate, bool primaryOnly)
    {
        this.fleetReports = fleetReports;
        this.startDate = startDate;
        this.endDate = endDate;
        this.primaryOnly = primaryOnly;
    }

    /// <summary>
    /// Returns the library's default metadata, so no title or author is set on the PDF.
    /// </summary>
    public DocumentMetadata GetMetadata() => DocumentMetadata.Default;

    public void Compose(IDocumentContainer container)
    {
        container
            .Page(page =>
            {
                page.DefaultTextStyle(Typography.Normal);

                // Landscape orientation gives the fifteen equal columns of the full table enough
                // width to fit beside each other.
                page.Size(PageSizes.Letter.Landscape());
                page.Margin(50);

                page.Header().Element(ComposeHeader);
                page.Content().Element(ComposeContent);

                // Renders "current / total", for example "2 / 5" on the second of five pages; the
                // library fills in the total after layout, so the footer is correct on every page.
                page.Footer()
                    .AlignCenter()
                    .Text(text =>
                    {
                        text.CurrentPageNumber();
                        text.Span(" / ");
                        text.TotalPages();
                    });
            });
    }
    
    /// <summary>
    /// Because it is placed in page.Header(), this title block repeats at the top of every page of
    /// the report.
    /// </summary>
    void ComposeHeader(IContainer container)
    {
        container.Column(column =>
        {
            column.Item()
                .Row(row =>
                {
                    row.RelativeItem()
                        .Column(b =>
                        {
                            b.Item()
                                .Text("Fleet Report")
                                .Style(Typography.Title)
                                .SemiBold()
                                .FontColor("#212121");
                });
            });

            column.Item()
                .Row(row =>
                {
                    row.RelativeItem()
                        .Column(d =>
                        {
                            d.Item()
                                .Text(text =>
                                {
                                    text.Span("For all drivers between").FontSize(12);
                                });

                            d.Item()
                                .Text(text =>
                                {
                                    // In the "MM/dd/yyyy" pattern, "/" is the current culture's
                                    // date separator, so the printed separator follows the
                                    // machine's culture settings.
                                    text.Span($"{startDate:MM/dd/yyyy}").SemiBold().FontSize(12);
                                    text.Span(" and ").FontSize(12);
                                    text.Span($"{endDate:MM/dd/yyyy}").SemiBold().FontSize(12);
                                });
                        });

                        // This second RelativeItem sits in the same row as the date-range column,
                        // so the two split the width equally, with the preparation date on the
                        // right.
                        row.RelativeItem()
                            .Column(e =>
                        {
                            e.Item()
                                .Text("Report prepared on:")
                                .FontSize(12);

                            // Uses the local clock at composition time rather than any stored
                            // value, so regenerating the same data on another day changes this
                            // line.
                            e.Item()
                                .Text($"{DateTime.Now:MM/dd/yyyy}")
                                .FontSize(12);
                        });
                });
        });
    }
    
    void ComposeContent(IContainer container)
    {
        // Vertical padding of 40 separates the table from the header and footer, and Spacing(20)
        // adds a gap between the section title and the table.
        container
            .PaddingVertical(40)
            .Column(column =>
            {
                column.Spacing(20);
                column.Item()
                    .Row(row =>
                    {
                        row.RelativeItem()
                        .Column(b =>
                        {
                            b.Item()
                                .Text("Infractions by Driver")
                                .Style(Typography.Headline);
                        });
                    });
                // Exactly one of the two tables is emitted, selected by the flag given to the
                // constructor.
                if (primaryOnly) {
                    column.Item().Element(ComposePartialReportTable);
                }
                else {
                    column.Item().Element(ComposeFullReportTable);
                }
            });
    }

    /// <summary>
    /// The column count, the header cell count and the cells added per driver must all be fifteen.
    /// The table places cells left to right and wraps to a new row after the last column, so adding
    /// a cell without a matching column would shift every later cell.
    /// </summary>
    void ComposeFullReportTable(IContainer container)
    {
        container
            .MinimalBox()
            .Table(table =>
            {
                table.ColumnsDefinition(col =>
                {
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
                    col.RelativeColumn();
                    col.RelativeColumn();
                    col.RelativeColumn();
                });
                // Cells in the table header repeat at the top of each page when the table spans
                // several pages.
                table.Header(header =>
                {
                    header.Cell().Element(HeaderCellStyle).Text("Driver Name").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Driving Days").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("DVIR #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Spot Check #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("EQ Insp. #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("SHL #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Truck Clean #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Supplies Removed #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Cab Clean #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Key Return #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Windows Up #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("E-Brake #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Chocks Out").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Total Task #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Percent Complete").Style(headerStyle);
                    
                });

                foreach(var driver in fleetReports) {
                    table.Cell().Element(GoodCellStyle).Text(driver.DriverName);
                    // The "Driving Days" column is filled from TotalCount, whereas "Total Task #"
                    // further along is filled from CalculatedTotal.
                    table.Cell().Element(GoodCellStyle).Text(driver.TotalCount);
                    // Any count above zero gets the yellow BadCellStyle and zero gets the green
                    // GoodCellStyle; for example, a DVIRCount of 2 prints "2" on yellow. The same
                    // rule repeats for each count column below.
                    table.Cell().Element(driver.DVIRCount > 0? BadCellStyle : GoodCellStyle).Text(driver.DVIRCount.ToString());
                    table.Cell().Element(driver.SpotCheckCount > 0? BadCellStyle : GoodCellStyle).Text(driver.SpotCheckCount.ToString());
                    table.Cell().Element(driver.EqInspCount > 0? BadCellStyle : GoodCellStyle).Text(driver.EqInspCount.ToString());
                    table.Cell().Element(driver.ShlCount > 0? BadCellStyle : GoodCellStyle).Text(driver.ShlCount.ToString());
                    table.Cell().Element(driver.TruckCleanCount > 0? BadCellStyle : GoodCellStyle).Text(driver.TruckCleanCount.ToString());
                    table.Cell().Element(driver.SuppliesRemovedCount > 0? BadCellStyle : GoodCellStyle).Text(driver.SuppliesRemovedCount.ToString());
                    table.Cell().Element(driver.CabCleanCount > 0? BadCellStyle : GoodCellStyle).Text(driver.CabCleanCount.ToString());
                    table.Cell().Element(driver.KeyReturnCount > 0? BadCellStyle : GoodCellStyle).Text(driver.KeyReturnCount.ToString());
                    table.Cell().Element(driver.WindowsUpCount > 0? BadCellStyle : GoodCellStyle).Text(driver.WindowsUpCount.ToString());
                    table.Cell().Element(driver.EBrakeCount > 0? BadCellStyle : GoodCellStyle).Text(driver.EBrakeCount.ToString());
                    table.Cell().Element(driver.ChocksCount > 0? BadCellStyle : GoodCellStyle).Text(driver.ChocksCount.ToString());
                    table.Cell().Element(GoodCellStyle).Text(driver.CalculatedTotal.ToString());
                    // The full table colours the percentage only by IsFailing, either yellow or
                    // green. It does not use the three percentage bands of the partial table.
                    // "0.00" always prints two decimals, so 87.5 becomes "87.50".
                    table.Cell().Element(driver.IsFailing? BadCellStyle : GoodCellStyle).Text(driver.PercentComplete.ToString("0.00"));
                }
            });
    }
    
    /// <summary>
    /// Builds the shorter table with eight columns, and its header and per-driver cell counts also
    /// have to stay at eight. Its percentage colouring uses fixed thresholds instead of IsFailing.
    /// </summary>
    void ComposePartialReportTable(IContainer container)
    {
        container
            .MinimalBox()
            .Table(table =>
            {
                table.ColumnsDefinition(col =>
                {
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
                    header.Cell().Element(HeaderCellStyle).Text("Driver Name").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Driving Days").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("DVIR #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Spot Check #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("EQ Insp. #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("SHL #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Total Task #").Style(headerStyle);
                    header.Cell().Element(HeaderCellStyle).Text("Percent Complete").Style(headerStyle);
                    
                });

                foreach(var driver in fleetReports) {
                    // The name and driving-days cells use the white PlainCellStyle here, while the
                    // full table draws them green.
                    table.Cell().Element(PlainCellStyle).Text(driver.DriverName);
                    table.Cell().Element(PlainCellStyle).Text(driver.TotalCount);
                    table.Cell().Element(driver.DVIRCount > 0? BadCellStyle : GoodCellStyle).Text(driver.DVIRCount.ToString());
                    table.Cell().Element(driver.SpotCheckCount > 0? BadCellStyle : GoodCellStyle).Text(driver.SpotCheckCount.ToString());
                    table.Cell().Element(driver.EqInspCount > 0? BadCellStyle : GoodCellStyle).Text(driver.EqInspCount.ToString());
                    table.Cell().Element(driver.ShlCount > 0? BadCellStyle : GoodCellStyle).Text(driver.ShlCount.ToString());
                    table.Cell().Element(GoodCellStyle).Text(driver.CalculatedTotal.ToString());
                    // Maps the percentage to three bands: 90 or more is green, 75 up to just under
                    // 90 is yellow, and below 75 is orange. For example, 89.99 falls to yellow and
                    // 74.9 falls to orange. The checks run top-down, so each value lands in
                    // exactly one band.
                    if (driver.PercentComplete >= 90f) {
                        table.Cell().Element(GoodCellStyle).Text(driver.PercentComplete.ToString("0.00"));
                    }
                    else if (driver.PercentComplete >= 75f) {
                        table.Cell().Element(BadCellStyle).Text(driver.PercentComplete.ToString("0.00"));
                    }
                    else {
                        table.Cell().Element(FailingCellStyle).Text(driver.PercentComplete.ToString("0.00"));
                    }
                }
            });
    }

    /// <summary>
    /// All the cell styles share a 1-point dark border and 3-point padding and differ only in
    /// background colour, so row heights and grid lines stay consistent whichever style a cell
    /// gets.
    /// </summary>
    static IContainer PlainCellStyle(IContainer container) => container.Border(1, Unit.Point).BorderColor("#212121").Background("#ffffff").Padding(3, Unit.Point);
    static IContainer BadCellStyle(IContainer container) => container.Border(1, Unit.Point).BorderColor("#212121").Background("#fff176").Padding(3, Unit.Point);
    static IContainer FailingCellStyle(IContainer container) => container.Border(1, Unit.Point).BorderColor("#212121").Background("#ffb74d").Padding(3, Unit.Point);
    static IContainer GoodCellStyle(IContainer container) => container.Border(1, Unit.Point).BorderColor("#212121").Background("#81c784").Padding(3, Unit.Point);

    /// <summary>
    /// The near-white background sets header cells apart from the white PlainCellStyle body cells.
    /// </summary>
    static IContainer HeaderCellStyle(IContainer container) => container.Border(1, Unit.Point).BorderColor("#212121").Background("#fafafa").Padding(3, Unit.Point);

    /// <summary>
    /// This one static semi-bold style is shared by every header cell of both tables and by all
    /// instances of the report.
    /// </summary>
    static TextStyle headerStyle = TextStyle.Default.SemiBold();
}
