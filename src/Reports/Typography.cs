/*
 * Defines shared QuestPDF text styles, all black: a bold 20-point title, a 12-point headline, and
 * 8-point body text with 1.25 line height. Each read builds the style anew.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace InfractionTracker.Reports;

public static class Typography
{
    public static TextStyle Title => TextStyle.Default.FontColor("#000000").FontSize(20).Bold();
    public static TextStyle Headline => TextStyle.Default.FontColor("#000000").FontSize(12);
    public static TextStyle Normal => TextStyle.Default.FontColor("#000000").FontSize(8f).LineHeight(1.25f);
}
