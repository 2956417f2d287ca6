/*
 * Builds request text for a JSON endpoint. d turns a key/value set into a query string and
 * rewrites "search" values that hold $name$ placeholders through N, G, y and J. T fetches the
 * current resource through V and merges the query's column values into that JSON. Kl must run
 * first with a query present, because J builds the ddr that T uses.
 */
using System;
using System.Security.Cryptography;
namespace fu230w
{
	internal class wKa : wKX  {
		protected internal int ddp;
		protected internal int e;
		protected internal wnh ddr;

		/// <summary>
		/// Walks the tokens of b and stops at the first one P flags. A token with no placeholder is
		/// kept, followed by "|". A token with a placeholder is cleaned by G, and the result is
		/// kept, followed by " |", only when M finds more than one word in it.
		/// </summary>
		private static string N(string b) {
			wwv g = new wwv();
			wwD<string> er = wnw.I(b).y();
			try {
				while (er.MoveNext()) {
					string h = er.Current;
					bool i = P(h);
					if (i) {
						break; 
					} 
					
					i = c(h);
					if (!i) {
					  g.lX(h).lX("|");
					} 
					else {
						string l = G(h);
						i = M(l);
						if (!i) {
						  g.lX(l).lX(" |");
						} 
					} 
				} 
			} 
			finally {
				if (er != null) {
					((System.IDisposable)(er)).Dispose();
				} 
			} 
			 
			string v;
			g.P((g.G()-1), g.G());
			v = g.ToString();
			return v;
		} 


		/// <summary>
		/// True for an odd count of '"' or unequal counts of '[' and ']'; for example a["x gives
		/// true. Order is not checked, so "][" passes.
		/// </summary>
		private static bool P(string b) {
			int g = 0;
			int h = 0;
			int i = 0;
			
			for (int l = 0; l < b.Length; l++)
			{
        bool v = b[l] == '[';
        if (v) {
          g++;
        } 
        else {
          v = b[l] == ']';
          if (v) {
            h++;
          } 
          else {
            v = b[l] == '"';
            if (v) {
              i++;
            } 
          } 
        } 
        
			} 
			 
			 
			bool x = (i%2!=0)
						 || (g!=h);
			return x;
		} 


		private static bool c(string b) {
			bool g = wnw.b(b, "\\$[a-zA-Z0-9-_]+?\\$");
			return g;
		} 


		/// <summary>
		/// With AND or OR present, pieces split on "|" that contain "$" are dropped and J rejoins
		/// the rest. Otherwise, when E's token contains "$", Q's token is skipped and Q is called
		/// once more to pass it. The last kept token is also removed, unless A is null or v.u()
		/// minus A's length is -1. Reading ends at an empty token or any exception.
		/// </summary>
		private static string G(string b) {
			string x;
			bool z = DK.It(b, "AND", false) || DK.It(b, "OR", false);
			if (z) {
				string[] g = DK.pw(b, "|");
				z = g != null;
				if (z) {
					hmY<string> h = DK.wH(g); 
					
					for (int i = 0; i < h.qR(); i++) {
					  string l = h.Dl(i);
					  z = DK.It(l, "$", false);
					  if (z) {
					    h.Remove(l);
					    i--;
					  } 
					} 
					x = J(h);
				} 
				else {
					x = b;
				} 
			} 
			else {
				hmY<string> p = new hmY<string>();
				hvR v = new hvR(b);
				try{
				  string A = null;
				   while (true) {
				     string B = v.Q().l;
				     string C = v.E().l;
				     z = DK.cr(B);
				     if (z) {
				       break; 
				     } 
				     
				     z = DK.cr(C) || !C.Contains("$");
				     if (!z) {
				        int W = v.u();
				        int X = A != null ? (W - A.Length) : -1;
				        z = X == -1;
				       if(!z) {
				         p.Remove(p.Dl(p.qR()-1));
				       } 
				       
				       B = v.Q().l;
				     } 
				     else {
				       p.Add(B);
				     }
				     
				     A = B;
				   } 
				 } catch (Exception) {
				  // Ignore error
				 }
				x = y(p);
			} 
			return x;
		} 


