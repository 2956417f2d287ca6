/*
 * Receives JSON structure events: named starts and ends of objects and arrays, and values with an
 * int type.
 */
namespace DataProvider
{
	internal interface JsonEventSink
	{
		void StartObject(string name);
		void EndObject(string name);
		void WriteValue(int type, string value);
		void StartArray(string name);
		void EndArray(string name);
	}
}
