/*
 * Holds five string values, each with its own setter and getter, plus three WSS objects created
 * with the instance. C resets the holder: it sets all five strings to null and calls Y on each
 * WSS.
 */
using  rxo220u;

namespace rxo220u
{
	internal sealed class WWh {
		private string first;
		private string second;
		private string third;
		private string fourth;
		private string fifth;
		public void S(string value) { first = value; }
		public void x(string value) { second = value; }
		public void l(string value) { third = value; }
		public void p(string value) { fourth = value; }
		public void V(string value) { fifth = value; }
		/// <summary>
		/// Each getter returns null until its setter has run, and again after C.
		/// </summary>
		public string R() { string result = first; return result; }
		public string q() { string result = second; return result; }
		public string m() { string result = third; return result; }
		public string Y() { string result = fourth; return result; }
		public string T() { string result = fifth; return result; }
		public void C() {
			S(null);
			x(null);
			this.l(null);
			this.p(null);
			this.V(null);
			dzg.Y();
			dzh.Y();
			j.Y();
		}
		public WSS dzg = new WSS();
		public WSS dzh = new WSS();
		public WSS j = new WSS();
	}
}
