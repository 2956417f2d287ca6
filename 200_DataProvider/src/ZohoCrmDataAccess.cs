/*
 * Adapts the shared CData driver access layer to ZohoCRM by fixing its provider and data-access
 * names and treating every type name as a date-time type.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
namespace DataProvider
{
	internal class ZohoCrmDataAccess : CDataDriverAccess
	{
		public ZohoCrmDataAccess(IDatabase database) : base(database)
		{
		}

		public override string GetProviderName()
		{
			string name;
			name = "ZohoCRM";
			return name;
		}

		protected internal override bool IsDateTimeType(string typeName)
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// True for a non-empty name matching either ZohoCRM or the CData ZohoCRM provider string.
		/// </summary>
		public static bool IsRedshift(string providerName)
		{
			bool result = !StringUtil.IsNullOrEmpty(providerName) && (StringUtil.Matches(providerName, "ZohoCRM") || StringUtil.Matches(providerName, "System.Data.CData.ZohoCRM"));
			return result;
		}

		public override string GetDataAccessName()
		{
			string name;
			name = "CDATAZohoCRMDataAccess";
			return name;
		}
	}
}
