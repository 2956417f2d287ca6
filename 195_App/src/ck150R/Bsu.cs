namespace ck150R {
	using System.Web;
	using System;

	// A function that is pushed to the server for evaluation.
	sealed internal class Bsu : so {
		private bool isAggregate;
		private string functionName;
		public Bsu ( string name, string returnType, int minArgs, int maxArgs, bool aggregate ) : base ( name,returnType,minArgs,maxArgs ) {
			isAggregate = aggregate;
			functionName = name;
		}

		// Resolves the function's value from the row returned by the server.
		public override string l ( Bns row, LD expression, string[] args, string[] names ) {
			string key, value;

			if ( isAggregate ) {
				key = FT.p(expression).ToLower();
				value = row.GetAttr(key);
			} else {
				value = row.GetAttr( expression.n.ToLower() );
			}

			return value;
		}

		public override bool Ev() {
			bool supported = true;

			return supported;
		}

		public override bool Ey() {
			bool aggregate = isAggregate;

			return aggregate;
		}
	}
}
