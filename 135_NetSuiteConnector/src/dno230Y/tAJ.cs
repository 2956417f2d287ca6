using System;

namespace dno230Y {
	internal sealed class tAJ : ICloneable {
		/// <summary>
		/// Calls k() on each of the nine fen fields and sets number to 0; no other member of this
		/// class writes number.
		/// </summary>
		public void d()
		{
    setting1.k();
			setting2.k();
			setting3.k();
			setting4.k();
			number = 0;
			this.setting5.k();
			this.setting6.k();
			setting7.k();
			setting8.k();
			setting9.k();
		}
		
		/// <summary>
		/// Each string getter here returns H() of one fen field, from e() for setting1 through q()
		/// for setting9, with Y() returning number.
		/// </summary>
		public string e() { string a = setting1.H(); return a; }
		
		public string u() { string a = setting2.H(); return a; }
		
		public string I() { string a = setting3.H(); return a; }
		
		public string O() { string a = setting4.H(); return a; }
		
		public int Y() { int a = number; return a; }
		
		public string C() { string a = this.setting5.H(); return a; }
		
		public string l() { string a = this.setting6.H(); return a; }
		
		public string f() { string a = setting7.H(); return a; }
		
		public string X() { string a = setting8.H(); return a; }
		
		public string q() { string a = setting9.H(); return a; }
    private fen setting1 = new fen();
    private fen setting2 = new fen();
    private fen setting3 = new fen();
    private fen setting4 = new fen();
	private int number;
    private fen setting5 = new fen();
    private fen setting6 = new fen();
    private fen setting7 = new fen();
    private fen setting8 = new fen();
    private fen setting9 = new fen();
		/// <summary>
		/// MemberwiseClone copies number and the nine fen fields as they stand; if fen is a
		/// reference type, the clone shares those fen instances with the original, so d() on either
		/// one reaches both.
		/// </summary>
		public object Clone() {
			object clone = MemberwiseClone();
	    return clone;
		}
	}
}
