/*
 * Wraps a CommentModel as a tree node for a script comment step. Its Comment text is shown in
 * angle brackets as Description, and setting it raises change notifications and the dirty event.
 * LoadFromXml takes the node's Value as the text and passes each child node to LoadChildNode.
 * SaveToXml writes the text as an XML comment only when it is non-empty.
 */
namespace PC_Config_Software.Scripts.ViewModel
{
  using PC_Config_Software.Utility;
  using PC_Config_Software.Scripts.Model;
  using System;
  using System.Xml;

  public class CommentViewModel : TreeViewItemViewModel
  {
    #region Constants
    public const string XmlNodeName = "Comment";
    #endregion

    #region Private Members
    private CommentModel dataModel;
    #endregion

    #region Constructor
    public CommentViewModel(TreeViewItemViewModel parent)
      : base(parent, LazyLoadActive)
    {
      DataType = TaskItemType.Comment;
      DataModel = new CommentModel();
    }
    #endregion

    #region Properties
    public CommentModel DataModel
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

    public string Description
    {
      get
      {
        // For example, "setup" gives "<setup>", while null or "" gives an empty string.
        if (string.IsNullOrEmpty(Comment))
        {
          return string.Empty;
        }
        else
        {
          return "<" + this.Comment + ">";
        }
      }
    }

    public string Comment
    {
      get
      {
        return DataModel.Comment;
      }
      set
      {
        DataModel.Comment = value;
        // XmlNodeName equals "Comment", so this notifies the Comment property. Description is
        // notified too because it is derived from the comment text.
        OnPropertyChanged(XmlNodeName);
        OnPropertyChanged("Description");
        OnPropertyChanged(ScriptDataIsDirtyEvent);
      }
    }
    #endregion

    #region Public Methods
    //! Deep copies this object.
    public override TreeViewItemViewModel DeepCopy()
    {
      CommentViewModel newItem = (CommentViewModel)MemberwiseClone();
      // MemberwiseClone shares the original Children collection, so the copies need a fresh one.
      // Without it, the copied children would be added to the original node.
      newItem.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
      newItem.DataModel = (CommentModel)DataModel.DeepCopy();

      foreach (var child in this.Children)
      {
        var newChild = child.DeepCopy();
        // Each copied child points back to the new node, not the original.
        newChild.Parent = newItem;
        newItem.Children.Add(newChild);
      }
      return newItem;
    }

    //! Checks if this object is valid for saving to the script file
    public override bool IsValid()
    {
      // An empty comment is not saved, so it counts as invalid.
      if (string.IsNullOrEmpty(this.Comment))
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    //! Populates this ViewModel from the given XML node
    public override bool LoadFromXml(System.Xml.XmlNode xmlNode)
    {
      string item = string.Empty;
      string value = string.Empty;

      try
      {
        if (xmlNode.Value != null)
        {
          // item and value are only used to build the error message below.
          item = "comment";
          value = xmlNode.Value;
          Comment = xmlNode.Value;
        }

        if (xmlNode.HasChildNodes)
        {
          foreach (XmlNode childNode in xmlNode.ChildNodes)
          {
            LoadChildNode(childNode);
          }
        }
      }
      catch (Exception ex)
      {
        ErrorHandler.ErrorMessage(
          "Error loading a script comment from the project file.  The value for " + item + " which is set to " + value + " is invalid.",
          ErrorTypes.FileError,
          System.Reflection.MethodBase.GetCurrentMethod().Name,
          ex,
          System.Diagnostics.TraceEventType.Error);
        return false;
      }

      return true;
    }

    //! Saves information about this step to a project file
    public override void SaveToXml(XmlWriter writer)
    {
      // Nothing is written when the text is empty, so that step is gone after a reload.
      if (!string.IsNullOrEmpty(this.Comment))
      {
        writer.WriteComment(this.Comment);
      }
    }
    #endregion
  }
}
