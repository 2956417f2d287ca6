/*
 * Base for SPNEGO tokens, where subclasses encode with et and decode with dt. They share the
 * length and octet-string helpers here and the static byte arrays J, n, y and h.
 */
namespace dmp220p
{
	 /// <summary>
	 /// SPNEGO token exchanged between server and client.
	 /// This class encapsulates specific SPNEGO token type. </summary>
	 /// <seealso cref="WYV"/>
	 internal abstract class WYY
	 {
		 protected internal static byte[] J = new byte[]{6, 6, 43, 6, 1, 5, 5, 2};
		 public static byte[] n = new byte[]{6, 10, 43, 6, 1, 4, 1, 0x82, 55, 2, 2, 10};
		 public static byte[] y = new byte[]{6, 9, 42, 0x86, 72, 0x82, 247, 18, 1, 2, 2};
		 public static byte[] h = new byte[]{6, 9, 42, 0x86, 72, 0x86, 247, 18, 1, 2, 2};

		 public abstract byte[] et();

		 public abstract void dt(byte[] data);

		 protected internal void R(WBe output, int length)
		 {
			 // Lengths up to 127 take one byte; up to 255 they take an 0x81 marker and one byte
			 // (200 gives 81 C8); up to 65535 they take an 0x82 marker and two bytes via da;
			 // larger lengths throw.
			 if (length <= 127)
			 {
				 output.dW(length);
			 }
			 else if (length <= 255)
			 {
				 output.dW(0x81);
				 output.dW(length);
			 }
			 else if (length <= 65535)
			 {
				 output.dW(0x82);
				 output.da(length);
			 }
			 else
			 {
				 throw new uI("SPNEGO", "Data length to large.");
			 }
		 }

		 protected internal int R(WBO input)
		 {
			 int first = input.xN();
			 if (first <= 127)
			 {
				 return first;
			 }
			 else
			 {
				 // Reverses the writer: the low seven bits of the first byte give how many length
				 // bytes follow, and only 1 or 2 are accepted.
				 int byteCount = first & 0x7f;
				 if (byteCount == 1)
				 {
					 return input.xN();
				 }
				 else if (byteCount == 2)
				 {
					 return input.eh();
				 }
				 else
				 {
					 throw new uI("SPNEGO", "Data length to large.");
				 }
			 }
		 }

		 protected internal byte[] c(byte[] data)
		 {
			 WBm output = new WBQ();
			 // Prefixes the data with tag 4 and its encoded length.
			 output.dW(4);
			 R(output, data.Length);
			 output.dd(data);
			 byte[] encoded = output.eJ();
			 return encoded;
		 }
	 }
}
