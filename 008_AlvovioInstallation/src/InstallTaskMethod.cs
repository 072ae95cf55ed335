namespace Alvovio.Installation
{
    /// <summary>
    /// A piece of install or configuration work that an InstallTask runs when the queue reaches it.
    /// </summary>
    public delegate void InstallTaskMethod();
}
