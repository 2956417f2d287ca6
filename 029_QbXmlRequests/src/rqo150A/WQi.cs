/*
 * Converts BillableStatus between text and codes. D maps empty, billable, notbillable and
 * hasbeenbilled to 0 through 3, and U maps 0 through 3 back to the upper-case names. Each throws
 * lGW for any other input.
 */
using System;
namespace rqo150A
{
	internal sealed class WQi
	{
		public static int D(string value)
		{
			int status=-1;
			// Matching is case-insensitive because value is lower-cased first; a null value fails
			// at ToLower. Example: "Billable" gives 1.
			bool flag=!value.ToLower().Equals("empty");
			if (!flag)
			{
				status=0;
			}
			else
			{
				flag=!value.ToLower().Equals("billable");
				if (!flag)
				{
					status=1;
				}
				else
				{
					flag=!value.ToLower().Equals("notbillable");
					if (!flag)
					{
						status=2;
					}
					else
					{
						flag=!value.ToLower().Equals("hasbeenbilled");
						if (!flag)
						{
							status=3;
						}
					}
				}
			}
			flag=!(status==-1);
			if (!flag)
			{
				throw new lGW("Invalid BillableStatus value ["+value+"]");
			}
			return status;
		}
		public static string U(int status)
		{
			// Example: U(D("Billable")) maps "Billable" to 1 and back to "BILLABLE".
			string name="";
			bool flag=!(status==0);
			if (!flag)
			{
				name="EMPTY";
			}
			else
			{
				flag=!(status==1);
				if (!flag)
				{
					name="BILLABLE";}else{
						flag=!(status==2);
						if (!flag)
						{
							name="NOTBILLABLE";
						}
						else
						{
							flag=!(status==3);
							if (!flag)
							{
								name="HASBEENBILLED";}}}
			}
			flag=!name.Equals("");
			if (!flag)
			{
				throw new lGW("Invalid Billable Status value["+status+"].");
			}
			return name;
		}
	}
}
