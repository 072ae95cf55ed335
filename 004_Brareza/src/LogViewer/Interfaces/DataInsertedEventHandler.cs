/*
 * Handler signature that receives the raising log store and the list of inserted entries.
 */
using System.Collections.Generic;

namespace Brareza.LogViewer.Interfaces
{
	public delegate void DataInsertedEventHandler(ILogDataStore sender, IList<LogData> data);
}
