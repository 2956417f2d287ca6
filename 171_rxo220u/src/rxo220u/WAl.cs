using System;

namespace rxo220u
{
	/// <summary>
	/// This class is an array constant functor implementation.
	/// The structure of the constant cannot be changed, thus, the 
	/// functor is the constant itself.
	/// </summary>
	internal sealed class WAl:WWu
	{
		/// <summary>
		/// The contained array.
		/// </summary>
		private object[][] rows;

		/// <summary>
		/// the generic constructor allows to set up the internal array
		/// once.
		/// </summary>
		/// <param name="values">the array</param>
		/// <param name="engine">the calculation engine</param>
		public WAl(object[][] values,WSl engine):base(engine)
		{
			rows=values;
			R=engine;
		}

		/// <summary>
		/// Returns the array wrapped as a value.
		/// </summary>
		protected internal override object WQ(int row, int column, int sheet, CalculationEnvironment environment)
		{
			object result=new WJI(rows);
			return result;
		}

		/// <summary>
		/// formula display generation.
		/// </summary>
		/// <param name="row">the row of the cell tested</param>
		/// <param name="column">the column of the cell tested</param>
		/// <param name="sheet">the worksheet of the cell tested</param>
		/// <returns>the array constant text</returns>
		public override string Ha (int row,int column,int sheet)
		{
			ckS builder=new ckS();
			builder.Mg("{");
			// Rows are separated by ';' and values within a row by ','. For example, two rows of
			// two values print as {1,2;3,4}.
			for (int rowIndex=0; rowIndex < rows.Length; rowIndex++)
			{
				object []values;
				bool test = rowIndex <= 0;
				if (!test) {
					builder.Mg (";");
					}
				values = rows [rowIndex];
				for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
				{
					test = valueIndex <= 0;
					if (!test) {
						builder.Mg (",");
						}
					// String elements are quoted with embedded quotes doubled; other values go
					// through WJO.m.
					test = !(values[valueIndex] is string);
					if (!test) {
						builder.Mg ("\"");
						builder.Mg (((string)values[valueIndex]).Replace ("\"", "\"\""));
						builder.Mg ("\"");
									} else {
										builder.Mg (WJO.m (values[valueIndex]));
					}
				}
			}
			builder.Mg("}");
			string result = builder.ToString();
			return result;
			}

		public override object Clone()
		{
			// Only the outer and row arrays are copied; the element objects are shared with the
			// original.
			object [][]copy=new object[rows.Length][];
			for (int index=0; index < copy.Length; index++)
			{
				copy[index]=new object[rows[index].Length];
				cuW.n (rows[index],0,copy[index],0,rows[index].Length);
			}
			object result = new WAl(copy,R);
			return result;}
	}
}
