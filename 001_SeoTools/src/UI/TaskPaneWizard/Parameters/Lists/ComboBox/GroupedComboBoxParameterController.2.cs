using System.Collections.ObjectModel;
using System.Linq;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
  public class GroupedComboBoxParameterController :
    ParameterController<GroupedComboBoxParameter, UIGroupedComboBoxParameterModel>
  {
    private ParameterModelPair<IGroupedComboBoxParameterItem, UIGroupedComboBoxParameterItem>[] _items;
    private bool _isSettingModel;

    public GroupedComboBoxParameterController(GroupedComboBoxParameter parameter) : base(parameter)
    {
    }

    protected override UIGroupedComboBoxParameterModel CreateModel()
    {
      return new UIGroupedComboBoxParameterModel();
    }

    protected override void SetModelFromParameter()
    {
      base.SetModelFromParameter();

      // Raised while the model is rebuilt so the SelectedItem assignment below is not written back
      // to Parameter.Value through OnModelPropertyChanged.
      _isSettingModel = true;

      _items = Parameter.Items.Select(x => new ParameterModelPair<IGroupedComboBoxParameterItem,
        UIGroupedComboBoxParameterItem>(x, new UIGroupedComboBoxParameterItem
      {
        Title = !string.IsNullOrEmpty(x.Title) ? x.Title : x.Identifier.ToString(),
        Group = x.Group
      }))
        .ToArray();

      Model.Items = new ObservableCollection<UIGroupedComboBoxParameterItem>(_items.Select(x => x.Model));
      // Matched by reference; a stored value that is not one of Parameter.Items leaves nothing
      // selected.
      Model.SelectedItem = Parameter.Value != null
        ? _items.FirstOrDefault(x => x.Parameter == Parameter.Value)?.Model
        : null;

      _isSettingModel = false;
    }

    protected override void OnModelPropertyChanged(string property)
    {
      if (property == "SelectedItem")
      {
        if (!_isSettingModel)
        {
          // Single throws unless the selected model is one built in SetModelFromParameter; every
          // item gets its own new model.
          Parameter.Value = Model.SelectedItem != null
            ? _items.Single(x => x.Model == Model.SelectedItem).Parameter
            : null;
        }
      }
    }
  }

  public class GroupedComboBoxCustomValueParameterItem : IListParameterItem,
    IGroupedComboBoxCustomValueParameterItem, IGroupedComboBoxParameterItem
  {
    public string Identifier { get; set; }
    public string Title { get; set; }
    public string Group { get; set; }
    public bool IsCustom { get; set; }
  }

  public class GroupedComboBoxParameterItem : IListParameterItem, IGroupedComboBoxParameterItem
  {
    public string Identifier { get; set; }
    public string Title { get; set; }
    public string Group { get; set; }
  }
}
