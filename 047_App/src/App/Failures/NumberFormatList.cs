using System;

namespace App.Failures
{
	/// <summary>
	/// List of number formats of the style sheet.
	/// </summary>
	internal sealed class NumberFormatList
	{
		/// <summary>
		/// Holds the number formats.
		/// </summary>
		private ObjectList formats;

		/// <summary>
		/// Constructor.
		/// </summary>
		public NumberFormatList()
		{
			formats = new ObjectList();
		}

		/// <summary>
		/// Adds a new number format.
		/// </summary>
		/// <param name="newNumFmt">The number format.</param>
		public void RegisterFormat(NumberFormat newNumFmt)
		{
			if (newNumFmt.Code.Length == 0)
			{
				string str = StyleSheet.GetBuiltInFormatCode(newNumFmt.Id);
				if (str != null)
				{
					newNumFmt.Code = str;
				}
			}
			if (!newNumFmt.Id.Equals(""))
			{
				int x = int.Parse(newNumFmt.Id);
				if (x > StyleSheet.StyleLimit)
					StyleSheet.StyleLimit = x;
			}
			this.formats.Add(newNumFmt);
		}

		/// <summary>
		/// Returns the position of an already existing number format.
		/// It doesn't look for Excel 2010 unique number formats.
		/// </summary>
		/// <param name="numFmt">The number format.</param>
		/// <returns>The position of number format.</returns>
		public string GetOrAddId(NumberFormat numFmt)
		{

			if (numFmt.Code.Equals("") || numFmt.Code.Equals("0"))
				return "0";


			string test2010 = StyleSheet.FindBuiltInFormatId(numFmt.Code);
			if (test2010 != null)
			{
				return test2010;
			}

			int i = 0;
			while(i < formats.O())
			{
				NumberFormat entry = (NumberFormat)formats.a(i);
				if(entry.Code.Equals(numFmt.Code))
				{
					return entry.Id;
				}
				++i;
			}
			// Didn't find, add new one.
			if (numFmt.Id.Equals(""))
			{
				numFmt.Id = System.Convert.ToString(StyleSheet.StyleLimit);
				StyleSheet.StyleLimit++;
			}

			formats.Add(numFmt);
			return numFmt.Id;
		}

		/// <summary>
		/// Gets back the actual number format with the given position Id.
		/// It doesn't look for Excel 2010 unique number formats.
		/// </summary>
		/// <param name="numFmtId">The position Id.</param>
		/// <returns>The actual number format.</returns>
		public string GetFormatCode(string numFmtId)
		{
			if (numFmtId.Equals(""))
				return "0";

			string test2010 = StyleSheet.GetBuiltInFormatCode(numFmtId);
			if (test2010 != null)
			{
				return test2010;
			}

			int i = 0;
			while(i < formats.O())
			{
				NumberFormat entry = (NumberFormat)formats.a(i);
				if(entry.Id.Equals(numFmtId))
				{
					return entry.Code;
				}
				++i;
			}
			return "0";
		}

		/// <summary>
		/// Empties the list.
		/// </summary>
		public void Clear()
		{
			formats.Clear();
		}

		/// <summary>
		/// Returns the number of number format list.
		/// </summary>
		/// <returns>The number of number formats.</returns>
		public int Count()
		{
			return formats.O();
		}

		/// <summary>
		/// Returns an XML representation of the list.
		/// </summary>
		/// <returns>An XML representation of the list.</returns>
		public string ToXml()
		{
			XmlBuilder _builder = new XmlBuilder();

			int i = 0;
			while(i < formats.O())
			{
				_builder.Bn(CellUtil.x("<numFmt numFmtId=\"{0}\" formatCode=\"{1}\" />",
					((NumberFormat)formats.a(i)).Id,((NumberFormat)formats.a(i)).Code)); 
				++i;
			}
	
			string retVal = _builder.ToString();
			return retVal;
		}

	}
}
