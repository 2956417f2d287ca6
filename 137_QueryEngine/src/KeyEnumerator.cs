/*
 * Minimal enumerator: MoveNext advances and GetCurrent returns an object.
 */
namespace QueryEngine {
	internal interface KeyEnumerator {
		object GetCurrent();
		bool MoveNext();
	}
}
