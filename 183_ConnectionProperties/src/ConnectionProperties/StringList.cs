/*
 * Stores strings in an ObjectList and wraps it with lookups that tolerate bad indexes: GetItem
 * yields "" when the index is out of range or the entry is null, and GetInt and GetItemLength
 * build on that.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class StringList
	{
		public string GetItem(int index)
		{
			if (index < 0 || index >= _items.Count)
			{
				return "";
			}
			if (_items[index] == null)
			{
				return "";
			}
			return _items[index].ToString();
		}
		public int AddInt(int iValue)
		{
			_items.Add("" + iValue);
			return 0;
		}
		public int Add(string psValue)
		{
			_items.Add(psValue);
			return 0;
		}
		public int AddPrefix(string psValue, int uiLength)
		{
			// The length is clamped to the string, so "abc" with 5 adds "abc".
			if (uiLength > psValue.Length)
			{
				uiLength = psValue.Length;
			}
			_items.Add(StringUtil.wt(psValue, 0, uiLength));
			return 0;
		}
		public int RemoveItemAt(int index)
		{
			_items.w(index);
			return 0;
		}
		public int InsertAt(int index, string psValue)
		{
			_items.R(psValue, index);
			return 0;
		}
		public int Count()
		{
			return _items.Count;
		}
		public void Clear()
		{
			_items.w(0);
		}

		/// @~english 
		/// <summary>
		///  get int at index
		///  
		/// @param iIndex
		/// @return  if success return valid value else 0
		/// </summary>
		public int GetInt(int iIndex)
		{
			int returnValue = 0;
			// An out-of-range index gives "" and text such as "12x" also fails int.Parse, so both
			// cases return 0.
			try
			{
				returnValue = int.Parse(GetItem(iIndex));
			}
			catch (System.Exception)
			{
				return 0;
			}
			return returnValue;
		}
		public int GetItemLength(int index)
		{
			// An out-of-range index or a null entry yields 0, because GetItem returns "".
			int l = GetItem(index).Length;
			return l;
		}
		public int IndexOf(string psValue)
		{
			int index = _items.IndexOf(psValue);
			return index;
		}
		public int RemoveAt(int index)
		{
			// Indexes outside the list are ignored here, whereas RemoveItemAt passes the index
			// straight to the list.
			if (index >= 0 && index < _items.Count)
			{
				_items.RemoveAt(index);
			}
			return 0;
		}
		public string[] ToArray()
		{
			string[] items = (string[])_items.ToArray(typeof(string));
			return items;
		}
		public override string ToString()
		{
			System.Text.StringBuilder returnBuffer = new System.Text.StringBuilder("[");
			// Items "a" and "b" give "[a,b]", and an empty list gives "[]".
			if (_items.Count > 0)
			{
				returnBuffer.Append(_items[0].ToString());
				for (int i = 1; i < _items.Count; i++)
				{
					returnBuffer.Append(",");
					returnBuffer.Append(_items[i].ToString());
				}
			}
			returnBuffer.Append("]");
			string returnValue = returnBuffer.ToString();
			return returnValue;
		}

		// ***************************** attributes *****************************
		private ObjectList _items = new ObjectList();
	}
}
