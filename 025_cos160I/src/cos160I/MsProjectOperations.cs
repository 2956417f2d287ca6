/*
 * Defines the command classes that carry out connection tests, login, search, insert, update,
 * delete, execute, column listing, entity listing and the two OAuth steps, plus the settings
 * classes and a static registry that wires them up. Each Execute calls S(request) from its base
 * first and then one base-class step, so S must run before that step. The describe methods build a
 * fixed rsb:info XML block of inputs and outputs. ConnectionTestBase and the login class gather
 * result rows into OutputCollector through AddResult, and the connection test reads those rows
 * back. MsProjectRegistry's static constructor maps operation keys to these types and registers
 * the settings factory and the COUNT pseudo column.
 */
namespace cos160I;
/// <summary>
/// Runs a connection request and then checks the rows in OutputCollector. Those rows come from
/// AddResult, because this instance is passed as the IExecutionHandler.
/// </summary>
internal class ConnectionTestBase : OperationBase, ICommand, IExecutionHandler
{
	public void Execute(IRequest request)
	{
		S(request);
		VerifyConnection(request);
	}
	
	public void VerifyConnection(IRequest request)
	{
		// Passes this object as the handler, so any rows handed to AddResult land in
		// OutputCollector before the checks below read it.
		request.px(new ConnectionRequest(), base.c, this);
		// If no row was collected, the test fails here with the error built by ErrorFactory2.Q,
		// and the table check is never reached.
		if (OutputCollector.r() == 0)
		{
			throw ErrorFactory2.Q("Test Connection", "Unrecognized response from the server.");
		}
		VerifyTablesReturned(request);
	}
	
	/// <summary>
	/// For each collected row, asks J for "&lt;prefix&gt;:*", where prefix is the request's
	/// "prefix" value. For example, prefix "d" asks for "d:*" and then looks for "d:href". It
	/// throws only when that list has at least one entry and lacks the href entry. An empty list,
	/// or no rows at all, passes without error.
	/// </summary>
	public void VerifyTablesReturned(IRequest request)
	{
		for (int rowIndex = 0; rowIndex < OutputCollector.r(); rowIndex++)
		{
			ResultRow row = (ResultRow)OutputCollector.T(rowIndex);
			RecordList records = row.J(request.sj("prefix") + ":*");
			for (int recordIndex = 0; recordIndex < records.r(); recordIndex++)
			{
				// The test does not depend on recordIndex, so every pass gives the same result for
				// a given row. One pass is enough to decide whether to throw.
				if (!records.Contains(request.sj("prefix") + ":href"))
				{
					throw ErrorFactory2.Q("Test Connection", "The server did not return any tables.");
				}
			}
		}
	}
	
	/// <summary>
	/// Passes the literal lines to uM in order and returns builder.ToString(). The text does not
	/// change between calls.
	/// </summary>
	public string Describe()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
		builder.uM("<input name='*'               desc='All inputs are available.' />");
		builder.uM("<output name='success'        desc='Whether the test was successful or not.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
	
	/// <summary>
	/// The cast throws InvalidCastException if the record does not implement IResultTableProvider.
	/// The value from sK is appended to the OutputCollector that VerifyConnection reads.
	/// </summary>
	public void AddResult(DataRecord record)
	{
		ResultRow value = ((IResultTableProvider)record).sK();
		OutputCollector.Add(value);
	}
}
/// <summary>
/// Follows the same two-step pattern as the other commands: S from the base, then V from
/// DeleteOperationBase.
/// </summary>
internal class DeleteOperation : DeleteOperationBase, ICommand
{
	public void Execute(IRequest request)
	{
		S(request);
		V(request);
	}
	
	public string Describe()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Searches for an entity given an object type and entity name.'>");
		builder.uM("<input name='*'               desc='Inputs may vary for various operations.' />");
		builder.uM("<output name='id'             desc='Id of the returned entity.' />");
		builder.uM("<output name='*'              desc='Entities may be returned with many values.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
}
internal class InsertOperation : InsertOperationBase, ICommand
{
	public void Execute(IRequest request)
	{
		S(request);
		k(request);
	}
	
