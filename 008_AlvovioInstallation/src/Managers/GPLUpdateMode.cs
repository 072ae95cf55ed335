/*
 * Distinguishes two update modes, User and SIM, numbered 0 and 1.
 */
namespace Alvovio.Installation.Managers
{
    public enum GPLUpdateMode
    {
        User, SIM
    }
}
