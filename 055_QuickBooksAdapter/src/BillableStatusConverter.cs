/*
 * Converts billable status between text names and the integer codes 0 to 3, in both directions.
 * Parsing ignores case, and formatting yields uppercase names. Any value outside the four known
 * ones raises a bad-request error from QueryErrorFactory.
 */
using System;

namespace QuickBooksAdapter
{
	sealed class BillableStatusConverter
	{ 
		public static int ParseBillableStatus(string text)
		{ 
			// -1 means no name has matched yet. Each branch lowercases the input, so "Billable"
			// and "BILLABLE" both give 1.
			int status = -1; 
			
			if (text.ToLower().Equals("empty")) 
			{ 
					status = 0; 
			} 
			else if (text.ToLower().Equals("billable")) 
			{ 
					status = 1; 
			} 
			else if (text.ToLower().Equals("notbillable")) 
			{ 
					status = 2; 
			} 
			else if (text.ToLower().Equals("hasbeenbilled")) { 
				status = 3; 
			} 
			
			if (status == -1) 
			{ 
				throw QueryErrorFactory.CreateBadRequest("500", "Invalid BillableStatus value [{0}].", text);
			} 
			return status; 
		}
		
		public static string FormatBillableStatus(int status)
		{ 
			// An empty string marks a code with no name, so 4 or -1 leaves it empty and throws.
			// The names written here parse back to the same code.
			string text = ""; 
			if (status == 0) 
			{ 
				text = "EMPTY"; 
			} 
			else if (status == 1) 
			{ 
				text = "BILLABLE"; 
			} 
			else if (status == 2) 
			{ 
				text = "NOTBILLABLE"; 
			} 
			else if (status == 3) 
			{ 
				text = "HASBEENBILLED"; 
			} 
			
			if (text.Equals("")) 
			{ 
				throw QueryErrorFactory.CreateBadRequest("500", "Invalid BillableStatus value [{0}].", status);
			} 
			
			return text; 
		}
	}
}
