/*
 * Builds and runs an INFER statement for a bucket, optionally narrowed by scope and collection,
 * then writes schema or child-table rows from the reply. Bytes from F pass through the decoder,
 * and characters given to y go to an ll parser whose events call p, T and c. Those three run a
 * state machine that records each Flavor value and turns each properties object into column types,
 * details and child tables via sWr. After the query, sWX.U picks a flavor key, which decides which
 * of the collected entries get written. Errors from any callback are kept in base.C, first one
 * wins.
 */
using sybeLio;
using System;

namespace sybeLio
{
internal class sWb : sWs, JK, IJsonEvents, lP, VV
{
	private lOr schemaColumns;

	private lOr childTableColumns;

	/// <summary>
	/// Passed, with the flattening options, to each new sWr.
	/// </summary>
	private string childSeparator;

	private string periodsSeparator;

	private bool flattenObjects;

	private int flattenArrays;

	private bool ignoreChildAggregates;

	private bool numericStrings;

	/// <summary>
	/// Builds the current properties object; null outside state 3.
	/// </summary>
	private sWr properties;

	private ll jsonParser;

	private YW decoder;

	/// <summary>
	/// 1 is top level, 2 expects a Flavor value, 3 is inside properties, 4 is inside errors and 5
	/// expects the msg value. State 6 follows an error message; no handler leaves it, so every
	/// later event is ignored.
	/// </summary>
	private int state;

	/// <summary>
	/// When true, schema and child-table output covers every collected entry and leaves the flavor
	/// columns blank.
	/// </summary>
	private bool allFlavors;

	private bool schemaMode;

	private bool childTablesMode;

	/// <summary>
	/// Each entry is a flavor list from sWX.f. Indexes line up with columnTypes only while each
	/// result yields one Flavor value and one properties object.
	/// </summary>
	private hWa<hWa<sWX>> flavors;

	/// <summary>
	/// columnTypes, columnDetails and childTables are appended together in T, so their lengths are
	/// always equal.
	/// </summary>
	private hWa<lqD<string, string>> columnTypes;

	private hWa<lqD<string, string>> columnDetails;

	private hWa<lqD<string, sWl>> childTables;

	public string jk()
	{
		string info = "";
		return info;
	}

