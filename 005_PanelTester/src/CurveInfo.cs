using System;

namespace PanelTester
{
    /// <summary>
    /// Curve Info Pair class data
    /// </summary>
    public class CurveInfo
    {
        /// <summary>
        /// Curve Info Number 
        /// </summary>
        public int CurveNumber { get; set; }

        /// <summary>
        /// Curve Info Description 
        /// </summary>
        public String CurveDescription { get; set; } 
    }
}
