using System;
using System.Collections;

namespace ConnectionProperties
{
	/// <summary>
	/// Base enumeration with an index over a list. The list is always null here, so the enumeration
	/// is empty unless a subclass overrides.
	/// </summary>
	internal class TokenEnumerator
	{
		/// @~english 
		/// <summary>  initial class
		/// </summary>
		internal TokenEnumerator()
		{
			this.iIndex = 0;
			_objArray = null;
		}

		///<summary>
		///Returns the next element in the enumeration.
		///</summary>
		///<returns>the next element in the enumeration.</returns>
		///<exception cref="EndOfEnumerationException">No more elements exist.</exception>
		public virtual object NextElement()
		{
			if (_objArray == null || this.iIndex >= _objArray.Count)
			{
				throw new EndOfEnumerationException();
			}
			return _objArray[this.iIndex++];
		}

		///<summary>
		///Returns true if there are more elements in the enumeration.
		///</summary>
		///<returns>true if there are more elements in the enumeration.</returns>
		public virtual bool HasMoreElements()
		{
			if (_objArray == null || this.iIndex >= _objArray.Count)
			{
				return false;
			}
			return true;
		}

		// ***************************** attributes *****************************	

		private int iIndex;
		private ArrayList _objArray;
	}
}
