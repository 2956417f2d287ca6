/*
 * An ArrayList whose accessors p(i) and S(i) cast elements to T. The base ArrayList methods still
 * accept any object, and a wrong type only fails when one of those casts runs. S() returns the
 * count, while S(int) returns an element. B(T, int) inserts, K(T, int) replaces, and B(int)
 * removes and returns.
 */
using System;
using System.Collections;

namespace dlo150p
{
	/// <summary>
	/// A Minimal Homogenous Typed Enumerator Supporting an Index.
	/// </summary>
	internal class TypedList<T> : System.Collections.ArrayList
	{
		public TypedList()
		{
		}

		public TypedList(ICollection c) : base(c)
		{
		}

		public TypedList (int capacity) : base(capacity)
		{
		}

		internal int S() {
			return Count;
		}

		internal virtual void B(T val, int ind) {
			Insert (ind, val);
		}

		internal virtual void n(T val) {
			Add (val);
		}

		internal virtual void r(System.Collections.ICollection c) {
			AddRange (c);
		}

		internal virtual void X(int ind, T val) {
			B (val, ind);
		}

		internal virtual void K(T val, int ind) {
			this[ind] = val;
		}

		internal T p(int i) {
			T ans = (T)this[i];
			return (ans);
		}

		internal T S(int i) {
			T ans = (T)this[i];
			return (ans);
		}

		/// <summary>
		/// Removes only the first element equal to val and reports whether one was found.
		/// </summary>
		internal virtual bool u(T val) {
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

			return sb.ToString();
		}

		/// <summary>
		/// The new list holds the same element references.
		/// </summary>
		public override System.Object Clone()
		{
			object rVect = new TypedList<T>(this);
			return rVect;
		}

		/// <summary>
		/// Returns the element at idx and removes it, so later elements move down by one index.
		/// </summary>
		public T B(int idx)
		{
			T t = S(idx);
			Y(idx);
			return t;
		}
	}
}
