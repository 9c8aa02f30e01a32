namespace PC_Config_Software.Scripts.ViewModel
{
  using PC_Config_Software.Scripts.Model;
  using System;
  using System.Xml;

  /// <summary>
  /// Placeholder "click to add" tree item; it carries no data, so it loads nothing and must never
  /// be saved.
  /// </summary>
  public class AddViewModel : TreeViewItemViewModel
  {
    #region Constants
    public const string XmlNodeName = "Add";
    #endregion

    #region Private Members
    private AddModel dataModel;
    #endregion

    #region Constructor
    public AddViewModel(TreeViewItemViewModel parent)
      : base(parent, LazyLoadActive)
    {
      DataType = TaskItemType.Add;
      DataModel = new AddModel();
    }
    #endregion

    #region Properties
    public AddModel DataModel
    {
      get { return dataModel; }
      set
      {
        if (value != dataModel)
        {
          dataModel = value;
        }
      }
    }

    public static string Description
    {
      get
      {
        return "<Click to Add>";
      }
    }
    #endregion

    #region Public Methods
    //! Deep copies this object.
    public override TreeViewItemViewModel DeepCopy()
    {
      AddViewModel newItem = (AddViewModel)MemberwiseClone();
      newItem.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
      newItem.DataModel = (AddModel)DataModel.DeepCopy();

      foreach (var child in this.Children)
      {
        var newChild = child.DeepCopy();
        newChild.Parent = newItem;
        newItem.Children.Add(newChild);
      }
      return newItem;
    }

    //! Checks if this object is valid for saving to the script file
    public override bool IsValid()
    {
      // Always valid, so it never blocks validation of its parent.
      return true;
    }

    //! The add step has nothing to load from XML
    public override bool LoadFromXml(XmlNode xmlNode)
    {
      return true;
    }

    //! The add step is never saved to a project file
    public override void SaveToXml(XmlWriter writer)
    {
      // Throws so that any save path that reaches this placeholder fails loudly instead of writing
      // it to the file.
      throw new InvalidOperationException("Add step should never be written to a project!");
    }
    #endregion
  }
}
