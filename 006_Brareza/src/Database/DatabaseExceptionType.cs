using System;

namespace Brareza.Database
{
	/// <summary>
	/// The kind of database failure a DatabaseContextTypedException carries; no code here raises
	/// one, so no kind is named.
	/// </summary>
	[Serializable]
	public enum DatabaseExceptionType
	{
	}
}
