/*
 * Plain Asn1Object subclass that keeps every base default, including tag 5 and raw-content
 * encoding.
 */
namespace QueryRewriting
{
	internal class Asn1Generic : Asn1Object
	{
		public Asn1Generic()
			: base()
		{
		}
	}
}
