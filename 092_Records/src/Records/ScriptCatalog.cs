/*
 * Holds a fixed set of named script texts for each provider, built once when the class is first
 * used, and hands out catalogs for a provider by name. The static constructor fills
 * providerScripts with a single provider, DynamoDB, whose nested store is keyed by upper-case
 * script names. GetByName and GetDefault return a new catalog that holds that provider's store, or
 * an empty one. GetScript, HasScript and GetScriptNames then read that store, matching names by
 * upper-casing them.
 */
using System;
using Microsoft.VisualBasic;

namespace Records
{
	internal class ScriptCatalog
	{
		/// <summary>
		/// Shared by every catalog and keyed by upper-case provider name; it is written only in the
		/// static constructor.
		/// </summary>
		private static KeyValueStore<string, KeyValueStore<string, string>> providerScripts;
		/// <summary>
		/// Starts empty, so a catalog for an unknown provider finds no script; GetByName replaces
		/// it for a known provider.
		/// </summary>
		private KeyValueStore<string, string> scripts = new KeyValueStore<string, string>();

		/// <summary>
		/// Private, so catalogs come only from GetByName or GetDefault.
		/// </summary>
		private ScriptCatalog()
		{
        }

		/// <summary>
		/// Runs once, before the class is first used, so providerScripts is complete before any
		/// GetByName call reads it.
		/// </summary>
		static ScriptCatalog()
		{
			providerScripts = new KeyValueStore<string, KeyValueStore<string, string>>();
			KeyValueStore<string, string> nt = new KeyValueStore<string, string>();
			// The provider key is upper-cased here and again in GetByName, so a lookup such as
			// "dynamodb" matches this entry.
			providerScripts.U("DynamoDB".ToUpper(), nt);
			// Script names include their extension and are stored in upper case, so GetScript
			// needs the full name, such as sys_connect.rsd. This script sets an operation name on
			// _input and calls the execute-operation op to test the connection.
			nt.U("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">  </rsb:info>    <rsb:set attr=\"_input.operationname\" value=\"amazonDynamoDbListTables\"/>  <rsb:call op=\"dynamodbadoExecuteOperation\" input=\"_input\"/></rsb:script>");
			// Branches by method: GET, POST, MERGE and DELETE each push the result of a select,
			// add, update or delete op, while GETDELETED throws code 500.
			nt.U("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Data\" description=\"This is a system table that provides data from the specified DynamoDB table.\">    <input name=\"*\" desc=\"Input varies depending on the table.\" />    <input name=\"Table\" desc=\"The name of the table.\" required=\"true\" />  </rsb:info>    <rsb:script method=\"GET\">    <rsb:call op=\"dynamodbadoSelect\">      <rsb:push/>    </rsb:call>  </rsb:script>  <rsb:script method=\"POST\">    <rsb:call op=\"dynamodbadoAdd\">      <rsb:push/>    </rsb:call>  </rsb:script>  <rsb:script method=\"MERGE\">    <rsb:call op=\"dynamodbadoUpdate\">      <rsb:push/>    </rsb:call>  </rsb:script>    <rsb:script method=\"GETDELETED\">    <rsb:throw code=500 desc=\"GetDeleted has not been implemented yet!.\"/>  </rsb:script>  <rsb:script method=\"DELETE\">    <rsb:call op=\"dynamodbadoDelete\">      <rsb:push/>    </rsb:call>  </rsb:script></rsb:script>");
			// Declares the column attributes it returns and a TableName input, then pushes each
			// column the op yields.
			nt.U("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t  <rsb:info title=\"Sys_TableColumns\" description=\"This scripts lists the table columns.\">\t    <attr name=\"ColumnName\" desc=\"The name of the column.\" />    <attr name=\"ColumnSize\" desc=\"The size of the column.\" />    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />    <attr name=\"SystemDataType\" desc=\"The data type of the column.\"/>    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />    <attr name=\"Description\" desc=\"The description of the column.\" />        <input name=\"TableName\" desc=\"The name of the table to describe.\" />  </rsb:info>  <rsb:call op=\"dynamodbadoReturnTableColumns\" in=\"_input\" out=column >    <rsb:push item=column />  </rsb:call>  </rsb:script>");
			// Pushes each table the op yields, with the declared Id, schema, catalog, type and
			// table name attributes.
			nt.U("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tables\" description=\"Lists the available tables.\">  <attr name=\"Id\" />  <attr name=\"SchemaName\" />  <attr name=\"CatalogName\" />  <attr name=\"Type\" />    <attr name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info>    <rsb:call op=\"dynamodbadoReturnTables\"  in=\"_input\" output=\"table\">    <rsb:push item=\"table\" />  </rsb:call></rsb:script>");
			// Declares only a TableName attribute that defaults to empty, and contains no call
			// element.
			nt.U("SYS_VIEWS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    <rsb:info title=\"Sys_Views\" description=\"This is a system table which provides a listing of views.\">    <attr name=\"TableName\" desc=\"The name of the table to filter.\" default=\"\" />  </rsb:info></rsb:script>");
			// The only .RSB entry. It declares the inputs and outputs of table creation, with the
			// table name, key schema, throughput and attribute definitions required. It then sets
			// the operation on _input, calls the execute-operation op, and maps the op's output
			// before pushing it.
			nt.U("CREATETABLE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    <rsb:info title=\"CreateTable\" description=\"Creates a table in DynamoDB.\">    <input name=tablename                                  desc='The name of the table to create. A minimum of 3 characters and maximum of 255 characters are allowed.' required='true' />    <input name=keyschema_attributename#                   desc='The attribute name of a primary key for the schema. At least one is required. A maximum of 2 can be specified.' required='true' />    <input name=keyschema_keytype#                         desc='The type of key for a primary key for the schema. At least one is required. A maximum of 2 can be specified.' required='true' values='HASH,RANGE' />    <input name=provisionedthroughput_readcapacityunits    desc='A long representing the maximum number of strongly consistent reads consumed per second before DynamoDB returns a ThrottlingException.' required='true'/>    <input name=provisionedthroughput_writecapacityunits   desc='A long representing the maximum number of strongly consistent writes consumed per second before DynamoDB returns a ThrottlingException.' required='true' />    <input name=attributedefinitions_attributename#        desc='The name of an attribute or column to add to the table. Minimum length of 1, Maximum length of 255.' required='true' />    <input name=attributedefinitions_attributetype#        desc='The type of attribute or column to add to the table. Enter S, N, or B for string, number or boolean.' required='true' values='S,N,B' />    <input name=globalsecondaryindexes_indexname#                    desc='One or more global secondary indexes. The maximum is five and the minimum 1. The name of the global secondary index, which  must be unique only within this table. Minimum length of 3; maximum 255 characters.' />    <input name=globalsecondaryindexes_keyschema#                    desc='The full KeySchema JSON structure, which consists of an array of attribute names and key types. There must be at least one entry and a maximum of two can be specified.' />    <input name=globalsecondaryindexes_projection#                   desc='The full Projection JSON structure, which represents attributes that are copied (projected) from the table into an index. These are in addition to the primary key attributes and index key attributes, which are automatically projected. A minimum of one projection object and a maximum of 20 are in the list.' />    <input name=globalsecondaryindexes_provisionedthroughput_readcapacityunits#       desc='A long representing the maximum number of strongly consistent reads consumed per second before DynamoDB returns a ThrottlingException.' />    <input name=globalsecondaryindexes_provisionedthroughput_writecapacityunits#      desc='A long representing the maximum number of strongly consistent writes consumed per second before DynamoDB returns a ThrottlingException.' />    <input name=localsecondaryindexes_indexname#           desc='One or more global secondary indexes. The maximum is five. The minimum is 1. The name of the global secondary index must be unique only within this table. Minimum length of 3; maximum 255 characters.' />    <input name=localsecondaryindexes_keyschema#           desc='The full KeySchema JSON structure, which consists of an array of attribute names and key types. There must be at least one entry and a maximum of two can be specified.' />    <input name=localsecondaryindexes_projection#          desc='The full Projection JSON structure, which represents attributes that are copied (projected) from the table into an index. These are in addition to the primary key attributes and index key attributes, which are automatically projected. A minimum of one projection object and a maximum of 20 are in the list.' />        <output name=attributedefinitions_attributename#                   desc='The name of an attribute on the table. This will be either a primary key, a global secondary index, or a local secondary index.' />    <output name=attributedefinitions_attributetype#                   desc='The type of an attribute on the table. This will be either a primary key, a global secondary index, or a local secondary index.' />    <output name=createdondatetime                                     desc='The date and time when the table was created in UNIX epoch time.' />    <output name=globalsecondaryindexes_indexname#                     desc='The name of the global secondary index.' />    <output name=globalsecondaryindexes_indexsizebytes#                desc='The total size of the global secondary index, in bytes. DynamoDB updates this value approximately every six hours. Recent changes might not be reflected in this value.' />    <output name=globalsecondaryindexes_indexstatus#                   desc='The current status of the global secondary index. Valid values are CREATING, UPDATING, DELETING, and ACTIVE.' />    <output name=globalsecondaryindexes_itemcount#                     desc='The number of items in the global secondary index. DynamoDB updates this value approximately every six hours. Recent changes might not be reflected in this value.' />    <output name=globalsecondaryindexes_provisionedthroughput_lastdecreasedatetime#           desc='The date and time of the last provisioned throughput decrease for this index.' />    <output name=globalsecondaryindexes_provisionedthroughput_lastincreasedatetime#           desc='The date and time of the last provisioned throughput increase for this index.' />    <output name=globalsecondaryindexes_provisionedthroughput_numberofdecreasestoday#         desc='The number of provisioned throughput decreases for this index during this UTC calendar day. For current maximums on provisioned throughput decreases, see Limits in the Amazon DynamoDB Developer Guide.' />    <output name=globalsecondaryindexes_provisionedthroughput_readcapacityunits#              desc='The maximum number of strongly consistent reads consumed per second before DynamoDB returns a ThrottlingException. Eventually consistent reads require less effort than strongly consistent reads, so a setting of 50 ReadCapacityUnits per second provides 100 eventually consistent ReadCapacityUnits per second.' />    <output name=globalsecondaryindexes_provisionedthroughput_writecapacityunits#             desc='The maximum number of writes consumed per second before DynamoDB returns a ThrottlingException.' />    <output name=keyschema_attributename#                              desc='The name of a key attribute.' />    <output name=keyschema_keytype#                                    desc='The type of key for a primary key for the schema.' />    <output name=localsecondaryindexes_indexname#                      desc='The name of the local secondary index. The name must be unique among all other indexes on this table.' />    <output name=provisionedthroughput_readcapacityunits               desc='A long representing the maximum number of strongly consistent reads consumed per second before DynamoDB returns a ThrottlingException.' />    <output name=provisionedthroughput_writecapacityunits              desc='A long representing the maximum number of strongly consistent writes consumed per second before DynamoDB returns a ThrottlingException.' />  </rsb:info>    <rsb:set attr=\"_input.operation\" value=\"amazonDynamoDbCreateTable\"/>    <rsb:call op=\"dynamodbadoExecuteOperation\" in=\"_input\" output=\"outquery\">    <rsb:map from=\"outquery\" to=\"toout\" map=\"* = crm:*\" />    <rsb:push item=toout />  </rsb:call></rsb:script>");
		}

