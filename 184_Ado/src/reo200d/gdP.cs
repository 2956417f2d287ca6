using System;
namespace reo200d {
	internal sealed class gdP {
		public String r;
		
		public String C;

		public String V;

		public String W;

		public gdP() {
		}

		public gdP(String p_email, String p_first, String p_last, String p_id) {
			r = p_email;
			C = p_first;
			V = p_last;
			W = p_id;
		}
	} // End of class gdP
} // End of namespace reo200d
