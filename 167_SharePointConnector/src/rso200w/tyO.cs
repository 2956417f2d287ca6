/*
 * Defines a new column on a list through a qFB client and sends it with bX. Each optional
 * attribute is set only when its input is present. These setters run outside the try, so their
 * errors are not routed to tst.AQ; only a qFA from bX is. Result is set to Success after the try.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tyO : vq, tyy {
		private ipA context;
		public void qn(ipA input) {
			context = input;
			qFB client = new qFB(this);
			tst.Q(input, client);
			string list = input.hy("list");
			string columnName = input.hy("ColumnName");
			client.m();
			// The column index is the last slot after m, so when r() returns 5 the column is slot
			// 4.
			int column = client.r() - 1;
			client.C(column, columnName);
			// An absent DisplayName falls back to ColumnName.
			client.r(column, BW.wy(input.hy("DisplayName")) ? columnName : input.hy("DisplayName"));
			if (!BW.wy(input.hy("DefaultValue"))) {
				client.p(column, input.hy("DefaultValue"));
			}
			if (!BW.wy(input.hy("ColumnType"))) {
				client.O(column, tst.w(input.hy("ColumnType")));
			}
			if (!BW.wy(input.hy("MaxLength"))) {
				int maxLength = BW.Fl(input.hy("MaxLength"), 2000);
				client.m(column, maxLength);
			}
			if (!BW.wy(input.hy("PrimaryKey"))) {
				// PrimaryKey, ReadOnly and Required each go through BW.FK with false as the second
				// argument.
				bool primaryKey = BW.FK(input.hy("PrimaryKey"), false);
				client.S(column, primaryKey);
			}
			if (!BW.wy(input.hy("ReadOnly"))) {
				bool readOnly = BW.FK(input.hy("ReadOnly"), false);
				client.X(column, readOnly);
			}
			if (!BW.wy(input.hy("Required"))) {
				bool required = BW.FK(input.hy("Required"), false);
				client.Q(column, required);
			}
			client.d(column, 0);
			try {
				client.bX(list);
			} catch (qFA ex) {
				tst.AQ(input, ex);
			}
			input.AF("Result", "Success");
			input.Wz();
		}
		public string IE() {
			// IE returns null here, where the sibling classes return an empty string.
			string result = null;
			return result;
		}
		public void Pb(string name, string title, string id, bool flag, string value) {
		}
		public void PR(string name, string title, string id, string type, string value) {
		}
		public void Pq(string name, string title, string id, string type, int count) {
		}
		public void VK(int code, string description) {
		}
		public void g(string name, int index, int length, string displayName, string type, string defaultValue, string description, int flags, string value) {
		}
		public void PI(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			try {
				accept[0] = tq.G(context, certEncoded, accept[0]);
			} catch (Exception) {
			}
		}
		public void Dt(string message) {
		}
		public void Vn(string name, string value) {
		}
		public void PD(string name, string title, string id, string value) {
		}
	}
}
