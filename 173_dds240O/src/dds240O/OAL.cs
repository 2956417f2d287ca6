/*
 * Issues a table-description request and, through the row callback pV, turns the flattened
 * response into three pieces of state. The first is a map from attribute name to a list holding
 * its declared type and, at slot 1, the comma-joined names of secondary indexes keyed on it. The
 * second is a set of primary-key names, and the third is the item count. R posts the request with
 * this object registered as the parser's callback, so s, o and x hold data only after pV has run.
 */
using System.Web;

namespace dds240O
{
	class OAL : WL//describe table
	{
		private gUk<string, Okm<string>> mapMatchDict = new gUk<string, Okm<string>>();
		private gUk<string, string> primaryKeys = new gUk<string, string>();
		private int itemCount = 0;

		public gUk<string, Okm<string>> s()
		{
			gUk<string, Okm<string>> mapMatchDictCopy = mapMatchDict;
			return mapMatchDictCopy;
		}

		public gUk<string, string> o()
		{
			gUk<string, string> primaryKeysCopy = primaryKeys;
			return primaryKeysCopy;
		}

		public int x()//row count
		{
			int itemCountCopy = itemCount;
			return itemCountCopy;
		}

		public void R(Osm handler, string table)
		{
            WA data = new WA();
			data.k("/json/TableName", table, WC<WH>.aiv);
			//web request
			Oy request = OAm.n(handler.l());
			request.Cg(OAm.i(handler.l()));
			OAm.F(request, handler.l(), "post", data.ToString(), "DescribeTable");
			WU rowParser = new WU(handler.m());
			rowParser.U("/json/Table");
			rowParser.a(this);//callbacks

			OsF actionHandler = new OsF(request, rowParser);
			actionHandler.n(data.ToString());
			actionHandler.T("POST");

		}

		public void pV(OOg rowData)
		{
			OWV pass = rowData.eM();
			int i = 0;
			while (true)
			{
				string attrName = "AttributeDefinitions." + i + ".AttributeName";
				string attrType = "AttributeDefinitions." + i + ".AttributeType";
				// Definitions are numbered from 0; the scan ends at the first i for which jd.tP is
				// true on the name, so entries after a gap are never read.
				if (jd.tP(pass.WH(attrName)))
					break;

				Okm<string> newKey = new Okm<string>();
				newKey.Add(pass.WH(attrType));
				this.mapMatchDict.F(pass.WH(attrName), newKey);

				i++;
			}
			// Attribute definitions must be loaded first, since the index passes only attach index
			// names to attributes already in the map.
			GetKeySchema(pass);
			CreateMapMatchFromIndexTableSchema(pass, "Global");
			CreateMapMatchFromIndexTableSchema(pass, "Local");
			itemCount = jd.WU(pass.WH("ItemCount"), 0);
		}

		void CreateMapMatchFromIndexTableSchema(OWV pass, string indexType)
		{
			int i = 0;
			while (true)
			{
				string IndexName = pass.WH(indexType + "SecondaryIndexes." + i + ".IndexName");
				if (jd.tP(IndexName))
					break;

				int j = 0;
				while (true)
				{
					string attrName = pass.WH(indexType + "SecondaryIndexes." + i + ".KeySchema." + j + ".AttributeName");
					if (jd.tP(attrName))
						break;

					// Key attributes missing from AttributeDefinitions are skipped.
					if (this.mapMatchDict.ContainsKey(attrName))
					{
						Okm<string> attrSchema = this.mapMatchDict.T(attrName);
						if (attrSchema.F() > 1)
							attrSchema[1] += "," + IndexName;//support for indexing on 2 index attributes
						else
							attrSchema.l(1, IndexName);
					}
					j++;
				}
				i++;
			}
		}

		void GetKeySchema(OWV schema)
		{

			int keyCount = 0;

			while (true)
			{
				string keyName = "KeySchema." + keyCount + ".AttributeName";
				if (jd.tP(schema.WH(keyName)))
					break;

				// Only the key set matters, so values are empty.
				this.primaryKeys.F(schema.WH(keyName), "");
				keyCount++;
			}
		}
	}
}
