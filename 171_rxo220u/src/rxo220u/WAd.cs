using System;

namespace rxo220u
{
	/// <summary>
	/// This class is a string constant functor implementation.
	/// </summary>
	internal sealed class WAd:WWu
	{
		/// <summary>
		/// The functor value itself 
		/// </summary>
		private string text;

		/// <summary>
		/// generic constructor
		/// </summary>
		public WAd(string value,WSl engine):base(engine)
		{
			text=value;
			R=engine;
		}

		/// <summary>
		/// Returns the constant text.
		/// </summary>
		protected internal override object WQ(int row, int column, int sheet, CalculationEnvironment environment)
		{
			object result=text;
			return result;
		}

		/// <summary>
		/// Returns the quoted constant with embedded quotes doubled.
		/// </summary>
		public override string Ha (int row,int column,int sheet)
		{
			ckS builder=new ckS();
			builder.Mg("\"");
			// Embedded quotes are doubled so the text parses back, so that a"b prints as "a""b".
			builder.Mg (text.Replace("\"","\"\""));
			builder.Mg("\"");
			string result=builder.ToString();
			return result;
		}

		public override object Clone()
		{
			object copy = new WAd(text,R);
			return copy;
		}
	}
}
