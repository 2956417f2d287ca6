/*
 * A pEQ subtype whose Vz supplies a pEu converter, and whose buffer constructors run WH over the
 * given range.
 */
using fn200a;
namespace fn200a
{
	internal sealed class pEC : pEQ
	{
		internal pEC() : base()
		{
		}
		internal pEC(byte [] buffer, int offset, int length) : this()
		{
			this.WH(buffer, offset, length);
		}
		/// <summary>
		/// Covers the whole array; a null buffer throws at buffer.Length.
		/// </summary>
		internal pEC(byte []buffer) : this(buffer, 0, buffer.Length)
		{
		}
		protected internal override IntegerByteConverter Vz()
		{
			IntegerByteConverter converter = new pEu();
			return converter;
		}
	}

}
