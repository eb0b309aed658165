// Stand-in for the CAO host's library (CAOPROVLib): the event interface that the controller names
// as its COM source interface.
using System.Runtime.InteropServices;

namespace CAOPROVLib
{
    [ComVisible(true)]
    public interface _ICaoProvControllerEvents
    {
    }
}
