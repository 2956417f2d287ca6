namespace App.Failures
{
	/// <summary>
	/// List of cell formats of the style sheet.
	/// </summary>
	internal sealed class CellFormatList
	{
		/// <summary>
		/// Holds the cell format elements.
		/// </summary>
		public ObjectList formats;

		/// <summary>
		/// Constructor.
		/// </summary>
		public CellFormatList()
		{
			formats = new ObjectList();
		}

		/// <summary>
		/// Adds a new cell format.
		/// </summary>
		/// <param name="newXF">The new cell format.</param>
		public void AddFormat(CellFormat newXF)
		{
			formats.Add(newXF);
		}

		/// <summary>
		/// Returns the position of the cell format if it already exists,
		/// or it adds the element and returns its position.
		/// </summary>
		/// <param name="newXF">The cell format.</param>
		/// <returns>The position of the cell format.</returns>
		public int FindOrAddFormat(CellFormat newXF)
		{
			int i = 0;
			while(i < formats.O())
			{
				if(((CellFormat)formats.a(i)).IsSameAs(newXF))
					return i;
				++i;
			}
			// Did not find, so add new one.
			formats.Add(newXF);
			return formats.O() - 1;
		}

		/// <summary>
		/// Returns the object at given position.
		/// </summary>
		/// <param name="index">The position.</param>
		/// <returns>The object at given position.</returns>
		public object GetFormat(int index)
		{
			return formats.a(index);
		}

		/// <summary>
		/// Empties the list.
		/// </summary>
		public void Clear()
		{
			formats.Clear();
		}

		/// <summary>
		/// Returns the number of elements in the list.
		/// </summary>
		/// <returns>The number of elements in the list.</returns>
		public int Count()
		{
			return formats.O();
		}

		/// <summary>
		/// Returns an XML representation of the list.
		/// </summary>
		/// <returns>An XML representation of the list.</returns>
		public string ToXml()
		{
			XmlBuilder _builder = new XmlBuilder();

			int i = 0;
			while(i < formats.O())
			{
				CellFormat _xf = (CellFormat)formats.a(i);
				_xf.WriteXml(_builder);
				i++;
			}
	
			string retVal = _builder.ToString();
			return retVal;
		}
	}
}
