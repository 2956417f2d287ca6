using System;

namespace App.Failures
{
	/// <summary>
	/// A border of the style sheet.
	/// </summary>
	internal sealed class Border
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Border()
		{
			Left = new BorderSide();
			Right = new BorderSide();
			Top = new BorderSide();
			Bottom = new BorderSide();
		}

		/// <summary>
		/// Tests if a border is equal to the current border.
		/// </summary>
		/// <param name="other">The other border.</param>
		/// <returns>Returns true if both borders are the same, false otherwise.</returns>
		public bool IsSameAs(Border other)
		{
			bool retVal;
			if(other == null)
				retVal = false;
			else
			{
				retVal = (
					this.Left.IsSameAs(other.Left) &&
					this.Right.IsSameAs(other.Right) &&
					this.Top.IsSameAs(other.Top) &&
					this.Bottom.IsSameAs(other.Bottom) &&
					this.ExtraXml.Equals(other.ExtraXml) &&
					this.DiagonalUp == other.DiagonalUp &&
					this.DiagonalDown == other.DiagonalDown &&
					this.Outline == other.Outline
					);
			}
			return retVal;
		}
	
		/// <summary>
		/// Left border properties.
		/// </summary>
		public BorderSide Left = null;
		/// <summary>
		/// Right border properties.
		/// </summary>
		public BorderSide Right = null;
		/// <summary>
		/// Top border properties.
		/// </summary>
		public BorderSide Top = null;
		/// <summary>
		/// Bottom border properties.
		/// </summary>
		public BorderSide Bottom = null;
		/// <summary>
		/// More border properties, is anything the user wants to write.
		/// </summary>
		public string ExtraXml = "";
		/// <summary>
		/// Tells whether there is a diagonal border going up.
		/// </summary>
		public bool DiagonalUp = false;
		/// <summary>
		/// Tells whether there is an outline border.
		/// </summary>
		public bool Outline = false;
		/// <summary>
		/// Tells whether there is a diagonal border going down.
		/// </summary>
		public bool DiagonalDown = false;
	}
}
