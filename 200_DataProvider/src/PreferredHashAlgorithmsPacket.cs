/*
 * Subpacket class for tag 21. Its ToString lists every stored algorithm byte by hash name.
 */
namespace DataProvider {
	/// <summary> This is a class that contains the preferred hash algorithms
	/// subpacket.
	/// 
	/// </summary>
	internal sealed class PreferredHashAlgorithmsPacket:TaggedPacket {
		public PreferredHashAlgorithmsPacket():base() {
			A(21, 4, false);
			this.b = 3;
		}

		public override System.String ToString() {
			base.ToString();
			byte[] algorithms = o();
			
			// Each entry is appended after a comma, continuing the text that base.ToString() left
			// in descriptionBuffer. The loop bound is E(), not the array length.
			for (int index = 0; index < E(); index++) {
				descriptionBuffer.q(", ");
				descriptionBuffer.q(PgpUtility.GetHashName(algorithms[index]));
			}
			
			System.String result = descriptionBuffer.E();
			return result;
		}
	}
}
