using System;

namespace Brareza.Database.DataAccessLayer.Attributes
{
	/// <summary>
	/// Names the stored procedure a data access method runs.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ProcedureNameAttribute : Attribute
	{
		public ProcedureNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
