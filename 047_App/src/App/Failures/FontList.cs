using System;

namespace App.Failures
{
	/// <summary>
	/// List of fonts of the style sheet.
	/// </summary>
	internal sealed class FontList
	{
		/// <summary>
		/// List of fonts.
		/// </summary>
		private ObjectList fonts;

		/// <summary>
		/// Constructor.
		/// </summary>
		public FontList()
		{
			fonts = new ObjectList();
		}

		/// <summary>
		/// Appends a new font to the list of fonts.
		/// </summary>
		/// <param name="newFont">The new font.</param>
		public void AddFont(Font newFont)
		{
			if(newFont.Underline.Length == 0)
				newFont.Underline = "none";
			fonts.Add(newFont);
		}

		/// <summary>
		/// Returns index of the given font.
		/// </summary>
		/// <param name="font">The font.</param>
		/// <returns>Index of the given font.</returns>
		public int FindOrAddFont(Font font)
		{
			int i = 0;
			while(i < fonts.O())
			{
				if(((Font)fonts.a(i)).IsSameAs(font))
					return i;
				++i;
			}
			// Not found, must add it.
			fonts.Add(font);
			return fonts.O() - 1;
		}

		/// <summary>
		/// Returns the font at given position.
		/// </summary>
		/// <param name="index">Position.</param>
		/// <returns>The font at given position.</returns>
		public object GetFont(int index)
		{
			return fonts.a(index);
		}

		/// <summary>
		/// Empties the list.
		/// </summary>
		public void Clear()
		{
			fonts.Clear();
		}

		/// <summary>
		/// Returns the number of fonts in the list.
		/// </summary>
		/// <returns>The number of fonts in the list.</returns>
		public int Count()
		{
			return fonts.O();
		}

		/// <summary>
		/// Returns an XML representation of the font list.
		/// </summary>
		/// <returns>An XML representation of the font list.</returns>
		public string ToXml()
		{
			XmlBuilder _builder = new XmlBuilder();

			int i = 0;
			while(i < fonts.O())
			{
				Font f = (Font)fonts.a(i);
				_builder.Bn("<font>");
				string ssuperscript = "";
				if(!f.VertAlign.Equals(""))
				{
					ssuperscript = CellUtil.x("<vertAlign val=\"{0}\" />", f.VertAlign);
				}
				string sstrike = "";
				if(f.Strike.Equals("1"))
					sstrike = "<strike />";
				string sbold = "";
				if(f.Bold.Equals("1"))
					sbold = "<b />";
				string sitalic = "";
				if(f.Italic.Equals("1"))
					sitalic = "<i />";
				if(!f.Underline.Equals("none"))
				{
					_builder.Bn("<u val=\"" + f.Underline + "\" />");
				}
				
				_builder.Bn(ssuperscript + sstrike + sbold + sitalic);

				_builder.Bn(CellUtil.x("<sz val=\"{0}\" /> " +
					"<name val=\"{1}\" />",f.FontSize,f.FontName));
				if (!f.Color.Equals("auto=;indexed=;rgb=;tint=;theme="))
				{
					_builder.Bn(CellUtil.I("color",f.Color));
				}
				_builder.Bn(f.ExtraXml);
	
				_builder.Bn("</font>");

				++i;
			}
			string retVal = _builder.ToString();
			return retVal;
		}
	}
}
