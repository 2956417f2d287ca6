/*
 * Holds process-wide connector configuration in static maps and assembles the processing chain for
 * a connection. The static constructor runs once before any static member is first used. It pairs
 * command name strings with handler types in ConnectorTypes, and numbered ConnectionFlag keys with
 * values in ConnectionSettings. BuildPipeline links stages so that each receives the settings and
 * the stage before it.
 */
using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml.Serialization;
using System.Management;
using System.Transactions;
using System.Runtime.CompilerServices;
namespace App.Connector.Metadata
{
using System;
using System.Data.SqlTypes;

internal class ConnectorRegistry
{
	/// <summary>
	/// Keys are upper-case, dot-separated command names, each paired with a Type.
	/// </summary>
	public static LookupMap<string, Type> ConnectorTypes = new LookupMap<string, Type>();

	public static LookupMap<string, Type> LegacyConnectorTypes = null;

	public static PropertyMap ConnectionSettings = new PropertyMap();


	public static DataStage BuildPipeline(ConnectionProperties settings, ConnectionKind kind)
	{
		// Both chains start with a SourceStage that has no predecessor and end with a ResultStage.
		// Only ConnectionKind.Y adds a ValidateStage between FilterStage and ResultStage, and the
		// caller gets the last stage created.
		bool flag = kind != ConnectionKind.Y;
		DataStage result;
		if (flag)
		{
			DataStage source = new SourceStage(settings, null);
			DataStage parse = new ParseStage(settings, source);
			DataStage filter = new FilterStage(settings, parse);
			result = new ResultStage(settings, filter);
		}
		else
		{
			DataStage source = new SourceStage(settings, null);
			DataStage parse = new ParseStage(settings, source);
			DataStage filter = new FilterStage(settings, parse);
			DataStage validate = new ValidateStage(settings, filter);
			result = new ResultStage(settings, validate);
		}
		return result;
	}

	static ConnectorRegistry()
	{
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.LISTPROCEDURES", typeof(ListCrossCompanyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.LISTPROCEDUREPARAMS", typeof(ExtensionCrossCompanyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.EXECPROCEDURE", typeof(BasicCrossCompanyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.EXECUTEOPERATION", typeof(WrapperHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.TESTCONNECTION", typeof(ExportCrossCompanyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.EXECUTESEARCH", typeof(CompanyOnlyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.EXECUTEUPDATE", typeof(NavigationCrossCompanyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.EXECUTEINSERT", typeof(BindingCrossCompanyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.EXECUTEDELETE", typeof(ResourceCrossCompanyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.LISTCOLUMNS", typeof(MetadataCrossCompanyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.LISTTABLES", typeof(CalendarCrossCompanyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.LISTVIEWS", typeof(OrderCrossCompanyHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.GETOAUTHACCESSTOKEN", typeof(AccessTokenHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(AuthUrlHandler));
		ConnectorTypes.g("MELMETRO.DYNAMICS365AXADOOPS.GETADMINCONSENTURL", typeof(AdminAuthHandler));
		ConnectorTypes.g("COREOPS.CREATESCHEMA", typeof(CreateSchemaCommand));
		// Flag keys are numeric casts of ConnectionFlag, each paired with a string, bool, Type or
		// string array value.
		ConnectionSettings.g((ConnectionFlag)12, "BASE64");
		ConnectionSettings.g((ConnectionFlag)56, true);
		ConnectionSettings.g((ConnectionFlag)64, ConnectorDefaults.boz);
		// Three .NET custom date format strings, running from a full timestamp with milliseconds
		// and offset down to a date alone.
		ConnectionSettings.g((ConnectionFlag)74, new string[]
		{
			"yyyy-MM-dd'T'HH:mm:ss.fffzzz",
			"yyyy-MM-dd'T'HH:mm:ss",
			"yyyy-MM-dd"
		});
		// These five names correspond to the list commands registered above for tables, views,
		// columns, procedures and procedure parameters.
		ConnectionSettings.g((ConnectionFlag)81, new string[]
		{
			"Tables",
			"Views",
			"Columns",
			"Procedures",
			"SPParameters"
		});
		ConnectionSettings.g((ConnectionFlag)58, new string[]
		{
			"Tenant"
		});
		ConnectionSettings.g((ConnectionFlag)35, true);
		ConnectionSettings.g((ConnectionFlag)76, new string[]
		{
			"Filter",
			"QueryOptions",
			"InlineColumns",
			"InlineData",
			"DirectUrl"
		});
		ConnectionSettings.g((ConnectionFlag)3, true);
		ConnectionSettings.g((ConnectionFlag)80, typeof(DataTypeConverter));
		ConnectionSettings.g((ConnectionFlag)134, true);
		ConnectionSettings.g((ConnectionFlag)52, true);
		ConnectionSettings.g((ConnectionFlag)114, ProductInfo.x);
		ConnectionSettings.g((ConnectionFlag)140, "*");
	}
}
}
