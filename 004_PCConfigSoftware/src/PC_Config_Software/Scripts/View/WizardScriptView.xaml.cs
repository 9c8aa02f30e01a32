using System;
using System.Windows.Controls;
using PC_Config_Software.Scripts.Model;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// The editor of a script: its number, its name and whether it runs on startup.
    /// </summary>
    public partial class WizardScriptView : UserControl
    {
        public WizardScriptView()
        {
            InitializeComponent();
            comboBoxStart.ItemsSource = Enum.GetValues(typeof(ScriptModel.StartUp));
        }
    }
}
