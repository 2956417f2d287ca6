using System;

namespace App.Failures
{
	/// <summary>
	/// A cell format (xf) of the style sheet.
	/// </summary>
	internal sealed class CellFormat
	{
		/// <summary>
		/// Tests whether a cell format is equal to the current one.
		/// </summary>
		/// <param name="other">The other cell format.</param>
		/// <returns>Returns true if both cell formats are the same,
		/// false otherwise.</returns>
		public bool IsSameAs(CellFormat other)
		{
			bool retVal;
			if(other == null)
				retVal = false;
			else
			{
				retVal = (
					this.NumFmtId.Equals(other.NumFmtId) &&
					this.FontId.Equals(other.FontId) &&
					this.FillId.Equals(other.FillId) &&
					this.BorderId.Equals(other.BorderId) &&
					this.TextRotation.Equals(other.TextRotation) &&
					this.WrapText == other.WrapText &&
					this.JustifyLastLine == other.JustifyLastLine &&
					this.ShrinkToFit == other.ShrinkToFit &&
					this.Indent.Equals(other.Indent) &&
					this.RelativeIndent.Equals(other.RelativeIndent) &&
					this.ReadingOrder.Equals(other.ReadingOrder) &&
					this.LeadingXml.Equals(other.LeadingXml) &&
					this.TrailingXml.Equals(other.TrailingXml) &&
					this.Horizontal.Equals(other.Horizontal) &&
					this.Vertical.Equals(other.Vertical)
					);
			}
			return retVal;
		}

		/// <summary>
		/// Number format id.
		/// </summary>
		public string NumFmtId = "";
		/// <summary>
		/// Font id.
		/// </summary>
		public string FontId = "";
		/// <summary>
		/// Fill id.
		/// </summary>
		public string FillId = "";
		/// <summary>
		/// Border id.
		/// </summary>
		public string BorderId = "";
		/// <summary>
		/// Id of the cell style format.
		/// </summary>
		public string XfId = "";
		/// <summary>
		/// Whether protection is applied.
		/// </summary>
		public bool ApplyProtection = false;
		/// <summary>
		/// Whether a quote prefix is applied.
		/// </summary>
		public bool ApplyQuotePrefix = false;
		/// <summary>
		/// Whether number format is applied.
		/// </summary>
		public bool ApplyNumberFormat = false;
		/// <summary>
		/// Whether font is applied.
		/// </summary>
		public bool ApplyFont = false;
		/// <summary>
		/// Whether a fill style is applied.
		/// </summary>
		public bool ApplyFill = false;
		/// <summary>
		/// Whether a border style is applied.
		/// </summary>
		public bool ApplyBorder = false;
		/// <summary>
		/// If there is alignment.
		/// </summary>
		public bool ApplyAlignment = false;
		/// <summary>
		/// Whether locking is applied.
		/// </summary>
		public bool ApplyLocked = false;
		/// <summary>
		/// If text will wrap.
		/// </summary>
		public bool WrapText = false;
		/// <summary>
		/// If will justify last line.
		/// </summary>
		public bool JustifyLastLine = false;
		/// <summary>
		/// If text will shrink to cell.
		/// </summary>
		public bool ShrinkToFit = false;
		/// <summary>
		/// Text rotation.
		/// </summary>
		public string TextRotation = "";
		/// <summary>
		/// Horizontal alignment.
		/// </summary>
		public string Horizontal = "";
		/// <summary>
		/// Vertical alignment.
		/// </summary>
		public string Vertical = "";
		/// <summary>
		/// Indentation
		/// </summary>
		public string Indent = "";
		/// <summary>
		/// Relative indentation.
		/// </summary>
		public string RelativeIndent = "";
		/// <summary>
		/// Reading order.
		/// </summary>
		public string ReadingOrder = "";
		/// <summary>
		/// Extra XML written after the alignment.
		/// </summary>
		public string LeadingXml = "";
		/// <summary>
		/// Extra XML written last.
		/// </summary>
		public string TrailingXml = "";

		/// <summary>
		/// Constructor.
		/// </summary>
		public CellFormat()
		{
			this.NumFmtId = "0";
			FillId = "0";
			FontId = "0";
			BorderId = "0";
		}

		/// <summary>
		/// Appends an XML representation of the object to the buffer.
		/// </summary>
		/// <param name="buffer">Out.</param>
		public void WriteXml(XmlBuilder buffer)
		{
			buffer.Bn("<xf");
			if(this.ApplyNumberFormat)
				buffer.Bn(" applyNumberFormat=\"1\"");
			if(this.ApplyFont)
				buffer.Bn(" applyFont=\"1\"");
			if(this.ApplyFill)
				buffer.Bn(" applyFill=\"1\"");
			if(this.ApplyBorder)
				buffer.Bn(" applyBorder=\"1\"");
			if(this.ApplyAlignment)
				buffer.Bn(" applyAlignment=\"1\"");
			buffer.Bn(CellUtil.x(" fontId=\"{0}\" " +
				"fillId=\"{1}\" borderId=\"{2}\" numFmtId=\"{3}\"",FontId,FillId,BorderId,this.NumFmtId));
			if(!this.XfId.Equals(""))
				buffer.Bn(" xfId=\"" + this.XfId + "\"");
			buffer.Bn(">");
			if(this.ApplyAlignment)
			{
				buffer.Bn("<alignment ");
				if(!this.Horizontal.Equals(""))
					buffer.Bn(" horizontal=\"" + this.Horizontal + "\"");
				if(!this.Vertical.Equals(""))
					buffer.Bn(" vertical=\"" + this.Vertical + "\"");
				if(!this.TextRotation.Equals(""))
					buffer.Bn(" textRotation=\"" + this.TextRotation + "\"");
				if(this.WrapText)
					buffer.Bn(" wrapText=\"1\"");
				if(!this.Indent.Equals(""))
					buffer.Bn(" indent=\"" + this.Indent + "\"");
				if(!this.RelativeIndent.Equals(""))
					buffer.Bn(" relativeIndent=\"" + this.RelativeIndent + "\"");
				if(this.JustifyLastLine)
					buffer.Bn(" justifyLastLine=\"1\"");
				if(this.ShrinkToFit)
					buffer.Bn(" shrinkToFit=\"1\"");
				if(!this.ReadingOrder.Equals(""))
					buffer.Bn(" readingOrder=\"" + this.ReadingOrder + "\"");
				buffer.Bn("/>"); // close alignment.
			}
			buffer.Bn(this.LeadingXml);
			buffer.Bn(this.TrailingXml);
			buffer.Bn("");
		}
	}
}
