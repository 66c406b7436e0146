using System;
using SeoToolsConnectorApi.Client;

namespace SeoTools.Connectors.Wizard.UI
{
    /// <summary>
    /// Фильтр отображения списка пакетов
    /// </summary>
    public class BaseFilter
    {
        /// <summary>
        /// Отображаемое имя фильтра
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Вид фильтра
        /// </summary>
        private readonly FilterType type;

        public string Name => name;

        public FilterType Type => type;

        /// <summary>
        /// With this constructor, Type is left at default(FilterType).
        /// </summary>
        public BaseFilter(string name)
        {
            this.name = name;
        }

        public BaseFilter(string name, FilterType type)
        {
            this.name = name;
            this.type = type;
        }

        public BaseFilter(FilterType filterType)
        {
            this.name = filterType.ToString();
            this.type = filterType;
        }

        /// <summary>
        /// Only categoryFunc is checked for null here. Types outside the listed cases fall back to
        /// allFunc.
        /// </summary>
        public T Match<T>(Func<CategoriesFilter, T> categoryFunc, Func<BaseFilter, T> allFunc,
            Func<BaseFilter, T> newFunc, Func<BaseFilter, T> updatesFunc)
        {
            if (categoryFunc == null)
                throw new ArgumentNullException(nameof(categoryFunc));

            switch (Type)
            {
                case FilterType.All:
                    return allFunc(this);
                case FilterType.New:
                    return newFunc(this);
                case FilterType.Updates:
                    return updatesFunc(this);
                case FilterType.Category:
                    // The cast requires a CategoriesFilter instance. A plain BaseFilter built with
                    // FilterType.Category throws InvalidCastException here.
                    return categoryFunc((CategoriesFilter) this);
                default:
                    return allFunc(this);
            }
        }
    }

    public class CategoriesFilter : BaseFilter
    {
        private readonly string categoryName;

        public string CategoryName => categoryName;

        /// <summary>
        /// Name becomes the enum text, while the category itself is kept in CategoryName.
        /// </summary>
        public CategoriesFilter(string categoryName) : base(FilterType.Category)
        {
            this.categoryName = categoryName;
        }
    }
}
