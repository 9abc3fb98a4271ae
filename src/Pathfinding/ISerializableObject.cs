/*
 * Object that saves and loads its own settings through a serializer.
 */
namespace Pathfinding
{
	public interface ISerializableObject
	{
		void SerializeSettings (AstarSerializer serializer);
		void DeSerializeSettings (AstarSerializer serializer);
	}
}
