/*
 * Names a target and executes against a value holder.
 */
namespace QueryEngine {
	internal interface IErrorReporter {
		string GetTargetName();
		void Execute(QueryEngine.IValueHolder holder);
	}
}
