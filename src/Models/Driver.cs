/*
 * Holds one driver's record as an EF Core entity that also raises change notifications for bound
 * views. Setting a date property notifies both that date and the day count derived from it.
 * Setting the MVR report date also sets the next MVR due date a year later, which then notifies
 * its own count. The day counts are not mapped and are recomputed against today's date on every
 * read.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
namespace InfractionTracker.Models;

public class Driver : BindableBase
{
    /// <summary>
    /// Only properties that raise notifications have backing fields; the auto-properties such as
    /// LastName raise no PropertyChanged when set.
    /// </summary>
    private string firstName = string.Empty;
    private DateTime? driversLicenseExpiration;
    private DateTime? mvrReportDate;
    private DateTime? nextMvrDueDate;
    private DateTime? dotExpirationDate;

    [Key]
    public int DriverId { get; set; }
    public string MiddleName { get; set; } = string.Empty;
    [StringLength(250), Required]
    public string LastName { get; set; } = string.Empty;
    [StringLength(250), Required]
    public string FirstName
    {
        get => firstName;
        set
        {
            firstName = value;
            // The name is written out as text, so it has to match the property exactly for
            // bindings to update.
            NotifyPropertyChanged("FirstName");
        }
    }

    public string DriversLicenseState { get; set; } = string.Empty;
    public string DriversLicenseNumber { get; set; } = string.Empty;

    public DateTime? DriversLicenseExpiration
    {
        get => driversLicenseExpiration;
        set
        {
            driversLicenseExpiration = value;
            NotifyPropertyChanged("DriversLicenseExpiration");
            NotifyPropertyChanged("DaysToDlExpiration");
        }
    }

    public DateTime? MvrReportDate
    {
        get => mvrReportDate;
        set
        {
            mvrReportDate = value;
            NotifyPropertyChanged("MvrReportDate");
            // Clearing the report date leaves NextMvrDueDate unchanged; only a non-null value
            // recomputes it.
            if (value != null)
            {
                // Assigning through the property rather than the field raises NextMvrDueDate and
                // DaysToMvrExpiration. Example: a report dated on the first day of a leap year
                // gives a due date on the last day of that year.
                NextMvrDueDate = value.Value.AddDays(365);

            }
        }
    }

    public DateTime? NextMvrDueDate
    {
        get => nextMvrDueDate;
        set
        {
            nextMvrDueDate = value;
            NotifyPropertyChanged("NextMvrDueDate");
            NotifyPropertyChanged("DaysToMvrExpiration");

        }
    }

    public DateTime? DotExamDate { get; set; }

    public DateTime? DotExpirationDate
    {
        get => dotExpirationDate;
        set
        {
            dotExpirationDate = value;
            NotifyPropertyChanged("DotExpirationDate");
            NotifyPropertyChanged("DaysToDotExpiration");
        }
    }

    public bool IsTmtCertified { get; set; }
    public DateTime? HireDate { get; set; }
    public DateTime? FireDate { get; set; }
    public bool IsActive { get; set; }

    [NotMapped]
    public string FullName => $"{LastName}, {FirstName} {MiddleName}".Trim();

    [NotMapped]
    public string DaysToDlExpiration
    {
        get
        {
            if (DriversLicenseExpiration != null)
            {
                // TimeSpan.Days keeps whole days and truncates toward zero. Example: a date at
                // midnight three days ahead gives "3", and one a day past gives "-1".
                return (DriversLicenseExpiration.GetValueOrDefault() - DateTime.Today).Days.ToString();
            }
            else
            {
                // A missing date reads as "0", the same text as a date falling today.
                return "0";
            }
        }
    }

    [NotMapped]
    public string DaysToMvrExpiration
    {
        get
        {
            if (NextMvrDueDate != null)
            {
                // The due date here is usually the one MvrReportDate set, so this counts down a
                // year from the report.
                return (NextMvrDueDate.GetValueOrDefault() - DateTime.Today).Days.ToString();
            }
            else
            {
                return "0";
            }
        }
    }

    [NotMapped]
    public string DaysToDotExpiration
    {
        get
        {
            if (DotExpirationDate != null)
            {
                // This follows the same whole-day rule as the licence count above.
                return (DotExpirationDate.GetValueOrDefault() - DateTime.Today).Days.ToString();
            }
            else
            {
                return "0";
            }
        }
    }
}