		/// <summary>
		/// Returns null rather than throwing for a null, empty or unknown name. The name is
		/// upper-cased with the invariant culture to match the stored keys, so "Sys_Tables.rsd"
		/// finds SYS_TABLES.RSD.
		/// </summary>
		public string GetScript(string name)
		{
			// Stays null unless the name is non-empty and found.
			string script = null;
			if (!string.IsNullOrEmpty(name))
			{
				string key = name.ToUpperInvariant();
				// The ContainsKey check sends a missing name to the null result.
				if (scripts.ContainsKey(key))
				{
					script = scripts.E(key);
				}
			}
			return script;
		}

		public bool HasScript(string name)
		{
			// Uses GetScript's checks, so it answers false for a null or empty name rather than
			// throwing.
			return GetScript(name) != null;
		}

		/// <summary>
		/// Returns a newly built array each call, so a caller may change it without affecting the
		/// catalog.
		/// </summary>
		public string[] GetScriptNames()
		{
			KeyEnumerator keys = scripts.F();
			// The loop relies on the enumerator yielding at most as many names as l() reports,
			// since each name takes the next slot of this fixed-size array.
			string[] names = new string[scripts.l()];
			int index = 0;
			while (keys.Sa())
			{
				// Names come back in the enumerator's order and in the upper case they were stored
				// with.
				names[index++] = (string)keys.So();
			}
			return names;
		}

		/// <summary>
		/// Same as GetByName("DynamoDB"), the only provider name the static constructor uses.
		/// </summary>
		public static ScriptCatalog GetDefault()
		{
			return GetByName("DynamoDB");
		}

		public static ScriptCatalog GetByName(string name)
		{
			// ToUpper throws on a null name, unlike GetScript, which accepts null.
			string key = name.ToUpper();
			ScriptCatalog catalog = new ScriptCatalog();
			// An unknown provider name skips this step, leaving the catalog with its own empty
			// store rather than returning null.
			if (providerScripts.ContainsKey(key))
			{
				catalog.scripts = providerScripts.E(key);
			}
			// A new catalog is returned on every call, even for the same provider.
			return catalog;
		}
	}
}
