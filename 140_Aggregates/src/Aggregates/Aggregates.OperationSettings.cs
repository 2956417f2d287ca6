/*
 * Holds the settings of one operation: a name, a path, a formatter, a CriteriaOperator mode and a
 * list of tags, each stored through its own setter. Only name, mode and formatter have getters in
 * this class.
 */
#pragma warning disable
using System.Net.Sockets;
using System.Security.Cryptography;
using dpp2478p5f5;
using dpp23Q8Y;
using dppu23W;
using dppf24dF;
using dppg24Ug;
using dppk24kV;
using dppx24F9;
using pq1Y0Um;
using pq1Y0U6;
using pq1Y0U2;
using pq1Y0TU;
using pq1Y0OX;
using pq1Y0Oy;
using pq1Y0RV;
using pq1Y0Rl;
using pq1Y0So;
using pq1Y1N9;
using pq1Y1Rw;
using pq1Y1Rb;
using pq1Y1Qx;
using pq1Y1MN;
using pq1Y1Mq;
using pq1Y1PC;
using pq1Y1Pf;
using pq1Y1KW;
using pq1Y1K6;
using pq1Y1az;
using pq1Y1h0;
using pq1Y1gS;
using pq1Y1f7;
using pq1Y1fH;
using pq1Xzbf;
using pq1Xzcg;
using pq1Xz91;
using pq1Xz8k;
using pq1Xzah;
using pq1Xz9P;
using pq1Xzey;
using pq1Xzf9;
using pq1Xz1Q;
using pq1Xz2W;
using pq1Xz4M;
using pq1Xz5y;
using pq1Xz7i;

namespace Aggregates {
	internal class OperationSettings {
		private string name;
		private string path;
		private Nwy formatter;
		/// <summary>
		/// The mode is the CriteriaOperator with underlying value 0 until SetMode is called.
		/// </summary>
		private CriteriaOperator mode = (CriteriaOperator)0;
		/// <summary>
		/// Stays null until SetTags stores a list.
		/// </summary>
		private ColumnList<string> tags = null;

		public OperationSettings() {
		}

		public string GetName() {
			string result = name;
			return result;
		}

		public void SetName(string value) {
			name = value;
		}

		public CriteriaOperator GetMode() {
			CriteriaOperator result = mode;
			return result;
		}

		public void SetMode(CriteriaOperator value) {
			mode = value;
		}

		public void SetPath(string value) {
			path = value;
		}

		public Nwy GetFormatter() {
			Nwy result = formatter;
			return result;
		}

		public void SetFormatter(Nwy value) {
			formatter = value;
		}

		public void SetTags(ColumnList<string> value) {
			tags = value;
		}
	}
}
