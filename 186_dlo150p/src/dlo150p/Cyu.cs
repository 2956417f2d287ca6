using System;
using System.Collections;

namespace dlo150p
{
	/// <summary>
	/// A Minimal Homogenous Typed Enumerator Supporting an Index.
	/// </summary>
	internal class Cyu<Cyd> : System.Collections.ArrayList
	{
		public Cyu()
		{
		}

		public Cyu(ICollection c) : base(c)
		{
		}

		public Cyu (int capacity) : base(capacity)
		{
		}

		internal int S() {
			int t = Count;
			return t;
		}

		internal virtual void B(Cyd val, int ind) {
			Insert (ind, val);
		}

		internal virtual void n(Cyd val) {
			Add (val);
		}

		internal virtual void r(System.Collections.ICollection c) {
			AddRange (c);
		}

		internal virtual void X(int ind, Cyd val) {
			B (val, ind);
		}

		internal virtual void K(Cyd val, int ind) {
			this[ind] = val;
		}

		internal Cyd p(int i) {
			Cyd ans = (Cyd)this[i];
			return (ans);
		}

		internal Cyd S(int i) {
			Cyd ans = (Cyd)this[i];
			return (ans);
		}

		internal virtual bool u(Cyd val) {
			int i = IndexOf (val);
			bool found = i != -1;

			if (found) {
				RemoveAt (IndexOf (val));
			}

			return found;
		}

		internal virtual void Y(int i) {
			RemoveAt (i);
		}

		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append('[');

			for (int i = 0; i < Count; i++) 
			{
				if (i > 0)
				{
					sb.Append(", ");
				}
	
				sb.Append (this[i].ToString());
			}

			sb.Append(']');

			string ret = sb.ToString();
			return ret;
		}

		public override System.Object Clone()
		{
			object rVect = new Cyu<Cyd>(this);
			return rVect;
		}

		public Cyd B(int idx)
		{
			Cyd t = S(idx);
			Y(idx);
			Cyd ret = t;
			return ret;
		}
	}
}
