/*
 * Maps a three-character code to a one-letter severity. "000" gives "A"; codes 001 to 003, 006,
 * 008, 009 and 019 to 021 give "E". Every other listed code and any unknown code give "R".
 */
using System;
namespace QueryRewriting
{
	internal sealed class ErrorSeverityTable
	{
		/// <summary>
		/// Comparisons are exact and case-sensitive, and a null code throws NullReferenceException
		/// at the first Equals. A code such as "28" or "028" falls through to "R".
		/// </summary>
		public static System.String GetErrorSeverity(System.String code)
		{
			System.String result;
			if (code.Equals("000"))
			{
				result = "A";
			}
			else if (code.Equals("001"))
			{
				result = "E";
			}
			else if (code.Equals("002"))
			{
				result = "E";
			}
			else if (code.Equals("003"))
			{
				result = "E";
			}
			else if (code.Equals("004"))
			{
				result = "R";
			}
			else if (code.Equals("005"))
			{
				result = "R";
			}
			else if (code.Equals("006"))
			{
				result = "E";
			}
			else if (code.Equals("007"))
			{
				result = "R";
			}
			else if (code.Equals("008"))
			{
				result = "E";
			}
			else if (code.Equals("009"))
			{
				result = "E";
			}
			else if (code.Equals("010"))
			{
				result = "R";
			}
			else if (code.Equals("011"))
			{
				result = "R";
			}
			else if (code.Equals("012"))
			{
				result = "R";
			}
			else if (code.Equals("013"))
			{
				result = "R";
			}
			else if (code.Equals("014"))
			{
				result = "R";
			}
			else if (code.Equals("015"))
			{
				result = "R";
			}
			else if (code.Equals("016"))
			{
				result = "R";
			}
			else if (code.Equals("017"))
			{
				result = "R";
			}
			else if (code.Equals("018"))
			{
				result = "R";
			}
			else if (code.Equals("019"))
			{
				result = "E";
			}
			else if (code.Equals("020"))
			{
				result = "E";
			}
			else if (code.Equals("021"))
			{
				result = "E";
			}
			else if (code.Equals("022"))
			{
				result = "R";
			}
			else if (code.Equals("023"))
			{
				result = "R";
			}
			else if (code.Equals("024"))
			{
				result = "R";
			}
			else if (code.Equals("025"))
			{
				result = "R";
			}
			else if (code.Equals("026"))
			{
				result = "R";
			}
			else if (code.Equals("027"))
			{
				result = "R";
			}
			else
			{
				result = "R";
			}
			return result;
		}
	}
}
