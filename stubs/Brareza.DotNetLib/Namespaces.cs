// Namespaces of the vendor's .NET platform library (Brareza.DotNetLib) that 001 imports but whose types it
// does not use. A namespace of a referenced assembly exists only through a type in it, so each holds one
// empty internal class.
namespace Brareza.DotNetLib.Data
{
	internal static class NamespaceMarker
	{
	}
}

namespace Brareza.DotNetLib.IO
{
	internal static class NamespaceMarker
	{
	}
}

namespace Brareza.DotNetLib.Configuration.Client
{
	internal static class NamespaceMarker
	{
	}
}

namespace Brareza.Microsoft.Win32
{
	internal static class NamespaceMarker
	{
	}
}
