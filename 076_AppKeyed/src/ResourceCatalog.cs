/*
 * Serves named text resources, here script documents, from catalogs built once in the static
 * constructor. Catalogs maps an uppercased catalog name to a store of resources keyed by
 * uppercased resource name. GetByName and GetDefault return a new ResourceCatalog holding the
 * store found for the name, or an empty store when none matches. FindResource uppercases the
 * requested name, so lookups ignore case as long as the stored keys are uppercase, as all built-in
 * ones are.
 */
using System;
using System.Collections.Generic;

namespace App.Keyed
{
	internal class ResourceCatalog
	{
		/// <summary>
		/// The store starts empty, and a catalog made for an unknown name keeps it that way.
		/// </summary>
		private KeyedStore<string, string> resources = new KeyedStore<string, string>();
		private static KeyedStore<string, KeyedStore<string, string>> Catalogs;

		private ResourceCatalog()
		{
		}

		public string FindResource(string a)
		{
			string b = null;
			string c;
			string result;
			// Null or empty names return null without touching the store.
			bool f = !string.IsNullOrEmpty(a);
			if (!f)
			{
				result = b;
			}
			else
			{
				// Keys are compared in uppercase, so "sys_tables.rsd" finds the entry added as
				// SYS_TABLES.RSD.
				c = a.ToUpperInvariant();
				f = !this.resources.ContainsKey((object) c);
				if (!f)
				{
					b = this.resources.s(c);
				}
				result = b;
			}

			return result;
		}

		public bool HasResource(string a)
		{
			// The result is true only when FindResource gives a non-null value, so a null or empty
			// name is never found.
			bool b = this.FindResource(a) != null;
			return b;
		}

		public string[] ResourceNames()
		{
			KeyCursor a = this.resources.l();
			string[] b = new string[this.resources.p()];
			int c = 0;

			while (a.dG())
			{
				b[c++] = (string) a.dy();
			}

			return b;
		}

		public static ResourceCatalog GetDefault()
		{
			// The default is the single built-in catalog registered by the static constructor.
			ResourceCatalog catalog = ResourceCatalog.GetByName("OracleSalesCloud");
			return catalog;
		}

		public static ResourceCatalog GetByName(string a)
		{
			// The name is uppercased to match the catalog keys; a null name throws here.
			string b = a.ToUpper();
			ResourceCatalog catalog = new ResourceCatalog();
			bool f;

			// An unknown name is not an error: the new catalog keeps its empty store, and every
			// FindResource on it returns null.
			f = !Catalogs.ContainsKey((object) b);
			if (!f)
			{
				catalog.resources = Catalogs.s(b);
			}

			return catalog;
		}

		static ResourceCatalog()
		{
			// Runs once before first use and registers one catalog holding four script resources.
			ResourceCatalog.Catalogs = new KeyedStore<string, KeyedStore<string, string>>();
			KeyedStore<string, string> x = new KeyedStore<string, string>();
			// The catalog name is uppercased before it is used as a key, matching what GetByName
			// does to its argument.
			ResourceCatalog.Catalogs.A("OracleSalesCloud".ToUpper(), x);

			{
				// Each resource is an XML script: an info block that describes the table, then a
				// call or push that names the operation to run.
				x.A("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">" + "  </rsb:info>" + "  " + "  <rsb:call op=\"oraclesalescloudadoTestConnection\">" + "    <rsb:push />" + "  </rsb:call>" + "" + "</rsb:script>");
				// This script picks its operation by request method: GET selects, POST inserts,
				// MERGE updates and DELETE deletes, and each one passes _input along.
				x.A("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "  <rsb:info title=\"Sys_Data\" description=\"This is a system table that provides data from the specified SharePoint List. Normally you do not use this table directly. It is used when you access data from custom lists.\">" + "    <input name=\"*\" desc=\"Input varies depending on the table.\" />" + "    <input name=\"Table\" desc=\"The name of the table.\" required=\"true\" />" + "  </rsb:info>" + "  " + "  <rsb:script method=\"GET\">" + "    <rsb:push op=\"oraclesalescloudadoSelect\" input=\"_input\"/>" + "  </rsb:script>" + "" + "  <rsb:script method=\"POST\">" + "    <rsb:push op=\"oraclesalescloudadoInsert\" input=\"_input\"/>" + "  </rsb:script>" + "" + "  <rsb:script method=\"MERGE\">" + "    <rsb:push op=\"oraclesalescloudadoUpdate\" input=\"_input\"/>" + "  </rsb:script>" + "  " + "  <rsb:script method=\"DELETE\">" + "    <rsb:push op=\"oraclesalescloudadoDelete\" input=\"_input\"/>" + "  </rsb:script>" + "" + "  " + "</rsb:script>");
				x.A("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "  <rsb:info title=\"Sys_TableColumns\" description=\"This is a system table that lists the metadata of the table columns.\">" + "    <attr name=\"ColumnName\" desc=\"The name of the column.\" />" + "    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />" + "    <attr name=\"SystemDataType\" desc=\"The data type of the column.\" />" + "    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />" + "    <attr name=\"IsNullable\" desc=\"Whether or not the column is nullable.\" xs:type=\"boolean\" />" + "    <attr name=\"IsDBGenerated\" desc=\"Whether or not the column will have a default value in Salesforce.\" xs:type=\"string\" />" + "    <attr name=\"Description\" desc=\"The description of the column.\" />" + "    <input name=\"TableName\" desc=\"The name of the table to describe.\" />" + "  </rsb:info>" + "  " + "  <rsb:call op=\"oraclesalescloudadoListFields\">" + "    <rsb:push/>" + "   " + "</rsb:call>" + "</rsb:script>");
				x.A("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" + "  <rsb:info title=\"Sys_Tables\" description=\"This is a system table that provides a list of tables.\">" + "    <attr name=\"Id\" desc=\"The id of the column.\" />" + "    <attr name=\"SchemaName\" desc=\"The name of the Schema.\" />" + "    <attr name=\"CatalogName\"" + "desc=\"The name of the Catalogue.\" />" + "    <attr name=\"Type\" desc=\"type of columns\"  />" + "  " + "    <attr name=\"TableName\" desc=\"The name of the table.\" />" + "  </rsb:info>" + "  " + "  <rsb:call op=\"oraclesalescloudadoListObjects\" >" + "    <rsb:push />" + "  </rsb:call>" + "" + "</rsb:script>");
			}
		}
	}
}
