/*
 * Adjusts column metadata by renaming some types and clearing the value for boolean ones. It
 * quotes names by doubling double quotes, and picks one of two readers once any binary item is
 * seen.
 */
using frp240r;

namespace frp240r {
	class YdK : JbM {
		// Fields
		bool binaryData = false;
		static TNV<string, string> typeMap, valueMap;

		// Constructors
		static YdK()
		{
			typeMap = new TNV<string, string>();
			valueMap = new TNV<string, string>();

			typeMap.u("DOUBLE", " DOUBLE PRECISION");
			typeMap.u("FLOAT", " REAL");
			typeMap.u("DATETIME", " TIMESTAMP");

			// Olc.K chooses between mapping BIT to BOOLEAN and mapping TINYINT to BIT.
			if (Olc.K) {
				typeMap.u("BIT", " BOOLEAN");
			} else {
				typeMap.u("TINYINT", " BIT");
			}

			valueMap.u("BOOLEAN", "");
			valueMap.u("BOOL", "");
		}

		public override string Fr(JFK column) {
			
			if (column.W != null) {
				string t = column.W.ToUpper();
				// The value-map lookup uses the type after mapping, trimmed of its leading space.
				if (typeMap.ContainsKey(t)) {
					column.W = typeMap.t(t);
					t = column.W;
				}
				// A BIT column under Olc.K becomes " BOOLEAN", which is trimmed to BOOLEAN here,
				// so the column gets an empty V.
				if (valueMap.ContainsKey(t.Trim())) {
					column.V = valueMap.t(t.Trim());
				}
			}
						
			string meta = base.Fr(column);
			return meta;
		}

		public override string GF(string candidate, string prefix, string suffix)
		{
			// prefix and suffix are not applied; a"b becomes a""b.
			string result = (cJ.vm(candidate) ? candidate : candidate.Replace("\"", "\"\""));
						
			return result;
		}

		public override string Jv(Jzz item) {
			
			// Nothing in this class clears binaryData once it is set, so later Jo calls keep
			// returning OzN.r.
			if (item.f) this.binaryData = true;
			string conn = base.Jv(item);
			return conn;
		}
		
		public override TdP JS()
		{
			TdP cstr = new YdM();
			return cstr;
		}

		public override Jbc Jo()
		{
			Jbc rd = binaryData ? OzN.r : OzN.G;
			return rd;
		}

		public void eX()
		{
			binaryData = true;
		}
	}
} // namespace
