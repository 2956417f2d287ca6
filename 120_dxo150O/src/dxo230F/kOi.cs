/*
 * Holds nine xrs text values and one integer. Lo resets them all, and each getter returns one of
 * them: the string getters return the F() result of their field, and LT returns the integer. Clone
 * copies the whole object field by field.
 */
using System;

using System.Runtime.CompilerServices;

namespace dxo230F
{
	internal sealed class kOi : ICloneable
	{
		private xrs text1 = new xrs();
		private xrs text2 = new xrs();
		private xrs text3 = new xrs();
		private xrs text4 = new xrs();
		private int number;
		private xrs text5 = new xrs();
		private xrs text6 = new xrs();
		private xrs text7 = new xrs();
		private xrs text8 = new xrs();
		private xrs text9 = new xrs();
		internal static byte[] qA;
		public kOi()
		{
		}
		/// <summary>
		/// Calls a() on each of the nine xrs fields and sets number back to 0.
		/// </summary>
		public void Lo()
		{
			this.text1.a();
			this.text2.a();
			this.text3.a();
			this.text4.a();
			this.number = 0;
			this.text5.a();
			this.text6.a();
			this.text7.a();
			this.text8.a();
			this.text9.a();
		}

		public string LA()
		{
			string a = this.text1.F();
			return a;
		}

		public string LV()
		{
			string a = this.text2.F();
			return a;
		}

		public string LJ()
		{
			string a = this.text3.F();
			return a;
		}

		public string LY()
		{
			string a = this.text4.F();
			return a;
		}

		public int LT()
		{
			int a = this.number;
			return a;
		}

		public string Lp()
		{
			string a = this.text5.F();
			return a;
		}

		public string Le()
		{
			string a = this.text6.F();
			return a;
		}

		public string Li()
		{
			string a = this.text7.F();
			return a;
		}

		public string Lb()
		{
			string a = this.text8.F();
			return a;
		}

		public string LL()
		{
			string a = this.text9.F();
			return a;
		}

		/// <summary>
		/// MemberwiseClone copies each field's value, so any field of reference type ends up shared
		/// between the original and the copy.
		/// </summary>
		public object Clone()
		{
			object a = base.MemberwiseClone();
			return a;
		}
	}
}
