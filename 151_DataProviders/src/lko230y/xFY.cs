/*
 * SqlBuilder for Databricks. It creates an xFO encoder bound to itself and the parent JTR,
 * registers it with F and passes the static FcJ R to gg. It then forwards list rendering and the
 * four encoder flags to that encoder.
 */
namespace lko230y {
	internal class xFY : FcU {	//the Databricks SqlBuilder main class
		private xFO syntax;
		private JTR _parent;
		
		public xFY(JTR parent, cF service)
			: base(service)
		{
		    _parent = parent;
		    syntax = new xFO(this, parent);
		    F(syntax);
		    gg(R);
		}
		
		public override FcU YZ() {
			// The copy gets a new xFO whose four flags start false; only xFO.Nu copies them.
			FcU nieuwe = new xFY(_parent, U());
			return nieuwe;
		}
		
		public override string YQ() {
			string mapped = "DatabricksQL";
			return mapped;
		}
		
		public string F(FcD<FcT> list) {
			string str = syntax.bb(list);
			return str;
		}
		
		public void P(FcD<FcT> list, JJE builder) {
			syntax.c(list, builder);
		}
		
		public void h(FcD<FcT> list, JJE builder, string sep) {
			syntax.A(list, builder, sep);
		}
		
		public void l(bool outputBrackets) {
			syntax.U(outputBrackets);
		}
		
		public void t(bool excludeJoinCondition) {
			syntax.I(excludeJoinCondition);
		}
		
		public void G(bool needDatabase)  {
			syntax.F(needDatabase);
		}
		
		public void S(bool noValueClause)  {
			syntax.S(noValueClause);
		}
		
		/// <summary>
		/// The same FcJ is also passed to XR by every xFO constructor.
		/// </summary>
		public static FcJ R = new FcJ("`{0}`", "@{0}", true, false, true, false, false);
	}
}
