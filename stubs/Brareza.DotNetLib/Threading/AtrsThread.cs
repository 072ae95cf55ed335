// Stands in for Brareza.DotNetLib.Threading.AtrsThread of the vendor's .NET platform library: the base of
// a worker thread object. 001 only derives from it (DataLoaderThread, obsolete); nothing starts one.
namespace Brareza.DotNetLib.Threading
{
	public abstract class AtrsThread
	{
		protected AtrsThread()
		{
		}

		protected virtual void OnInitThread()
		{
		}

		protected virtual void OnStopThread()
		{
		}

		protected abstract void OnExecute();
	}
}