	public void Ep(lbI context)
	{
		this.Y(context);
		base.S("Infer", "bucket");
		base.S("Infer", "mode");
		this.ignoreChildAggregates = YK.PL(context.cb("IgnoreChildAggregates"), false);
		this.allFlavors = YK.PL(context.cb("allflavors"), false);
		this.numericStrings = YK.PL(context.cb("NumericStrings"), true);
		string[] modes = YK.Ij(context.cb("mode").ToLower(), ',');
		this.schemaMode = false;
		this.childTablesMode = false;
		int i = 0;
		while (i < modes.Length)
		{
			string mode = modes[i];
			if (mode.Equals("schema"))
			{
				this.schemaMode = true;
			}
			if (mode.Equals("child_tables"))
			{
				this.childTablesMode = true;
			}
			i++;
		}
		this.decoder = new YW("UTF-8", this);
		this.jsonParser = new ll();
		this.jsonParser.t(this);
		this.jsonParser.g(false);
		this.jsonParser.p(false);
		// Output is only reached through base.C and the collected lists. Because the parser is
		// attached before any data is sent, it must be configured here.
		this.jsonParser.m("FireEventsOnBrackets=True");
		this.jsonParser.m("CacheContent=false");
		this.state = 1;
		this.flavors = new hWa<hWa<sWX>>();
		this.columnTypes = new hWa<lqD<string, string>>();
		this.columnDetails = new hWa<lqD<string, string>>();
		this.childTables = new hWa<lqD<string, sWl>>();
		this.flattenObjects = YK.PL(context.cb("FlattenObjects"), true);
		this.flattenArrays = YK.PU(context.cb("FlattenArrays"), 0);
		this.childSeparator = context.cb("ChildSeparator");
		this.periodsSeparator = context.cb("PeriodsSeparator");
		this.schemaColumns = new lOr();
		this.schemaColumns.h("@isschema", 0);
		this.schemaColumns.h(sWs.cvr, 1);
		this.schemaColumns.h(sWs.l, 2);
		this.schemaColumns.h("ColumnName", 3);
		this.schemaColumns.h("DataTypeName", 4);
		this.schemaColumns.h(sWs.o, 5);
		this.schemaColumns.h(sWs.y, 6);
		this.childTableColumns = new lOr();
		this.childTableColumns.h(sWs.p, 0);
		this.childTableColumns.h(sWs.cvr, 1);
		this.childTableColumns.h(sWs.l, 2);
		this.childTableColumns.h(sWs.t, 3);
		this.childTableColumns.h(sWs.o, 4);
		this.childTableColumns.h(sWs.h, 5);
		string bucket = context.cb("bucket");
		string scope = context.cb("scope");
		string collection = context.cb("collection");
		lIV query = new lIV();
		// Identifiers are wrapped in backticks with inner backticks doubled. Bucket b, scope s and
		// no collection give INFER `b`.`s` WITH {...}. The three Infer settings are inserted
		// unquoted.
		query.Ty("INFER `").Ty(EscapeIdentifier(bucket)).Ty("`");
		if (!YK.ng(scope))
		{
			query.Ty(".`").Ty(EscapeIdentifier(scope)).Ty("`");
		}
		if (!YK.ng(collection))
		{
			query.Ty(".`").Ty(EscapeIdentifier(collection)).Ty("`");
		}
		query.Ty(" WITH {\"sample_size\":").Ty(context.cb("InferSampleSize")).Ty(",");
		query.Ty("\"num_sample_values\":").Ty(context.cb("InferNumSampleValues")).Ty(",");
		query.Ty("\"similarity_metric\":").Ty(context.cb("InferSimilarityMetric")).Ty("}");
		string statement = query.ToString();
		try
		{
			base.L(statement, this);
		}
		catch (Na na)
		{
			// A keyspace with no documents, or whose random sampling fails, ends the run with no
			// rows instead of an error.
			string message = na.Message;
			if (message.Contains("has no documents"))
			{
				return;
			}
			if (message.Contains("Error getting random entry from keyspace"))
			{
				return;
			}
			throw na;
		}
		// The key chosen from the collected flavors selects the entries written below; a null key
		// falls back to the first entry.
		string flavorKey = sWX.U(this.flavors);
		if (this.schemaMode)
		{
			this.WriteSchema(context, flavorKey);
		}
		if (this.childTablesMode)
		{
			this.WriteChildTables(context, flavorKey);
		}
	}

	private static string EscapeIdentifier(string name)
	{
		return name == null ? null : name.Replace("`", "``");
	}

	private string[] GetColumnNames(lqD<string, string> columns)
	{
		return YK.ny<string>(columns);
	}

	private string[] GetChildTableNames(lqD<string, sWl> tables)
	{
		return YK.ny<sWl>(tables);
	}

