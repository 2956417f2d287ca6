using System;

namespace App.Failures
{
	/// <summary>
	/// A fill of the style sheet.
	/// </summary>
	internal sealed class Fill
	{
		/// <summary>
		/// Tests if a fill is equal to the current fill.
		/// </summary>
		/// <param name="other">The fill to test.</param>
		/// <returns>Returns true if both fills are the same,
		/// false otherwise.</returns>
		public bool IsSameAs(Fill other)
		{
			bool retVal;
			if(other == null)
				retVal = false;
			else
			{
				retVal = (
					this.FgColor.Equals(other.FgColor) &&
					this.BgColor.Equals(other.BgColor) &&
					this.PatternType.Equals(other.PatternType) &&
					this.ExtraXml.Equals(other.ExtraXml));
			}
			return retVal;
		}

		/// <summary>
		/// Fill pattern.
		/// </summary>
		public string PatternType = "none";
		/// <summary>
		/// Foreground color.
		/// </summary>
		public string FgColor = "auto=;indexed=;rgb=;tint=;theme=";
		/// <summary>
		/// Background color.
		/// </summary>
		public string BgColor = "auto=;indexed=;rgb=;tint=;theme=";
		/// <summary>
		/// Used to add anything else the user might want.
		/// </summary>
		public string ExtraXml = "";
	}
}
