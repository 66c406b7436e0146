namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    /// <summary>
    /// Fixed set of named periods. Each function takes the reference date and returns the first and
    /// last day, both inclusive. Day-relative ranges keep the time of day of the input, while
    /// month, quarter and year ranges are built at midnight.
    /// </summary>
    public static class DateRanges
    {
        public static DateRange Custom;
        public static DateRange Today;
        public static DateRange Yesterday;
        public static DateRange Tomorrow;
        public static DateRange ThisWeekMonSun;
        public static DateRange ThisWeekSunSat;
        public static DateRange ThisMonth;
        public static DateRange ThisQuarter;
        public static DateRange ThisYear;
        public static DateRange LastWeekMonSun;
        public static DateRange LastWeekSunSat;
        public static DateRange LastMonth;
        public static DateRange LastQuarter;
        public static DateRange LastYear;
        public static DateRange Last7Days;
        public static DateRange Last30Days;
        public static DateRange Next7Days;
        public static DateRange Next30Days;
        public static DateRange NextMonth;
        public static DateRange NextQuarter;
        public static DateRange NextYear;
        public static DateRange Null;
        /// <summary>
        /// All delegates bind to the single stateless DateRangeFunctions.Instance and are created
        /// once here.
        /// </summary>
        static DateRanges()
        {
            // Custom and Null both return null for start and end, so they differ only by name.
            Custom = new DateRange(Module1.adh<string>(1734911272u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.CustomStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.CustomEnd));
            Today = new DateRange(Module1.adf<string>(3973673830u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.TodayStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.TodayEnd));
            Yesterday = new DateRange(Module1.adc<string>(3908330979u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.YesterdayStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.YesterdayEnd));
            Tomorrow = new DateRange(Module1.adc<string>(723002495u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.TomorrowStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.TomorrowEnd));
            ThisWeekMonSun = new DateRange(Module1.adc<string>(3004307894u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.ThisWeekMonSunStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.ThisWeekMonSunEnd));
            ThisWeekSunSat = new DateRange(Module1.adh<string>(2573437845u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.ThisWeekSunSatStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.ThisWeekSunSatEnd));
            ThisMonth = new DateRange(Module1.adc<string>(1463905226u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.ThisMonthStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.ThisMonthEnd));
            ThisQuarter = new DateRange(Module1.ade<string>(2049344740u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.ThisQuarterStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.ThisQuarterEnd));
            ThisYear = new DateRange(Module1.adc<string>(3683182850u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.ThisYearStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.ThisYearEnd));
            LastWeekMonSun = new DateRange(Module1.ade<string>(3887705660u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.LastWeekMonSunStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.LastWeekMonSunEnd));
            LastWeekSunSat = new DateRange(Module1.adh<string>(3965474893u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.LastWeekSunSatStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.LastWeekSunSatEnd));
            LastMonth = new DateRange(Module1.adg<string>(971086405u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.LastMonthStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.LastMonthEnd));
            LastQuarter = new DateRange(Module1.adg<string>(3535400313u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.LastQuarterStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.LastQuarterEnd));
            LastYear = new DateRange(Module1.adg<string>(3732655229u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.LastYearStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.LastYearEnd));
            Last7Days = new DateRange(Module1.adc<string>(2286368134u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.Last7DaysStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.Last7DaysEnd));
            Last30Days = new DateRange(Module1.ade<string>(4205016112u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.Last30DaysStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.Last30DaysEnd));
            Next7Days = new DateRange(Module1.adf<string>(3565249846u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.Next7DaysStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.Next7DaysEnd));
            Next30Days = new DateRange(Module1.adc<string>(1320317274u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.Next30DaysStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.Next30DaysEnd));
            NextMonth = new DateRange(Module1.adh<string>(4093125923u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.NextMonthStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.NextMonthEnd));
            NextQuarter = new DateRange(Module1.adf<string>(1182596634u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.NextQuarterStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.NextQuarterEnd));
            NextYear = new DateRange(Module1.adg<string>(3096249625u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.NextYearStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.NextYearEnd));
            Null = new DateRange(Module1.adf<string>(996851202u), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.NullStart), new System.Func<System.DateTime, System.Nullable<System.DateTime>>(DateRanges.DateRangeFunctions.Instance.NullEnd));
        }
        [System.Serializable]
        private sealed class DateRangeFunctions
        {
            public static readonly DateRanges.DateRangeFunctions Instance;
            static DateRangeFunctions()
            {
                Instance = new DateRanges.DateRangeFunctions();
            }
            public DateRangeFunctions()
            {
            }
            internal System.Nullable<System.DateTime> CustomStart(System.DateTime date)
            {
                return default(System.Nullable<System.DateTime>);
            }
            internal System.Nullable<System.DateTime> CustomEnd(System.DateTime date)
            {
                return default(System.Nullable<System.DateTime>);
            }
            internal System.Nullable<System.DateTime> TodayStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date);
            }
            internal System.Nullable<System.DateTime> TodayEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date);
            }
            internal System.Nullable<System.DateTime> YesterdayStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(-1));
            }
            internal System.Nullable<System.DateTime> YesterdayEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(-1));
            }
            internal System.Nullable<System.DateTime> TomorrowStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(1));
            }
            internal System.Nullable<System.DateTime> TomorrowEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(1));
            }
            /// <summary>
            /// DayOfWeek runs from Sunday = 0 to Saturday = 6, and adding 6 mod 7 turns it into
            /// days since Monday. Wednesday (3) gives (3+6)%7 = 2, back to Monday, and Sunday (0)
            /// gives 6, back to the Monday before.
            /// </summary>
            internal System.Nullable<System.DateTime> ThisWeekMonSunStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(- (((int) date.DayOfWeek + 6) % 7)));
            }
            /// <summary>
            /// Days until the coming Sunday, which is 0 on a Sunday. Wednesday gives (7-3)%7 = 4
            /// and Monday gives 6.
            /// </summary>
            internal System.Nullable<System.DateTime> ThisWeekMonSunEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays((7 - (int) date.DayOfWeek) % 7));
            }
            /// <summary>
            /// Goes back to Sunday. Saturday (6) moves back 6 days and Sunday stays put.
            /// </summary>
            internal System.Nullable<System.DateTime> ThisWeekSunSatStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(- ((int) date.DayOfWeek)));
            }
            /// <summary>
            /// Moves forward to Saturday. Sunday (0) adds 6 and Saturday adds 0.
            /// </summary>
            internal System.Nullable<System.DateTime> ThisWeekSunSatEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(6 - (int) date.DayOfWeek));
            }
            internal System.Nullable<System.DateTime> ThisMonthStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year, date.Month, 1));
            }
            /// <summary>
            /// The first of next month minus one day is the last day whatever the month's length.
            /// In February of a leap year, March 1 minus one day is the 29th.
            /// </summary>
            internal System.Nullable<System.DateTime> ThisMonthEnd(System.DateTime date)
            {
                System.DateTime monthStart = new System.DateTime(date.Year, date.Month, 1);
                monthStart = monthStart.AddMonths(1);
                return new System.Nullable<System.DateTime>(monthStart.AddDays(-1));
            }
            /// <summary>
            /// month - ((month-1) % 3) gives the quarter's first month. May (5) gives 5 - 1 = 4, so
            /// April 1, while January, April, July and October map to themselves.
            /// </summary>
            internal System.Nullable<System.DateTime> ThisQuarterStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year, date.Month - ((date.Month - 1) % 3), 1));
            }
            /// <summary>
            /// Quarter start plus three months minus one day. For May, July 1 minus one day is June
            /// 30.
            /// </summary>
            internal System.Nullable<System.DateTime> ThisQuarterEnd(System.DateTime date)
            {
                System.DateTime quarterStart = new System.DateTime(date.Year, date.Month - ((date.Month - 1) % 3), 1);
                quarterStart = quarterStart.AddMonths(3);
                return new System.Nullable<System.DateTime>(quarterStart.AddDays(-1));
            }
            internal System.Nullable<System.DateTime> ThisYearStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year, 1, 1));
            }
            /// <summary>
            /// In year 9999, Year + 1 and Year + 2 are outside DateTime's range and the constructor
            /// throws ArgumentOutOfRangeException. AddDays and AddMonths past either end of the
            /// range throw the same way.
            /// </summary>
            internal System.Nullable<System.DateTime> ThisYearEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year + 1, 1, 1).AddDays(-1));
            }
            /// <summary>
            /// The same Monday as this week, seven days earlier. On a Sunday this is the Monday 13
            /// days back.
            /// </summary>
            internal System.Nullable<System.DateTime> LastWeekMonSunStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(- (((int) date.DayOfWeek + 6) % 7) - 7));
            }
            /// <summary>
            /// This week's Sunday minus seven days. On a Sunday that is exactly one week earlier.
            /// </summary>
            internal System.Nullable<System.DateTime> LastWeekMonSunEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays((7 - (int) date.DayOfWeek) % 7 - 7));
            }
            internal System.Nullable<System.DateTime> LastWeekSunSatStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(- ((int) date.DayOfWeek) - 7));
            }
            internal System.Nullable<System.DateTime> LastWeekSunSatEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(6 - (int) date.DayOfWeek - 7));
            }
            /// <summary>
            /// AddMonths(-1) crosses the year boundary, so in January this gives December 1 of the
            /// year before.
            /// </summary>
            internal System.Nullable<System.DateTime> LastMonthStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year, date.Month, 1).AddMonths(-1));
            }
            internal System.Nullable<System.DateTime> LastMonthEnd(System.DateTime date)
            {
                // The day before this month's first, which is always last month's final day.
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year, date.Month, 1).AddDays(-1));
            }
            /// <summary>
            /// Three months before this quarter's start. In February, January 1 minus three months
            /// is October 1 of the year before.
            /// </summary>
            internal System.Nullable<System.DateTime> LastQuarterStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year, date.Month - ((date.Month - 1) % 3), 1).AddMonths(-3));
            }
            internal System.Nullable<System.DateTime> LastQuarterEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year, date.Month - ((date.Month - 1) % 3), 1).AddDays(-1));
            }
            internal System.Nullable<System.DateTime> LastYearStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year - 1, 1, 1));
            }
            internal System.Nullable<System.DateTime> LastYearEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year, 1, 1).AddDays(-1));
            }
            /// <summary>
            /// Seven whole days ending yesterday, with today excluded. On the 10th, start is the
            /// 3rd and end is the 9th.
            /// </summary>
            internal System.Nullable<System.DateTime> Last7DaysStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(-7));
            }
            internal System.Nullable<System.DateTime> Last7DaysEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(-1));
            }
            /// <summary>
            /// Thirty days ending yesterday. On the 31st, this runs from the 1st through the 30th.
            /// </summary>
            internal System.Nullable<System.DateTime> Last30DaysStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(-30));
            }
            internal System.Nullable<System.DateTime> Last30DaysEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(-1));
            }
            /// <summary>
            /// Seven days starting tomorrow, with today excluded. On the 10th, this is the 11th
            /// through the 17th.
            /// </summary>
            internal System.Nullable<System.DateTime> Next7DaysStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(1));
            }
            internal System.Nullable<System.DateTime> Next7DaysEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(7));
            }
            /// <summary>
            /// Thirty days starting tomorrow. On the 1st of a 31-day month, this is the 2nd through
            /// the 31st.
            /// </summary>
            internal System.Nullable<System.DateTime> Next30DaysStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(1));
            }
            internal System.Nullable<System.DateTime> Next30DaysEnd(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(date.AddDays(30));
            }
            internal System.Nullable<System.DateTime> NextMonthStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year, date.Month, 1).AddMonths(1));
            }
            /// <summary>
            /// Two months past this month's first, minus one day, is the last day of next month. In
            /// January, March 1 minus one day is the end of February.
            /// </summary>
            internal System.Nullable<System.DateTime> NextMonthEnd(System.DateTime date)
            {
                System.DateTime monthStart = new System.DateTime(date.Year, date.Month, 1);
                monthStart = monthStart.AddMonths(2);
                return new System.Nullable<System.DateTime>(monthStart.AddDays(-1));
            }
            internal System.Nullable<System.DateTime> NextQuarterStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year, date.Month - ((date.Month - 1) % 3), 1).AddMonths(3));
            }
            internal System.Nullable<System.DateTime> NextQuarterEnd(System.DateTime date)
            {
                // Six months past this quarter's start, minus one day, ends the next quarter. In
                // November, October 1 plus six months is April 1 of the next year, so the end is
                // March 31.
                System.DateTime quarterStart = new System.DateTime(date.Year, date.Month - ((date.Month - 1) % 3), 1);
                quarterStart = quarterStart.AddMonths(6);
                return new System.Nullable<System.DateTime>(quarterStart.AddDays(-1));
            }
            internal System.Nullable<System.DateTime> NextYearStart(System.DateTime date)
            {
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year + 1, 1, 1));
            }
            internal System.Nullable<System.DateTime> NextYearEnd(System.DateTime date)
            {
                // January 1 two years ahead, minus one day, is December 31 of next year.
                return new System.Nullable<System.DateTime>(new System.DateTime(date.Year + 2, 1, 1).AddDays(-1));
            }
            internal System.Nullable<System.DateTime> NullStart(System.DateTime date)
            {
                return default(System.Nullable<System.DateTime>);
            }
            internal System.Nullable<System.DateTime> NullEnd(System.DateTime date)
            {
                return default(System.Nullable<System.DateTime>);
            }
        }
    }
}
