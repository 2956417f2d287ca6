using System;

namespace App.Failures
{
	/// <summary>
	/// A font of the style sheet.
	/// </summary>
	internal sealed class Font
	{
		/// <summary>
		/// Tests if a given font is the same as the current one.
		/// </summary>
		/// <param name="other">The other font to test.</param>
		/// <returns>Returns true if both fonts are the same, that is.</returns>
		public bool IsSameAs(Font other)
		{
			bool retVal;
			if(other == null)
				retVal = false;
			else
			{	
				retVal = (
					FontSize.Equals(other.FontSize) &&
					FontName.Equals(other.FontName) &&
					Italic.Equals(other.Italic) &&
					Bold.Equals(other.Bold) &&
					Strike.Equals(other.Strike) &&
					VertAlign.Equals(other.VertAlign) &&
					Color.Equals(other.Color) &&
					Underline.Equals(other.Underline) &&
					ExtraXml.Equals(other.ExtraXml));
			}
			return retVal;
		}

		/// <summary>
		/// Font size.
		/// </summary>
		public string FontSize = "11";
		/// <summary>
		/// Font name.
		/// </summary>
		public string FontName = "Calibri";
        /// <summary>
        /// If font is italic.
        /// </summary>
        public string Italic = "0";
        /// <summary>
        /// If font is bold.
        /// </summary>
        public string Bold = "0";
		/// <summary>
		/// If font is struck.
		/// </summary>
		public string Strike = "0";
		/// <summary>
		/// If orientation is superscript or subscript.
		/// </summary>
		public string VertAlign = "";
		/// <summary>
		/// Font color.
		/// </summary>
		public string Color = "auto=;indexed=;rgb=;tint=;theme=";
		/// <summary>
		/// Underline style.
		/// </summary>
		public string Underline = "";
		/// <summary>
		/// Used to add anything else the user might want.
		/// </summary>
		public string ExtraXml = "";
	}
}
