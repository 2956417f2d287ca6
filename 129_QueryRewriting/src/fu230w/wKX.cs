/*
 * Abstract base that prepares a connection operation. Kl takes the connection and query out of the
 * RoP, merges settings into ddi and settles the table name in u. It then runs the ej and ev hooks,
 * lets ddm add its settings, checks the statement kind and binds A to the connection's hK value.
 * The static arrays are result paths passed to DK.k, and subclasses may replace S before calling
 * Kl. N and P register A as OpSettings before forwarding to RoP.
 */
using System.Security.Cryptography;
namespace fu230w
{
	internal abstract class wKX : wKv  {
		protected internal static string[] S;
		protected internal static string[] ddh;
		protected internal static string[] V;
		protected internal static string[] o;
		protected internal static string G;
		protected internal static string[] Y;
		protected internal static string[] K;
		protected internal static string t;
		public RoP y;
		public nv f;
		public hnG j;
		public wSl ddi;
		public wBP A;
		public string u;
		public string ddj;
		public string w;
		public string ddk;
		public wmS ddl;
		public wKn ddm;
		public wBS ddn;
		public cD ddo;
		
		public virtual void Kl(RoP b) {
			y = b;
			f = (nv)b.ng("connection");
			j = (hnG)b.ng("query");
			ddi = b.KW();
			DK.Rt(b.KY(), ddi, false);
			// The table name comes from the query's u() when both exist, and otherwise from the
			// "tablename" setting.
			u = j == null || j.u() == null ? ddi.la("tablename") : j.u().c();
			// ej runs before ev and before ddm is read, because a subclass's ej is where ddm and
			// ddn can be created.
			ej();
			ddi.DD("transform:tableName", u);
			ev();
			if (A == null) {
				A = new wBP();
			} 
			if (ddm != null) {
				ddm.Ya(y, f, ddi);
			} 
			// Only a non-empty query with XS.N false is checked, and a statement kind that k
			// rejects throws.
			if (j != null && !j.I() && !XS.N(y)) {
				if (k(j.G())) {
					eC();
				} 
				else {
					throw wBR.G("Generic Core",  "The SQL statement '{0}' is not supported.", new string[]{XS.Ej(j.G())});
				} 
			}
			
			ddi.DD("_op", y.Kf().la("_op"));
			DK.k(ddi, S, ddh, V, o, G, Y, K, t);
			ddo = f.hK();
			A.jr(ddo);
		} 


		public virtual void eC() {
			T = XS.H((Bi)f, u);
			if (ddl != null) {
				ddl.r(j.u());
				ddl.J(T);
				ddl.kk(j.u().c());
				ddl.ky(j.G());
			} 
		} 


		public virtual string DO(object b, string d) {
			UY e = new UY();
			Ea g = new Ea();
			bool h = DK.cx("xml", d);
			
			www keys = ((RKZ<string, wmR>)b).F();
			while (keys.ma()) { 
			  wmR l = ((RKZ<string, wmR>)b).P((string)keys.mv());
			  // For "xml" every entry goes to the UY. Otherwise an entry with an empty
			  // "other:aggregate" attribute gets alc, and one with a value gets a kind from XS.GE.
			  if (h) {
					e.u(l.r(), l.k());
				} 
				else if (!DK.cr(l.s().te("other:aggregate"))) {
					g.y(l.r(), l.k(), ED<EG>.alc);
				} 
				else {
					g.y(l.r(), l.k(), XS.GE(l.s().I(), ED<EG>.w));
				} 
			}
			string p = h ? e.ToString() : g.ToString();
			return p;
		} 


		public virtual bool k(hvf b) {
			return hvf.S==b ||
				hvf.D==b ||
				hvf.f==b ||
				hvf.s==b; 
		} 


		protected internal static void s(wSl b, string d, string e) {
			b.Dt("elementname", d);
			b.Dt("elementpath", e);
		} 


		public void N(oS b, wSl d, hhE e, wBP g) {
			y.Wl("OpSettings", g);
			if (e == null) {
				y.WS(b, d);
			} 
			else {
				y.hl(b, d, e);
			} 
		} 


		public wSl[] P(oS b, wSl d, wBP e) {
			y.Wl("OpSettings", e);
			wSl[] g = y.Wn(b, d);
			return g;
		} 


		protected internal virtual void ev() {
			if (ddn != null) {
				ddn.tj(typeof(wfP), wmZ.bK.Last);
				ddn.tj(typeof(wfY), wmZ.bK.Last);
			} 
		} 


		public virtual void ej() {
		} 


		
		public of T = new of();
		public string L = "";
		protected internal hmY<wSl> n = new hmY<wSl>();
		
    	static wKX()
    	{
		  wKX.S = new string[]{"/json/error/message"}; 
		  wKX.ddh = new string[]{"/json/error/code"}; 
		  wKX.V = null; 
		  wKX.o = null; 
		  wKX.G = null; 
		  wKX.Y = null; 
		  wKX.K = null;
		  wKX.t = null;
    	}
	} 
}
