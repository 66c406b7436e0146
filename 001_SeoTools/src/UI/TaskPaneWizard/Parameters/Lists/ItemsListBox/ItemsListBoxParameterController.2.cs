using System;
using System.Collections.ObjectModel;
using System.Linq;
using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.ItemsListBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ItemsListBox
{
  public class ItemsListParameterItem
  {
    public string Identifier { get; set; }
    public string Title { get; set; }
    public bool IsSelected { get; set; }
  }

  public class ItemsListBoxParameterController :
    ParameterController<ItemsListBoxParameter, UIItemsListBoxParameterModel>
  {
    private Map<ItemsListParameterItem, UIItemsListBoxParameterItem> _map;

    public ItemsListBoxParameterController(ItemsListBoxParameter parameter) : base(parameter)
    {
    }

    protected override UIItemsListBoxParameterModel CreateModel()
    {
      return new UIItemsListBoxParameterModel();
    }

    protected override void SetModelFromParameter()
    {
      base.SetModelFromParameter();

      // Entries are trimmed and lowercased, so "A, b" split on "," matches identifiers "a" and
      // "B".
      var values = Parameter.CommaStringValue.Split(new[] { Parameter.Separator }, StringSplitOptions.None)
        .Select(x => x.Trim().ToLower());

      _map = Parameter.Items.ToMap(x => new UIItemsListBoxParameterItem
      {
        Title = !string.IsNullOrEmpty(x.Title) ? x.Title : x.Identifier.ToString(),
        IsSelected = !string.IsNullOrEmpty(Parameter.CommaStringValue)
          ? values.Contains(x.Identifier.ToLower())
          : x.IsSelected
      });

      Model.Items = new ObservableCollection<UIItemsListBoxParameterItem>(_map.Forward);

      foreach (var item in Model.Items)
      {
        item.PropertyChanged += (sender, e) => OnItemPropertyChanged(e.PropertyName);
      }

      // Writes the initial selection back at once; the query is deferred, so IsSelected is read
      // whenever Parameter.Value is enumerated.
      Parameter.Value = from model in Model.Items where model.IsSelected select Map(model);
    }

    /// <summary>
    /// Selection changes arrive through the per-item handlers instead.
    /// </summary>
    protected override void OnModelPropertyChanged(string property)
    {
    }

    private void OnItemPropertyChanged(string property)
    {
      if (property == "IsSelected")
      {
        Parameter.Value = from model in Model.Items where model.IsSelected select Map(model);
      }
    }

    private ItemsListParameterItem Map(UIItemsListBoxParameterItem model)
    {
      return _map.Reverse[model];
    }
  }
}
