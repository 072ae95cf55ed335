/*
 * Five readiness levels: None is 0, then Okay through Critical rise numerically.
 */
namespace Alvovio.Installation.UI.Controls
{
    public enum ReadinessCondition
    {
        None,
        Okay,
        Information,
        Warning,
        Critical
    }
}
