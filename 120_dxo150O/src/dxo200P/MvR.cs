using System;

namespace dxo200P
{
	/// <summary>
	/// String list over SDl; out-of-range reads give the empty string instead of throwing.
	/// </summary>
	sealed class MvR
	{
        public MvR()
        {
        }
		
		/// <summary> Return the element at the specified position in this array list.</summary>
		public System.String E(int index)
		{
			if (index < 0 || index >= list.o())
				return "";
			// Null elements read as the empty string.
			if (list.W(index) == null)
				return "";
			return list.W(index).ToString();
		}
		
		/// <summary> Adds the specified element to this array list.
		/// </summary>
		/// <returns> An integer: 0
		/// </returns>
		public int f(System.String value)
		{
			list.A(value);
			return 0;
		}
		
		/// <summary> Sets the size of this array list. </summary>
		public int K(int size)
		{
			list.r(size);
			return 0;
		}
		
		/// <summary> Replaces the element at the specified position in this array list with the specified element.
		/// </summary>
		/// <returns> An integer: 0
		/// </returns>
		public int W(int index, System.String value)
		{
			list.u(value, index);
			return 0;
		}
		
		
		/// <summary> Returns the number of elements in this array list.
		/// </summary>
		public int B()
		{
			return list.o();
		}
		
		/// <summary> Clears the array list. </summary>
		public void g()
		{
			// Clearing is done by resizing to zero.
			list.r(0);
		}
		
		/// <summary> Parse to an Integer from the object in position. </summary>
		public int r(int index)
		{
			int value;
			try
			{
				// Any parse failure, including empty or out-of-range entries, yields 0.
				value = System.Int32.Parse(E(index));
			}
			catch (System.Exception)
			{
				value = 0;
			}
			return value;
		}
		
		/// <summary> Returns the index in this array list of the first occurrence of the specified element,
		/// or -1 if array list does not contain this element. </summary>
		public int i(System.String value)
		{
			return list.IndexOf((System.Object) value);
		}
		
		/// <summary> Removes the element at the specified position in this array list. </summary>
		public int V(int index)
		{
			// Out-of-range indexes are silently ignored.
			if (index >= 0 && index < list.o())
				list.i(index);
			return 0;
		}

		public string[] u()
		{
			return (string[]) list.ToArray(typeof(string));
		}
		
		public override System.String ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder("[");
			if (list.o() > 0)
			{
				// Elements are joined with commas and no spaces, e.g. "[a,b]".
				builder.Append(E(0));
				for (int index = 1; index < list.o(); index++)
				{
					builder.Append(",");
					builder.Append(E(index));
				}
			}
			builder.Append("]");
			return builder.ToString();
		}
		
		private SDl list = new SDl();
	}
}
