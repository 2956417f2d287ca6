namespace App.Failures
{
	/// <summary>
	/// Cell grid that returns the tag of wrapped values instead of the wrapper.
	/// </summary>
    internal class WrappedValueReader : CellGrid
	{
		/// <summary>
		/// Returns the value at the given position, unwrapped.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public override object GetValue(int row, int column)
		{
			object o = base.GetValue(row,column);
			object retVal;
			if (o is FontTable)
			{
				retVal = ((FontTable)o).Tag;
			}
			else
			{
                retVal = o;
			}
			return retVal;
		}
        // Unwrap all wrapped values.
		public override bool MoveNext(int[] a, int[] b, object[] values)
		{
            bool retVal = base.MoveNext(a,b,values);

			if (values != null)
			{
				for (int i = 0; i < values.Length; i++)
				{
					if (values[i] is FontTable)
					{
						values[i] = ((FontTable)values[i]).Tag;
					}
				}
			}
		
			return retVal;
		}

		/// <summary>
		/// Direct cells access.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public string GetText(int row, int column)
		{
			object o = base.GetValue(row,column);
			if(o is FontTable)
				return ((FontTable) o).BuildFontsXml();
			else return (string)o;
		}
	}
}
