/*
 * Encodes and decodes the SPNEGO reply token carrying a result code and an optional response
 * token. et nests a five-byte negState and the octet-wrapped token inside a 0x30 sequence and then
 * under an 0xA1 tag. dt walks such a message, reading the result after 0xA0 and the token after
 * 0xA2, and skips other elements by their length.
 */
namespace dmp220p
{
	 internal class WYV : WYY
	 {
		 private int negResult;
		 private byte[] responseToken;

		 public WYV()
		 {
		 }

		 public WYV(int negResult, byte[] responseToken)
		 {
			 this.negResult = negResult;
			 this.responseToken = responseToken;
		 }

		 public override byte[] et()
		 {
			 // build negoState
			 byte[] negState = BuildNegState();
			 byte[] token = BuildResponseToken();
			 WBm sequence = new WBQ();
			 sequence.dW(0x30);
			 // Example: a 3-byte token becomes 7 bytes (A2 05 04 03 plus 3) and negState is 5, so
			 // the sequence is 30 0C plus 12 bytes and the result A1 0E plus 14, 16 bytes in all.
			 R(sequence, negState.Length + token.Length);
			 sequence.dd(negState);
			 sequence.dd(token);

			 WBm tagged = new WBQ();
			 byte[] sequenceBytes = sequence.eJ();
			 tagged.dW(0xA1);
			 R(tagged, sequenceBytes.Length);
			 tagged.dd(sequenceBytes);
			 byte[] result = tagged.eJ();
			 return result;
		 }

		 public override void dt(byte[] data)
		 {
			 WBp inStream = new WBN(data);
			 // The outer tag and length and then the inner tag and length are read and discarded
			 // before the element loop.
			 inStream.xN();
			 R(inStream);

			 inStream.xN();
			 R(inStream);

			 while (inStream.xp())
			 {
				 int tag = inStream.xN();
				 int length = R(inStream);
				 if (tag == 0xA0)
				 {
					 inStream.dO(2); // 02 01 where 01 mean accept-complete
					 negResult = inStream.xN();
				 }
				 else if (tag == 0xA2)
				 {
					 inStream.xN();
					 int rlen = R(inStream);
					 responseToken = inStream.dx(rlen);
				 }
				 else
				 {
					 inStream.dO(length);
				 }
			 }
		 }

		 public int M()
		 {
			 int result = negResult;
			 return result;
		 }

		 public byte[] E()
		 {
			 byte[] result = responseToken;
			 return result;
		 }

		 private byte[] BuildNegState()
		 {
			 byte[] mechNegBytes = new byte[]{0xA0, 0x03, 0x0A, 0x01, 0x00};
			 // Only the last byte varies: it holds negResult truncated to a byte.
			 mechNegBytes[4] = (byte) negResult;
			 byte[] result = mechNegBytes;
			 return result;
		 }

		 private byte[] BuildResponseToken()
		 {
			 WBm output = new WBQ();
			 byte[] octets = c(responseToken);
			 output.dW(0xA2);
			 R(output, octets.Length);
			 output.dd(octets);
			 byte[] encoded = output.eJ();
			 return encoded;
		 }
	 }
}
