using System;

namespace RalviLin.Event
{
    public class AssemblyEventArgs : EventArgs
    {
    }
}
