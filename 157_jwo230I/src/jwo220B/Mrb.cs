/*
 * Lists schema rows, one row per schema, each with a catalog name. When `Mra.k` holds, fixed
 * "REST" and, conditionally, "Reports" rows are written using the connection's `Kq` value.
 * Otherwise, names come from `k`, which starts from the "Service" setting or a built-in default
 * list. A non-empty "WSDLURL" replaces the whole list with a single entry.
 */
using jwo220B;
namespace jwo220B
{
	internal class Mrb : MrN, Vf
	{
		/// <summary>
		/// This single-entry list replaces the service list whenever "WSDLURL" is set.
		/// </summary>
		private static string[] wsdlSchemas = new string[] { "Workday" };

		public string Dh()
		{
			string empty = "";
			return empty;
		}

		public void Ux(JGI output)
		{
			if (Mra.k(output))
			{
				oC connection = (oC)output.aS("connection");
				output.tS("BaseSchemaName", "REST");
				output.tS("BaseCatalogName", connection.Kq());
				output.NZ();
				// The "Reports" row is added only when `Mra.B` also holds.
				if (Mra.B(output))
				{
					output.tS("BaseSchemaName", "Reports");
					output.tS("BaseCatalogName", connection.Kq());
					output.NZ();
				}
				return;
			}
			this.u(output);
			string[] schemas = Mrb.k(this.y);
			for (int i = 0; i < schemas.Length; i++)
			{
				// Each name passes through `MrN.B` before it is written.
				output.tS("BaseSchemaName", MrN.B(schemas[i]));
				output.tS("BaseCatalogName", this.y.Kq());
				output.NZ();
			}
		}

		public static string[] k(oC connection)
		{
			string services = connection.MN("Service");
			string wsdlUrl = connection.MN("WSDLURL");
			if (tx.hB(services))
			{
				// This default applies when `tx.hB` holds for the "Service" setting.
				services = "Absence_Management,Academic_Advising,Academic_Foundation,Admissions,Adoption,Benefits_Administration,Campus_Engagement,Cash_Management,Compensation,Compensation_Review,Dynamic_Document_Generation,Financial_Aid,Financial_Management,Human_Resources,Identity_Management,Integrations,Inventory,Learning,Payroll,Payroll_CAN,Payroll_GBR,Payroll_Interface,Performance_Management,Recruiting,Resource_Management,Revenue_Management,Settlement_Services,Staffing,Student_Core,Student_Finance,Student_Recruiting,Talent,Time_Tracking,Workday_Connect,Workday_Extensibility,Workforce_Planning";
			}
			string[] schemas = tx.qv(services, true);
			// The check runs after the split, so a set "WSDLURL" overrides any "Service" value.
			if (!tx.hB(wsdlUrl))
			{
				schemas = Mrb.wsdlSchemas;
			}
			return schemas;
		}
	}
}
