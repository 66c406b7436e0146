/*
 * A Category-type filter whose Name is always "Category" and whose chosen category is held in
 * CategoryName.
 */
namespace SeoTools.Connectors.Wizard.UI
{
    public class CategoriesFilter : BaseFilter
    {
        public CategoriesFilter(string categoryName) : base(FilterType.Category)
        {
            this.CategoryName = categoryName;
        }

        public string CategoryName { get; }
    }
}
