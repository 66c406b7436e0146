namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    /// <summary>
    /// A named period whose start and end are computed from a reference date. Either function may
    /// return null, meaning the period supplies no date of its own.
    /// </summary>
    public class DateRange
    {
        private readonly string name;
        private readonly System.Func<System.DateTime, System.Nullable<System.DateTime>> startDate;
        private readonly System.Func<System.DateTime, System.Nullable<System.DateTime>> endDate;
        public string Name
        {
            get { return name; }
        }
        public System.Func<System.DateTime, System.Nullable<System.DateTime>> StartDate
        {
            get { return startDate; }
        }
        public System.Func<System.DateTime, System.Nullable<System.DateTime>> EndDate
        {
            get { return endDate; }
        }
        /// <summary>
        /// Both functions are required and throw ArgumentNullException when null. The name is not
        /// checked and may be null.
        /// </summary>
        public DateRange(string name, System.Func<System.DateTime, System.Nullable<System.DateTime>> startDate, System.Func<System.DateTime, System.Nullable<System.DateTime>> endDate)
        {
            if (startDate == null)
            {
                throw CreateArgumentNullException(Module1.adf<string>(407433405u));
            }

            if (endDate == null)
            {
                throw CreateArgumentNullException(Module1.ade<string>(3954751687u));
            }

            this.name = name;
            this.startDate = startDate;
            this.endDate = endDate;
        }
        internal static System.ArgumentNullException CreateArgumentNullException(string paramName)
        {
            return new System.ArgumentNullException(paramName);
        }
    }
}
