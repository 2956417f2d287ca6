/*
 * Supplies cell values either from literal rows or from a rectangular range read through a source
 * object, and reports the row and column counts. Exactly one constructor is used, so either range
 * and source are set or literalValues is set.
 */
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Cryptography;



namespace rxo220u
{
	internal class RangeValues
	{
	    private WSW range;
		private object[][] 		literalValues;
		private WSl 		source;
		
		public RangeValues(WSW range, WSl source)
		{
		    this.range 	= range;
		    this.source			= source;
		}
		
		public WSl GetSource()
		{
			WSl result	= source;
			return result;
		}
		
		public RangeValues(object[][] literalValues)
		{
			this.literalValues	= literalValues;
		}
		
		public object[] GetValues(bool skipEmpty)
		{
			cup values = new cup();
		    // Literal rows take precedence over the range; an empty literal array gives an empty
		    // result.
		    if (literalValues != null)
		    {
				foreach (var literalRow in literalValues)
				{
			        values.E(literalRow);
			    }
			}
			else
			{
				for (int row = range.K(); row <= range.O(); row++)
				{
					for (int column = range.S(); column <= range.i(); column++)
					{
						var cell = source.G(range.G(), row, column, false);
						if (cell != null && cell.V())
						{
							object value = cell.U();
							if (value != WWu.E)
							{
								values.Add(value);
				            }
						}
						else
						{
							object stored	= source.dvm.HI(range.G(), row, column);
							if (stored == null && (skipEmpty != false))
							{
								continue;
							}
							values.Add(stored);
						}
					}
				}
			}
			
			// Copies the collected values into a plain array of exactly the collected count.
			var result = new object[values.O()];
			for (int index = 0; index < values.O(); index++)
			{
			    result[index]	= values.R(index);
			}
			var items = result;
			return items;
		}
		
		/// <summary>
		/// The range is checked first here, while GetValues checks literal rows first. With K() = 2
		/// and O() = 4 the count is 4 - 2 + 1 = 3.
		/// </summary>
		public int RowCount()
		{
		    int count;
			if (this.range != null)
			{
				count	= range.O() - range.K() + 1;
			}
			else if (literalValues != null)
			{
				count	= literalValues.Length;
			}
			else
			{
				count	= 0;
			}
			return count;
	    }
	    
		/// <summary>
		/// For literal rows only the first row's length is used. An empty literal array gives 0.
		/// </summary>
		public int ColumnCount()
		{
		    int count;
			if (this.range != null)
			{
				count	= range.i() - range.S() + 1;
			}
			else if (literalValues != null && literalValues.Length > 0)
			{
				count	= literalValues[0].Length;
			}
			else
			{
				count	= 0;
			}
			return count;
		}
		
		public bool IsLiteral()
		{
		    bool result	= literalValues != null;
			return result;
		}
		
		internal WSW GetRange()
		{
			WSW result = range;
			return result;
		}
	}
}
