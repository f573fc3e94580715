/*
 * Renders both reports to temporary PDF files, turns them back into text with pdftotext, and
 * checks each page's titles, dates, rows, repeated table header and "current/total" footer. Pages
 * splits the extracted text into one string per page, and Footer reduces a page's last line to a
 * bare "p/n" so it can be compared exactly.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using InfractionTracker.Models;
using InfractionTracker.Reports;
using QuestPDF.Fluent;

namespace InfractionTracker.Tests;

/// <summary>
/// Writes the reports to PDF files and reads their text back with poppler's pdftotext, which
/// ends every page with a form feed.
/// </summary>
public class PdfTests
{
    /// <summary>
    /// A fixed date, so the printed date text, "03/10/2026", can be matched.
    /// </summary>
    private static readonly DateTime Day = new(2026, 3, 10);

    private static string[] Pages(QuestPDF.Infrastructure.IDocument report)
    {
        // A fresh GUID name per call, so reports rendered in one run never share a file.
        var file = Path.Combine(Path.GetTempPath(), $"it-{Guid.NewGuid():N}.pdf");
        report.GeneratePdf(file);
        // -layout keeps each table row on one text line, and "-" sends the text to standard
        // output, which is read through the redirect.
        var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{file}\" -") { RedirectStandardOutput = true })!;
        var text = pdftotext.StandardOutput.ReadToEnd();
        pdftotext.WaitForExit();
        // Splitting "a\fb\f" gives ["a", "b", ""], so the empty piece after the last form feed is
        // dropped.
        return text.Split('\f')[..^1];
    }

    /// <summary>
    /// The page's last line, "current / total", with its spaces taken out.
    /// </summary>
    private static string Footer(string page) => Regex.Replace(page.Trim().Split('\n')[^1], @"\s", "");

    [Fact]
    public void FleetReportPrintsItsRowsAndBreaksLongListsOntoPagesWithTheHeaderRepeated()
    {
        // Sixty rows, so the table must run past one page, as the first assertion requires; for
        // row 60, 100 - 25/60 gives 99.5833, which prints as "99.58".
        var items = Enumerable.Range(1, 60).Select(i => new FleetReportItem { DriverName = $"Driver{i:00}", TotalCount = i, DVIRCount = 1, CalculatedTotal = 4 * i, PercentComplete = 100 - 25f / i }).ToList();

        var pages = Pages(new FleetReport(items, Day, Day.AddDays(6), primaryOnly: true));

        Assert.True(pages.Length > 1);
        Assert.Contains("Fleet Report", pages[0]);
        Assert.Contains("03/10/2026", pages[0]);
        Assert.All(pages, page => Assert.Contains("Driver Name", page));
        // Page p of n must end in "p/n", for every page in order.
        Assert.Equal(Enumerable.Range(1, pages.Length).Select(p => $"{p}/{pages.Length}"), pages.Select(Footer));
        var all = string.Concat(pages);
        Assert.All(items, item => Assert.Contains(item.DriverName, all));
        Assert.Contains("99.58", all);
    }

    [Fact]
    public void DriverInfractionReportPrintsTheDriverTotalsAndLogs()
    {
        var driver = new Driver { LastName = "Adams", FirstName = "Amy" };
        var logs = new List<DriverLog> { new() { LogDate = Day, DVIR = "YES", Shl = "WRONG", IsCabClean = false } };
        var total = new InfractionTotal { Shl = 1 };

        // Assert.Single also checks that one log fits on a single page.
        var page = Assert.Single(Pages(new DriverInfractionReport(driver, logs, total, Day, Day.AddDays(6), 1)));

        Assert.Contains("Driver Infraction Report", page);
        Assert.Contains("Adams, Amy", page);
        Assert.Contains("1 driving days between", page);
        Assert.Contains("Infractions by Date", page);
        Assert.Contains("WRONG", page);
        // The log's IsCabClean value of false is expected to print as "False".
        Assert.Contains("False", page);
        Assert.Equal("1/1", Footer(page));
    }
}
