/*
 * An ArrayList with short-named wrappers. Argument order differs between them: g(obj, i) and
 * B(obj, index) take the object first, while S(index, obj) and o(index, obj) take the index first.
 * S(index, obj) inserts and o(index, obj) replaces.
 */
using System;
using System.Collections;

namespace dlo150p
{
	/// <summary>
	/// Summary description for Vector.
	/// </summary>
	internal class ObjectList : System.Collections.ArrayList
	{
		public ObjectList() {
		}

		public ObjectList(ICollection c) : base (c) {
		}

		public ObjectList(int capacity): base (capacity) {
		}

		internal int t() {
			return Count;
		}

		/*
		    Trim the original array to the new size. 
		*/
		internal void v(int size) {
			if (size < Count) {
				RemoveRange (size, Count - size);
			} else {
				while (size > Count) {
					Add (null);
				}
			}
		}

		internal virtual void g(object obj, int i) {
			Insert (i, obj);
		}

		internal virtual void m(object obj) {
			Add (obj);
		}

		internal virtual void o(System.Collections.ICollection c) {
			AddRange (c);
		}

		internal virtual void S(int index, object anObject) {
			g (anObject, index);
		}

		internal virtual void o(int index, object anObject) {
			B (anObject, index);
		}

		internal virtual void B(object anObject, int index) {
			this[index] = anObject;
		}

		/// <summary>
		/// Returns the last element without removing it, and throws a plain Exception when the list
		/// is empty.
		/// </summary>
		internal object c() {
			if (Count == 0) {
				throw new System.Exception ();
			}

			return this[Count-1];
		}

		internal bool Q() {
			return Count == 0;
		}

		internal object u(int i) {
			return this[i];
		}

		internal object e(int index) {
			return this[index];
		}

		/// <summary>
		/// Removes only the first element that equals obj and reports whether one was found.
		/// </summary>
		internal virtual bool c(object obj) {
			int i = IndexOf (obj);
			bool found = i != -1;

			if (found) {
				RemoveAt (IndexOf (obj));
			}

			return found;
		}

		internal virtual void S(int i) {
			RemoveAt (i);
		}

		public ListEnumerator L()
		{
			return new ListEnumerator (this);
		}

		/// <summary>
		/// Prints elements as "[a, b]". A null element throws here because ToString is called on
		/// it.
		/// </summary>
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
	
				sb.Append(this[i].ToString());
			}

			sb.Append(']');

			return sb.ToString();
		}

		/// <summary>
		/// The new list holds the same element references, not copies of them.
		/// </summary>
		public override System.Object Clone()
		{
			object rVect = new ObjectList(this);
			return rVect;
		}
	}
}
