using System;
namespace reo200d {
	internal sealed class ggS {
		public String F = "";

		public String Q = "";

		internal ggS()
		{}

		internal ggS(String p_name, String p_addr)
		{
			F = p_name;
			Q = p_addr;
		}
	} // End of class ggS
} // End of namespace reo200d
