/*
 * Describes stored-procedure and function parameters as a 20-column table and builds the commands
 * to read, filter and write it, in the same pattern as ColumnsSchema but with private templates.
 * GetFunctionParametersByName and GetFunctionRestricted filter on catalog, schema and function
 * name. ReadFunctionParameters maps cursor rows to ParameterInfo objects and substitutes defaults
 * for empty cells.
 */
using System;

namespace Ado.Email;

internal sealed class ProcedureParametersSchema : SchemaCollectionBase
{
	/// <summary>
	/// Its select order fixes the positions read in ReadFunctionParameters.
	/// </summary>
	private CommandTemplate parametersTemplate;

	private SelectCommand2 restrictionsTemplate;

	private InsertSource parameterizedParameters;

	/// <summary>
	/// Initialize must run before the descriptors and templates, because it sets the connection
	/// they use and creates the columns collection; 20 matches the descriptor count.
	/// </summary>
	public ProcedureParametersSchema(TableRef pConnection)
	{
		Initialize(pConnection, 20);
		columns.Add(CreateColumnDescriptor("Index", "INTEGER", null));
		columns.Add(CreateColumnDescriptor("Ordinal", "INTEGER", null));
		columns.Add(CreateColumnDescriptor("Id", "VARCHAR", "2000"));
		columns.Add(CreateColumnDescriptor("CatalogName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("SchemaName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("FunctionName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("ParameterName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("ParamType", "INTEGER", null));
		columns.Add(CreateColumnDescriptor("DataType", "INTEGER", null));
		columns.Add(CreateColumnDescriptor("ColumnSize", "INTEGER", null));
		columns.Add(CreateColumnDescriptor("Precision", "INTEGER", null));
		columns.Add(CreateColumnDescriptor("Scale", "INTEGER", null));
		columns.Add(CreateColumnDescriptor("IsNullable", "BIT", null));
		columns.Add(CreateColumnDescriptor("IsRequired", "BIT", null));
		columns.Add(CreateColumnDescriptor("DataTypeName", "VARCHAR", "512"));
		columns.Add(CreateColumnDescriptor("Description", "TEXT", "5000"));
		columns.Add(CreateColumnDescriptor("ExtraInfo", "TEXT", "10000"));
		columns.Add(CreateColumnDescriptor("CreateTime", "TIMESTAMP", null));
		columns.Add(CreateColumnDescriptor("Version", "VARCHAR", "50"));
		columns.Add(CreateColumnDescriptor("Edition", "VARCHAR", "50"));
		// Selects 17 columns, leaving out Index, Version and Edition, in ascending Index order;
		// Ordinal is at position 0 and CreateTime at 16.
		parametersTemplate = BuildParameterizedQuery((new string[17]
		{
			"Ordinal", "Id", "CatalogName", "SchemaName", "FunctionName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision",
			"Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime"
		}), null, null, new string[1] { "Index" });
		restrictionsTemplate = BuildRestrictionQuery(null, null);
		// Index through CreateTime take placeholders @p0 to @p17; Version and Edition are fixed
		// strings.
		parameterizedParameters = BuildParameterQuery(new string[20]
		{
			"Index", "Ordinal", "Id", "CatalogName", "SchemaName", "FunctionName", "ParameterName", "ParamType", "DataType", "ColumnSize",
			"Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime", "Version", "Edition"
		}, new object[20]
		{
			new ParameterValue("@p0"),
			new ParameterValue("@p1"),
			new ParameterValue("@p2"),
			new ParameterValue("@p3"),
			new ParameterValue("@p4"),
			new ParameterValue("@p5"),
			new ParameterValue("@p6"),
			new ParameterValue("@p7"),
			new ParameterValue("@p8"),
			new ParameterValue("@p9"),
			new ParameterValue("@p10"),
			new ParameterValue("@p11"),
			new ParameterValue("@p12"),
			new ParameterValue("@p13"),
			new ParameterValue("@p14"),
			new ParameterValue("@p15"),
			new ParameterValue("@p16"),
			new ParameterValue("@p17"),
			ProductVersion,
			ProductEdition
		});
	}

	public SchemaQuery GetFunctionParametersByName(string pCatalog, string pSchema, string pFuncName)
	{
		// A new template per call leaves parametersTemplate unchanged.
		CommandTemplate template = new CommandTemplate((CommandOptions)null);
		template.xl(parametersTemplate.Wi());
		template.hj(parametersTemplate.Wp());
		ParameterCache parameters = new ParameterCache();
		ResultList<ColumnSource> conditions = new ResultList<ColumnSource>();
		// Only non-null arguments add a condition; e.g. pFuncName "calc" alone gives FunctionName
		// = @FunctionName and one Parameter named FunctionName, while all nulls leave the query
		// unfiltered.
		if (pCatalog != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("CatalogName"), ComparisonOperator.Equal, new ParameterValue("@CatalogName")));
			parameters.Add(new Parameter("CatalogName", pCatalog));
		}
		if (pSchema != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("SchemaName"), ComparisonOperator.Equal, new ParameterValue("@SchemaName")));
			parameters.Add(new Parameter("SchemaName", pSchema));
		}
		if (pFuncName != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("FunctionName"), ComparisonOperator.Equal, new ParameterValue("@FunctionName")));
			parameters.Add(new Parameter("FunctionName", pFuncName));
		}
		if (conditions.hG() > 0) {
			template.hZ(ParameterCollector.w(conditions, CombineMode.And));
		}
		// CreateFilterSet keeps only the parameters whose names appear as placeholders in the
		// condition.
		template.xc(parametersTemplate.Wj());
		return new SchemaQuery(new SqlParser(template), CreateFilterSet(template, parameters));
	}

	/// <summary>
	/// The values are embedded as typed strings after the restriction template's own condition, so
	/// no parameters are bound.
	/// </summary>
	public SchemaQuery GetFunctionRestricted(string pCatalog, string pSchema, string pFuncName)
	{
		SelectCommand2 command = new SelectCommand2((CommandOptions)null);
		command.xl(restrictionsTemplate.Wi());
		ResultList<ColumnSource> conditions = new ResultList<ColumnSource>();
		conditions.Add(restrictionsTemplate.WV());
		if (pCatalog != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("CatalogName"), ComparisonOperator.Equal, new ParameterValue(TypeCode.String, pCatalog)));
		}
		if (pSchema != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("SchemaName"), ComparisonOperator.Equal, new ParameterValue(TypeCode.String, pSchema)));
		}
		if (pFuncName != null) {
			conditions.Add(new ComparisonCondition(new ColumnValue("FunctionName"), ComparisonOperator.Equal, new ParameterValue(TypeCode.String, pFuncName)));
		}
		command.hZ(ParameterCollector.w(conditions, CombineMode.And));
		return new SchemaQuery(new SqlParser(command), new ParameterCache());
	}

	public SqlParser CreateParameterizedSource()
	{
		return new SqlParser(parameterizedParameters);
	}

	public ParameterInfo[] ReadFunctionParameters(DataCursor pReader)
	{
		ProcedureInfo procedureInfo = new ProcedureInfo();
		ExtraInfoReader extraInfoReader = new ExtraInfoReader();
		bool flag = true;
		while (pReader.MoveNext())
		{
			if (flag)
			{
				// An expired cache throws CacheExpiredException on the first row, and nothing is
				// returned.
				ValidateCacheExpiry(pReader.GetValueAt(16, 6));
				flag = false;
			}
			// Unlike the column and index readers, null or DBNull cells fall back to defaults:
			// ordinal and parameter type 0, data type 16, size and precision 255, scale 0,
			// nullable true, required false, and null for strings. For example, a row with a
			// DBNull ColumnSize yields 255. A cell of another type still throws on the cast.
			int iPOS = GetIntOrDefault(pReader, 0, 0);
			string pId = GetStringOrDefault(pReader, 1, null);
			string pCatalog = GetStringOrDefault(pReader, 2, null);
			string pSchema = GetStringOrDefault(pReader, 3, null);
			string pFuncName = GetStringOrDefault(pReader, 4, null);
			string pParamName = GetStringOrDefault(pReader, 5, null);
			int num = GetIntOrDefault(pReader, 6, 0);
			int pDataType = GetIntOrDefault(pReader, 7, 16);
			int pColumnSize = GetIntOrDefault(pReader, 8, 255);
			int pPrecision = GetIntOrDefault(pReader, 9, 255);
			int pScale = GetIntOrDefault(pReader, 10, 0);
			bool pIsNullable = GetBoolOrDefault(pReader, 11, true);
			bool isRequired = GetBoolOrDefault(pReader, 12, false);
			string mySqlDataTypeName = GetStringOrDefault(pReader, 13, null);
			string pDescription = GetStringOrDefault(pReader, 14, null);
			string pExtraInfo = GetStringOrDefault(pReader, 15, null);
			// The arguments follow the read order, and the ExtraInfo text passes through
			// extraInfoReader.b.
			procedureInfo.C(new ParameterInfo(iPOS, pId, pCatalog, pSchema, pFuncName, pParamName, num, pDataType, pColumnSize, pPrecision, pScale, pIsNullable, isRequired, mySqlDataTypeName, pDescription, extraInfoReader.b(pExtraInfo)));
		}
		return procedureInfo.y();
	}
}
