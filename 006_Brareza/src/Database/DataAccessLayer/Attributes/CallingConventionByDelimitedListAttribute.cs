using System;

namespace Brareza.Database.DataAccessLayer.Attributes
{
	/// <summary>
	/// List arguments of the method are sent as one text, items joined by the delimiter, with
	/// nullValue standing for a null item, at most batchSize items per call of the procedure.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class CallingConventionByDelimitedListAttribute : Attribute
	{
		public CallingConventionByDelimitedListAttribute(char delimiter, string nullValue, int batchSize)
		{
			Delimiter = delimiter;
			NullValue = nullValue;
			BatchSize = batchSize;
		}

		public char Delimiter { get; private set; }

		public string NullValue { get; private set; }

		public int BatchSize { get; private set; }
	}
}
