/*
 * Defines one function for rq. T takes a key, lowercases it and looks it up in the connection with
 * YN. Qp always returns true, and QB reports the isAggregate flag.
 */
using System;
namespace taldeza {
	/// <summary>
	/// Defines a single function
	/// </summary>
	internal sealed class MFS: rU {
		private bool isAggregate;
		private string name;

		public MFS(string name, string type, int argCount, int ordinal, bool isAggregate) : base(name, type, argCount, ordinal) {
			this.isAggregate = isAggregate;
			this.name = name;
		} // constructor

		public override string T(MIt conn, xc elem, string[] selectedColumns, string[] aliases) {
			bool flag = isAggregate;
			string str;
			if (flag) {
				// Aggregates take the key from UA.h(elem); other functions cast elem to bo and use
				// its P, a cast that throws InvalidCastException for any other element type.
				str = conn.YN(UA.h(elem).ToLower());
			} else {
				str = conn.YN(((bo)elem).P.ToLower());
			} // if
			return str;
		} // function

		public override bool Qp() {
			bool empty = true;
			return empty;
		} // function

		public override bool QB() {
			bool flag = isAggregate;
			return flag;
		} // function
	} // class
} // namespace