	public string Describe()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
		builder.uM("<input name='*'               desc='Inputs may vary for various operations.' />");
		builder.uM("<output name='id'             desc='Id of the returned entity.' />");
		builder.uM("<output name='*'              desc='Entities may be returned with many values.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
}
/// <summary>
/// This is the only description here that marks an input, operationname, as required.
/// </summary>
internal class ExecuteOperation : ExecuteOperationBase, ICommand
{
	public void Execute(IRequest request)
	{
		S(request);
		V(request);
	}
	
	public string Describe()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
		builder.uM("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
		builder.uM("<input name='*'               desc='Inputs may vary for various operations.' />");
		builder.uM("<output name='id'             desc='Id of the returned entity.' />");
		builder.uM("<output name='*'              desc='Entities may be returned with many values.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
}
/// <summary>
/// Unlike the other command classes here, this one defines no description method of its own.
/// </summary>
internal class SearchOperation : SearchOperationBase, ICommand
{
	public void Execute(IRequest request)
	{
		S(request);
		A(request);
	}
}
internal class UpdateOperation : UpdateOperationBase, ICommand, IExecutionHandler
{
	public void Execute(IRequest request)
	{
		S(request);
		d(request);
	}
	
	public string Describe()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
		builder.uM("<input name='*'               desc='Inputs may vary for various operations.' />");
		builder.uM("<output name='id'             desc='Id of the returned entity.' />");
		builder.uM("<output name='*'              desc='Entities may be returned with many values.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
}
internal class GetColumnsOperation : ColumnsProcedure, ICommand
{
	public void Execute(IRequest request)
	{
		S(request);
		RunColumnQuery(request);
	}
	
	/// <summary>
	/// The outputs pair an internal dotted column name with a user-facing name; the given examples
	/// are Address.Country and Address_Country.
	/// </summary>
	public string GetDescription()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Returns the columns for a specified table.'>");
		builder.uM("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
		builder.uM("<input name='*'               desc='Various connection string properties, which may change.' />");
		builder.uM("<output name='EntityName'                 desc='The underlying entity name.' />");
		builder.uM("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
		builder.uM("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
		builder.uM("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
		builder.uM("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
		builder.uM("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
		builder.uM("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
		builder.uM("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
		builder.uM("<output name='Description'                desc='The description of the column.' />");
		builder.uM("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
}
internal class GetOAuthAccessTokenOperation : OAuthAccessTokenProcedure, ICommand
{
	public void Execute(IRequest request)
	{
		S(request);
		PrepareAccessToken(request);
	}
	
	public string GetDescription()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
		builder.uM("<input name='*'               desc='Inputs may vary for various operations.' />");
		builder.uM("<output name='id'             desc='Id of the returned entity.' />");
		builder.uM("<output name='*'              desc='Entities may be returned with many values.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
}
internal class GetOAuthAuthorizationUrlOperation : OAuthAuthorizationUrlProcedure, ICommand
{
	public void Execute(IRequest request)
	{
		S(request);
		PrepareAuthorizationUrl(request);
	}
	
	public string GetDescription()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
		builder.uM("<input name='*'               desc='Inputs may vary for various operations.' />");
		builder.uM("<output name='id'             desc='Id of the returned entity.' />");
		builder.uM("<output name='*'              desc='Entities may be returned with many values.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
}
internal class MsProjectLoginOperation : OperationBase, ICommand, IExecutionHandler
{
	public void Execute(IRequest request)
	{
		base.S(request);
		Authenticate(request);
	}
	
	/// <summary>
	/// Checks the url value first, so a request missing url, user and password reports only the URL
	/// message. User and password are checked together, and either one failing uz gives the same
	/// message.
	/// </summary>
	public void Authenticate(IRequest request)
	{
		if (StringSplitter.uz(c.uR("url")))
		{
			throw new CommandException("MSProject", "Please specify the URL to connect to.");
		}
		if (StringSplitter.uz(c.uR("user")) || StringSplitter.uz(c.uR("password")))
		{
			throw new CommandException("MSProject", "Please specify either the user and password or the authcookie to authenticate to MSProject.");
		}
		// The value returned by CookieAuthenticator.b is stored under "cookie" before
		// ServiceContext.sR() is called, so sR runs with the cookie already set.
		string value = CookieAuthenticator.b(c.uR("user"), c.uR("password"), c.uR("url"), c);
		ServiceContext.va("cookie", value);
		ServiceContext.sR();
	}
	
	public string Describe()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
		builder.uM("<input name='*'               desc='Inputs may vary for various operations.' />");
		builder.uM("<output name='id'             desc='Id of the returned entity.' />");
		builder.uM("<output name='*'              desc='Entities may be returned with many values.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
	
	/// <summary>
	/// Same as ConnectionTestBase.AddResult: casts the record, then adds the row from sK to
	/// OutputCollector.
	/// </summary>
	public void AddResult(DataRecord record)
	{
		ResultRow value = ((IResultTableProvider)record).sK();
		OutputCollector.Add(value);
	}
}
internal class ListEntitiesOperation : EntityListProcedure, ICommand
{
	public void Execute(IRequest request)
	{
		S(request);
		ListEntities(request);
	}
	
	public string GetDescription()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Lists the entities in OData.'>");
		builder.uM("<input name='*'               desc='There may be several inputs.' />");
		builder.uM("<output name='name'     desc='The name of the item.' />");
		builder.uM("<output name='href'     desc='The URL to the item.' />");
		builder.uM("<output name='kind'     desc='The kind of item.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
}
/// <summary>
/// Forwards both lookups to a private MsProjectSettings instance. That class declares no members,
/// so the answers are DefaultNameProvider's.
/// </summary>
internal class MsProjectSettingsProvider : NameProvider
{
	public override NameCollection<string> GetSettingNames()
	{
		return settings.GetSettingNames();
	}
	
	public override string GetSettingValue(string name, OperationMetadata metadata)
	{
		return settings.GetSettingValue(name, metadata);
	}
	
	/// <summary>
	/// Created by the field initializer, so it is set for every instance before any lookup can run.
	/// </summary>
	private MsProjectSettings settings = new MsProjectSettings();
}
internal class MsProjectSettings : DefaultNameProvider
{
}
internal sealed class MsProjectSettingsFactory : SettingsFactoryBase
{
	/// <summary>
	/// Returns a new provider on each call, and each provider has its own MsProjectSettings.
	/// </summary>
	public override NameProvider CreateSettings()
	{
		return new MsProjectSettingsProvider();
	}
}
/// <summary>
/// Holds process-wide state. The static constructor runs before the first use of the type, and it
/// sets every field and performs every registration in it exactly once.
/// </summary>
internal class MsProjectRegistry
{
	public static bool isInitialized;
	
	public static bool isReady;
	
	/// <summary>
	/// Holds only "COUNT", which matches the single CountPseudoColumn registered at the end of the
	/// constructor.
	/// </summary>
	public static string[] pseudoColumnNames;
	
	public static string[] excludedColumnNames;
	
	public static KeyedStore<string, System.Type> operationTypes;
	
	public static KeyedStore<string, System.Type> operationTypeOverrides;
	
	public static PseudoColumnParser pseudoColumnSettings;
	
	static MsProjectRegistry()
	{
		isInitialized = false;
		isReady = false;
		pseudoColumnNames = new string[1] { "COUNT" };
		// Starts as null, as does operationTypeOverrides, so code that reads either must allow for
		// null.
		excludedColumnNames = null;
		operationTypes = new KeyedStore<string, System.Type>();
		operationTypeOverrides = null;
		pseudoColumnSettings = new PseudoColumnParser();
		// Ten uppercase dotted keys are registered, each mapped to a command type. The
		// test-connection key maps to TestConnectionOperation, not to ConnectionTestBase.
		operationTypes.A("MELMETRO.MSPROJECTADOOPS.EXECUTEOPERATION", typeof(ExecuteOperation));
		operationTypes.A("MELMETRO.MSPROJECTADOOPS.GETOAUTHACCESSTOKEN", typeof(GetOAuthAccessTokenOperation));
		operationTypes.A("MELMETRO.MSPROJECTADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(GetOAuthAuthorizationUrlOperation));
		operationTypes.A("MELMETRO.MSPROJECTADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
		operationTypes.A("MELMETRO.MSPROJECTADOOPS.EXECUTESEARCH", typeof(SearchOperation));
		operationTypes.A("MELMETRO.MSPROJECTADOOPS.EXECUTEUPDATE", typeof(UpdateOperation));
		operationTypes.A("MELMETRO.MSPROJECTADOOPS.EXECUTEINSERT", typeof(InsertOperation));
		operationTypes.A("MELMETRO.MSPROJECTADOOPS.EXECUTEDELETE", typeof(DeleteOperation));
		operationTypes.A("MELMETRO.MSPROJECTADOOPS.GETCOLUMNS", typeof(GetColumnsOperation));
		operationTypes.A("MELMETRO.MSPROJECTADOOPS.LISTENTITIES", typeof(ListEntitiesOperation));
		ProviderRegistry.c(new MsProjectSettingsFactory());
		// Passes a single setting string that lists five names after "PseudoColumns=".
		pseudoColumnSettings.V("PseudoColumns=Filter,QueryOptions,InlineColumns,InlineData,DirectUrl");
		// Registers the pseudo column with name "COUNT", type "int", and 1 and 1 for the two
		// integer arguments.
		ColumnRegistry.Y(new CountPseudoColumn("COUNT", "int", 1, 1));
	}
}
internal sealed class CountPseudoColumn : PseudoColumnBase
{
	/// <summary>
	/// Keeps the name given at construction. ResolveValue uses it to choose which record value to
	/// read.
	/// </summary>
	private string columnName;
	
	public CountPseudoColumn(string name, string dataType, int first, int second)
		: base(name, dataType, first, second)
	{
		columnName = name;
	}
	
	/// <summary>
	/// A column named exactly "COUNT" (case-sensitive) reads the record's "count" value. Any other
	/// name reads the lowercased column.t; for example, if t were "Total" it would read "total".
	/// The names and values arrays are not used. A null columnName throws NullReferenceException at
	/// Equals.
	/// </summary>
	public override string ResolveValue(DataRecord record, ColumnDescriptor column, string[] names, string[] values)
	{
		if (!columnName.Equals("COUNT"))
		{
			return record.uR(column.t.ToLower());
		}
		return record.uR("count");
	}
	
	/// <summary>
	/// Always reports true, whatever the column name.
	/// </summary>
	public override bool IsFilterable()
	{
		return true;
	}
}
/// <summary>
/// Its Execute and Describe hide the non-virtual base methods of the same signature. Because
/// ICommand is re-declared here, interface calls use these versions, while calls through a
/// ConnectionTestBase reference use the base ones, which run the same steps.
/// </summary>
internal class TestConnectionOperation : ConnectionTestBase, ICommand
{
	public void Execute(IRequest request)
	{
		S(request);
		VerifyConnection(request);
	}
	
	public string Describe()
	{
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.uM("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
		builder.uM("<input name='*'               desc='All inputs are available.' />");
		builder.uM("<output name='success'        desc='Whether the test was successful or not.' />");
		builder.uM("</rsb:info>");
		return builder.ToString();
	}
}
