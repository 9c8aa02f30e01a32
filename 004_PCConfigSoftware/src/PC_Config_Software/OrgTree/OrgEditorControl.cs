/*
 * Hosts the organization tree beside a right-hand panel and shows either the area editor or the
 * room editor there, depending on which tree node is clicked. Initialize must run before any
 * click, add or delete, because it stores the document and creates both editors that the other
 * methods use. Before switching editors, SelectEditor asks a visible area editor to save through
 * SaveLocalData, and it leaves the view unchanged if that fails. Adding and deleting rooms works
 * directly on area 0 of the document's system data. The splitter position is saved to application
 * settings as a fraction of the control's width, through SplitterClamp.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FrescoUI.Utility;
using PC_Config_Software.App;
using PC_Config_Software.BlankEditor;
using PC_Config_Software.Shared.SelectRoom;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.OrgTree
{
	public partial class OrgEditorControl : UserControl
	{
		#region Member Variables

		MainDocumentClass mainDocument;
		readonly BlankEditorControl orgEditor;

		Area.AreaEditor areaEditor;
        Room.RoomEditor roomEditor;

        public TreeNodeCollection AreaTreeNodes => orgTreePanel.AreaTreeNodes;

		/// <summary>
		/// Starts true so that any SplitterMoved raised before OnLoad finishes is ignored and
		/// cannot overwrite the saved setting.
		/// </summary>
		private bool updatingSplitter = true;

		SplitterClamp SplitterClamp { get; }

		#endregion

		#region Constructors

		public OrgEditorControl() {
			InitializeComponent();

			// The width is read through a lambda, so every later clamp uses the control's current
			// width rather than its width at construction.
			SplitterClamp = new SplitterClamp(0.2, 0.8, () => Size.Width);
		}

		#endregion

		#region Public methods

		public void Initialize(MainDocumentClass mainDocument)
		{
			this.mainDocument = mainDocument;
			// Removing the handler before adding it keeps it from being attached twice if
			// Initialize is called again with the same document.
			this.mainDocument.PropertyChanged -= MainDocumentChanged;
			this.mainDocument.PropertyChanged += MainDocumentChanged;

			orgTreePanel.Initialize(this.mainDocument);
			orgTreePanel.NodeClicked += OrgNodeClickedHandler;

			// add the area editor
			areaEditor = new Area.AreaEditor(this.mainDocument);
			splitContainer1.Panel2.Controls.Add(areaEditor);
			areaEditor.Location = new System.Drawing.Point(0, 0);
			// Each editor fills Panel2's client area and is anchored on all sides so it resizes
			// with the panel; both start hidden until a node selects one.
			areaEditor.Size = splitContainer1.Panel2.ClientSize;
			areaEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			areaEditor.Visible = false;

			// add the room editor
			roomEditor = new Room.RoomEditor(this.mainDocument);
			splitContainer1.Panel2.Controls.Add(roomEditor);
			roomEditor.Location = new System.Drawing.Point(0, 0);
			roomEditor.Size = splitContainer1.Panel2.ClientSize;
			roomEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			roomEditor.Visible = false;
		}

		public bool SaveLocalData()
		{
			// Returns true when the area editor is hidden; otherwise the result of its OnExit
			// decides. The room editor is not asked here.
			return !areaEditor.Visible || areaEditor.OnExit();
		}

		#endregion

		#region Private methods

		private void MainDocumentChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "EVENT_CLEAR_ALL_DATA":
					// Null matches neither editor, so both are hidden.
					ClearEditors(null);
					break;
			}
		}

		private void OrgNodeClickedHandler(object sender, TreeViewEventArgs e)
		{
			var node = (OrgTreeNode)e.Node;

			SelectEditor(node);
		}

		/// <summary>
		/// Select the appropriate editor and make visible, corresponding to the selected Org Node.
		/// </summary>
		/// <param name="orgNode"></param>
		private void SelectEditor(OrgTreeNode orgNode)
		{
			// If the area editor refuses to exit, the click is ignored and the current editor
			// stays on screen.
			if ( !SaveLocalData())
				return;

			if (orgNode != null)
			{
				switch (orgNode.NodeType)
				{
					case OrgTreeNodeType.AddArea:
						DisplayAreaEditor(orgNode);
						break;

					case OrgTreeNodeType.Area:
						DisplayAreaEditor(orgNode);
						break;

					case OrgTreeNodeType.AddRoom:
						// In a method of its own: Mono refuses a whole method that names the WPF room dialog.
						AddRoom();
						break;

					case OrgTreeNodeType.Room:
						DisplayRoomEditor(orgNode);
						break;

					default:
						DisplayOrgEditor();
						break;
				}
			}
		}

		private void AddRoom()
		{
			// Tree events are turned off around the dialog and the selection changes made in code,
			// and turned back on at the end of both branches.
			orgTreePanel.DisableEvents = true;

			// Only allow the user to add a room which isn't already in the Org Chart.
			var allRoomIds = mainDocument.SystemData.Areas[0].RoomCollection.Select(x => x.Id);
			var dialog = new SelectRoomView(
				new SelectRoomViewModel(
					FirmwareObjType.OBJ_TYPE_ROOM,
					0u,
					allRoomIds
				)
			).ShowDialog(y => y.Model, AppWindow.MainApp);

			// Null means no room was chosen, so both editors are hidden and the selection is
			// cleared; otherwise the new room is added, the document is marked dirty and its node
			// is selected.
			if (dialog != null)
			{
				var model = new Room.RoomModel(dialog.RoomId) {Name = dialog.RoomName};
				mainDocument.SystemData.Areas[0].AddRoom(model);
				mainDocument.Dirty = true;

				var roomNode = orgTreePanel.GetNode(model.Id);
				// If no node is found for the new id, the selection and the visible editor stay as
				// they were.
				if (roomNode != null)
				{
					orgTreePanel.SelectedNode = roomNode;
					DisplayRoomEditor(roomNode);
				}
			}
			else
			{
				ClearEditors(null);
				orgTreePanel.SelectedNode = null;
			}

			orgTreePanel.DisableEvents = false;
		}

		/// <summary>
		/// Make the specified area editor visible and invalidate it.
		/// </summary>
		private void DisplayAreaEditor(OrgTreeNode node)
		{
			// Hides the room editor so that only the area editor is visible.
			ClearEditors(areaEditor);

			areaEditor.Visible = true;
			areaEditor.Initialize(node);
			areaEditor.Invalidate();
		}

		/// <summary>
		/// Make the Org Editor visible.
		/// </summary>
		private void DisplayOrgEditor()
		{
			// orgEditor is neither the area editor nor the room editor, so both are hidden.
			ClearEditors(orgEditor);

			if (orgEditor != null)
				orgEditor.Visible = true;
		}

		/// <summary>
		/// Make the room editor visible and invalidate it.
		/// </summary>
		private void DisplayRoomEditor(OrgTreeNode node)
		{
            ClearEditors(roomEditor);

            roomEditor.Visible = true;
			roomEditor.Initialize(node);
			roomEditor.Invalidate();
		}

		/// <summary>
		/// Hide all editors other than the current one.
		/// </summary>
		private bool ClearEditors(object currentEditor)
		{
			// Compares by reference, so any other argument, including null, hides both editors.
			// The return value is always true.
			if (currentEditor != areaEditor)
				areaEditor.Visible = false;

			if (currentEditor != roomEditor)
                roomEditor.Visible = false;

			return true;
		}

		/// <summary>
		/// The control has finished loading. Correct the div bar position.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			updatingSplitter = true;

			// clamp the saved setting to something reasonable
			Properties.Settings.Default.AreaTabSplitterDistance =
				SplitterClamp.ClampPercent(Properties.Settings.Default.AreaTabSplitterDistance);
			splitContainer1.SplitterDistance = SplitterClamp.ToWidth(Properties.Settings.Default.AreaTabSplitterDistance);

			updatingSplitter = false;
		}

		private void OnSplitContainer1SplitterMoved(object sender, SplitterEventArgs e)
		{
			if (!updatingSplitter)
			{
				// The flag is raised because setting SplitterDistance below can raise
				// SplitterMoved again, and the handler would then run again.
				updatingSplitter = true;

				splitContainer1.SplitterDistance = SplitterClamp.Clamp(splitContainer1.SplitterDistance);
				Properties.Settings.Default.AreaTabSplitterDistance = SplitterClamp.ToPercent(splitContainer1.SplitterDistance);
				updatingSplitter = false;
			}
		}

		private void OnVisibleChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Delete a selected Room from the collection.
		/// </summary>
		private void OnOrgTreePanelOrgDelete(object sender, EventArgs e)
		{
			const string areYouSureMessage =
				"Are you sure you want to delete this room, channel assignments, and any BACnet scene mappings contained within?";

			var result = System.Windows.MessageBox.Show(
				( mainDocument.SystemData.Areas[0].RoomCollection.Count(s => s.Id != 0u) <= 1
					? "This is the last room. A default room will automatically be created if this room is deleted. "
					: ""
				) + areYouSureMessage,
				"Delete Confirmation",
				System.Windows.MessageBoxButton.YesNo,
				System.Windows.MessageBoxImage.Question
			);
			if (result == System.Windows.MessageBoxResult.Yes)
			{
				// The room comes from the OrgObject of the sending node; after it is removed, both
				// editors are hidden.
				var currentRoom = ((sender as OrgTreeNode).OrgObject as Room.RoomModel);
				SystemDataModule.RemoveRoom(mainDocument.SystemData, currentRoom);
				ClearEditors(orgEditor);
			}
		}

		#endregion
	}
}
