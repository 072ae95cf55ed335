using System.Security.AccessControl;
using System.Security.Principal;

namespace Alvovio.Installation.Context
{
	#region CompleteEventArgs
	/// <summary>
	/// Provides information about the completion of a manager
	/// </summary>
	public class CompleteEventArgs : ProgressEventArgs
	{
		private ManagerTaskState _result;
		private object _data;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="result">The task state the manager was in when it completed</param>
		public CompleteEventArgs(ManagerTaskState result)
			: base(100, string.Empty)
		{
			_result = result;
			// Sets the inherited field directly so the value is 100 whatever the base constructor
			// does with its percent argument.
			this.percent_Complete = 100;
		}

		/// <summary>
		/// Creates an instance of the CompleteEventArgs
		/// </summary>
		/// <param name="result"></param>
		/// <param name="data"></param>
		public CompleteEventArgs(ManagerTaskState result, object data) : this(result)
		{
			_data = data;
		}

        /// <summary>
        /// Creates an instance of the CompleteEventArgs
        /// </summary>
        /// <param name="result"></param>
        /// <param name="data"></param>
        /// <param name="message"></param>
        public CompleteEventArgs(ManagerTaskState result, object data,string message)
            : this(result, data)
        {
            // Overwrites the empty message passed to the base constructor through the chained
            // constructors.
            msg = message;
        }

		/// <summary>
		/// Gets the result
		/// </summary>
		public ManagerTaskState Result
		{
			get { return _result; }
		}

		/// <summary>
		/// Access to arbitrary data
		/// </summary>
		public object StateData
		{
			// Null unless a constructor taking data was used; the consumer must know the concrete
			// type to cast it.
			get { return _data; }
		}
	}
	#endregion CompleteEventArgs
}
