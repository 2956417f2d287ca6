using System;
using System.Windows.Forms;


namespace App.Failures
{
	/// <summary>
	/// Definition of the Field element that is a logical unit of a fields collection.
	/// </summary>
	internal class ItemRow : ICloneable
	{
		#region Data

		private int rowIndex;	// current index

		private ColumnValues names = new ColumnValues(); // name of the field to be updated
		private ColumnValues values = new ColumnValues(); // value of the field
		private ColumnValues rawEntries = new ColumnValues(); // raw entry written as is when set

		#endregion

		#region Constructor

		public ItemRow()
		{
			rowIndex = 0;
		}

		#endregion

		#region Methods

		public int GetValueCount()
		{
			int nReturn;
			nReturn = names.w();
			return (nReturn);
		}

		public string GetPrimaryValue()
		{
			string sReturn;
			sReturn = names.R(rowIndex);
			return (sReturn);
		}


		public string GetSecondaryValue()
		{
			string sReturn;
			sReturn = values.R(rowIndex);
			return (sReturn);
		}

		public string GetTertiaryValue()
		{
			string sReturn;
			sReturn = rawEntries.R(rowIndex);
			return (sReturn);
		}

		#region list setters

		public void Resize(int nTotal)
		{
			names.T(nTotal);
			values.T(nTotal);
			rawEntries.T(nTotal);
		}

		public void SetRowIndex(int nNumber)
		{
			rowIndex = nNumber;
		}

		public void SetPrimaryValue(string Name)
		{
			names.O(rowIndex, Name);
		}

		public void SetSecondaryValue(string Value)
		{
			values.O(rowIndex, Value);
		}

		public object Clone()
		{
			object cReturn = MemberwiseClone();
			return (cReturn);
		}

		#endregion

		#endregion
	}
}
