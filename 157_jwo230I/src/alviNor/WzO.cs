/*
 * Produces one row per available schema. Ug first prepares the row set with XW, then writes one
 * row for each name returned by Y. Each row gets the schema name after Z and the catalog name from
 * o.yz(). Wzv also calls Y to check that a requested schema is one of the listed services.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace alviNor
{
	internal class WzO : WiA, LP
	{
		public string Uy()
		{
			return "";
		}

		public void Ug(WWY rows)
		{
			XW(rows);
			string[] schemas = Y(((WBe) this).o);
			checked
			{
				int last = schemas.Length - 1;
				for (int i = 0; i <= last; i++)
				{
					rows.tN("BaseSchemaName", Z(schemas[i]));
					rows.tN("BaseCatalogName", ((WBe) this).o.yz());
					rows.XU();
				}
			}
		}

		public static string[] Y(DW settings)
		{
			string[] result;
			// When sR.TV is false for the WSDLURL setting, the fixed array Wzg.W is returned and
			// the Service setting is ignored.
			if (!sR.TV(settings.JJ("WSDLURL")))
			{
				result = Wzg.W;
			}
			else
			{
				string text = settings.JJ("Service");
				// The Service setting and a comma-separated list of service names go to sR.RL, and
				// the result is split by sR.mO.
				text = sR.RL(text, "Absence_Management,Academic_Advising,Academic_Foundation,Admissions,Adoption,Benefits_Administration,Campus_Engagement,Cash_Management,Compensation,Compensation_Review,Dynamic_Document_Generation,Financial_Aid,Financial_Management,Human_Resources,Identity_Management,Integrations,Inventory,Learning,Payroll,Payroll_CAN,Payroll_GBR,Payroll_Interface,Performance_Management,Recruiting,Resource_Management,Revenue_Management,Scheduling,Settlement_Services,Staffing,Student_Core,Student_Finance,Student_Recruiting,Talent,Time_Tracking,Workday_Connect,Workday_Extensibility,Workforce_Planning");
				result = sR.mO(text, true);
			}
			return result;
		}
	}
}
