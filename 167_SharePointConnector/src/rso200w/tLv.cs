/*
 * One item parsed by tLX: id, uri, type and paired name/value lists.
 */
using System;

namespace rso200w {
	class tLv {
		public String E;
		public iKM I = new iKM();
		public String w;
		public bool e;
		public String m;
		public iKM O = new iKM();
		public String P;
	}
}
