/*
 * Defines named date ranges as pairs of functions that take a reference date and return the first
 * and last day of the range, with null meaning no bound. Each function runs on demand, so one
 * preset gives different dates for different reference days. Ranges built with AddDays keep the
 * reference date's time of day, while month, quarter and year ranges are built with new DateTime
 * and fall at midnight.
 */
using System;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    public class DateRange
    {
        public string Name { get; }
        public Func<DateTime, DateTime?> StartDate { get; }
        public Func<DateTime, DateTime?> EndDate { get; }

        /// <summary>
        /// Both functions are required, but name is not checked, so a null Name is accepted.
        /// </summary>
        public DateRange(string name, Func<DateTime, DateTime?> startDate, Func<DateTime, DateTime?> endDate)
        {
            if (startDate == null)
                throw new ArgumentNullException(nameof(startDate));

            if (endDate == null)
                throw new ArgumentNullException(nameof(endDate));

            Name = name;
            StartDate = startDate;
            EndDate = endDate;
        }
    }

    public static class DateRanges
    {
        /// <summary>
        /// Custom and Null both return null for start and end; only the name shown differs.
        /// </summary>
        public static DateRange Custom = new DateRange("Custom", e => null, e => null);
        public static DateRange Today = new DateRange("Today", e => e, e => e);
        public static DateRange Yesterday = new DateRange("Yesterday", e => e.AddDays(-1), e => e.AddDays(-1));
        public static DateRange Tomorrow = new DateRange("Tomorrow", e => e.AddDays(1), e => e.AddDays(1));

        /// <summary>
        /// (DayOfWeek + 6) % 7 counts days since Monday because Sunday is 0: on a Wednesday (3) the
        /// start moves back 2 days to Monday and (7 - 3) % 7 moves the end forward 4 days to
        /// Sunday; on a Sunday the start moves back 6 and the end stays put.
        /// </summary>
        public static DateRange ThisWeekMonSun = new DateRange("This week (mon-sun)", e => e.AddDays(-(((int)e.DayOfWeek + 6) % 7)), e => e.AddDays((7 - (int)e.DayOfWeek) % 7));
        public static DateRange ThisWeekSunSat = new DateRange("This week (sun-sat)", e => e.AddDays(-(int)e.DayOfWeek), e => e.AddDays(6 - (int)e.DayOfWeek));

        public static DateRange ThisMonth = new DateRange("This month", e => new DateTime(e.Year, e.Month, 1), e => new DateTime(e.Year, e.Month, 1).AddMonths(1).AddDays(-1));
        /// <summary>
        /// Month - (Month - 1) % 3 gives the quarter's first month: for May, 5 - 4 % 3 = 4, so the
        /// range runs from 1 April to 1 April plus three months minus a day, 30 June.
        /// </summary>
        public static DateRange ThisQuarter = new DateRange("This quarter", e => new DateTime(e.Year, e.Month - (e.Month - 1) % 3, 1), e => new DateTime(e.Year, e.Month - (e.Month - 1) % 3, 1).AddMonths(3).AddDays(-1));
        public static DateRange ThisYear = new DateRange("This year", e => new DateTime(e.Year, 1, 1), e => new DateTime(e.Year + 1, 1, 1).AddDays(-1));

        public static DateRange LastWeekMonSun = new DateRange("Last week (mon-sun)", e => e.AddDays(-(((int)e.DayOfWeek + 6) % 7) - 7), e => e.AddDays((7 - (int)e.DayOfWeek) % 7 - 7));
        public static DateRange LastWeekSunSat = new DateRange("Last week (sun-sat)", e => e.AddDays(-(int)e.DayOfWeek - 7), e => e.AddDays(6 - (int)e.DayOfWeek - 7));

        public static DateRange LastMonth = new DateRange("Last month", e => new DateTime(e.Year, e.Month, 1).AddMonths(-1), e => new DateTime(e.Year, e.Month, 1).AddDays(-1));
        /// <summary>
        /// For a February reference the quarter starts 1 January, so last quarter runs from 1
        /// October to 31 December of the previous year, with AddMonths crossing the year boundary.
        /// </summary>
        public static DateRange LastQuarter = new DateRange("Last quarter", e => new DateTime(e.Year, e.Month - (e.Month - 1) % 3, 1).AddMonths(-3), e => new DateTime(e.Year, e.Month - (e.Month - 1) % 3, 1).AddDays(-1));
        public static DateRange LastYear = new DateRange("Last year", e => new DateTime(e.Year - 1, 1, 1), e => new DateTime(e.Year, 1, 1).AddDays(-1));

        /// <summary>
        /// Rolling ranges leave out the reference day: Last 7 days runs from seven days back to
        /// yesterday, and the Next ranges start tomorrow.
        /// </summary>
        public static DateRange Last7Days = new DateRange("Last 7 days", e => e.AddDays(-7), e => e.AddDays(-1));
        public static DateRange Last30Days = new DateRange("Last 30 days", e => e.AddDays(-30), e => e.AddDays(-1));

        public static DateRange Next7Days = new DateRange("Next 7 days", e => e.AddDays(1), e => e.AddDays(7));
        public static DateRange Next30Days = new DateRange("Next 30 days", e => e.AddDays(1), e => e.AddDays(30));

        public static DateRange NextMonth = new DateRange("Next month", e => new DateTime(e.Year, e.Month, 1).AddMonths(1), e => new DateTime(e.Year, e.Month, 1).AddMonths(2).AddDays(-1));
        public static DateRange NextQuarter = new DateRange("Next quarter", e => new DateTime(e.Year, e.Month - (e.Month - 1) % 3, 1).AddMonths(3), e => new DateTime(e.Year, e.Month - (e.Month - 1) % 3, 1).AddMonths(6).AddDays(-1));
        public static DateRange NextYear = new DateRange("Next year", e => new DateTime(e.Year + 1, 1, 1), e => new DateTime(e.Year + 2, 1, 1).AddDays(-1));

        public static DateRange Null = new DateRange("Lifetime", e =>null , e => null );
    }
}
