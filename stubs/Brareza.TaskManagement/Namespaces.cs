// Namespaces of the vendor's task platform library (Brareza.TaskManagement) that 001 imports but whose types
// it does not use. A namespace of a referenced assembly exists only through a type in it, so each holds one
// empty internal class.
namespace Brareza.TaskManagement.Common.Configuration
{
	internal static class NamespaceMarker
	{
	}
}

namespace Brareza.TaskManagement.Common.ClientTask
{
	internal static class NamespaceMarker
	{
	}
}

namespace Brareza.TaskManagement.Common.ClientTask.Configuration.Client
{
	internal static class NamespaceMarker
	{
	}
}
