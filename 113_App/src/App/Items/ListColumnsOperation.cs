/*
 * Lists the columns of one table. Execute prepares the request item from context and builds a
 * ListColumns uri for the TableName attribute. It sets repeat paths so that each
 * /TableName/section/FL element of the reply is a row, then passes the item and itself to
 * context.gY. HandleRow turns one such field into a column record with a normalized type. After
 * that call, six fixed read-only system columns are appended for the same table.
 */
using System;
using System.Runtime.InteropServices;
using rsbip150F;

namespace App.Items
{
	/// <summary>
	/// Returns a list of columns for a given table.
	/// </summary>
	internal class ListColumnsOperation : fKK, RY, Ke
	{
		///////////////////////////////////////////////////////////////////////
		// RY Implementation
		///////////////////////////////////////////////////////////////////////
		public string GetDescription() 
		{ 
			string description = "";
			return description;
		}

		private fvx context; 
			
		public void Execute(fvx input)
		{
			context = input;

			fjd item = context.Pd();

			fHd.ff(context.Pg(), item, false);
			fKY.m(context, item);

			string tableName = item.GetAttr("TableName");
			// The table name feeds both the uri and the XPaths, e.g. Orders gives /Orders/section
			// and /Orders/section/FL.
			string uri = q(context, tableName, "ListColumns");
			item.SetAttr("uri", uri);
			item.SetAttr("repeatelement", "/" + tableName + "/section");
			item.SetAttr("subrepeatelement", "/" + tableName + "/section/FL");
			item.SetAttr("errormsgxpath", "/response/error/message");
			p.Clear();
			context.gY(new fsI(), item, this);

			//
			// finally, we add the columns every table has
			//
			AddDefaultMetadataToResult();
		}

		/// <summary>
		/// ID is the only record marked as key. Its TableName comes from the tablename input rather
		/// than from a reply row, and each record is a run of At calls closed by Pt.
		/// </summary>
		private void AddDefaultMetadataToResult()
		{
			// grab the parent table name
			string tableName = context.PK("tablename");

			// add in the ID Info
			context.At("ColumnName", "ID");
			context.At("TableName", tableName);
			context.At("IsKey", "True");
			context.At("SystemDataType", "string");
			context.At("IsReadOnly", "True");
			context.At("Description", "Primary key for this table.");
			context.Pt();

			context.At("ColumnName", "SMOWNERID");
			context.At("TableName", tableName);
			context.At("IsKey", "False");
			context.At("SystemDataType", "string");
			context.At("IsReadOnly", "True");
			context.At("Description", "SMOWNERID.");
			context.Pt();

			context.At("ColumnName", "SMCREATORID");
			context.At("TableName", tableName);
			context.At("IsKey", "False");
			context.At("SystemDataType", "string");
			context.At("IsReadOnly", "True");
			context.At("Description", "SMCREATORID.");
			context.Pt();

			context.At("ColumnName", "Created_Time");
			context.At("TableName", tableName);
			context.At("IsKey", "False");
			context.At("SystemDataType", "datetime");
			context.At("IsReadOnly", "True");
			context.At("Description", "Created Time.");
			context.Pt();

			context.At("ColumnName", "Modified_Time");
			context.At("TableName", tableName);
			context.At("IsKey", "False");
			context.At("SystemDataType", "datetime");
			context.At("IsReadOnly", "True");
			context.At("Description", "Modified Time.");
			context.Pt();

			context.At("ColumnName", "MODIFIEDBY");
			context.At("TableName", tableName);
			context.At("IsKey", "False");
			context.At("SystemDataType", "string");
			context.At("IsReadOnly", "True");
			context.At("Description", "MODIFIEDBY.");
			context.Pt();
		}

		/// <summary>
		/// Normalizes a service type name: integer, datetime, date and boolean pass through
		/// lower-cased, currency becomes double, and any other name, e.g. picklist, becomes string.
		/// </summary>
		private string datatypeStringToNorm(string destDatatype)
		{
			string retval = "";
			if (fcf.C(destDatatype, "integer") ||
				fcf.C(destDatatype, "datetime") ||
				fcf.C(destDatatype, "date") ||
				fcf.C(destDatatype, "boolean"))
			{
				retval = destDatatype.ToLower();
			}
			else if (fcf.C(destDatatype, "currency"))
			{
				retval = "double";
			}
			else
			{
				retval = "string";
			}

			return retval;
		}

		public void HandleRow(fjd row)
		{
			string dataType = datatypeStringToNorm(row.GetAttr("fl@type"));
						
			// Labels become column names by turning spaces into underscores, e.g. Last Name
			// becomes Last_Name; the query builder turns underscores back into spaces when it
			// sends names to the service.
			context.At("ColumnName", row.GetAttr("fl@label").Replace(" ", "_"));
			context.At("TableName", row.GetAttr("tablename"));
			context.At("IsKey", "False");
			context.At("SystemDataType", dataType);
			context.At("Required", row.GetAttr("fl@req"));
			context.At("IsReadOnly", row.GetAttr("fl@isreadonly"));
			context.At("Description", row.GetAttr("fl@label").Replace(" ", "_"));
			context.Pt();
		}
	}
}
