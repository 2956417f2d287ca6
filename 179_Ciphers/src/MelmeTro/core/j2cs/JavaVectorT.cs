/*
 * Generic form of the same Vector-style adapter over ArrayList. T types only the parameters and
 * the reads; storage stays the untyped ArrayList, so each read casts the element to T. Remove
 * pairs Get with RemoveElementAt to return what it deletes.
 */
using System.Collections;
using System.Text;

namespace MelmeTro.core.j2cs
{
	public class JavaVector<T>: ArrayList
	{
		public JavaVector()
		{
		}

		public JavaVector(ICollection c): base(c)
		{
		}

		public JavaVector(int capacity): base(capacity)
		{
		}

		public int Size()
		{
			return Count;
		}

		/// <summary>
		/// Same trim-or-pad rule as the non-generic vector, with padding slots holding null.
		/// </summary>
		public void SetSize(int size)
		{
			if (size < Count)
			{
				RemoveRange(size, Count - size);
			}
			while (size > Count)
			{
				Add(null);
			}
		}

		public virtual void InsertElementAt(T obj, int index)
		{
			Insert(index, obj);
		}

		public virtual void AddElement(T obj)
		{
			Add(obj);
		}

		public virtual void AddAll(ICollection c)
		{
			AddRange(c);
		}

		public virtual void Add(int index, T obj)
		{
			InsertElementAt(obj, index);
		}

		public virtual void SetElementAt(T obj, int index)
		{
			this[index] = obj;
		}

		/// <summary>
		/// An empty list throws; otherwise the last element is cast to T.
		/// </summary>
		public T LastElement()
		{
			if (Count != 0)
			{
				T o = (T)this[Count - 1];
				return o;
			}
			else
				throw new System.Exception();
		}

		public bool IsEmpty()
		{
			return Count == 0;
		}

		/// <summary>
		/// The cast throws InvalidCastException when the stored element is not a T.
		/// </summary>
		public T ElementAt(int index)
		{
			T o = (T)this[index];
			return o;
		}

		public T Get(int index)
		{
			T o = (T)this[index];
			return o;
		}

		public virtual bool RemoveElement(T obj)
		{
			bool b = IndexOf(obj) != -1;
			if (b)
			{
				RemoveAt(IndexOf(obj));
			}
			return b;
		}

		public virtual void RemoveElementAt(int index)
		{
			RemoveAt(index);
		}

		public JavaEnumeration Elements()
		{
			return new JavaVectorEnumeration(this) as JavaEnumeration;
		}

		/// <summary>
		/// Adds a comma after each element except the last, which gives the same text as the
		/// non-generic ToString.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append('[');
			for (int i = 0; i < Count; i++)
			{
				sb.Append(ElementAt(i));
				if (i < Count - 1)
				{
					sb.Append(',');
				}
			}
			sb.Append(']');
			return sb.ToString();
		}

		/// <summary>
		/// Shallow copy that keeps the element type, returned as object to match ArrayList.Clone.
		/// </summary>
		public override object Clone()
		{
			return new JavaVector<T>(this);
		}

		/// <summary>
		/// Reads the element before removing it, because afterwards the index points at the next
		/// one. For example, [a,b,c] with Remove(1) returns b and leaves [a,c].
		/// </summary>
		public T Remove(int index)
		{
			T o = Get(index);
			RemoveElementAt(index);
			return o;
		}
	}
}
