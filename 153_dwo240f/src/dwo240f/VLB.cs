/*
 * Gives the JSON read one column interface over two sources: table columns (mode 0, wrapped in XM)
 * or stored procedure columns (mode 1, a gEg). The constructor fixes the mode, and each accessor
 * switches on it, so objects built here never reach the default branches.
 */
using System;
using System.Drawing.Imaging;
using System.Xml.Xsl;
using System.Xml.XPath;
using HANDLE = System.IntPtr;

using dwo240f;

namespace dwo240f {
    internal class VLB {
		private int mode;
		private XM tableColumns;
		private gEg procedureColumns;
		
		public VLB(DDW[] columns) {
			this.mode = 0;
			this.tableColumns = new XM(columns);
			}
		
		public VLB(gEg columns) {
			this.mode = 1;
			this.procedureColumns = columns;
			}
		
		/// <summary>
		/// Returns tableColumns only, which is null in mode 1.
		/// </summary>
		public XM U() {
			XM result = this.tableColumns;
			return result;
			}
		
		public int c() {
			int result;
			switch (this.mode)
			{
				case 0:
					result = this.tableColumns.c();
					break;
				case 1:
					result = this.procedureColumns.c();
					break;
				default:
					result = 0;
					break;
				}
			return result;
			}
		
		public string j(int index, string name) {
			string result;
			switch (this.mode)
			{
				case 0:
					result = this.tableColumns.JI(index, name);
					break;
				case 1:
					result = this.procedureColumns.JI(index, name);
					break;
				default:
					result = null;
					break;
				}
			return result;
			}
		
		public string Q(int index) {
			string result;
			switch (this.mode)
			{
				case 0:
					result = this.tableColumns.w(index);
					break;
				case 1:
					result = this.procedureColumns.w(index);
					break;
				default:
					result = null;
					break;
				}
			return result;
			}
		
		/// <summary>
		/// Table columns answer through l and procedure columns through v; 16 is returned only for
		/// any other mode.
		/// </summary>
		public int S(int index) {
			int result;
			switch (this.mode)
			{
				case 0:
					result = this.tableColumns.l(index);
					break;
				case 1:
					result = this.procedureColumns.v(index);
					break;
				default:
					result = 16;
					break;
				}
			return result;
			}
	}
}
