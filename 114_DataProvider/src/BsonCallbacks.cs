/*
 * Callback contract: PushNode takes a name and an int kind, PopNode takes only a name, and tokens
 * and markers arrive through their own calls.
 */
namespace DataProvider
{
	internal interface BsonCallbacks
	{
		void OnToken(string token);
		void PopNode(string name);
		void OnMarker(int marker, string name);
		void PushNode(string name, int kind);
	}
}
