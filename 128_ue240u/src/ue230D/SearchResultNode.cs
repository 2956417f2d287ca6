/*
 * Holds one search result entry as a DN, several string attributes and one long value. Only the
 * UTC-time, generalized-time and other-attribute strings can be read back through getters.
 */
namespace ue230D
{
	/// <summary>
	/// Contains the fields of a returned SearchResult to the user
	/// </summary>
	internal sealed class SearchResultNode : yvH
	{
		private string firstValue;
		private string binaryAttr;
		private string secondValue;
		private string dn;
		private long largeIntegerAttr;
		private string stringAttr;
		private string utcTimeAttr;
		private string generalizedTimeAttr;
		private string otherAttr;
	
		/// <summary>
		/// The parameter order differs from the field declaration order: DN first, then the string
		/// attribute, the two values, binary, the large integer and the two time forms.
		/// </summary>
		public SearchResultNode(string dn, string stringAttr, string firstValue, string secondValue, string binaryAttr, long largeIntegerAttr, string utcTimeAttr, string generalizedTimeAttr, string otherAttr)
		{
			this.dn = dn;
			this.stringAttr = stringAttr;
			this.firstValue = firstValue;
			this.secondValue = secondValue;
			this.binaryAttr = binaryAttr;
			this.largeIntegerAttr = largeIntegerAttr;
			this.utcTimeAttr = utcTimeAttr;
			this.generalizedTimeAttr = generalizedTimeAttr;
			this.otherAttr = otherAttr;
		}
		
		/// <summary>
		/// Leaves no null fields: the strings start empty and the large integer starts at zero.
		/// </summary>
		public SearchResultNode()
		{
			this.dn = "";
			this.stringAttr = "";
			firstValue = "";
			secondValue = "";
			this.binaryAttr = "";
			largeIntegerAttr = 0;
			this.utcTimeAttr = "";
			generalizedTimeAttr = "";
			otherAttr = "";
		}
		
		public string GetUtcTime()
		{
			return this.utcTimeAttr;
		}
	
		public string GetGeneralizedTime()
		{
			return generalizedTimeAttr;
		}
		
		public string GetOtherAttr()
		{
			return otherAttr;
		}
		
		public override object Clone()
		{
			object newobj = this.MemberwiseClone();
			return newobj;
		}
	}
}
