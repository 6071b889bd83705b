/*
 * Lists the three notification center states: two idle outcomes and retrieving.
 */
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
    public enum NotificationCenterState
    {
        IdleSuccess,
        IdleError,
        Retrieving
    }
}
