namespace App.Failures
{
	/// <summary>
	/// List of fills of the style sheet.
	/// </summary>
	internal sealed class FillList
	{
		/// <summary>
		/// List of fills.
		/// </summary>
		private ObjectList fills;

		/// <summary>
		/// Constructor.
		/// </summary>
		public FillList()
		{
			fills = new ObjectList();
		}

		/// <summary>
		/// Adds a new fill to the list of fills.
		/// </summary>
		/// <param name="newFill">The new fill to later use.</param>
		public void AddFill(Fill newFill)
		{
			fills.Add(newFill);
		}

		/// <summary>
		/// Returns the position of an existing fill, or if not found it adds the fill and 
		/// returns its position.
		/// </summary>
		/// <param name="fill">The fill.</param>
		/// <returns>The position of an existing fill, or if not found it adds the fill and 
		/// returns its position.</returns>
		public int FindOrAddFill(Fill fill)
		{
			int i = 0;
			while(i < fills.O())
			{
				if(((Fill)fills.a(i)).IsSameAs(fill))
					return i;
				++i;
			}
			// Not found, must add it.
			fills.Add(fill);
			return fills.O() - 1;
		}

		/// <summary>
		/// Returns the fill at the given position.
		/// </summary>
		/// <param name="index">The position.</param>
		/// <returns>The fill at the given position.</returns>
		public object GetFill(int index)
		{
			return fills.a(index);
		}

		/// <summary>
		/// Empties the list.
		/// </summary>
		public void Clear()
		{
			fills.Clear();
		}

		/// <summary>
		/// Returns the number of fills in the list.
		/// </summary>
		/// <returns>The number of fills in the list.</returns>
		public int Count()
		{
			return fills.O();
		}

		/// <summary>
		/// Returns an XML representation of the fill list.
		/// </summary>
		/// <returns>An XML representation of the fill list.</returns>
		public string ToXml()
		{
			XmlBuilder _builder = new XmlBuilder();

			int i = 0;
			while(i < fills.O())
			{
				Fill f = (Fill)fills.a(i);
				_builder.Bn("<fill>");
				_builder.Bn(CellUtil.x(" <patternFill patternType=\"{0}\">", f.PatternType));
				_builder.Bn(CellUtil.I("fgColor", f.FgColor));
				_builder.Bn(CellUtil.I("bgColor", f.BgColor));
				_builder.Bn("</patternFill>");
				_builder.Bn(f.ExtraXml);
				_builder.Bn("</fill>");
				++i;
			}
			string retVal = _builder.ToString();
			return retVal;
		}
	}
}
