/*
 * Holds two independent StringList instances and offers bounds-checked item reads, a count for the
 * first list, one call that clears both lists, and a shallow clone.
 */
using System;
namespace AmazonS3Metadata
{
	using System;

	/// <summary>
	///  This class holds two parallel string lists.
	/// </summary>
	internal sealed class StringListPair : System.ICloneable
	{
		private StringList firstList = new StringList();

		private StringList secondList = new StringList();

		/// <summary>
		///  Default constructor.
		/// </summary>
		public StringListPair()
		{
		}

		/// <summary>
		///  Return item of the first list, or an empty string when out of range.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns>String value.</returns>
		public string GetFirstItem(int index)
		{
			string result;
			// An index below 0, or at or above the first list's q(), gives an empty string instead
			// of an exception. For example, with three items indexes 0 to 2 are read, while 3 or
			// -1 return an empty string.
			bool outOfRange = index <= -1 || index >= this.firstList.q();
			if (!outOfRange)
			{
				result = this.firstList.a(index);
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		///  Return item of the second list, or an empty string when out of range.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns>String value.</returns>
		public string GetSecondItem(int index)
		{
			string result;
			// The bound comes from the second list's own q(), so the two lists may differ in
			// length.
			bool outOfRange = index <= -1 || index >= this.secondList.q();
			if (!outOfRange)
			{
				result = this.secondList.a(index);
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		///  Return item count of the first list.
		/// </summary>
		/// <returns>Int32</returns>
		public int GetFirstCount()
		{
			int result = this.firstList.q();
			return result;
		}

		/// <summary>
		///  Clear both lists.
		/// </summary>
		public void ClearLists()
		{
			this.firstList.G();
			this.secondList.G();
		}

		/// <summary>
		///  Return a shallow copy of this object.
		/// </summary>
		/// <returns>Cloned object</returns>
		public object Clone()
		{
			// The copy shares both StringList objects with the original.
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
