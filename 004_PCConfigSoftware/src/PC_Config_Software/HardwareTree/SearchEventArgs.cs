using System;

namespace PC_Config_Software.HardwareTree
{
    /// <summary>The text a search box changed to.</summary>
    public class SearchEventArgs : EventArgs
    {
        public SearchEventArgs(string searchText)
        {
            SearchText = searchText;
        }

        public string SearchText { get; }
    }
}
