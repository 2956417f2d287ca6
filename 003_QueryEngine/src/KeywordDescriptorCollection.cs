/*
 * Builds a collection of keyword descriptions from a flat string array, one row per keyword, with
 * each field set by column name. Rows compare by CATEGORY and then NAME, and each row is named by
 * its NAME field.
 */
using System;

namespace QueryEngine
{
	internal class KeywordDescriptorCollection : NamedCollection<IRequestParameters>
	{
		public KeywordDescriptorCollection(string[] values) : this(values, new string[]
		{
			"NAME", 
			"SHORT_DESCRIPTION", 
			"TYPE", 
			"VALUES", 
			"DEFAULT", 
			"CATEGORY", 
			"REQUIRED"
		})
		{
		}

		protected internal KeywordDescriptorCollection(string[] values, string[] columns) : base(new IRequestParameters[0])
		{
			Items = new ResultList<IRequestParameters>();
			if (columns == null || values == null || columns.Length == 0 || values.Length == 0)
			{
				return;
			}
			// Values are read row by row and any remainder is dropped: 15 values over the 7
			// default columns give 2 rows, and the last value is ignored.
			int rowCount = values.Length / columns.Length;
			for (int row = 0; row < rowCount; row++)
			{
				KeywordEntry entry = new KeywordEntry();
				DataRow2 dataRow = new DataRow2(entry);
				dataRow.w(true);
				IRequestParameters parameters = dataRow;
				for (int column = 0; column < columns.Length; column++)
				{
					// A column that the row rejects with a MetadataException stays unset, and the
					// row is still added.
					try
					{
						parameters.SetParameter(columns[column], values[row * columns.Length + column]);
					}
					catch (MetadataException)
					{
					}
				}
				Items.Add(parameters);
			}
		}

		public override int CompareItems(IRequestParameters left, IRequestParameters right)
		{
			if (left == null || right == null)
			{
				return 0;
			}
			string[] keys = new string[]
			{
				"CATEGORY", 
				"NAME"
			};
			int result = 0;
			// A MetadataException ends the comparison and returns whatever result the earlier keys
			// already gave.
			try
			{
				for (int i = 0; i < keys.Length; i++)
				{
					string leftText = left.GetText(keys[i]);
					string rightText = right.GetText(keys[i]);
					result = leftText.CompareTo(rightText);
					if (result != 0)
					{
						break;
					}
				}
			}
			catch (MetadataException)
			{
			}
			return result;
		}

		protected internal override string GetItemName(IRequestParameters item)
		{
			try
			{
				return item.GetText("NAME");
			}
			catch (MetadataException)
			{
				return "";
			}
		}
	}
}
