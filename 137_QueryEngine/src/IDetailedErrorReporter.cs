/*
 * Adds entry callbacks with required, encrypted and signed flags to ErrorReporter.
 */
namespace QueryEngine {
	internal interface IDetailedErrorReporter : QueryEngine.ErrorReporter {
		void OnEntry(string name, string value, bool required, bool encrypted, bool signed);
	}
}
