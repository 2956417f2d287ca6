using System.Text;



namespace owo220a {
	/// <summary>
	/// This class creates prepared SQL for CALL statements.
	/// </summary>
	internal sealed class GpN : XFk {
		public GpN(XLC builder) : base(builder) {
		}
		public override string dS() {
            StringBuilder sql = new StringBuilder();
            sql.Append("CALL ").Append(bti);
            // Add a placeholder for each parameter
            StringBuilder placeholders = new StringBuilder();
            XpG<XpY> parameters = btf.dO();
            // One question mark is added per column in the parameter list from dO, so two
            // parameters give "CALL name (?, ?)" and none gives "CALL name ()".
            for (int i = 0; i < parameters.o(); i++) {
                if (placeholders.Length > 0) {
                    placeholders.Append(", ");
                }
                placeholders.Append("?");
            }
            sql.Append(" (").Append(placeholders).Append( ")");
            string ret = sql.ToString();
			return ret;
		}
	}
}
