using System;
using System.Security.Cryptography;
namespace fu230w
{
	internal abstract partial class wKn : wKJ  {
		protected internal string ddf;
		protected internal string j;
		protected internal string f;
		protected internal string s;
		protected internal Bi ddg;
		protected internal wSl b;
		
		public virtual void Ya(RoP d, Bi h, wSl i) {
			I(d, h, i);
			w();
			if (u == bO.Sso) {
				o();
			} 
			mz();
		} 


		public virtual void I(RoP d, Bi h, wSl i) {
			ddg = h;
			b = i;
			XS.E(i, h);
		} 


		public virtual void w() {
			b.DD("useEvdeFenCallback", DK.cY(g));
			if (u == bO.OAuth2) {
				wmX.P(ddg, b, O, K, e);
				b.DD("access_token_url", f);
				b.DD("authorize_url", ddf);
			} 
			else if (u == bO.OAuth1) {
				wmX.H(ddg, b, O, K, e);
				b.DD("authorize_url", ddf);
				b.DD("request_token_url", j); 
				b.DD("access_token_url", f);
				b.DD("scope", s);
			} 
		} 


		public virtual void o(){ 
			J("usesso");
			J("SSOProvider");
			J("SSOLoginUrl");
			J("SSOUser");
			J("SSOPassword");
			try {
				// Pairs parsed from SSOProperties are copied into b. Any exception is swallowed,
				// and the pairs copied before it stay in b.
				wwc d = XS.T(ddg.hY("SSOProperties"));
				www h = d.E();
				while (h.ma()) {
					string i = ((string)h.mv());
					string l = ((string)d.I((object)i));
					b.DD(i, l);
				} 
			} 
			catch (Exception) {
			} 
		} 


		public virtual void mz(){ 
		} 


		protected internal bool J(string d) {
			bool h = r(d, false);
			return h;
		} 


		protected internal bool r(string d, bool h) {
			bool i = vS(d, h, null, false);
			return i;
		} 


		protected internal bool E(string d, bool h, bool i) {
			bool l = vS(d, h, null, i);
			return l;
		} 


		protected internal bool vS(string d, bool h, string i, bool l) {
			bool n = N(d, h, i, l, null);
			return n;
		} 


		protected internal bool N(string d, bool h, string i, bool l, string n) {
			bool p = k(d, h, i, l, n, true);
			return p;
		} 


		/// <summary>
		/// Uses the connection value for d, or b's own value when p is set and b has one. Dp trims
		/// it, J checks it against the allowed list i, and it is written under Q(d). With no
		/// connection value, a required property without a default n throws. Otherwise the default
		/// is written, or false is returned and nothing is written.
		/// </summary>
		protected internal virtual bool k(string d, bool h, string i, bool l, string n, bool p) {
			bool t = true;
			string v;
			bool y = DK.cr(ddg.hY(d));
			if (!y) {
				v = p && !DK.cr(b.la(d)) ? b.la(d) : ddg.hY(d);
				v = Dp(v, l);
				J(d, v, i);
				b.DD(Q(d), v);
			} 
			else {
				y = !h || !DK.cr(n);
				if (!y) {
					throw wBR.G("500", "{0} connection property is required.",
								new string[]{d});
				} 
				else if (!DK.cr(n)) {
					b.DD(Q(d), n);
				} 
				else {
					t = false;
				} 
			} 
			 
			return t;
		} 


		/// <summary>
		/// Removes one trailing slash, and only when h is true: "a/b/" gives "a/b" and "a//" gives
		/// "a/".
		/// </summary>
		protected internal virtual string Dp(string d, bool h) {
			string i;
			if (!h) {
				i = d;
			} 
			else if (d.EndsWith("/")) {
				i = wwf.Yj(d, 0, (d.Length - 1));
			} 
			else {
				i = d;
			} 
			 
			return i;
		} 


		protected internal virtual string Q(string d) {
			string h = d;
			return h;
		} 


		/// <summary>
		/// A null i skips the check; otherwise h must match a comma-separated entry, so i "A,B"
		/// with h "C" throws.
		/// </summary>
		protected internal static void J(string d, string h, string i) {
			
			if (i != null) {
				bool l;
				string n;
				l = false;
				string[] allowed = DK.pw(i, ",");
				for (int index = 0; index < allowed.Length; index++) {
				  n = allowed[index];
				  l = l || DK.cx(n, h);
				} 
				if (!l) {
					throw wBR.G("500", "The specified value: [{0}] is not valid for property: [{1}].",
								new string[]{h, d});
				} 
			} 
		}
    
    protected internal bO u = bO.OAuth2;
    protected internal string O = null;
    protected internal string K = null;
    protected internal bool g = false;
    protected internal string e = wmX.S;
	} 
}
