/*
 * Event data that carries one integer panel value, fixed at construction and exposed read-only
 * through Value.
 */
using System;
using System.IO.Ports;


using System.Management;

namespace FrescoService.Legacy
{
    #region Panel Events
    public class FSPanelEvent : EventArgs
    {
        private int _value;

        public FSPanelEvent(int value)
        {
            _value = value;
        }

        public int Value
        {
            get { return _value; }
        }
    }
    #endregion
}
