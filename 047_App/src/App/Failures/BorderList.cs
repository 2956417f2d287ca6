namespace App.Failures
{
	/// <summary>
	/// List of borders of the style sheet.
	/// </summary>
	internal sealed class BorderList
	{
		/// <summary>
		/// List of elements of type Border.
		/// </summary>
		private ObjectList borders;

		/// <summary>
		/// Constructor.
		/// </summary>
		public BorderList()
		{
			borders = new ObjectList();
		}

		/// <summary>
		/// Creates an xml element.
		/// </summary>
		/// <param name="element">The element type.</param>
		/// <param name="style">Style of element.</param>
		/// <param name="color">Color of element.</param>
		/// <returns>Xml element.</returns>
		private string BuildSideXml(string element, string style, string color)
		{
			XmlBuilder _builder = new XmlBuilder();
			_builder.Bn(CellUtil.x("<{0} style=\"{1}\">",element,style)); 
			_builder.Bn(CellUtil.I("color",color));
			_builder.Bn("</" + element + ">");
			string retVal = _builder.ToString();
			return retVal;
		}

		/// <summary>
		/// Adds a border to the border list.
		/// </summary>
		/// <param name="newBorder">The new border to later use.</param>
		public void AddBorder(Border newBorder)
		{
			borders.Add(newBorder);
		}

		/// <summary>
		/// Gets an index of an already existing border, or 
		/// adds the border if it didn't exist.
		/// </summary>
		/// <param name="border">The border.</param>
		/// <returns>The index of border.</returns>
		public int FindOrAddBorder(Border border)
		{
			int i = 0;
			while(i < borders.O())
			{
				if(((Border)borders.a(i)).IsSameAs(border))
					return i;
				++i;
			}
			// Not found, must add it.
			borders.Add(border);
			return borders.O() - 1;
		}

		/// <summary>
		/// Returns the border at the given position.
		/// </summary>
		/// <param name="index">The position.</param>
		/// <returns>The border at the position.</returns>
		public object GetBorder(int index)
		{
			return borders.a(index);
		}

		/// <summary>
		/// Empties the list.
		/// </summary>
		public void Clear()
		{
			borders.Clear();
		}

		/// <summary>
		/// Returns the number of borders in the list.
		/// </summary>
		/// <returns>The number of borders in the list.</returns>
		public int Count()
		{
			return borders.O();
		}

		/// <summary>
		/// Returns an XML representation of the borders.
		/// </summary>
		/// <returns>XML representation of the borders.</returns>
		public string ToXml()
		{
			XmlBuilder _builder = new XmlBuilder();

			int i = 0;
			while(i < borders.O())
			{
				Border _border = (Border)borders.a(i);
				_builder.Bn("<border");
				if(_border.DiagonalDown)
					_builder.Bn(" diagonalDown=\"1\"");
				if(_border.DiagonalUp)
					_builder.Bn(" diagonalUp=\"1\"");
				if(_border.Outline)
					_builder.Bn(" outline=\"1\"");
				_builder.Bn(">");
				//left
				_builder.Bn(BuildSideXml("left",_border.Left.Style,_border.Left.Color)); 
				//right
				_builder.Bn(BuildSideXml("right",_border.Right.Style,_border.Right.Color));
				//top
				_builder.Bn(BuildSideXml("top",_border.Top.Style,_border.Top.Color));
				//bottom
				_builder.Bn(BuildSideXml("bottom",_border.Bottom.Style,_border.Bottom.Color)); 
	
				_builder.Bn(_border.ExtraXml);
				_builder.Bn("</border>");
				++i;
			}
			string retVal = _builder.ToString();
			return retVal;
		}
	}
}
