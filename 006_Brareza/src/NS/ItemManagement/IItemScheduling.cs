namespace Brareza.NS.ItemManagement
{
	/// <summary>
	/// An item the NS scheduler runs.
	/// </summary>
	public interface IItemScheduling
	{
		void OnSchedule(string identifier);
	}
}
