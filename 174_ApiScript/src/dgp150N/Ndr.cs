/*
 * Runs a query and turns the returned documents into rows of named columns; cq describes the
 * accepted inputs. Yb reads and logs the inputs, builds a selector (optionally with a read
 * preference) and a field projection, and fetches an NdN result through NBW. It then works in two
 * passes. The first decides the column set from rows below the sampling limit. The second fills
 * one value array per document and emits it through the input's NIQ item, adding rows@next on the
 * last row when a continuation marker came back.
 */
using System;

namespace dgp150N
{
	/// <summary>
	/// Execute query operation.
	/// </summary>
	internal class Ndr : NxJ, CW
	{
		/// <summary>
		/// Parameters, return values.
		/// </summary>
		/// <returns>string</returns>
		public string cq()
        {
            string requestData =
            "<rsb:info desc='Executes a query against the database.'>" +

            // Connection params.
              "<input name='server' desc='The server address' required='true'"
            + " default='127.0.0.1' />"
            + "<input name='port' desc='The server port' default='27017' />"
            + "<input name='timeout' desc='TBD.' default='30' />"
            + "<input name='user' desc='The username for authentication' />"
            + "<input name='password' desc='The password for authentication' />"
            + "<input name='database' desc='The database name' required='true' />"
            + "<input name='collection' desc='The collection name.' required='true' />"

            // Common params.
            + NxJ.J("Query", "")

            // Down the line params.
            + "<input name='numbertoskip' desc='The number of records is skipped for the result set.' default='0' />"
            + "<input name='numbertoreturn' desc='The maximum of records will be returned in the result set.' default='0' />"
            + "<input name='fields' desc='The document limits the fields in the resultset.'  />"
            + "<input name='rows@next' desc='A marker for the next set of rows for the query.' />"

            // Return values.
            + "<output name='*' desc='Output varies based upon the query.' />"

            // Trailing.
            + "</rsb:info>";
            return requestData;
        }

