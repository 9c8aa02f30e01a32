namespace PC_Config_Software.HardwareTree
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Delegate for passing across events referencing node click
    /// </summary>
    /// <param name="sender">This keyword or form</param>
    /// <param name="e">Event Arguements</param>
    public delegate void NodeClickedEvent(object sender, TreeNodeMouseClickEventArgs e);

    /// <summary>
    /// Delegate for passing across events referencing right click on node
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="TreeNodeMouseClickEventArgs" /> instance containing the event data.</param>
    public delegate void HardwareOrgNodeClickedEvent(object sender, TreeNodeMouseClickEventArgs e);

    /// <summary>
    /// Delegate for passing across events referencing a change in HardwareTree
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    public delegate void HardwareTreeStateChange(object sender, EventArgs e);

    /// <summary>
    /// Delegate for passing across events relating to a change in search text
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="SearchEventArgs"/> instance containing the event data.</param>
    public delegate void SearchTextChanged(object sender, SearchEventArgs e);
}
