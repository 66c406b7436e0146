/*
 * Defines filter values for the wizard's suite list. Filter is a two-case union over a category
 * filter and an updates filter, with implicit conversions so either can be passed where a Filter
 * is expected. The marker classes carry no data: any two instances of the same class are equal and
 * share one constant hash code. Category filters are equal when their names match.
 */
using System.Collections.Generic;

namespace SeoTools.Connectors.Wizard.UI
{
    public class Filter : SeoTools.Utils.Either<CategoryFilter, UpdatesFilter>
    {
        public Filter(CategoryFilter category) : base(category) { }
        public Filter(UpdatesFilter updates) : base(updates) { }
        public static implicit operator Filter(CategoryFilter category) => new Filter(category);
        public static implicit operator Filter(UpdatesFilter updates) => new Filter(updates);
    }

    public class CategoryFilter
    {
        public string Name { get; }
        public CategoryFilter (string name)
        {
            this.Name = name;
        }

        public override bool Equals(object obj)
        {
            CategoryFilter objectAsCategoryFilter = obj as CategoryFilter;
            // A null or differently typed argument is unequal, and names compare ordinally, so
            // case matters.
            return objectAsCategoryFilter != null && this.Name == objectAsCategoryFilter.Name;
        }

        public override int GetHashCode()
        {
            // Combines a fixed seed with the name's hash; a null name is accepted by the default
            // comparer, so this does not throw.
            return 539060726 + EqualityComparer<string>.Default.GetHashCode(this.Name);
        }
    }

    public class UpdatesFilter
    {
        public override bool Equals(object obj)
        {
            return obj is UpdatesFilter;
        }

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
