/*
 * Subpacket class for tag 11. Its ToString lists every stored algorithm byte by symmetric cipher
 * name.
 */
namespace DataProvider {
	/// <summary> A class that contains the preferred symmetric algorithms
	/// subpacket in V4 certificates.
	/// 
	/// </summary>
	internal sealed class PreferredSymmetricAlgorithmsPacket:TaggedPacket {
		public PreferredSymmetricAlgorithmsPacket():base() {
			A(11, 4, false);
			this.b = 3;
		}

		public override System.String ToString() {
			base.ToString();
			byte[] algorithms = o();
			
			// Each entry is appended after a comma, continuing the text that base.ToString() left
			// in descriptionBuffer. The loop bound is E(), not the array length.
			for (int index = 0; index < E(); index++) {
				descriptionBuffer.q(", ");
				descriptionBuffer.q(PgpUtility.GetSymmetricName(algorithms[index]));
			}
			
			System.String result = descriptionBuffer.E();
			return result;
		}
	}
}
