using System;

namespace Brareza.Database.DataAccessLayer.Attributes
{
	/// <summary>
	/// Maps a field of a row class to the result column at this position (0-based).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ColumnNumberAttribute : Attribute
	{
		public ColumnNumberAttribute(int number)
		{
			Number = number;
		}

		public int Number { get; private set; }
	}
}
