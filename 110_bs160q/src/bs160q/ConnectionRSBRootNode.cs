/*
 * Turns SQL-style reads and writes against remote HTTP API tables into JSON requests and feeds the
 * parsed response back as rows. SmartsheetDriverConfig's static constructor registers
 * SmartsheetTranslatorFactory, whose SmartsheetQueryTranslator delegates to
 * SmartsheetQueryBuilder; the builder packs the URL path, a by-id flag and a relative JSON path
 * into one "SMARTSHEET_SELECT" value separated by "|". SmartsheetSelectOperation splits that
 * value, adds column metadata and hands everything as Input attributes to
 * SmartsheetRequestOperation, which sends the request with a bearer token and parses the reply.
 * Every class deriving from SmartsheetOperation calls Initialize first, because its helpers read
 * the Context, Connection, Query and Input fields that Initialize fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace bs160q
{
	/// <summary>
	/// Shared base for the write, read and test operations. It holds the per-call state that
	/// Initialize sets, and helpers that look up column metadata and build a JSON POST body from
	/// the context's column values.
	/// </summary>
	internal class SmartsheetOperation
	{
		/// <summary>
		/// Attribute set passed on to child operations. If a caller sets it before Initialize it is
		/// kept; otherwise Initialize creates it from the context.
		/// </summary>
		protected internal Lda Input = null;
		protected internal Lda Connection = null;
		protected internal Lda Query = null;
		protected internal Lvk Context = null;
		/// <summary>
		/// Gives the relative insert path for a table, tested in order with LBL.xB against fixed
		/// names. For tables under a parent, `collection` chooses between the parent path ending in
		/// "/" (false) and the child collection (true). For example ("cells", true) gives
		/// "pages/{page_id}/cells" and ("cells", false) gives "pages/{page_id}/". An unlisted table
		/// gives "", and insert then falls back to BaseUrl plus the table name.
		/// </summary>
		public static string GetEndpointPath(string table, bool collection)
		{
			string path;
			bool condition = !LBL.xB(table, "modifieroptions");
			if (!condition)
			{
				condition = !collection;
				if (!condition)
				{
					path = "modifier-lists/{modifier_list_id}/";
				}
				else
				{
					path = "modifier-lists/{modifier_list_id}/modifier-options";
				}
			}
			else
			{
				condition = !LBL.xB(table, "cells");
				if (!condition)
				{
					condition = !collection;
					if (!condition)
					{
						path = "pages/{page_id}/";
					}
					else
					{
						path = "pages/{page_id}/cells";
					}
				}
				else
				{
					condition = !LBL.xB(table, "modifierlists");
					if (!condition)
					{
						path = "modifier-lists";
					}
					else
					{
						condition = !LBL.xB(table, "bankaccounts");
						if (!condition)
						{
							path = "bank-accounts";
						}
						else
						{
							condition = !LBL.xB(table, "itemvariations");
							if (!condition)
							{
								condition = !collection;
								if (!condition)
								{
									path = "items/{item_id}/";
								}
								else
								{
									path = "items/{item_id}/variations";
								}
							}
							else
							{
								condition = !LBL.xB(table, "merchant");
								if (!condition)
								{
									path = " ";
								}
								else
								{
									path = "";
								}
							}
						}
					}
				}
			}
			return path;
		}
		/// <summary>
		/// Must run before GetColumns, BuildPostData or any dispatch, since they all read the
		/// fields set here. Context is stored first because the later steps read it.
		/// </summary>
		protected internal void Initialize(Lvk context)
		{
			this.Context = context;
			LOB languageService = (LOB)context.UE("language.service");
			this.Connection = languageService.UU("_connection");
			this.Query = languageService.UU("_query");
			// A preset Input is kept, so attributes a caller placed on it survive into the
			// request.
			bool noInput = this.Input == null;
			if (noInput)
			{
				this.Input = context.UU();
			}
			LBL.z(context.UT(), this.Input, false);
			Lgp.J(context, this.Connection, this.Input);
		}
		/// <summary>
		/// Writes the table name, sysresults=TRUE and the connection object onto the shared Input,
		/// then runs Hg through Context.Ta to get one record per column. Callers read columnname,
		/// datatype, isreadonly, other:aggregate, other:xpath and key from these records. The
		/// attributes stay on Input afterwards, so the later request sees them as well.
		/// </summary>
		protected internal Lda[] GetColumns(string table)
		{
			this.Input.SetAttr("query:table", table);
			this.Input.SetAttr("sysresults", "TRUE");
			this.Input.SetAttr("connectionobject", this.Connection.GetAttr("connectionobject"));
			Lda[] columns = this.Context.Ta(new Hg(), this.Input);
			return columns;
		}
		/// <summary>
		/// Builds the JSON body from the context value of each column. A column is skipped when
		/// LBL.z on its isreadonly attribute or LBL.BH on its value is true, or when its name is in
		/// excludedColumns. Insert passes its URL placeholder columns there, so values already in
		/// the path are not repeated in the body. Example: column "Title", datatype "string", value
		/// "abc" leads to json.X("/json/title", "abc", Lta.J, false).
		/// </summary>
		protected internal string BuildPostData(string table, LjS<string> excludedColumns)
		{
			Lda[] columns = this.GetColumns(table);
			LtZ json = new LtZ();
			json.B(false);
			for (int index = 0; index < columns.Length; index++)
			{
				string value = this.Context.Uc(columns[index].GetAttr("columnname"));
				bool condition = LBL.z(columns[index].GetAttr("isreadonly"), false) || LBL.BH(value);
				if (!condition)
				{
					string name = columns[index].GetAttr("columnname");
					bool excluded = false;
					// A linear scan per column using exact, case-sensitive Equals, so "Item_Id"
					// does not exclude "item_id".
					Ljm<string> enumerator = excludedColumns.H();
					try
					{
						while (enumerator.MoveNext())
						{
							string excludedName = enumerator.Current;
							condition = !name.Equals(excludedName);
							if (!condition)
							{
								excluded = true;
								break;
							}
						}
					}
					finally
					{
						condition = enumerator == null;
						if (!condition)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
					condition = excluded;
					if (!condition)
					{
						string dataType = columns[index].GetAttr("datatype");
						// When other:aggregate is set, the datatype is replaced by "aggregate", so
						// FormatValue leaves the value as is and GetValueType returns Lta.f.
						condition = LBL.BH(columns[index].GetAttr("other:aggregate"));
						if (!condition)
						{
							dataType = "aggregate";
						}
						condition = LBL.BH(columns[index].GetAttr("other:xpath"));
						if (!condition)
						{
							name = columns[index].GetAttr("other:xpath");
						}
						int valueType = this.GetValueType(dataType);
						value = this.FormatValue(value, dataType);
						json.X("/json/" + name.ToLower(), value, valueType, false);
					}
				}
			}
			string result = json.ToString();
			return result;
		}
		/// <summary>
		/// Only "boolean" changes the value: it goes through LBL.z(value, false) and becomes the
		/// literal "true" or "false". "aggregate" and every other type return the input unchanged.
		/// dataType must not be null, because Equals is called on it.
		/// </summary>
		protected internal string FormatValue(string value, string dataType)
		{
			string result;
			bool condition = !dataType.Equals("aggregate");
			if (condition)
			{
				condition = !dataType.Equals("boolean");
				if (!condition)
				{
					value = (LBL.z(value, false) ? "true" : "false");
				}
			}
			result = value;
			return result;
		}
		/// <summary>
		/// Maps a datatype to a json.X value kind with case-sensitive Equals. "aggregate" maps to
		/// Lta.f, "boolean" to Lta.D, and decimal, double, integer, long, datetime and date to
		/// Lta.cix. Anything else, for example "string", keeps the default Lta.J.
		/// </summary>
		protected internal int GetValueType(string dataType)
		{
			int valueType = Lta.J;
			int result;
			bool condition = !dataType.Equals("aggregate");
			if (!condition)
			{
				valueType = Lta.f;
			}
			else
			{
				condition = !dataType.Equals("boolean");
				if (!condition)
				{
					valueType = Lta.D;
				}
				else
				{
					condition = (!dataType.Equals("decimal") && !dataType.Equals("double") && !dataType.Equals("integer") && !dataType.Equals("long"));
					if (condition)
					{
						condition = (!dataType.Equals("datetime") && !dataType.Equals("date"));
						if (!condition)
						{
							valueType = Lta.cix;
						}
					}
					else
					{
						valueType = Lta.cix;
					}
				}
			}
			result = valueType;
			return result;
		}
		/// <summary>
		/// Prefix for every URL built in this file. Relative paths are appended directly, so
		/// templates must not begin with "/".
		/// </summary>
		public static string BaseUrl = "https://api.smartsheet.com/2.0/";
	}
	
	/// <summary>
	/// Runs Initialize, then dispatches Input to SmartsheetRequestOperation with requesttype DELETE
	/// and the url attribute set to an empty string.
	/// </summary>
	internal class SmartsheetDeleteOperation : SmartsheetOperation, Hi
	{
		public void fs(Lvk context)
		{
			this.Initialize(context);
			this.Input.SetAttr("url", "");
			this.Input.SetAttr("requesttype", "DELETE");
			this.Context.TG(new SmartsheetRequestOperation(), this.Input);
		}
		/// <summary>
		/// Builds the operation's info markup line by line, with inputs and outputs left open as
		/// "*".
		/// </summary>
		public string iL()
		{
			Lme info = new Lme();
			info.GW("<rsb:info                     desc='Executes a request against Hubspot.'>");
			info.GW("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			info.GW("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			info.GW("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
	
	internal class SmartsheetExecuteOperation : SmartsheetOperation, Hi
	{
		/// <summary>
		/// Dispatches on operationName, taking the first of the three names for which LBL.xB
		/// returns true. Any other name does nothing beyond Initialize.
		/// </summary>
		public void fs(Lvk context)
		{
			this.Initialize(context);
			string operation = context.Uc("operationName");
			bool matched = LBL.xB(operation, "GetOAuthAccessToken");
			if (matched)
			{
				this.Context.TG(new SmartsheetOAuthAccessTokenOperation(), this.Input);
			}
			else
			{
				matched = LBL.xB(operation, "GetOAuthAuthorizationURL");
				if (matched)
				{
					this.Context.TG(new Lte(), this.Input);
				}
				else
				{
					matched = LBL.xB(operation, "RefreshOAuthAccessToken");
					if (matched)
					{
						this.Context.TG(new LtL(), this.Input);
					}
				}
			}
		}
		public string iL()
		{
			string result = "";
			return result;
		}
	}
	
	internal class SmartsheetInsertOperation : SmartsheetOperation, Hi
	{
		/// <summary>
		/// Builds the target URL and then posts the JSON body. With a non-blank endpoint path, each
		/// column whose lowercased name appears as a "{name}" placeholder is replaced by its
		/// context value and recorded in pathColumns, so BuildPostData leaves it out. Example:
		/// table "itemvariations" gives "items/{item_id}/"; column "Item_Id" with value 42 gives
		/// BaseUrl + "items/42/". Otherwise the URL is BaseUrl plus the table name.
		/// </summary>
		public void fs(Lvk context)
		{
			this.Initialize(context);
			string table = this.Query.GetAttr("Table");
			string url = "";
			LjS<string> pathColumns = new LjS<string>();
			bool condition = LBL.BH(SmartsheetOperation.GetEndpointPath(table, false));
			if (!condition)
			{
				Lda[] columns = this.GetColumns(table);
				string path = SmartsheetOperation.GetEndpointPath(table, false);
				url = SmartsheetOperation.BaseUrl + path;
				for (int index = 0; index < columns.Length; index++)
				{
					Lda column = columns[index];
					// Placeholders in the templates must be lowercase to match. Replace
					// substitutes every occurrence.
					string placeholder = "{" + column.GetAttr("columnname").ToLower() + "}";
					condition = path.Contains(placeholder);
					if (condition)
					{
						pathColumns.Add(column.GetAttr("columnname"));
						url = url.Replace(placeholder, this.Context.Uc(column.GetAttr("columnname")));
					}
				}
			}
			else
			{
				url = SmartsheetOperation.BaseUrl + table;
			}
			this.Input.SetAttr("url", url);
			// GetColumns runs a second time inside BuildPostData, and the Input attributes are
			// rewritten with the same values.
			this.Input.SetAttr("postdata", this.BuildPostData(table, pathColumns));
			this.Input.SetAttr("requesttype", "POST");
			this.Context.TG(new SmartsheetRequestOperation(), this.Input);
		}
		public string iL()
		{
			Lme info = new Lme();
			info.GW("<rsb:info                     desc='Executes a request against Hubspot.'>");
			info.GW("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			info.GW("<output name='id'             desc='Id of the returned entity.' />");
			info.GW("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			info.GW("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
	
	internal class SmartsheetSelectOperation : SmartsheetOperation, Hi
	{
		internal static byte[] Data;
		public void fs(Lvk context)
		{
			this.Initialize(context);
			string table = this.Query.GetAttr("Table");
			int limit = -1;
			string offset;
			string url;
			bool blank = LBL.BH(this.Query.GetAttr("Limit"));
			if (!blank)
			{
				limit = int.Parse(this.Query.GetAttr("Limit"));
			}
			offset = "0";
			url = "";
			// Indexes 1 and 2 are read below, matching the three "|"-separated fields that
			// ResolveSelect writes.
			string[] selectParts = LBL.xJ(this.Query.GetAttr("SMARTSHEET_SELECT"), "|");
			// A non-blank rows@next holds "url|offset". That url is used as it is, without the
			// BaseUrl prefix.
			blank = LBL.BH(this.Context.Uc("rows@next"));
			if (!blank)
			{
				string[] nextParts = LBL.xJ(this.Context.Uc("rows@next"), "|");
				offset = nextParts[1];
				url = nextParts[0];
			}
			else
			{
				selectParts = LBL.xJ(this.Query.GetAttr("SMARTSHEET_SELECT"), "|");
				url = SmartsheetOperation.BaseUrl + selectParts[0];
			}
			this.Input.SetAttr("query:table", table);
			this.Input.SetAttr("sysresults", "TRUE");
			this.Input.SetAttr("connectionobject", this.Connection.GetAttr("connectionobject"));
			// This is the same lookup as GetColumns, done inline.
			Lda[] columns = this.Context.Ta(new Hg(), this.Input);
			for (int index = 0; index < columns.Length; index++)
			{
				string key = columns[index].GetAttr("key");
				string aggregate = columns[index].GetAttr("other:aggregate");
				blank = LBL.BH(aggregate);
				// Each aggregate column sets one aggregatexpaths# and one aggregatenames# value.
				// SmartsheetRequestOperation reads them back by index with the aggregatexpaths
				// count, so the two lists must stay paired.
				if (!blank)
				{
					this.Input.SetAttr("aggregatexpaths#", aggregate);
					this.Input.SetAttr("aggregatenames#", columns[index].GetAttr("columnname"));
				}
			}
			// Only the exact string "true" in the second field marks a single-entity request.
			blank = !selectParts[1].Equals("true");
			if (!blank)
			{
				this.Input.SetAttr("isById", "true");
			}
			// A relative path chosen by the builder takes priority; otherwise the context's
			// relativexpath is used as the JSON path.
			string relativePath = selectParts[2];
			string jsonPath = "";
			blank = LBL.BH(relativePath);
			if (!blank)
			{
				jsonPath = relativePath;
			}
			else
			{
				jsonPath = this.Context.Uc("relativexpath");
			}
			string elementMap = this.Context.Uc("elementmap");
			this.Input.SetAttr("elementMap", elementMap);
			this.Input.SetAttr("jsonPath", jsonPath);
			this.Input.SetAttr("url", url);
			// With resultsSoFar "0" and limit "-1", the request operation's per-row check in fj
			// never stops rows from being passed on.
			this.Input.SetAttr("resultsSoFar", "0");
			this.Input.SetAttr("limit", "-1");
			this.Input.SetAttr("requesttype", "GET");
			this.Context.TG(new SmartsheetRequestOperation(), this.Input);
		}
		public string iL()
		{
			Lme info = new Lme();
			info.GW("<rsb:info                     desc='Executes a request against Hubspot.'>");
			info.GW("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			info.GW("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			info.GW("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
	
	/// <summary>
	/// Thin wrapper that forwards both overrides to one SmartsheetQueryBuilder. The builder keeps
	/// per-call results in fields, so calls on the same translator share that state.
	/// </summary>
	internal class SmartsheetQueryTranslator : tO
	{
		public override LjS<string> iv()
		{
			LjS<string> names = this.builder.iv();
			return names;
		}
		public override string ss(string column, km query)
		{
			string value = this.builder.ss(column, query);
			return value;
		}
		private SmartsheetQueryBuilder builder = new SmartsheetQueryBuilder();
	}
	
	internal class SmartsheetTestConnectionOperation : SmartsheetOperation, Hi
	{
		/// <summary>
		/// Checks the connection with a GET of BaseUrl plus "sheets" and an empty jsonPath. It runs
		/// the request through context.Ta, unlike the other operations, which use TG.
		/// </summary>
		public void fs(Lvk context)
		{
			this.Initialize(context);
			this.Input.SetAttr("requesttype", "GET");
			this.Input.SetAttr("url", SmartsheetOperation.BaseUrl + "sheets");
			this.Input.SetAttr("jsonPath", "");
			context.Ta(new SmartsheetRequestOperation(), this.Input);
		}
		public string iL()
		{
			string result = "";
			return result;
		}
	}
	
	internal class SmartsheetEmptyOperation : SmartsheetOperation, Hi
	{
		/// <summary>
		/// Does nothing beyond setting up the shared fields.
		/// </summary>
		public void fs(Lvk context)
		{
			this.Initialize(context);
		}
		public string iL()
		{
			Lme info = new Lme();
			info.GW("<rsb:info                     desc='Executes a request against Hubspot.'>");
			info.GW("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			info.GW("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			info.GW("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
	
	/// <summary>
	/// Static registry read by the hosting layer: flags, settings strings and a map from operation
	/// keys to operation types.
	/// </summary>
	internal class SmartsheetDriverConfig
	{
		/// <summary>
		/// Runs once, before the first use of any static member. So the translator factory is
		/// registered, and the three operation keys are mapped, as soon as this class is first
		/// touched.
		/// </summary>
		static SmartsheetDriverConfig()
		{
			SmartsheetDriverConfig.PrimaryFlag = false;
			SmartsheetDriverConfig.SecondaryFlag = true;
			SmartsheetDriverConfig.ExtraKeys = null;
			SmartsheetDriverConfig.ReservedNames = new string[0];
			SmartsheetDriverConfig.Operations = new Ljv<string, Type>();
			SmartsheetDriverConfig.ExtraOperations = null;
			SmartsheetDriverConfig.Settings = new gB();
			wL.w(new SmartsheetTranslatorFactory());
			SmartsheetDriverConfig.Settings.B("UseOAuth=*");
			SmartsheetDriverConfig.Settings.B("UseOAuthForSchemaQuery=true");
			SmartsheetDriverConfig.Settings.B("HasEmbeddedOAuthToken=True");
			SmartsheetDriverConfig.Operations.S("MELMETRO.SMARTSHEETADOOPS.SELECT", typeof(SmartsheetSelectOperation));
			SmartsheetDriverConfig.Operations.S("MELMETRO.ETRADEADOOPS.EXECUTEOPERATION", typeof(SmartsheetExecuteOperation));
			SmartsheetDriverConfig.Operations.S("MELMETRO.SMARTSHEETADOOPS.TESTCONNECTION", typeof(SmartsheetTestConnectionOperation));
		}
		public static bool PrimaryFlag;
		public static bool SecondaryFlag;
		public static string[] ExtraKeys;
		public static string[] ReservedNames;
		public static Ljv<string, Type> Operations;
		public static Ljv<string, Type> ExtraOperations;
		public static gB Settings;
	}
	
	/// <summary>
	/// Builds the "SMARTSHEET_SELECT" value for a query. The flow is ResolveSelect, then BuildUrl,
	/// which turns WHERE conditions and table options into Parameters, then ResolvePath, which
	/// fills a path template and appends the remaining Parameters as a query string.
	/// </summary>
	internal class SmartsheetQueryBuilder : tv
	{
		/// <summary>
		/// These two fields are reset by each ResolveSelect and set by BuildUrl and ResolvePath.
		/// Their values are read back right after BuildUrl returns.
		/// </summary>
		private bool isById = false;
		private string relativePath = "";
		/// <summary>
		/// Adds "SMARTSHEET_SELECT" to the base list of names, so the host asks ss for its value.
		/// </summary>
		public override LjS<string> iv()
		{
			LjS<string> names = base.iv();
			names.Add("SMARTSHEET_SELECT");
			LjS<string> result = names;
			return result;
		}
		/// <summary>
		/// For any column other than SMARTSHEET_SELECT, ResolveSelect returns "", and the base
		/// implementation supplies the value.
		/// </summary>
		public override string ss(string column, km query)
		{
			string value = this.ResolveSelect(column, query);
			bool resolved = value != null && value.Length > 0;
			if (!resolved)
			{
				value = base.ss(column, query);
			}
			string result = value;
			return result;
		}
		/// <summary>
		/// Takes the statement from the first non-null of the four query.v accessors; this happens
		/// for every column. For SMARTSHEET_SELECT it returns "path|true|relativePath" or
		/// "path|false|relativePath". Example: table "sheets" with WHERE Id = 123 and page size 100
		/// gives
		/// "sheets/123?pageSize=100&amp;include=discussions,attachments,format,filters,ownerInfo,source|true|".
		/// </summary>
		private string ResolveSelect(string column, km query)
		{
			string select = "";
			wi statement = query.v.H();
			bool condition = statement == null;
			if (condition)
			{
				statement = query.v.B();
				condition = (statement == null);
				if (condition)
				{
					statement = query.v.Y();
					condition = (statement == null);
					if (condition)
					{
						statement = query.v.u();
					}
				}
			}
			condition = !Lja.w(column, "SMARTSHEET_SELECT");
			if (!condition)
			{
				this.isById = false;
				this.relativePath = "";
				select = this.BuildUrl(statement, query);
				condition = !this.isById;
				if (!condition)
				{
					select += "|true";
				}
				else
				{
					select += "|false";
				}
				select = select + "|" + this.relativePath;
			}
			string result = select;
			return result;
		}
		/// <summary>
		/// Rebuilds Parameters from scratch. The paging option comes first, then one entry per
		/// WHERE equality, then table-specific options. The conditions must be added before the
		/// table branch, because HasParameter there decides relativePath from the WHERE columns.
		/// </summary>
		private string BuildUrl(wi statement, km query)
		{
			this.Parameters = new LjS<SmartsheetQueryBuilder.Parameter>();
			int pageSize = statement.bce;
			bool condition = pageSize == -1;
			// A statement.bce of -1 asks for includeAll=true; any other number is sent as
			// pageSize.
			if (condition)
			{
				this.Parameters.Add(new SmartsheetQueryBuilder.Parameter("includeAll", "true"));
			}
			else
			{
				this.Parameters.Add(new SmartsheetQueryBuilder.Parameter("pageSize", "" + pageSize));
			}
			condition = statement.T != null;
			if (condition)
			{
				this.AddConditions(statement.T, query.T);
			}
			// Only the first key column counts. With no key columns, keyName stays "".
			LjS<Lda> keyColumns = query.h;
			string keyName = "";
			condition = keyColumns.C() > 0;
			if (condition)
			{
				keyName = keyColumns.t(0).GetAttr("key");
			}
			int keyCount = 0;
			Ljm<SmartsheetQueryBuilder.Parameter> enumerator = this.Parameters.H();
			try
			{
				while (enumerator.MoveNext())
				{
					SmartsheetQueryBuilder.Parameter parameter = enumerator.Current;
					condition = LBL.xB(parameter.Name, keyName);
					if (condition)
					{
						keyCount++;
					}
				}
			}
			finally
			{
				condition = enumerator == null;
				if (!condition)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			// Two WHERE equalities on the key, for example Id = 1 AND Id = 2, would give two
			// parameters with the same name, and this is rejected.
			condition = keyCount > 1;
			if (condition)
			{
				throw LtQ.F("500", "Cannot filter by multiple Ids", new object[0]);
			}
			condition = LBL.xB(statement.bby, "columns");
			if (condition)
			{
				this.Parameters.Add(new SmartsheetQueryBuilder.Parameter("include", "filters"));
			}
			else
			{
				condition = LBL.xB(statement.bby, "discussions");
				if (condition)
				{
					this.Parameters.Add(new SmartsheetQueryBuilder.Parameter("include", "comments,attachments "));
				}
				else
				{
					condition = LBL.xB(statement.bby, "home");
					if (condition)
					{
						this.Parameters.Add(new SmartsheetQueryBuilder.Parameter("include", "ownerInfo,source"));
					}
					else
					{
						condition = LBL.xB(statement.bby, "workspaces");
						if (condition)
						{
							this.Parameters.Add(new SmartsheetQueryBuilder.Parameter("loadAll", "true"));
							this.Parameters.Add(new SmartsheetQueryBuilder.Parameter("include", "ownerInfo,source"));
						}
						else
						{
							condition = LBL.xB(statement.bby, "comments");
							if (condition)
							{
								// relativePath is only set when the WHERE clause supplies the
								// matching parent id. SmartsheetSelectOperation then uses it as
								// the JSON path in place of relativexpath.
								condition = this.HasParameter("discussionid");
								if (condition)
								{
									this.relativePath = "comments";
								}
							}
							else
							{
								condition = LBL.xB(statement.bby, "users");
								if (condition)
								{
									condition = this.HasParameter("groupid");
									if (condition)
									{
										this.relativePath = "members";
									}
								}
								else
								{
									condition = LBL.xB(statement.bby, "templates");
									if (condition)
									{
										condition = (this.HasParameter("workspaceid") || this.HasParameter("folderid"));
										if (condition)
										{
											this.relativePath = "templates";
										}
									}
									else
									{
										condition = LBL.xB(statement.bby, "folders");
										if (condition)
										{
											condition = this.HasParameter("workspaceid");
											if (condition)
											{
												this.relativePath = "folders";
											}
										}
										else
										{
											condition = LBL.xB(statement.bby, "sheets");
											if (condition)
											{
												condition = (this.HasParameter("folderid") || this.HasParameter("workspaceid"));
												if (condition)
												{
													this.relativePath = "sheets";
												}
												// Sheets always get this include option, whether or
												// not a folder or workspace id was given.
												this.Parameters.Add(new SmartsheetQueryBuilder.Parameter("include", "discussions,attachments,format,filters,ownerInfo,source"));
											}
											else
											{
												condition = LBL.xB(statement.bby, "attachments");
												if (condition)
												{
													condition = this.HasParameter("commentid");
													if (condition)
													{
														this.relativePath = "attachments";
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// statement.bby is used as the table name for template lookup.
			string url = this.ResolvePath(statement.bby);
			return url;
		}
		/// <summary>
		/// Linear search with LBL.xB on the parameter names, returning at the first hit.
		/// </summary>
		private bool HasParameter(string name)
		{
			Ljm<SmartsheetQueryBuilder.Parameter> enumerator = this.Parameters.H();
			bool condition;
			try
			{
				while (enumerator.MoveNext())
				{
					SmartsheetQueryBuilder.Parameter parameter = enumerator.Current;
					condition = LBL.xB(parameter.Name, name);
					if (condition)
					{
						bool found = true;
						bool result = found;
						return result;
					}
				}
			}
			finally
			{
				condition = enumerator == null;
				if (!condition)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			bool notFound = false;
			return notFound;
		}
		/// <summary>
		/// Walks the condition tree depth-first. Logical nodes must be And; the left side is added
		/// before the operator check, so its parameters are already in the list when the exception
		/// is thrown. Leaves must be aO comparisons using "=", and each becomes a Parameter named
		/// by the column as written. Any other node type fails the cast. Example: SheetId = 5 AND
		/// RowId = 7 adds (SheetId, 5) and (RowId, 7).
		/// </summary>
		private void AddConditions(ae expression, LjS<kp> parameters)
		{
			bool condition = expression is aL;
			if (condition)
			{
				aL logical = (aL)expression;
				this.AddConditions(logical.i, parameters);
				condition = (logical.H != aB.And);
				if (condition)
				{
					throw LtQ.F("500", "Operator {0} not supported", new object[]
					{
						logical.H
					});
				}
				this.AddConditions(logical.l, parameters);
			}
			else
			{
				aO comparison = (aO)expression;
				string name = comparison.N.a;
				string comparisonOperator = comparison.T;
				string value = SmartsheetQueryBuilder.GetConditionValue(comparison, parameters);
				condition = comparisonOperator.Equals("=");
				if (condition)
				{
					this.Parameters.Add(new SmartsheetQueryBuilder.Parameter(name, value));
				}
				else
				{
					throw LtQ.F("500", "Operator {0} not supported", new object[]
					{
						comparisonOperator
					});
				}
			}
		}
		/// <summary>
		/// When comparison.D.p() is true and a parameter list exists, the value is the X of the kp
		/// that kr.p returns for D.a. A missing kp or a null X gives "". Otherwise D.a is used
		/// directly. Either way the result goes through LBL.BO.
		/// </summary>
		private static string GetConditionValue(aO comparison, LjS<kp> parameters)
		{
			string value = "";
			bool condition = comparison.D.p() && parameters != null;
			if (condition)
			{
				kp parameter = kr.p(parameters, comparison.D.a);
				condition = (parameter == null || parameter.X == null);
				if (!condition)
				{
					value = "" + parameter.X;
				}
			}
			else
			{
				value = comparison.D.a;
			}
			string result = LBL.BO(value);
			return result;
		}
		/// <summary>
		/// Joins the remaining Parameters as "?name=value&amp;name=value" with no trailing "&amp;".
		/// It returns "" when none are left, for example [pageSize=100, include=x] gives
		/// "?pageSize=100&amp;include=x".
		/// </summary>
		private string BuildQueryString()
		{
			string queryString = "";
			int count = this.Parameters.C();
			bool condition = count > 0;
			if (condition)
			{
				queryString += "?";
			}
			for (int index = 0; index < count; index++)
			{
				string pair = this.Parameters.t(index).Name + "=" + this.Parameters.t(index).Value;
				condition = (index != count - 1);
				if (!condition)
				{
					queryString += pair;
				}
				else
				{
					queryString = queryString + pair + "&";
				}
			}
			string result = queryString;
			return result;
		}
		/// <summary>
		/// Tries the templates in order. For each template, every parameter whose lowercased
		/// "{name}" appears is substituted and removed from Parameters, so it does not also reach
		/// the query string. The first template with no braces left wins, and isById records
		/// whether it ended in "{id}". Example for "rows" with SheetId = 5:
		/// "sheets/{sheetid}/rows/{id}" keeps "{id}", so SheetId is restored and "sheets/{sheetid}"
		/// gives "sheets/5".
		/// </summary>
		private string ResolvePath(string table)
		{
			string path = "";
			string[] templates = SmartsheetQueryBuilder.GetPathTemplates(table);
			for (int index = 0; index < templates.Length; index++)
			{
				path = templates[index];
				bool byId = false;
				// Every template is at least four characters long, as this Substring requires; the
				// check runs on the template before substitution.
				bool condition = path.Substring(path.Length - 4, 4) == "{id}";
				if (condition)
				{
					byId = true;
				}
				LjS<SmartsheetQueryBuilder.Parameter> used = new LjS<SmartsheetQueryBuilder.Parameter>();
				int position = 0;
				// The index only advances when nothing is removed, because Remove shifts the next
				// parameter into the current slot.
				while (position < this.Parameters.C())
				{
					SmartsheetQueryBuilder.Parameter parameter = this.Parameters.t(position);
					string placeholder = "{" + parameter.Name.ToLower() + "}";
					condition = (path.IndexOf(placeholder) != -1);
					if (condition)
					{
						path = path.Replace(placeholder, parameter.Value);
						used.Add(parameter);
						this.Parameters.Remove(parameter);
					}
					else
					{
						position++;
					}
				}
				condition = (path.IndexOf('{') != -1 || path.IndexOf('}') != -1);
				if (!condition)
				{
					this.isById = byId;
					break;
				}
				// Parameters used by a failed template are put back at the end of the list, so
				// later templates and the query string still see them, in a changed order.
				Ljm<SmartsheetQueryBuilder.Parameter> enumerator = used.H();
				try
				{
					while (enumerator.MoveNext())
					{
						SmartsheetQueryBuilder.Parameter usedParameter = enumerator.Current;
						this.Parameters.Add(usedParameter);
					}
				}
				finally
				{
					condition = (enumerator == null);
					if (!condition)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			// A leftover placeholder, with both braces present, raises this error. An unknown
			// table has no templates, so the result is just the query string and isById stays
			// false.
			bool complete = path.IndexOf('{') == -1 || path.IndexOf('}') == -1;
			if (!complete)
			{
				throw LtQ.F("500", "Not enough parameters in the condition", new object[0]);
			}
			string result = path + this.BuildQueryString();
			return result;
		}
		/// <summary>
		/// Lists the candidate paths for a table, most specific first; by-id templates come first
		/// where they exist. The order matters because ResolvePath takes the first fully filled
		/// template. For example, attachments with sheetid and commentid but no id, discussionid or
		/// rowid resolve to "sheets/{sheetid}/comments/{commentid}". An unlisted table gives an
		/// empty array.
		/// </summary>
		public static string[] GetPathTemplates(string table)
		{
			string[] templates;
			bool matched = LBL.xB(table, "cellhistory");
			if (matched)
			{
				templates = new string[1];
				templates[0] = "sheets/{sheetid}/rows/{rowid}/columns/{columnid}/history";
			}
			else
			{
				matched = LBL.xB(table, "comments");
				if (matched)
				{
					templates = new string[2];
					templates[0] = "sheets/{sheetid}/comments/{id}";
					templates[1] = "sheets/{sheetid}/discussions/{discussionid}";
				}
				else
				{
					matched = LBL.xB(table, "attachments");
					if (matched)
					{
						templates = new string[5];
						templates[0] = "sheets/{sheetid}/attachments/{id}";
						templates[1] = "sheets/{sheetid}/discussions/{discussionid}/attachments";
						templates[2] = "sheets/{sheetid}/rows/{rowid}/attachments";
						templates[3] = "sheets/{sheetid}/comments/{commentid}";
						templates[4] = "sheets/{sheetid}/attachments";
					}
					else
					{
						matched = LBL.xB(table, "cells");
						if (matched)
						{
							templates = new string[1];
							templates[0] = "sheets/{sheetid}/rows/{rowid}";
						}
						else
						{
							matched = LBL.xB(table, "columns");
							if (matched)
							{
								templates = new string[2];
								templates[0] = "sheets/{sheetid}/columns/{id}";
								templates[1] = "sheets/{sheetid}/columns";
							}
							else
							{
								matched = LBL.xB(table, "discussions");
								if (matched)
								{
									templates = new string[3];
									templates[0] = "sheets/{sheetid}/discussions/{id}";
									templates[1] = "sheets/{sheetid}/rows/{rowid}/discussions";
									templates[2] = "sheets/{sheetid}/discussions";
								}
								else
								{
									matched = LBL.xB(table, "rows");
									if (matched)
									{
										templates = new string[2];
										templates[0] = "sheets/{sheetid}/rows/{id}";
										templates[1] = "sheets/{sheetid}";
									}
									else
									{
										matched = LBL.xB(table, "sheets");
										if (matched)
										{
											templates = new string[5];
											templates[0] = "sheets/{id}";
											templates[1] = "folders/{folderid}";
											templates[2] = "workspaces/{workspaceid}";
											templates[3] = "reports/{reportid}";
											templates[4] = "sheets";
										}
										else
										{
											matched = LBL.xB(table, "contacts");
											if (matched)
											{
												templates = new string[2];
												templates[0] = "contacts/{id}";
												templates[1] = "contacts";
											}
											else
											{
												matched = LBL.xB(table, "favorites");
												if (matched)
												{
													templates = new string[1];
													templates[0] = "favorites";
												}
												else
												{
													matched = LBL.xB(table, "users");
													if (matched)
													{
														templates = new string[3];
														templates[0] = "users/{id}";
														templates[1] = "groups/{groupid}";
														templates[2] = "users";
													}
													else
													{
														matched = LBL.xB(table, "folders");
														if (matched)
														{
															templates = new string[3];
															templates[0] = "folders/{id}";
															templates[1] = "workspaces/{workspaceid}";
															templates[2] = "home/folders";
														}
														else
														{
															matched = LBL.xB(table, "groups");
															if (matched)
															{
																templates = new string[2];
																templates[0] = "groups/{id}";
																templates[1] = "groups";
															}
															else
															{
																matched = LBL.xB(table, "reports");
																if (matched)
																{
																	templates = new string[4];
																	templates[0] = "reports/{id}";
																	templates[1] = "workspaces/{workspaceid}";
																	templates[2] = "folders/{folderid}";
																	templates[3] = "reports";
																}
																else
																{
																	matched = LBL.xB(table, "workspaces");
																	if (matched)
																	{
																		templates = new string[2];
																		templates[0] = "workspaces/{id}";
																		templates[1] = "workspaces";
																	}
																	else
																	{
																		matched = LBL.xB(table, "templates");
																		if (matched)
																		{
																			templates = new string[4];
																			templates[0] = "workspaces/{workspaceid}";
																			templates[1] = "folders/{folderid}";
																			templates[2] = "templates/{templatetype}";
																			templates[3] = "templates";
																		}
																		else
																		{
																			matched = LBL.xB(table, "serverinformation");
																			if (matched)
																			{
																				templates = new string[1];
																				templates[0] = "serverinfo";
																			}
																			else
																			{
																				matched = LBL.xB(table, "home");
																				if (matched)
																				{
																					templates = new string[1];
																					templates[0] = "home";
																				}
																				else
																				{
																					matched = LBL.xB(table, "shares");
																					if (matched)
																					{
																						templates = new string[4];
																						templates[0] = "sheets/{sheetid}/shares/{shareid}";
																						templates[1] = "workspaces/{workspaceid}/shares/{shareid}";
																						templates[2] = "sheets/{sheetid}/shares";
																						templates[3] = "workspaces/{workspaceid}/shares";
																					}
																					else
																					{
																						templates = new string[0];
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return templates;
		}
		/// <summary>
		/// Rebuilt by each BuildUrl. After ResolvePath, only the entries not placed in the path
		/// remain, and they form the query string.
		/// </summary>
		public LjS<SmartsheetQueryBuilder.Parameter> Parameters;
		/// <summary>
		/// Name/value pair, taken from a WHERE column or from a fixed option such as pageSize or
		/// include.
		/// </summary>
		public sealed class Parameter
		{
			public string Name;
			public string Value;
			public Parameter(string name, string value)
			{
				this.Name = name;
				this.Value = value;
			}
		}
	}
	
	internal sealed class SmartsheetTranslatorFactory : tZ
	{
		/// <summary>
		/// Returns a new translator on each call, so each one gets its own builder and its own
		/// state.
		/// </summary>
		public override tO iW()
		{
			tO translator = new SmartsheetQueryTranslator();
			return translator;
		}
	}
	
	/// <summary>
	/// Sends one HTTP request described by context attributes and parses the JSON reply into rows.
	/// The instance registers itself with the parser, and fj applies the Limit and Offset row cap.
	/// </summary>
	internal class SmartsheetRequestOperation : Hi, wj, kX
	{
		internal Lti Client;
		internal Ltw Parser;
		/// <summary>
		/// Counts each call and invokes context.UG while RowCount plus Offset stays within Limit,
		/// or on every call when Limit is -1. Example: with Limit 10 and Offset 5, calls one to
		/// five pass (5 + 5 = 10 is not over 10), and the sixth is dropped.
		/// </summary>
		public void fj(Lvk context)
		{
			this.RowCount++;
			bool pastLimit = this.RowCount + this.Offset > this.Limit && this.Limit != -1;
			if (!pastLimit)
			{
				context.UG();
			}
		}
		public void fs(Lvk context)
		{
			LOB languageService = (LOB)context.UE("language.service");
			Lda connection = languageService.UU("_connection");
			// The client carries a JSON content type and a bearer header built from the
			// connection's oauthaccesstoken, for every request type.
			this.Client = new Lti(context.UT());
			this.Client.S(SmartsheetRequestOperation.JsonContentType);
			this.Client.l("Bearer " + connection.GetAttr("oauthaccesstoken"));
			string url = context.Uc("url");
			string requestType = context.Uc("requesttype");
			string response = "";
			bool isById = false;
			// Any value for which LBL.BH is false marks the request as by-id, not only "true".
			bool condition = LBL.BH(context.Uc("isById"));
			if (!condition)
			{
				isById = true;
			}
			this.Parser = new Ltw(context);
			LjO elementMapping = new LjO();
			string jsonPath = "/json";
			string elementMap = "";
			condition = requestType.Equals("GET");
			if (condition)
			{
				condition = LBL.BH(context.Uc("limit"));
				if (!condition)
				{
					this.Limit = int.Parse(context.Uc("limit"));
				}
				condition = LBL.BH(context.Uc("resultsSoFar"));
				if (!condition)
				{
					this.Offset = int.Parse(context.Uc("resultsSoFar"));
				}
				response = this.Client.t(url);
				// A single JSON object is wrapped in brackets so the parser always receives an
				// array.
				condition = !(response.Trim()[0] == '{');
				if (!condition)
				{
					response = "[" + response + "]";
				}
				this.Parser.l((wj)this);
				this.Parser.F(false);
				this.Parser.cid = true;
				this.Parser.Y("json");
				LjO aggregates = new LjO();
				// Pairs the aggregatexpaths and aggregatenames values by index, as
				// SmartsheetSelectOperation wrote them.
				for (int index = 0; index < context.Ur("aggregatexpaths"); index++)
				{
					aggregates.Y(context.Ti("aggregatexpaths", index), context.Ti("aggregatenames", index));
				}
				this.Parser.D(aggregates);
				// List reads map the paging fields under the elementMap prefix to fixed "__name__"
				// outputs and take their JSON path from the context. By-id reads keep the "/json"
				// path.
				if (!isById)
				{
					elementMap = context.Uc("elementMap");
					elementMapping.Y(elementMap + "pageNumber", "__pageNumber__");
					elementMapping.Y(elementMap + "pageSize", "__pageSize__");
					elementMapping.Y(elementMap + "totalCount", "__totalCount__");
					elementMapping.Y(elementMap + "totalPages", "__totalPages__");
					jsonPath = context.Uc("jsonPath");
				}
			}
			else
			{
				condition = requestType.Equals("POST");
				if (condition)
				{
					this.Client.u(SmartsheetRequestOperation.JsonContentType);
					this.Client.A(context.Uc("postdata"));
					response = this.Client.D(url);
				}
				else
				{
					// PUT sets the URL with g and then sends with N, while POST and DELETE pass
					// the URL to a single call. Any other request type leaves the response as "",
					// which is still parsed below.
					condition = requestType.Equals("PUT");
					if (condition)
					{
						this.Client.u(SmartsheetRequestOperation.JsonContentType);
						this.Client.A(context.Uc("postdata"));
						this.Client.g(url);
						response = this.Client.N();
					}
					else
					{
						condition = requestType.Equals("DELETE");
						if (condition)
						{
							response = this.Client.Y(url);
						}
					}
				}
			}
			// Each ";"-separated jsonPath entry is prefixed with elementMap. For example,
			// elementMap "/json/" and jsonPath "data" give "/json/data". For POST, PUT and DELETE
			// without by-id, this is just "/json".
			if (!isById)
			{
				LjS<string> paths = new LjS<string>();
				string[] parts = LBL.xJ(jsonPath, ";");
				for (int index = 0; index < parts.Length; index++)
				{
					string part = parts[index];
					paths.Add(elementMap + part);
				}
				this.Parser.X(response, elementMapping, paths, true);
			}
			else
			{
				this.Parser.p(response, jsonPath);
			}
		}
		public string iL()
		{
			Lme info = new Lme();
			info.GW("<rsb:info                     desc='Executes a request against Hubspot.'>");
			info.GW("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			info.GW("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			info.GW("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		public void fi(Lda row)
		{
		}
		/// <summary>
		/// -1 means no row cap. Offset comes from resultsSoFar and is added to RowCount in fj.
		/// </summary>
		internal int Limit = -1;
		internal int RowCount = 0;
		internal int Offset = 0;
		public static string JsonContentType = "application/json";
	}
	
	internal class SmartsheetOAuthAccessTokenOperation : Hi
	{
		/// <summary>
		/// Configures the token client from context values: version, token and authorize URLs,
		/// callback URL, and a scope parameter. It also sets fixed success and failure messages and
		/// the secret option.
		/// </summary>
		public static Ltm CreateOAuth(Lvk context)
		{
			Ltm oauth = Ltm.So(context);
			oauth.A(context.Uc("version"));
			oauth.S(context.Uc("access_token_url"));
			oauth.u(context.Uc("authorize_url"));
			oauth.om("Etrade Authorization Successful!");
			oauth.or("Etrade Authorization Failed!");
			oauth.of(context.Uc("callbackurl"));
			LjO parameters = new LjO();
			parameters.Y("scope", context.Uc("scope"));
			oauth.ob(parameters);
			oauth.oK("shouldEncryptSecret");
			Ltm result = oauth;
			return result;
		}
		/// <summary>
		/// The `+ ""` turns a missing refresh_token or expires_in into an empty string. UG is
		/// called once, after all three outputs are set.
		/// </summary>
		public static void SetOutputs(Lvk context, Ltm oauth)
		{
			context.Tf("OAuthAccessToken", oauth.xs());
			context.Tf("OAuthRefreshToken", oauth.xN().l("refresh_token") + "");
			context.Tf("ExpiresIn", oauth.xN().l("expires_in") + "");
			context.UG();
		}
		/// <summary>
		/// An AuthMode for which LBL.xB matches "WEB" passes 0 to Ltn.e. A blank or any other mode
		/// passes 1. The outputs are written after the exchange either way.
		/// </summary>
		public void fs(Lvk context)
		{
			Ltm oauth = SmartsheetOAuthAccessTokenOperation.CreateOAuth(context);
			string authMode = context.Uc("AuthMode");
			bool notWeb = LBL.BH(authMode) || !LBL.xB(authMode, "WEB");
			if (!notWeb)
			{
				Ltn.e(oauth, context, true, 0);
			}
			else
			{
				Ltn.e(oauth, context, true, 1);
			}
			SmartsheetOAuthAccessTokenOperation.SetOutputs(context, oauth);
		}
		public string iL()
		{
			string result = "";
			return result;
		}
	}
}
