/*
 * Plain data holder of public string, bool and reference fields with no behaviour. The two
 * ArrayList fields start as empty lists, while irr and the McR, McE and McU references start null,
 * so readers must check them before use.
 */
using System;
using System.Collections;

namespace fendavel
{
	sealed class McM
	{
		public System.String W;
		public System.String u;
		public System.String M;
		public System.String N;
		public System.String y;
		public System.String X;
		public System.String g;
		public System.String F;
		public bool irn;
		public bool e;
		public bool f;
		public bool H;
		public System.String J;
		public System.String c;
		public System.String h;
		public System.String E;
		public System.String o;
		public bool b;
		public bool q;
		public bool A;
		public bool iro;
		public McR irs;
		public McR t;
		public McE S;
		public McE irt;
		public McU iru;
		public bool irv;
		public bool irw;
		public System.Collections.ArrayList irp = new System.Collections.ArrayList();
		public System.Collections.ArrayList irq = new System.Collections.ArrayList();
		public byte[] irr = null;
	}
}
