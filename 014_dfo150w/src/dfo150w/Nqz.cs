/*
 * Runs an update the same way as the insert path. Each supplied input value becomes an element
 * named by the column's other:internalName inside an itemName element, sent as the update method.
 * Rx only raises a reply error and emits no row.
 */
namespace dfo150w {
	internal class Nqz : Nqd, kd, qR {
		private NAM context;

		public string AP() {
			string info = "";
			return info;
		}

		public void RA(NAM call) {
			this.context = call;
			base.K(call);
			NLP input = base.T.xI("_input");
			NhO request = new NhO();
			string itemName = call.xE("itemName");
			request.Ly("<");
			request.Ly(itemName);
			request.Ly(">");
			foreach (NLP column in base.C) {
				string internalName = column.Lx("other:internalName");
				string columnName = column.Lx("ColumnName");
				bool readOnly = NtP.xf(column.Lx("IsReadOnly"), false);
				bool isKey = NtP.xf(column.Lx("IsKey"), false);
				bool hasValue = input.Lx(columnName) != null;
				// Key columns are exempt from the read-only check, so a read-only key can still be
				// sent.
				if (hasValue && readOnly && !isKey) {
					throw new NRP("Update", "Column " + columnName + " is read-only.");
				}

				if (hasValue) {
					request.Ly("<" + internalName + ">");
					request.Ly(System.Security.SecurityElement.Escape(input.Lx(columnName)));
					request.Ly("</" + internalName + ">");
				}
			}

			request.Ly("</");
			request.Ly(itemName);
			request.Ly(">");
			this.o("update", request.ToString());
			call.Nw((kd)new NvA(), base.L, (qR)this);
		}

		public void Rx(NLP row) {
			if (!NtP.FH(row.Lx("error"))) {
				throw new NRP("Update", row.Lx("error"));
			}
		}
	}
}