		/// <summary>
		/// Joins tokens with spaces, with no space after ",", "_" or "=", after the last token, or
		/// before an "="; for example ["a", "=", "b"] becomes "a=b".
		/// </summary>
		private static string y(hmY<string> b) {
			wwv g = new wwv();
			for (int h = 0; h < b.qR(); h++) {
			  string i = b.Dl(h);
			  g.lX(i);
			  bool Q = i.Equals(",") || i.Equals("_") || i.Equals("=")
			            || h >= b.qR() - 1 || b.Dl(h + 1).Equals("=");
			  if (!Q) {
			    g.lX(" ");
			  } 
			  
			} 
			 
			 
			string l;
			l = g.ToString();
			return l;
		} 


		/// <summary>
		/// Appends "|" after each entry and cuts the final character, so ["a", "b"] gives "a|b" and
		/// an empty list gives "".
		/// </summary>
		private static string J(hmY<string> b) {
			string g = "";
			for (int h = 0; h < b.qR(); h++) {
			  g = String.Concat(g, b.Dl(h), "|");
			} 
			 
			 
			string i;
			i = DK.cr(g) ? "" : wwf.Yj(g, 0, (g.Length-1));
			return i;
		} 


		
		public static readonly object q = "%Y-%m-%d %H:%M:%S.%3N%z";
		public static readonly int U = 50; 
		public static readonly RKZ<string, string> H = new RKZ<string, string>(); 
    	/// <summary>
    	/// Pairs are joined with "&amp;". A "search" key whose value holds a placeholder is
    	/// rewritten by N and stored back into b, which also changes the caller's set. Each encoded
    	/// value has "%20" turned into "+".
    	/// </summary>
    	public static string d(wwc b) { 
			wwv g = new wwv();
			string[] keys = DK.J(b, true);
			for (int v = 0; v < keys.Length; v++) { 
		  		string z = keys[v]; 
				if (g.G() > 0)
				{
					g.lX("&");
				}
				if (wwf.G(z, "search") && c((string)b.I((object)z)))
				{
					b.T(z, N((string)b.I((object)z)));
				}
				string o = DK.cO((string)b.I((object)z), true).Replace("%20", "+");
				g.lX(z).lX("=").lX(o);
			}
			string result = g.ToString();
			return result;
		} 
		
		/// <summary>
		/// These become ddm and ddn before base Kl calls ddm.Ya and ev registers types on ddn.
		/// </summary>
		public override void ej() { 
			ddm = new wJn();
			ddn = new wnD();	  
		} 


		public override void Kl(RoP b) { 		
			// S is static, so replacing it before base.Kl passes it to DK.k also affects every
			// other wKX subclass.
			wKX.S = new string[]{"/json/messages/[]/text", "messages/msg", "/response/message/msg"};
			base.Kl(b);

			e = DK.cb(ddi.la("PageSize"), 5000);
			ddq = DK.cw(ddi.la(wJn.A), false);
			
			
			L = ddi.la("url");
			dds = DK.cw(ddi.la(wJn.W), false);
			
			ddi.DD("baseurl", L);
			this.J();
		} 


		/// <summary>
		/// For a non-empty query this builds ddr, rejects statement kinds that k refuses and stores
		/// the table name through base.u. H is static, so its three mappings are written on every
		/// call and shared by all instances.
		/// </summary>
		private void J() { 
			ddi.DD("authscheme", DK.cd(f.hY(""), "Basic"));

			if (j != null && !j.I()) {
        ddr = new wnh(j.u(), j.G());
        ddr.Gk(f.hK());
        ddr.GQ(dds);
        ddl = ddr;
        
			  if (!k(j.G())) {
			    throw wnT.N("Invalid Statement", "'{0}' statement is not supported.", new object[0]);
			  } 
			  
			  base.u = j.u().c();
			  base.y.WR("tablename", base.u);
			  
			  base.T = XS.V(base.y, base.u);
			  ddr.Gn(base.T);
			  ddr.GH(XS.y(base.y, base.u, true));
			  
			  ddr.GG(DK.cw(ddi.la("isSubTable"), false));
			  I = ddr.w();
			} 
			 
			H.fn("search", "qualifiedSearch");
			H.fn("earliest_time", "dispatch.earliest_time");
			H.fn("latest_time", "dispatch.latest_time");
		} 


		private static bool M(string b) {
			bool g = DK.pw(b, " ").Length <= 1;
			return g;
		} 