	/// <summary>
	/// Each row carries seven values in schemaColumns order, with the column name repeated as the
	/// last value. allFlavors writes every entry with blank flavor fields. A null key writes entry
	/// 0 only, and nothing if no entry exists. Otherwise each entry whose flavor list holds a match
	/// for the key is written once per distinct flavor.t(), so a second entry with the same flavor
	/// is skipped.
	/// </summary>
	private void WriteSchema(lbI context, string flavorKey)
	{
		if (this.allFlavors)
		{
			for (int i = 0; i < this.columnTypes.xs(); i++)
			{
				lqD<string, string> types = this.columnTypes.DR(i);
				lqD<string, string> details = this.columnDetails.DR(i);
				string[] names = this.GetColumnNames(types);
				for (int j = 0; j < names.Length; j++)
				{
					string name = names[j];
					lOD row = new lOD();
					row.Add("true");
					row.Add("");
					row.Add("");
					row.Add(name);
					row.Add(types.t(name));
					if (details.ContainsKey(name))
					{
						row.Add(details.t(name));
					}
					else
					{
						row.Add("");
					}
					row.Add(name);
					lXq result = context.nH();
					result.cz(true);
					result.Tu(this.schemaColumns);
					result.TF(row);
					context.nb();
				}
			}
		}
		else
		{
			if (flavorKey == null && this.columnTypes.xs() > 0)
			{
				lqD<string, string> types = this.columnTypes.DR(0);
				lqD<string, string> details = this.columnDetails.DR(0);
				string[] names = this.GetColumnNames(types);
				for (int j = 0; j < names.Length; j++)
				{
					string name = names[j];
					lOD row = new lOD();
					row.Add("true");
					row.Add("");
					row.Add("");
					row.Add(name);
					row.Add(types.t(name));
					if (details.ContainsKey(name))
					{
						row.Add(details.t(name));
					}
					else
					{
						row.Add("");
					}
					row.Add(name);
					lXq result = context.nH();
					result.cz(true);
					result.Tu(this.schemaColumns);
					result.TF(row);
					context.nb();
				}
			}
			else
			{
				if (flavorKey != null)
				{
					lqD<string, sWX> seen = new lqD<string, sWX>();
					for (int k = 0; k < this.flavors.xs(); k++)
					{
						hWa<sWX> flavorList = this.flavors.DR(k);
						// Entries whose list yields no flavor for the key are skipped entirely.
						sWX flavor = sWX.O(flavorList, flavorKey);
						if (flavor == null)
						{
							continue;
						}
						if (!seen.ContainsKey(flavor.t()))
						{
							seen.i(flavor.t(), flavor);
							lqD<string, string> types = this.columnTypes.DR(k);
							lqD<string, string> details = this.columnDetails.DR(k);
							string[] names = this.GetColumnNames(types);
							for (int j = 0; j < names.Length; j++)
							{
								string name = names[j];
								lOD row = new lOD();
								row.Add("true");
								row.Add(sWs.r(flavor.ToString()));
								row.Add(flavor.t());
								row.Add(name);
								row.Add(types.t(name));
								if (details.ContainsKey(name))
								{
									row.Add(details.t(name));
								}
								else
								{
									row.Add("");
								}
								row.Add(name);
								lXq result = context.nH();
								result.cz(true);
								result.Tu(this.schemaColumns);
								result.TF(row);
								context.nb();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirrors WriteSchema's three cases over childTables, writing one row per child table with its
	/// P, A and R values.
	/// </summary>
	private void WriteChildTables(lbI context, string flavorKey)
	{
		if (this.allFlavors)
		{
			for (int i = 0; i < this.childTables.xs(); i++)
			{
				lqD<string, sWl> tables = this.childTables.DR(i);
				string[] names = this.GetChildTableNames(tables);
				for (int j = 0; j < names.Length; j++)
				{
					string name = names[j];
					sWl table = tables.t(name);
					lOD row = new lOD();
					row.Add("true");
					row.Add("");
					row.Add("");
					row.Add(table.P);
					row.Add(table.A);
					row.Add(table.R ? "true" : "false");
					lXq result = context.nH();
					result.cz(true);
					result.Tu(this.childTableColumns);
					result.TF(row);
					context.nb();
				}
			}
		}
		else
		{
			if (flavorKey == null && this.childTables.xs() > 0)
			{
				lqD<string, sWl> tables = this.childTables.DR(0);
				string[] names = this.GetChildTableNames(tables);
				for (int j = 0; j < names.Length; j++)
				{
					string name = names[j];
					sWl table = tables.t(name);
					lOD row = new lOD();
					row.Add("true");
					row.Add("");
					row.Add("");
					row.Add(table.P);
					row.Add(table.A);
					row.Add(table.R ? "true" : "false");
					lXq result = context.nH();
					result.cz(true);
					result.Tu(this.childTableColumns);
					result.TF(row);
					context.nb();
				}
			}
			else
			{
				if (flavorKey != null)
				{
					lqD<string, sWX> seen = new lqD<string, sWX>();
					for (int k = 0; k < this.flavors.xs(); k++)
					{
						hWa<sWX> flavorList = this.flavors.DR(k);
						sWX flavor = sWX.O(flavorList, flavorKey);
						if (flavor == null)
						{
							continue;
						}
						if (!seen.ContainsKey(flavor.t()))
						{
							seen.i(flavor.t(), flavor);
							lqD<string, sWl> tables = this.childTables.DR(k);
							string[] names = this.GetChildTableNames(tables);
							for (int j = 0; j < names.Length; j++)
							{
								string name = names[j];
								sWl table = tables.t(name);
								lOD row = new lOD();
								row.Add("true");
								row.Add(sWs.r(flavor.ToString()));
								row.Add(flavor.t());
								row.Add(table.P);
								row.Add(table.A);
								row.Add(table.R ? "true" : "false");
								lXq result = context.nH();
								result.cz(true);
								result.Tu(this.childTableColumns);
								result.TF(row);
								context.nb();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A decoding failure is recorded once, with a server-response message, and is not thrown from
	/// here.
	/// </summary>
	public void F(int kind, byte[] buffer, int offset, int count)
	{
		if (kind == 1)
		{
			try
			{
				this.decoder.N(buffer, offset, count);
			}
			catch (Exception ex)
			{
				if (base.C == null)
				{
					base.C = new Na("Couchbase", "Failure when decoding server response: " + YK.vB(ex));
				}
			}
		}
	}

	/// <summary>
	/// At top level, "Flavor" waits for its value, "properties" starts a new sWr and "errors" waits
	/// for "msg". Other names are ignored. Inside properties every name is forwarded.
	/// </summary>
	public void p(string name)
	{
		int current = this.state;
		switch (current)
		{
		case 1:
			if (name.Equals("Flavor"))
			{
				this.state = 2;
			}
			else
			{
				if (name.Equals("properties"))
				{
					this.properties = new sWr(this.periodsSeparator, this.childSeparator, this.flattenObjects, this.flattenArrays, this.ignoreChildAggregates, this.numericStrings);
					this.state = 3;
				}
				else
				{
					if (name.Equals("errors"))
					{
						this.state = 4;
					}
				}
			}
			break;
		case 3:
			this.properties.p(name);
			break;
		case 4:
			if (name.Equals("msg"))
			{
				this.state = 5;
			}
			break;
		}
	}

	/// <summary>
	/// Only state 3 reacts. Once properties.V() holds, its three results are stored together as one
	/// entry and parsing returns to top level.
	/// </summary>
	public void T(string name)
	{
		int current = this.state;
		if (current == 3)
		{
			this.properties.T(name);
			if (this.properties.V())
			{
				this.properties.a();
				this.columnDetails.Add(this.properties.J());
				this.columnTypes.Add(this.properties.C());
				this.childTables.Add(this.properties.K());
				this.properties = null;
				this.state = 1;
			}
		}
	}

	/// <summary>
	/// Values are used only after "Flavor", inside properties, or as the error message. The message
	/// moves to state 6 and is recorded only if no earlier error exists.
	/// </summary>
	public void c(string value)
	{
		int current = this.state;
		switch (current)
		{
		case 2:
			this.flavors.Add(sWX.f(value));
			this.state = 1;
			break;
		case 3:
			this.properties.c(value);
			break;
		case 5:
			this.state = 6;
			if (base.C == null)
			{
				base.C = new Na("Couchbase", "Error recevied from server: " + value);
			}
			break;
		}
	}

	/// <summary>
	/// A content-type without "json" is recorded as an error but does not stop the parse.
	/// </summary>
	public void T(string name, string value)
	{
		if (YK.PY(name, "content-type"))
		{
			if (!value.Contains("json"))
			{
				if (base.C == null)
				{
					base.C = new Na("Couchbase", "Invalid JSON markup. Expected json, but instead found [" + value + "]");
				}
			}
		}
	}

	/// <summary>
	/// The first non-zero code becomes the error; later codes are ignored.
	/// </summary>
	public void W(int code, string message)
	{
		if (code != 0)
		{
			if (base.C == null)
			{
				base.C = new Na(code.ToString(), message);
			}
		}
	}

	/// <summary>
	/// Callbacks with empty bodies; they do not affect state or output.
	/// </summary>
	public void c(int code, string message)
	{
	}

	public void n(string name)
	{
	}

	public void g(string name)
	{
	}

	public void c()
	{
	}

	public void W()
	{
	}

	public void I(int code, string message)
	{
	}

	public void H(string name, int code, string value)
	{
	}

	public void R(int code)
	{
	}

	public void E(int code, string name, string value)
	{
	}

	public void n(string name, bool[] flags)
	{
	}

	public void Q(string name, string value, string arg2, string arg3, string arg4, bool flag)
	{
	}

	public void F(byte[] data, string name, string value, string arg3, bool[] flags)
	{
	}

	public void y(string text)
	{
	}

	public void I(int value)
	{
	}

	public void j(string name, int code, string value)
	{
	}

	/// <summary>
	/// Every decoded chunk goes straight to the ll parser, whose events call p, T and c.
	/// </summary>
	public void y(char[] buffer, int offset, int count)
	{
		this.jsonParser.s(buffer, offset, count);
	}
}
}
