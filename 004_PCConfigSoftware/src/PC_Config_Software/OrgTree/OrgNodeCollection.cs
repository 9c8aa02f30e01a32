/*
 * Wraps a WinForms TreeNodeCollection so that OrgTreeNode items can be added and removed, and null
 * nodes are ignored. If no collection is passed in, it keeps the Nodes of a temporary TreeView
 * that is disposed straight away.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace PC_Config_Software.OrgTree
{
	public class OrgNodeCollection: INotifyPropertyChanged
	{
		#region Constructors

		public OrgNodeCollection(TreeNodeCollection organization)
		{
			if (organization == null)
			{
				using (var tv = new TreeView())
				{
					Collection = tv.Nodes;
				}
			}
			else
			{
				Collection = organization;
			}
		}

		#endregion

		#region Properties

		public TreeNodeCollection Collection { get; }

		#endregion

		#region Methods

		public void Remove(OrgTreeNode node)
		{
			if (node != null)
			{
				Collection.Remove(node);
			}
		}

		public int Add(OrgTreeNode node)
		{
			if (node != null)
			{
				return Collection.Add(node);
			}

			// A null node is not added and gives -1 instead of an index.
			return -1;
		}

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
