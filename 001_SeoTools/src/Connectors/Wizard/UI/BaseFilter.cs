/*
 * Describes a connector directory filter and lets callers branch on its type through Match, with
 * one function per filter kind.
 */
using System;

namespace SeoTools.Connectors.Wizard.UI
{
    public class BaseFilter
    {
        public string Name { get; }
        public FilterType Type { get; }

        /// <summary>
        /// Type is left at the default value of FilterType.
        /// </summary>
        public BaseFilter(string name)
        {
            this.Name = name;
        }
        public BaseFilter(string name, FilterType type)
        {
            this.Name = name;
            this.Type = type;
        }

        public BaseFilter(FilterType type)
        {
            this.Name = type.ToString();
            this.Type = type;
        }

        /// <summary>
        /// Only categoryFunc is checked for null. A Category type is cast to CategoriesFilter, so
        /// only that subclass may carry it, and any other type value falls back to allFunc.
        /// </summary>
        public T Match<T>(Func<CategoriesFilter, T> categoryFunc, Func<BaseFilter, T> allFunc, Func<BaseFilter, T> newFunc, Func<BaseFilter, T> updatesFunc)
        {
            if (categoryFunc == null)
            {
                throw new ArgumentNullException(nameof(categoryFunc));
            }

            switch (Type)
            {
                case FilterType.Category:
                    return categoryFunc((CategoriesFilter)this);

                case FilterType.All:
                    return allFunc(this);

                case FilterType.New:
                    return newFunc(this);

                case FilterType.Updates:
                    return updatesFunc(this);

                default:
                    return allFunc(this);
            }
        }
    }
}
