/*
 * Declares a sealed, internal subclass of CodedException whose constructor passes its integer code
 * and message straight to the base constructor.
 */
namespace AccessDataProvider
{
	internal sealed class LabeledValue : CodedException
	{
		public LabeledValue(int code, string message) : base(code, message)
		{
		}
	}
}
