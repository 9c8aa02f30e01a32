using System;

namespace PC_Config_Software.Export
{
    /// <summary>
    /// The controller's firmware does not support a part of the project being sent; the message
    /// says which and what to do.
    /// </summary>
    public class IncompatibleVersionException : Exception
    {
        public IncompatibleVersionException(string message) : base(message)
        {
        }
    }
}
