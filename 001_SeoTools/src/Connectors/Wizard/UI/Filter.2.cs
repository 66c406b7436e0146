using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SeoTools.Utils;

namespace SeoTools.Connectors.Wizard.UI
{
    /// <summary>
    /// Holds either a category filter or an updates filter. The implicit conversions let either one
    /// be passed where a Filter is expected.
    /// </summary>
    public class Filter : Either<CategoryFilter, UpdatesFilter>
    {
        public Filter(CategoryFilter category) : base(category)
        {
        }

        public Filter(UpdatesFilter updates) : base(updates)
        {
        }

        /// <summary>
        /// Неявное приведение из <see cref="CategoryFilter" />
        /// </summary>
        public static implicit operator Filter(CategoryFilter category) => new Filter(category);

        public static implicit operator Filter(UpdatesFilter updates) => new Filter(updates);
    }

    /// <summary>
    /// Категория для фильтрации списка расширений
    /// </summary>
    public class CategoryFilter
    {
        private readonly string name;

        public string Name => name;

        public CategoryFilter(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Equality is by Name only, consistent with GetHashCode, so equal categories behave as one
        /// key in dictionaries and sets.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CategoryFilter other)
                return Name == other.Name;

            return false;
        }

        public override int GetHashCode()
        {
            // The default comparer also hashes a null Name without throwing.
            return 539060726 + EqualityComparer<string>.Default.GetHashCode(Name);
        }
    }
}
