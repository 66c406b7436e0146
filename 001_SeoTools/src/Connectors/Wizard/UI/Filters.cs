namespace SeoTools.Connectors.Wizard.UI
{
    public class UpdatesFilter
    {
        /// <summary>
        /// Equality checks only the kind, so every instance, including subclasses, matches any
        /// other.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is UpdatesFilter;
        }

        /// <summary>
        /// A fixed hash keeps all equal instances hashing alike.
        /// </summary>
        public override int GetHashCode()
        {
            return 816503659;
        }
    }

    public class AllFilter
    {
        public override bool Equals(object obj)
        {
            return obj is AllFilter;
        }

        public override int GetHashCode()
        {
            return 816712659;
        }
    }

    public class NewFilter
    {
        public override bool Equals(object obj)
        {
            return obj is NewFilter;
        }

        public override int GetHashCode()
        {
            return 834503659;
        }
    }
}
