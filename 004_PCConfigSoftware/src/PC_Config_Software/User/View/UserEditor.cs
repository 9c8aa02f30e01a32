/*
 * Shows the WPF UsersView in a Windows Forms dialog through an ElementHost that fills it. The
 * document given at construction is kept for Initialize, which binds a new UsersViewModel over the
 * chosen controller's UserAccounts.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using PC_Config_Software.User.ViewModel;

namespace PC_Config_Software.User.View
{
    /// <summary>The controller's user accounts: UsersView in a dialog, over the controller's UserAccounts.</summary>
    public class UserEditor : Form
    {
        private readonly MainDocumentClass mainDocument;
        private readonly UsersView usersView = new UsersView();

        public UserEditor(MainDocumentClass document)
        {
            mainDocument = document;
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = usersView });
            Text = "User Accounts";
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Call this before showing the dialog, or the view has no DataContext. Each call replaces
        /// the previous view model.
        /// </summary>
        public void Initialize(FrescoModel controller) => usersView.DataContext = new UsersViewModel(controller.UserAccounts, mainDocument);
    }
}
