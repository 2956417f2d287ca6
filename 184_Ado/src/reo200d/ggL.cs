using System;
namespace reo200d {
	internal class ggL : ggJ {
		/// <summary>
		/// Returns a the metadata for the SendMail method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public override String nM() {
			String metadata =
				"";
			return metadata;
		} // End of ggL.nM()

	} // End of class ggL
} // End of namespace reo200d