		/// <summary>
		/// r finds the index A of the object whose objectName equals ddr.A(). For hvf.f with a
		/// non-empty id a miss throws, hvf.D uses the ddp count instead, and for hvf.s a miss
		/// throws. Each column path then gets its "objects/" made index-specific; for example A=2
		/// turns "objects/name" into "objects/[2]/name".
		/// </summary>
		public string T(string b) {
			wSl[] g = V(b);
			string h = g[0].la("response");
			hmY<wnh.bi> i = ddr.s();
			wnK l = new wnK();
			wwS<wnB> p = new wwS<wnB>();
			wwS<wnB> v = l.A("/json", "json", h, true);
			ddp = 0;

			string x = ddr.A();
			int A = r(v, x, 0);
			int B;
			bool C = j.G().Equals(hvf.f) && A == -1 && !DK.cr(x);
			if (C) {
				throw wnT.N("", "Id '{0}' does not exist in {1}", new object[]{ddr.A(), base.u});
			} 
			
			C = j.G().Equals(hvf.D);
			if (C) {
				A = ddp;
			} 
			
			C = j.G().Equals(hvf.s);
			if (C) {
      				C = A > -1;
      				if (C) {
        				wnf.T(v.I(0).g.I(4).g, String.Concat("[", A, "]"), new string[0], new string[0]);
      				} 
      				else {
        				throw wnT.N("", "Object does not exist", new object[0]);
      				} 
			} 
			
			for (B = 0; B < i.qR(); B++) {
			  wnh.bi column = i.Dl(B);
			  hZJ field = column.N.j;
			  string path = !DK.cr(field.te("other:internalname")) ? 
			                 field.te("other:internalname") : column.T;
			  C = path.Contains("objects/");
			  if (C) {
			    C = A > -1;
			    if (!C) {
			      throw wnT.N("", "Specify which object to update", new object[0]);
			    } 
			    
			    path = DK.In(path, "objects/", String.Concat("objects/[", A, "]/"));
			  } 
			  
			  wnf.S(p, DK.If("/json/" + path, true, "/"), 
			          hqG.G(field.I()), 
			          column.N.Wa(), 
			          o(field.I()),
			          false, false, false);
			} 
			 
			wnf.y(v, p, 1);
			string C2 = wnf.b(v, false);
			return C2;
		} 


		private int o(int b) { 
		  int g;
  		switch (b) {
    		case 16:
      		g = 2;
      		break;
    		case 7:
    		case 8:
    		case 11:
    		case 12:
    		case 15:
      		g = 3;
      		break;
    		case 3:
      		g = 4;
      		break;
    		default:
      		g = -1;
      		break;
				} 
			
			return g;
		} 


		/// <summary>
		/// Depth-first search. A child with children is searched on its own with its index as h. A
		/// leaf whose A is "objectName" increments ddp and returns h when its W equals g. When
		/// nothing matches, the result is -1.
		/// </summary>
		private int r(wwS<wnB> b, string g, int h) {
			wwS<wnB> i = b.I(0).g;
			int l = -1;
			for (int p = 0; p < i.Q(); p++) {
			  bool v = i.I(p).g.Q() > 0;
			  if (v) {
			    wwS<wnB> x = new wwS<wnB>();
			    x.Add((object)i.I(p));
			    l = r(x, g, p);
			    v = l != -1;
			    if (v) {
			      break; 
			    } 
			  } 
			  else {
			    v = DK.cx(i.I(p).A, "objectName");
			    if (v) {
			      ddp++;
			      v = DK.cx(i.I(p).W, g);
			      if (v) {
			        return h;
			      } 
			    } 
			  } 
			  
			} 
			 
			return l;
		} 


		/// <summary>
		/// Sets w and ddj first because E copies both into the new A that P uses; an empty result
		/// throws.
		/// </summary>
		private wSl[] V(string b) {
			wSl g = base.y.KW();
			DK.Rt(ddi, g, false);
			w = "get";
			ddj = String.Concat(L, b, "?output_mode=json");
			g.DD("repeatelementXPath", "/json/entry/content/");
			g.DD("subrepeatElementXpath", "/json/objects");
			g.DD("ISSUBTABLEUPDATE", "true");
			E();
			wSl[] h = this.P(ddn, g, A);
			bool l = !(h.Length == 0);
			if (!l) {
				throw wnT.N("500", "Schema could not be retrieved for '{0}'", new object[0]);
			} 
			 
			wSl[] i;
			i = h;
			return i;
		} 


		public void E() {
			ddn = new wnD();
			A = new wBP();
			A.wc(ddj);
			A.F(w);
		} 


		/// <summary>
		/// Hides the inherited string u, so code in this class reaches the table name through
		/// base.u.
		/// </summary>
		protected internal wwc u = null; 
		protected internal bool I = true; 
		protected internal bool ddq = false; 
		protected internal bool dds = false; 
	} 
}
