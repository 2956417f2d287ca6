/*
 * Contract that sets a string parameter, or clears it, at an integer index.
 */
namespace eo160w
{
	internal interface IParameterSink
	{
		void SetParameter(int index, string value);

		void ClearParameter(int index);
	}
}
