using rxo220B;

namespace rxo220B
{
	/// <summary>
	/// provide methods to get cell style 
	/// </summary>
	internal sealed class ExcelStyleSheet
	{
		private string primaryValue;
		private string secondaryValue;

		/// <param name="val"></param>
		public void SetPrimaryValue(string val)
		{
			primaryValue = val;
		}

		/// <param name="val"></param>
		public void SetSecondaryValue(string val)
		{
			secondaryValue = val;
		}

		
		public string GetPrimaryValue()
		{
			string ret = primaryValue;
			return ret;
		}

		public string GetSecondaryValue()
		{
			string ret = secondaryValue;
			return ret;
		}

		/// <summary>
		/// Clears both values and empties both fbb lists, but keeps the list objects themselves.
		/// </summary>
		public void Reset()
		{
			this.SetSecondaryValue(null);
			SetPrimaryValue(null);

			
			ColumnRowHeightMixture.N();
			StyleExtList.N();
		}

		public fbb ColumnRowHeightMixture = new fbb();

		public fbb StyleExtList = new fbb();
	
	}//end class ExcelStyleSheet
}//end namespace
