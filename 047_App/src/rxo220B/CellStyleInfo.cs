/*
 * Holds a cell style as four fkb parts, a text and three flags, and compares two styles field by
 * field.
 */
using System;
using rxo220B;

namespace rxo220B
{
	/// <summary>
	/// Provides all the info related with style of cell.
	/// </summary>
	internal sealed class CellStyleInfo
	{
		#region Fields
		public fkb FirstPart = null;

		public fkb SecondPart = null;

		public fkb ThirdPart = null;

		public fkb FourthPart = null;

		public string Text = "";

		public bool AlignmentAffected= false;

		public bool BorderAffected= false;
		
		public bool OtherAffected= false;
		#endregion

		#region Constructor
		/// <summary>
		/// Every part starts as a new fkb, so IsEqual can call k on this instance's parts directly.
		/// </summary>
		public CellStyleInfo()
		{
			FirstPart = new fkb();
			SecondPart = new fkb();
			ThirdPart = new fkb();
			FourthPart = new fkb();
		}
		#endregion

		#region Method

		/// <summary>
		/// decide whether style is equal
		/// </summary>
		/// <param name="csi"></param>
		public bool IsEqual(CellStyleInfo csi)
		{
            bool ret;
            // A null argument gives false instead of throwing.
            if (csi == null)
            {
                ret = false;
            }
            else
            {
                // Equal only when all four parts match through k, the texts match by
                // case-sensitive ordinal comparison, and all three flags agree; evaluation stops
                // at the first mismatch.
                ret = (FirstPart.k(csi.FirstPart)
                       && SecondPart.k(csi.SecondPart)
                       && ThirdPart.k(csi.ThirdPart)
                       && FourthPart.k(csi.FourthPart)
                       && this.Text.Equals(csi.Text)
                       && AlignmentAffected == csi.AlignmentAffected
					   && OtherAffected == csi.OtherAffected
					   && BorderAffected == csi.BorderAffected);
            }
			return ret;
		}

		#endregion
	}//end class CellStyleInfo
}//end namespace
