/*
 * Picks a shared read lock or an exclusive write lock in ArrayLock.Enter.
 */
namespace Brareza.LogViewer.Framework
{
	public enum LockMode
	{
		Read,
		Write
	}
}
