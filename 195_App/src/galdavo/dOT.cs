/*
 * Finds the distinct values of the DocTypeField option in a bucket, optionally narrowed to a scope
 * and collection, by selecting that field from at most RowScanDepth documents. rs builds and runs
 * the query with this object as row sink. ms then takes the field's type from schema rows and
 * emits one row per new value, with a filter expression and the value.
 */
using System;

namespace galdavo
{
	internal class dOT : dOu, bJO, SP
	{
		private string docTypeField;

		private int docTypeFieldType;

		private IOF<string, string> knownDocTypes;

		public string mq()
		{
			string text = "";
			return text;
		}

		public void rs(ISW isw)
		{
			base.X(isw);
			base.B("DiscoverDocTypes", "bucket");
			knownDocTypes = new IOF<string, string>();
			string bucket = isw.yU("bucket");
			string scope = dck.yU("scope");
			string collection = dck.yU("collection");
			docTypeField = dco.WG("DocTypeField");
			docTypeFieldType = 16;
			string rowScanDepth = dco.WG("RowScanDepth");
			ddI sql = new ddI();
			sql.sF("SELECT ");
			sql.sF(dOu.Q(docTypeField));
			sql.sF(" FROM ");
			sql.sF(dOu.Q(bucket));
			bool flag = !xF.xu(scope);
			if (flag)
			{
				sql.sF(".").sF(dOu.Q(scope));
			}
			flag = !xF.xu(collection);
			if (flag)
			{
				sql.sF(".").sF(dOu.Q(collection));
			}
			sql.sF(" LIMIT ");
			sql.sF(rowScanDepth);
			dco.lr("mode", "schema,data");
			dco.lr("query", sql.ToString());
			dcq.Y(dco);
			dEW reader = new dEW();
			isw.vG(reader, dco, this);
		}

		public void ms(dJu row)
		{
			bool flag = xF.NV(row.WG("@isschema"), false);
			if (flag)
			{
				string text = row.WG("ColumnName");
				flag = text.Equals(docTypeField);
				if (flag)
				{
					docTypeFieldType = bFl.R(row.WG("DataTypeName"));
				}
			}
			else
			{
				string text = row.WG(docTypeField);
				flag = !xF.xu(text);
				if (!flag)
				{
					return;
				}
				// knownDocTypes makes each value yield one output row, however many documents
				// carry it.
				flag = knownDocTypes.ContainsKey(text);
				if (flag)
				{
					return;
				}
				knownDocTypes.d(text, text);
				// These type codes get a quoted literal with backslashes and single quotes
				// doubled, so O'Brien gives = 'O''Brien'; other codes get the raw text.
				// docTypeFieldType starts at 16, one of these, so values stay quoted unless a
				// schema row says otherwise.
				bool flag2 = docTypeFieldType == 16 || docTypeFieldType == 1 || docTypeFieldType == 6 || docTypeFieldType == 17 || docTypeFieldType == 5;
				string value = (!flag2) ? (dOu.Q(docTypeField) + " = " + text) : (dOu.Q(docTypeField) + " = '" + text.Replace("\\", "\\\\").Replace("'", "''") + "'");
				dck.xl(dOu.dcv, dEF.L(value));
				dck.xl(dOu.b, text);
				dck.ss();
			}
		}
	}
}