		/// <summary>
		/// Implementation.
		/// </summary>
		/// <param name="input"></param>
		public void Yb(NaF input)
        {
            this.B(input);

            string database = input.gK("database");
            string authDatabase = input.gK("authdatabase");
            string catalog = input.gK("mongodbcatalog");
            string collection = input.gK("collection");

            string selector = input.gK("selector");

            string lastSortValueStr = input.gK("rows@next");
            int numberToSkip = NxJ.Q(input, "numbertoskip", 0);
            int numberToReturn = NxJ.Q(input, "numbertoreturn", 0);
            bool slaveOk = NSQ.A(input.gK("slaveok"), false);
            bool flattenObjects = NSQ.A(input.gK("flattenobjects"), false);
            string fields = input.gK("fields");
            // sampling bounds column discovery: only rows with an index below it can add columns.
            // With the default 100, a field that first appears in row 150 gets no column.
            int sampling = NxJ.Q(input, "sampling", 100);
            string readPreference = input.gK("readpreference");
            bool useJsonExtract = NSQ.A(input.gK("usejsonextract"), false);
            bool strictMode = NSQ.A(input.gK("strictmode"), true);
            string flattenArrays = input.gK("flattenarrays");
            int flattenArraysCount = 0;
            NYC flattenArraysMap = null;

            // flattenarrays is read as either a count or a map. null or blank text gives 0, and
            // text NSQ.l accepts, such as "3", gives that count. If NSQ.l throws, NxJ.C builds
            // flattenArraysMap from the text and the count stays 0.
            if (flattenArrays == null)
            {
                flattenArraysCount = 0;
            }
            else
            {
                flattenArrays = flattenArrays.Trim();
                if (flattenArrays.Length == 0)
                {
                    flattenArraysCount = 0;
                }
                else
                {
                    try
                    {
                        flattenArraysCount = NSQ.l(flattenArrays, 0);
                    }
                    catch (Exception)
                    {
                        flattenArraysMap = NxJ.C(flattenArrays);
                    }
                }
            }

            this.r("operation: query");
            this.r("database: " + database);
            this.r("collection: " + collection);
            this.r("selector: " + selector);
            this.r("numberToSkip: " + numberToSkip);
            this.r("numberToReturn: " + numberToReturn);
            this.r("fields: " + fields);
            this.r("sampling: " + sampling);
            this.y();

            NxC selectorDoc = null;
            NxC fieldsDoc;

            try
            {
                // An empty selector, as judged by NxJ.U, uses the shared NxC.n document instead of
                // parsing.
                if (NxJ.U(selector))
                {
                    selectorDoc = NxC.n;
                }
                else
                {
                    selectorDoc = NxC.p(selector);
                }

                // A non-empty read preference is checked by NxJ.G. It is then nested into the
                // selector as a document with "mode" set to the value, under the "$readPreference"
                // key.
                if (!NSQ.Pa(readPreference))
                {
                    NxJ.G(readPreference);
                    NxC readPreferenceDoc = new NxC();
                    readPreferenceDoc.G("mode", readPreference);
                    selectorDoc.B("$readPreference", readPreferenceDoc);
                }
            }
            catch (NaQ ex)
            {
                this.h(ex, NBI.e);
            }

            bool wholeDocument = false;
            fieldsDoc = null;

            // fields selects the output shape. Empty means each row becomes a single _document
            // column holding the document's text. "*" leaves fieldsDoc null, so no projection is
            // passed and columns come from the data. Anything else is parsed as a projection, with
            // parse errors reported under NBI.r.
            if (NxJ.U(fields))
            {
                wholeDocument = true;
            }
            else if (fields.Equals("*"))
            {
                // do nothing coz all fields will be returned
            }
            else
            {
                try
                {
                    fieldsDoc = NxC.p(fields);
                }
                catch (NaQ ex)
                {
                    this.h(ex, NBI.r);
                }
            }

            NBJ connection = this.s(input);

            NdN result = null;
            NBW client = new NBW(connection);
            result = client.p(database, authDatabase, catalog, collection, selectorDoc, lastSortValueStr, numberToSkip, numberToReturn, fieldsDoc, slaveOk);
            NYC columns = new NYC();
            NYU columnInfos = new NYU();
            NIQ item = input.gw();
            item.UseVectorItem(true);

            // First pass, column discovery only. With flattenobjects, every row is flattened with
            // the real sampling limit and no values array, so only columns are registered.
            // Otherwise, the top-level field names of rows below sampling are added lower-cased,
            // in order of first appearance, at index columns.W().
            if (!wholeDocument)
            {
                for (int rowIndex = 0; rowIndex < result.V.v(); rowIndex++)
                {
                    if (flattenObjects)
                    {
                        NxC document = result.V.x(rowIndex);

                        if (document != null)
                        {
                            FlattenDocument(document, rowIndex, sampling, columns, columnInfos, null, "", flattenArraysCount, flattenArraysMap, useJsonExtract, strictMode);
                        }
                    }
                    else if (rowIndex < sampling)
                    {
                        NxC document = result.V.x(rowIndex);

                        if (document != null)
                        {
                            for (int fieldIndex = 0; fieldIndex < document.i(); fieldIndex++)
                            {
                                NxB node = document.k(fieldIndex);

                                if (node != null)
                                {
                                    string name = node.x();

                                    if (name != null)
                                    {
                                        name = name.ToLower();
                                        if (!columns.ContainsKey(name))
                                        {
                                            string fieldName = document.Q(fieldIndex);
                                            columns.Q(fieldName.ToLower(), columns.W());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            for (int rowIndex = 0; rowIndex < result.V.v(); rowIndex++)
            {
                NYU values = new NYU();
                values.W(columns.W());

                NxC document = result.V.x(rowIndex);

                if (document != null)
                {
                    // _document is registered once at index 0 on the first non-null row. values is
                    // then resized, because it was sized before that column existed.
                    if (wholeDocument)
                    {
                        if (!columns.ContainsKey("_document"))
                        {
                            columns.Q("_document", 0);
                            values.W(columns.W());
                        }

                        values.C(0, document.ToString());
                    }
                    else if (flattenObjects)
                    {
                        // Passing -1 as sampling stops AddColumnValue from adding columns here, so
                        // only columns found in the first pass are filled.
                        this.FlattenDocument(document, rowIndex, -1, columns, columnInfos, values, "", flattenArraysCount, flattenArraysMap, useJsonExtract, strictMode);
                    }
                    else
                    {
                        for (int fieldIndex = 0; fieldIndex < document.i(); fieldIndex++)
                        {
                            NxB node = document.k(fieldIndex);

                            if (node != null)
                            {
                                string name = node.x();

                                if (name != null)
                                {
                                    name = name.ToLower();

                                    // Fields whose lower-cased name was not seen in the sampled
                                    // rows are dropped from the row.
                                    if (columns.ContainsKey(name))
                                    {
                                        int columnIndex = (int)columns.Q(name);
                                        values.C(columnIndex, NxJ.m(node, strictMode));
                                    }
                                }
                            }
                        }
                    }

                    // Only the last row carries the continuation marker. rows@next is added as a
                    // new column at index columns.W(), and cmi is appended to values to pair with
                    // it.
                    if (rowIndex == result.V.v() - 1 && result.cmi != null)
                    {
                        int nextIndex = columns.W();
                        columns.Q("rows@next", nextIndex);
                        values.Add(result.cmi);
                    }

                    // Each row gets columns.Clone() taken at that moment together with its values,
                    // and then input.gY() is called. Null documents are skipped and produce no
                    // row.
                    item.SetKeyIndex((NYC)columns.Clone());
                    item.SetValues(values);
                    input.gY();
                }
            }
        }

		/// <summary>
		/// Expands one document into columns, naming nested fields prefix_name. Yb calls it with
		/// values null to register columns and with sampling -1 to fill values. Recursive calls
		/// pass the field's full name as the next prefix.
		/// </summary>
		private void FlattenDocument(NxC document, int rowIndex, int sampling, NYC columns, NYU columnInfos, NYU values, string prefix, int flattenArrays, NYC flattenArraysMap, bool useJsonExtract, bool strictMode)
		{
			int count = document.i();
			// When the document itself has type id 4, the number of entries visited is capped.
			// With a map, an entry for this prefix sets the cap (-1, or a value at least the entry
			// count, keeps all), and no entry means none are visited. Without a map, flattenArrays
			// caps it the same way. For example, 5 entries with flattenArrays 2 visit entries 0
			// and 1, and the default 0 visits none.
			if (((NxG)document).i() == 4)
			{
				if (flattenArraysMap != null)
				{
					if (flattenArraysMap.ContainsKey(prefix))
					{
						int limit;
						limit = NSQ.Pv((string)flattenArraysMap.Q(prefix));

						if (limit < document.i() && limit != -1)
						{
							count = limit;
						}
					}
					else
					{
						count = 0;
					}
				}
				else
				{
					if (flattenArrays < document.i() && flattenArrays != -1)
					{
						count = flattenArrays;
					}
				}
			}

			for (int fieldIndex = 0; fieldIndex < count; fieldIndex++)
			{
				NxB node;

				node = document.k(fieldIndex);

				if (node != null)
				{
					string name;

					if (prefix != null && prefix.Length > 0)
					{
						name = prefix + "_" + node.x();
					}
					else
					{
						name = node.x();
					}

					int typeId = node.y();

					// A type-id-3 node is always recursed into under the new prefix. It also gets
					// its own column only when useJsonExtract is set.
					if (typeId == 3)
					{
						if (useJsonExtract)
						{
							this.AddColumnValue(rowIndex, sampling, columns, columnInfos, values, node, name, typeId, strictMode);
						}

						this.FlattenDocument((NxC)node.J(), rowIndex, sampling, columns, columnInfos, values, name, flattenArrays, flattenArraysMap, useJsonExtract, strictMode);
					}
					else
					{
						this.AddColumnValue(rowIndex, sampling, columns, columnInfos, values, node, name, typeId, strictMode);

						// A type-id-4 node gets its own column and is also expanded, unless the
						// current document is itself type 4. Entries nested directly inside such a
						// document therefore stay single columns.
						if (typeId == 4 && ((NxG)document).i() != 4)
						{
							this.FlattenDocument((NxC)node.J(), rowIndex, sampling, columns, columnInfos, values, name, flattenArrays, flattenArraysMap, useJsonExtract, strictMode);
						}
					}
				}
			}
		}

		/// <summary>
		/// Registers and fills one column keyed by NSQ.cv of the lower-cased name. A new key is
		/// added only while rowIndex &lt; sampling, taking the next index columns.W() and recording
		/// a ColumnInfo. A value is stored only when values is non-null and the key exists.
		/// </summary>
		private void AddColumnValue(int rowIndex, int sampling, NYC columns, NYU columnInfos, NYU values, NxB node, string name, int typeId, bool strictMode)
		{
			string key;

			key = NSQ.cv(name.ToLower(), true);

			if (rowIndex < sampling)
			{
				if (!columns.ContainsKey(key))
				{
					int newIndex;
					newIndex = columns.W();

					columns.Q(key, newIndex);

					columnInfos.Add(new ColumnInfo(false, name, typeId));

					if (values != null)
					{
						// values.W gets newIndex + 1 so the store below has a slot at newIndex.
						// With 4 existing columns, the new index is 4 and the size passed is 5.
						values.W(newIndex + 1);
					}
				}
			}

			if (columns.ContainsKey(key))
			{
				int columnIndex;
				columnIndex = (int)columns.Q(key);

				if (values != null)
				{
					values.C(columnIndex, NxJ.m(node, strictMode));
				}
			}
		}

		public static object L = new object();
	}
}
