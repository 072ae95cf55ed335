// Stands in for Brareza.NS.Serialization.SerializationMode: why items are being (de)serialized.
namespace Brareza.NS.Serialization
{
	public enum SerializationMode
	{
		Normal,
		Install,
		Upgrade,
	}
}
