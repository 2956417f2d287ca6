/*
 * Builds the initial SPNEGO token offering a list of mechanisms and an optional first mechanism
 * token; decoding it is not supported and throws. et layers the parts from the inside out. The
 * mechanism list goes under A0 and the token under A2, both inside a 0x30 sequence. That sequence
 * goes under A0, and finally under a 0x60 header holding J followed by the rest.
 */
namespace dmp220p
{
	 internal class WYa : WYY
	 {
		 private byte[][] mechTypes;
		 private byte[] mechToken;

		 public WYa()
		 {
		 }

		 public WYa(byte[][] mechTypes, byte[] mechToken)
		 {
			 this.mechTypes = mechTypes;
			 this.mechToken = mechToken;
		 }

		 public override byte[] et()
		 {
			 WBm output = new WBQ();
			 byte[] mechTypeList = BuildMechTypes();
			 byte[] tokenBytes = BuildMechToken();

			 output.dW(0x30);
			 // Without mechToken the sequence length covers only the mechanism list and no A2
			 // element is written.
			 if (tokenBytes != null)
			 {
				 R(output, mechTypeList.Length + tokenBytes.Length);
			 }
			 else
			 {
				 R(output, mechTypeList.Length);
			 }
			 //supported sub mechanisms were added
			 output.dd(mechTypeList);
			 if (tokenBytes != null)
			 {
				 output.dd(tokenBytes);
			 }

			 byte[] sequence = output.eJ();

			 WBm tagged = new WBQ();
			 tagged.dW(0xA0);
			 R(tagged, sequence.Length);
			 tagged.dd(sequence);
			 byte[] negTokenInit = tagged.eJ();

			 WBm header = new WBQ();
			 header.dW(0x60);
			 R(header, J.Length + negTokenInit.Length);
			 header.dd(J);
			 header.dd(negTokenInit);

			 byte[] token = header.eJ();
			 return token;
		 }

		 public override void dt(byte[] data)
		 {
			 throw new uI("SPNEGO", "unMarshal init message is not supported.");
		 }

		 private byte[] BuildMechTypes()
		 {
			 WBm output = new WBQ();
			 foreach (byte[] element in mechTypes)
			 {
				 // Elements are appended as they are, so each must already be fully encoded.
				 output.dd(element);
			 }
			 byte[] mechs = output.eJ();

			 WBm mechsOutStream = new WBQ();
			 mechsOutStream.dW(0x30);
			 R(mechsOutStream, mechs.Length);
			 mechsOutStream.dd(mechs);
			 byte[] mechsHeaderBytes = mechsOutStream.eJ();

			 WBm t = new WBQ();
			 t.dW(0xA0);
			 R(t, mechsHeaderBytes.Length);
			 t.dd(mechsHeaderBytes);
			 byte[] rt = t.eJ();

			 return rt;
		 }

		 private byte[] BuildMechToken()
		 {
			 // A null mechToken yields null, which et treats as having no token.
			 if (mechToken != null)
			 {
				 WBm output = new WBQ();
				 output.dW(0xA2);
				 byte[] octets = c(mechToken);
				 R(output, octets.Length);
				 output.dd(octets);
				 byte[] encoded = output.eJ();
				 return encoded;
			 }
			 else
			 {
				 return null;
			 }

		 }
	 }
}
