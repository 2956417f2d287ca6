/*
 * Declares one Clear method with no arguments and no result.
 */
namespace QueryEngine {
	internal interface Disposable {
		void Clear();
	}

}
