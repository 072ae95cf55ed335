using System;

namespace Brareza.Database.DataAccessLayer.Attributes
{
	/// <summary>
	/// Tells what the value a data access method returns stands for.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ReturnValueAttribute : Attribute
	{
		public ReturnValueAttribute(ReturnValueType type)
		{
			Type = type;
		}

		public ReturnValueType Type { get; private set; }
	}
}
