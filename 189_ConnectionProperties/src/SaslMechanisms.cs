/*
 * Exposes field 0 as a string array read with ReadSymbolArray.
 */
namespace ConnectionProperties
{
	internal sealed class SaslMechanisms : DescribedValue
	{
		public string[] Mechanisms()
		{
			string[] g = ReadSymbolArray(base.GetField(0));
			string[] result = g;
			return result;
		}
	}
}
