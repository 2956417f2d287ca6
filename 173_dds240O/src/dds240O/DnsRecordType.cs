/*
 * Holds one record type's mnemonic and its ordered field names, with h kept equal to the number of
 * names.
 */
namespace dds240O
{
	internal sealed class DnsRecordType
	{
		public string T = "";
		public int h = 0;
		public string[] I = new string[0];

		internal DnsRecordType(string a, string[] b)
		{
			T = a;
			h = b.Length;
			I = b;
		}
	}
}
