/*
 * Holds plain data objects. MfC carries string fields, a flag and an optional nested MfC in g. X
 * copies these onto a target. When the target has no nested object, X first creates one of the
 * same concrete kind (Mfr, Mfo or plain MfC), then recurses into it. Mfr and Mfo add collections,
 * and Mff holds child Mff nodes, two string maps and another Mff in Q.
 */
using System;
using evdefen.util;


namespace jwo220B {
	internal class MfC
	{
		public MfC g = null;
		public String q = "";
		public String m = "";
		public String d = "";
		public String cxi = "";
		public String L = "";
		public String R = "";
		public String J = "";
		public String c = "";
		public String y = "";
		public String O = "";
		public String a = "";
		public String n = "";
		public String V = "";
		public bool   b = false;

		public void X(MfC target) {
			// A nested object already on the target is reused as is, even if its kind differs from
			// g's.
			if (target.g == null && g != null) {
				if (g is Mfr) {
					target.g = new Mfr();
	            }
	            else if (g is Mfo) {
					target.g = new Mfo();
	            }
	            else { target.g = new MfC(); }
			}
			// Recursion copies the whole chain of nested objects down to the last g.
			if (target.g != null && g != null) g.X(target.g);
			target.q = q;
			target.m = m;
			target.d = d;
			target.V = V;
			target.cxi = cxi;
			target.L = L;
			target.R = R;
			target.J = J;
			target.c = c;
			target.O = O;
			target.a = a;
			target.n = n;
			target.b = b;
		}
	}

	internal class Mfr : MfC {
		public JhS<MfC> C = new JhS<MfC>();
		public JhS<MfC> d = new JhS<MfC>();
	}

	internal class Mfo : MfC {
		public JhS<String> A = new JhS<String>();
		public JSY<String, String> S = null;
	}

	internal class Mff {
		public JhS<Mff> S = new JhS<Mff>();
		public JSY<String, String> a = new JSY<String, String>();
		public JSY<String, String> R = new JSY<String, String>();
		public String W = null;
		public String q = "";
		public String X = "";
		public Mff Q = null;
	}

}
