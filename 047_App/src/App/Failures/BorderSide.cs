using System;

namespace App.Failures
{
	/// <summary>
	/// Style and color of one side of a border.
	/// </summary>
	internal sealed class BorderSide
	{
		/// <summary>
		/// Tests whether a border style is equal to the current one.
		/// </summary>
		/// <param name="other">The other border style.</param>
		/// <returns>Returns true if both border styles are the same,
		/// false otherwise.</returns>
		public bool IsSameAs(BorderSide other)
		{
			bool retVal;
			if(other == null)
				retVal = false;
			else
			{
				retVal = (Style.Equals(other.Style) && Color.Equals(other.Color));
			}
			return retVal;
		}

		/// <summary>
		/// Border style.
		/// </summary>
		public string Style = "none";
		/// <summary>
		/// Color of border.
		/// </summary>
		public string Color = "auto=;indexed=;rgb=;tint=;theme=";
	}
}
