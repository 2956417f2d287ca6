/*
 * Named reader wrapper with an ordinal that takes an object array of values.
 */
namespace QueryRewriting {
	internal interface IParameterBinding : DataReaderWrapper, IOrdinalProvider
	{
		void SetValues(object[] values);

		void SetName(string name);
	}
}
