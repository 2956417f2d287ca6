/*
 * WhB subclass whose constructors hand a byte array slice to n and whose converter is
 * HBitConverter.
 */
namespace rfo200D
{
	internal sealed class MemBuffer : WhB
	{
		internal MemBuffer() {}
	
		internal MemBuffer(byte[] msg, int start, int length) : this()
		{
			n(msg, start, length);
		}
	
		/// <summary>
		/// Covers the whole array; a null msg throws at msg.Length.
		/// </summary>
		internal MemBuffer(byte[] msg) : this(msg, 0, msg.Length) {}

		protected internal override EndianBitConverter cM()
		{
			// A new instance on every call.
			EndianBitConverter e2 = new HBitConverter();
			return e2;
		}
	}
}
