/*
 * Backs a composite EdiElement2 with an ordered List of child elements. Indexes follow List rules,
 * so an out-of-range GetItem or SetItem throws ArgumentOutOfRangeException.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Mail;
using System.Runtime.CompilerServices;


#pragma warning disable RCS1036

namespace Compression
{
	internal class ElementList : AmqpEndpoint
	{
		private IList<EdiElement2> items = new List<EdiElement2>();

		/// <summary>
		/// EdiElement2 hides this method with its own Clear, which only tests emptiness, so the
		/// list is emptied only through an ElementList reference or base.Clear.
		/// </summary>
		public void Clear()
		{
			items.Clear();
		}

		public int Count()
		{
			int result = items.Count;
			return result;
		}

		public void Add(EdiElement2 element)
		{
			items.Add(element);
		}

		public EdiElement2 GetItem(int index)
		{
			EdiElement2 result = items[index];
			return result;
		}

		public void SetItem(EdiElement2 element, int index)
		{
			items[index] = element;
		}
	}
}
