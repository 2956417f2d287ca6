/*
 * Reports a key size as an int.
 */
namespace QueryEngine {
	internal interface IKeySize {
		int GetKeySize();
	}
}
