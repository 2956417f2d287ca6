/*
 * Reader-derived contract with an ordinal that holds named parameter bindings and a result cache.
 */
namespace QueryRewriting {
	internal interface ICommandParameters : DataReaderWrapper, IOrdinalProvider
	{
		IParameterBinding GetBinding(string name);

		void AddBinding(IParameterBinding binding);

		bool HasBindings();

		ResultCache GetCache();
	}
}
