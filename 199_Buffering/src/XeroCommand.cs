using System;

namespace Buffering
{
	/// <summary>
	/// Executes the Get, Post, Merge and Delete actions against a Xero resource, mapping the table
	/// columns to the XML paths of the requests and responses.
	/// </summary>
	internal class XeroCommand : CommandBase, IQueryCommand
	{
		/// <summary>
		/// The context of the current request.
		/// </summary>
		protected internal RequestContext Context;

		/// <summary>
		/// The method used to receive the response data.
		/// </summary>
		protected internal string ReceiveMethod;

		/// <summary>
		/// The requested action (Get, Post, Merge or Delete).
		/// </summary>
		protected internal string Action;

		/// <summary>
		/// The command that receives the response data.
		/// </summary>
		protected internal CommandBase Result;

		/// <summary>
		/// The xpath of the repeating element of the response.
		/// </summary>
		protected internal string RepeatElement;

		/// <summary>
		/// The xpath of the repeating sub element (line items) of the response.
		/// </summary>
		protected internal string SubRepeatElement;

		/// <summary>
		/// The metadata of the table columns.
		/// </summary>
		protected internal NameValueSet[] Columns;

		/// <summary>
		/// The name of the column that identifies an entity.
		/// </summary>
		protected internal string KeyColumn = "";

		/// <summary>
		/// Holds the name of the Xero resource associated with the current table.
		/// </summary>
        protected internal string Resource = "";

		/// <summary>
		/// Holds the id of the entity to return (used for Get).
		/// </summary>
        protected internal string RecordId = "";

		/// <summary>
		/// The line item id (used for Merge and Post).
		/// </summary>
        protected internal string IdPrefix = "";

		/// <summary>
		/// Denotes the line item number currently being written.
		/// </summary>
        protected internal int SequenceNumber = 1;

		/// <summary>
		/// The id of the last entity whose line items were written.
		/// </summary>
        protected internal string PreviousId = "";

		/// <summary>
		/// A set of columns involved in list operations.
		/// </summary>
        protected internal ItemList<string> SubRepeatColumns = new ItemList<string>();

		/// <summary>
		/// A set of column collections where subordinates are selected with no parent element key.
		/// </summary>
        protected internal ItemList<string> ArrayColumns = new ItemList<string>();

		/// <summary>
		/// A set of cached metadata columns that are required.
		/// </summary>
        protected internal ItemList<string> RequiredColumns = new ItemList<string>();

		/// <summary>
		/// Holds the limit on output XML to be processed.
		/// </summary>
        protected internal int MaxOutputItems = -1;

		/// <summary>
		/// Holds the offset into output XML from which to start processing.
		/// </summary>
        protected internal int OutputOffset = 0;

		/// <summary>
		/// Holds the current member of the output XML to be processed.
		/// </summary>
        protected internal int CurrentPage = 0;

		/// <summary>
		/// Describes the inputs and outputs of this command as an rsb:info block; the text is fixed
		/// and does not depend on the request.
		/// </summary>
		public string GetDescriptionXml()
		{
			TextBuffer buff = new TextBuffer();

			buff.CB("<rsb:info                     desc='Performs the desired procedure, after first setting up the connection.'>");

			buff.CB("<input name='*'               desc='Inputs may vary for various operations.' />");

            buff.CB("<output name='AccountId'      desc='Id of the returned entity.' />");

            buff.CB("<output name='*'              desc='Entities may be returned with many values.' />");

			buff.CB("</rsb:info>");

			string info = buff.ToString();

			return info;
		}

		public void ExecuteRequest(RequestContext request)
		{
			this.Context = request;
			NameValueSet userIn = this.Context.BB();
			userIn.az(this.Context.Bt());

			/*
			// Check the query inputs to see if a paging tag has been detected
			*/
			string[] nextAry;
			// A "rows@next" token has the form "count|value", as written by ProcessPagination; the
			// value is restored into whichever of "page" or "offset" the caller supplied, and the
			// count seeds CurrentPage so item counting continues across pages.
			if (StringListSplitter.WR(userIn.aJ("rows@next")) == false)
			{
				nextAry = StringListSplitter.XK(userIn.aJ("rows@next"), "|");

				if (StringListSplitter.WR(userIn.aJ("page")) == false)
				{
					this.CurrentPage = StringListSplitter.U(nextAry[0], 0);
					userIn.VN("page", nextAry[1]);
				}
				else if (StringListSplitter.WR(userIn.aJ("offset")) == false)
				{
					this.CurrentPage = StringListSplitter.U(nextAry[0], 0);
					userIn.VN("offset", nextAry[1]);
				}
			}

			// Runs after the paging restore so the normalized inputs already carry the resumed
			// page or offset.
			RequestNormalizer.L(this.Context, userIn);

            this.Action = userIn.aJ("Action");
	        this.RepeatElement = StringListSplitter.XI(userIn.aJ("RepeatElement"), "");
		    this.SubRepeatElement = StringListSplitter.XI(userIn.aJ("SubRepeatElement"), "");

			// New Schema information; get table information (used in actions)
			NameValueSet tableIn = this.Context.BB();

			// get a LanguageService instance to enable schema enquiry
			LanguageService mi2 = (LanguageService)this.Context.BF("language.service");

			// store the query metadata properties
			NameValueSet queryprop = mi2.BB("_query");

			// store the update metadata properties
			NameValueSet updateprop = mi2.BB("_update");

			tableIn.VN("query:table", StringListSplitter.XI(queryprop.aJ("Table"), ""));
			tableIn.VN("connectionobject", StringListSplitter.XI(userIn.aJ("connectionobject"), ""));

			// Get the columns from getSchema
			this.Columns = this.Context.ti(new ColumnMetadataQuery(), tableIn);

			// First set up the column name lists
			setupColumnLists();

			// Grab the entity id, if required later
			this.KeyColumn = getUniqueColumn();

			// Take the Id input, or else the value of the unique column, and place it in RecordId
			RecordId = StringListSplitter.XI(userIn.aJ("Id"), "");

			// An explicit Id input takes precedence; the key column value is only the fallback.
			if (StringListSplitter.WR(RecordId))
			{
				RecordId = StringListSplitter.XI(userIn.aJ(KeyColumn), "");
			}

			// Get the resource from this instances entity
			this.Resource = StringListSplitter.XI(userIn.aJ("resource"), "");

			// Split the line item number from the entity id ("number|id")
			if (!(StringListSplitter.WR(this.SubRepeatElement) || StringListSplitter.WR(RecordId)))
			{
				// Line item rows carry ids of the form "number|id", for example "2|abc" gives
				// IdPrefix "2" and RecordId "abc". The split only happens when the resource has a
				// sub repeat element.
				if (RecordId.Contains("|"))
				{
					int pipe = RecordId.IndexOf("|");
					this.IdPrefix = StringHelper.L(RecordId, 0, pipe);

					RecordId = StringHelper.X(RecordId, pipe + 1);
				}
			}

			// Handle the getEntity
			if (this.Action.Equals("Get"))
			{
				// Ordering, filtering and limit options only apply to list queries; a Get by id
				// skips them.
				if (StringListSplitter.WR(RecordId))
				{
					OptionsApplier.w(queryprop, userIn, new string[] { "Order", "ModifiedAfter", "Where", "Limit" });
				}

				// An unparsable OutputOffset becomes -1, which lets every counted item pass the
				// offset test in ProcessPagination.
				if (StringListSplitter.WR(userIn.aJ("OutputOffset")) == false)
				{
					this.OutputOffset = StringListSplitter.U(userIn.aJ("OutputOffset"), -1);
				}

				if (StringListSplitter.WR(userIn.aJ("MaxOutputItems")) == false)
				{
					this.MaxOutputItems = StringListSplitter.U(userIn.aJ("MaxOutputItems"), -1);
				}

				// Called before ResourceId is set, so the response paths are in place whether or
				// not a single entity is requested.
				setSchemaParams(ref userIn);

				// Only set the  ResourceId, if it's non empty
				if (StringListSplitter.WR(RecordId) == false)
				{
					userIn.VN("ResourceId", RecordId);
				}

				// Set the receive method
				this.ReceiveMethod = "xeroReceiveData";

				// Now receive the data
				this.Result = new ResultReader();
			}
			else if (this.Action.Equals("Post"))
			{
				// Request paths are built from the inputs before the key column is checked;
				// setSchemaParams appends the resource name to the path only while Action is still
				// "Post".
				setSchemaParams(ref updateprop, ref userIn);

				// A Post that supplies a key value becomes an update of that entity, and Action
				// switches to Merge so later steps treat it as one.
				if (StringListSplitter.WR(userIn.aJ(KeyColumn)) == false)
				{
					userIn.VN("ResourceId", userIn.aJ(KeyColumn));
					userIn.VN("Operation", "UPDATE");
					this.Action = "Merge";
				}
				else
				{
					userIn.VN("Operation", "INSERT");
				}

				NameValueSet[] responses = this.Context.ti(new XeroUpdateRequest(), userIn);

				// The update response is passed on as input so the result reader parses the
				// returned entity instead of issuing a new request.
				if (StringListSplitter.WR(responses[0].aJ("responseXML")) == false)
				{
					userIn.VN("responseXML", responses[0].aJ("responseXML"));
				}

				// The one-argument overload adds the response xpaths used when reading
				// responseXML.
				setSchemaParams(ref userIn);

				// Set the receive method
				this.ReceiveMethod = "xeroReceiveData";

				// Now receive the data
				this.Result = new ResultReader();
			}
			else if (this.Action.Equals("Merge"))
			{
				// If the table doesn't have a populated ResourceId, set it if it's available in the update fields.
				if (StringListSplitter.WR(userIn.aJ(KeyColumn)) == false)
				{
					userIn.VN("ResourceId", userIn.aJ(KeyColumn));
				}

				setSchemaParams(ref updateprop, ref userIn);

				userIn.VN("Operation", "UPDATE");

				NameValueSet[] responses = this.Context.ti(new XeroUpdateRequest(), userIn);

				if (StringListSplitter.WR(responses[0].aJ("responseXML")) == false)
				{
					userIn.VN("responseXML", responses[0].aJ("responseXML"));
				}

				setSchemaParams(ref userIn);

				// Set the receive method
				this.ReceiveMethod = "xeroReceiveData";

				// Now receive the data
				this.Result = new ResultReader();
			}
			else if (this.Action.Equals("Delete"))
			{
				// Only Payments can be deleted; every other resource throws.
				if (userIn.aJ("resource").Equals("Payments"))
				{
					if (StringListSplitter.WR(userIn.aJ(KeyColumn)) == false)
					{
						userIn.VN("ResourceId", userIn.aJ(KeyColumn));
					}

					userIn.VN("Operation", "DELETE");

					setSchemaParams(ref updateprop, ref userIn);

					NameValueSet[] responses = this.Context.ti(new XeroUpdateRequest(), userIn);

					if (StringListSplitter.WR(responses[0].aJ("responseXML")) == false)
					{
						userIn.VN("responseXML", responses[0].aJ("responseXML"));
					}

					setSchemaParams(ref userIn);

					// Set the receive method
					this.ReceiveMethod = "xeroReceiveData";

					// Now receive the data
					this.Result = new ResultReader();
				}
				else
				{
					throw new XeroAdoException("AdoXero", "Delete is not currently supported");
				}
			}
			else
			{
				throw new InvalidActionException("Only get, post, merge, and delete are valid actions.");
			}

			this.Context.Gd(this.Result, userIn, this);
		}

		/// <summary>
		/// Called once per parsed response row. Counts rows, records the next-page token, numbers
		/// line items and pushes only the rows past OutputOffset and within MaxOutputItems.
		/// </summary>
		public void ProcessPagination(NameValueSet ins)
		{
			// skip calling our handlers, if the key column hasn't been filled
			if (StringListSplitter.WR(ins.aJ(KeyColumn)))
			{
				return;
			}

			// Test to see if this result should be skipped
			if ((this.MaxOutputItems >= 0) && (this.CurrentPage >= (this.MaxOutputItems + this.OutputOffset)))
			{
				return;
			}

			// Track the current result, number returned; used for the OutputOffset and MaxOutputItems...
			this.CurrentPage++;

			// Check for paging event, if needed...
			if ((StringListSplitter.WR(ins.aJ("nextPage")) == false) &&
				!(((this.CurrentPage >= (this.MaxOutputItems + this.OutputOffset)) && (this.MaxOutputItems >= 0)) || (StringListSplitter.WR(this.RecordId) == false)))
			{
				ins.VN("rows@next", this.CurrentPage + "|" + ins.aJ("nextPage"));
			}

			// Consecutive rows with the same parent id are numbered 1, 2, 3 and so on; a new
			// parent id restarts at 1. The order of rows therefore matters.
			if (StringListSplitter.WR(this.SubRepeatElement) == false)
			{
				string ObjectId = StringListSplitter.XI(ins.aJ(KeyColumn), "");

				if (ObjectId.Equals(this.PreviousId))
				{
					this.SequenceNumber++;
				}
				else
				{
					this.SequenceNumber = 1;
					this.PreviousId = ObjectId;
				}

				// Set the Id for the line items of a parent instance
				ins.VN("Id", this.SequenceNumber + "|" + this.PreviousId);

				// When a specific line item was requested, rows for other line numbers are
				// dropped.
				if ((StringListSplitter.WR(this.IdPrefix) == false) && (this.IdPrefix.Equals(StringListSplitter.WV(this.SequenceNumber)) == false))
				{
					// not interested in this object, skip...
					return;
				}
			}

			// Only process if it isn't a get, or there's no line item id, or it matches the current SequenceNumber
			if ((StringHelper.n(this.Action, "Get") == false) || (StringListSplitter.WR(this.IdPrefix)) || (StringListSplitter.U(this.IdPrefix, 1) == this.SequenceNumber))
			{
				JoinArrayValues(ins);

				// Rows at or before OutputOffset are counted but not pushed.
				if (this.CurrentPage > this.OutputOffset)
				{
					this.Context.Ba();
				}
			}
		}

		/// <summary>
		/// Performs the necessary parsing to set the XML xpath for values.
		/// </summary>
		/// <BETags>method</BETags>
		/// <param name="outIns">the output instance with values set</param>
		private void setSchemaParams(ref NameValueSet outIns)
		{
			// Now set the schema parameters
			NameValueSet column = null;
			string columnName;
			string xPath;

			for (var colpos = 0; colpos < this.Columns.Length; colpos++)
			{
				column = this.Columns[colpos];

				columnName = StringListSplitter.XI(column.aJ("columnName"), "");
				xPath = StringListSplitter.XI(column.aJ("other:xPath"), "");

				if (StringListSplitter.WR(xPath) == false)
				{
					if (xPath.StartsWith("/") == false)
					{
						xPath = this.RepeatElement + "/" + xPath;
					}

					// List columns not under the sub repeat element use the array response keys so
					// their repeated values can be joined later.
					if (this.ArrayColumns.Contains(columnName.ToLower()) == false)
					{
						outIns.VN("xmlResponsePath#", xPath);
						outIns.VN("xmlResponseAttrName#", columnName);
					}
					else
					{
						outIns.VN("xmlArrayResponsePath#", xPath);
						outIns.VN("xmlArrayResponseAttrName#", columnName);
					}
				}
			}
		}

		/// <summary>
		/// A column flagged other:xeroId wins over one flagged isKey; an empty string is returned
		/// when neither exists.
		/// </summary>
		private string getUniqueColumn()
		{
			string uniqueColumn;
			NameValueSet column;

			for (var i = 0; i < this.Columns.Length; i++)
			{
				column = Columns[i];

				// The Xero API identifies a single primary key and then a column access name. Test for this first...
				if (StringListSplitter.Xc(column.aJ("other:xeroId"), false) == true)
				{
					uniqueColumn = column.aJ("columnName");

					return uniqueColumn;
				}
			}

			// See if there's a key column...
			for (var i = 0; i < this.Columns.Length; i++)
			{
				column = Columns[i];

				if (StringListSplitter.Xc(column.aJ("isKey"), false) == true)
				{
					uniqueColumn = column.aJ("columnName");

					return uniqueColumn;
				}
			}

			// Didn't find a likely key, return
			uniqueColumn = "";
			return uniqueColumn;
		}

		/// <summary>
		/// Performs the necessary parsing to set the xml request attributes (xmlRequestPath, xmlRequestPathValue) for values.
		/// </summary>
		/// <BETags>method</BETags>
		/// <param name="outIns">the output instance with values set</param>
		private void setSchemaParams(ref NameValueSet queryprop, ref NameValueSet outIns)
		{
			string xpath = "/Response";
			string prefix = "";

			if (this.Action.Equals("Post"))
			{
				xpath += "/" + this.Resource;
			}

			// Map the lower-cased column names to their positions
			ColumnIndexMap<string, int> inputCols = new ColumnIndexMap<string, int>();

			for (int colIndex = 0; colIndex < this.Columns.Length; colIndex++)
			{
				inputCols.U(this.Columns[colIndex].aJ("columnName").ToLower(), colIndex);
			}

            var inSet = new ItemList<string>();
			var inValues = new ItemList<string>();

			// If there's a RecordId populated, we're attempting an update
			// Setup a query if so...
			if (StringListSplitter.WR(RecordId) == false)
			{
                // The prefix is the line item path relative to the request root and decides which
                // list columns get a "#line" suffix.
                prefix = StringListSplitter.WR(SubRepeatElement) ? "" : StringHelper.X(SubRepeatElement, xpath.Length);

                var qrin = this.Context.BB();
                // Double quotes in the id are doubled so the value cannot end the quoted literal
                // early.
                qrin.VN("query", "SELECT * FROM [" + this.Resource + "] WHERE " + KeyColumn + "=\"" + RecordId.Replace("\"", "\"\"") + "\"");
				qrin.VN("connection", outIns.aJ("connectionobject"));

				NameValueSet[] idList = this.Context.ti(new XeroRecordQuery(), qrin);

				string lineItemId = "1";

				foreach (NameValueSet id in idList)
				{
					// Decompose the id string if it's returned this way
					string[] cols = id.aM();
					string colId = StringListSplitter.XI(id.aJ("Id"), "");

					// Rows from the query carry "number|id" ids; the last row read leaves
					// lineItemId at the highest line number seen if rows are in line order.
					if (colId.Contains("|"))
					{
						int pipe = colId.IndexOf("|");
						lineItemId = StringHelper.L(colId, 0, pipe);
					}

					foreach (string col in cols)
					{
						if (inputCols.ContainsKey(col.ToLower()))
						{
							int colpos = inputCols.D(col.ToLower());
							string colpath = getColXmlPath(colpos, xpath);

							if (SubRepeatColumns.Contains(col.ToLower()) && colpath.StartsWith(prefix))
							{
							    inSet.Add(col.ToLower() + "#" + lineItemId);
							}
							else
							{
                                inSet.Add(col.ToLower());
							}

							inValues.Add(id.aJ(col));
						}
					}
				}

				// A Post adding a line item to an existing entity without a line number gets the
				// next number after the last existing one, for example "3" after line 2.
				if ((StringHelper.n(this.Action, "Post")) && (StringListSplitter.WR(IdPrefix)))
				{
					IdPrefix = StringListSplitter.WV(StringListSplitter.U(lineItemId, 1) + 1);
				}
			}

			// Now set the updated values; handle line items and other lists
			string[] cols2 = outIns.aM();

			foreach (string col2 in cols2)
			{
				if (col2.StartsWith("null:"))
				{
					continue;
				}

				var fullcol = col2;

				// A column given more than once cannot be mapped to one line item; multiple line
				// items need explicit "#n" suffixes.
				if (outIns.aR(col2) > 1)
				{
					throw new XeroAdoException("XeroADO", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
				}
				else
				{
					if (inputCols.ContainsKey(fullcol.ToLower()))
					{
						int colpos = inputCols.D(fullcol.ToLower());
						string colpath = getColXmlPath(colpos, xpath);

						// Test for Line Item requirements; should append a "#" and number to the column name (Item.NAME#1)
						if (SubRepeatColumns.Contains(fullcol.ToLower()) && colpath.StartsWith(prefix))
						{
							fullcol = fullcol = fullcol + "#" + StringListSplitter.XI(IdPrefix, "1");
						}
					}

					string postValue = outIns.aJ(col2);

					// Null values are left out of inserts.
					if (!((postValue == null) && (StringHelper.n(this.Action, "Post"))))
					{
						// Null values in merges (updates): string columns are written empty, other columns are skipped
						if ((postValue == null) && (StringHelper.n(this.Action, "Merge")))
						{
							// Despite its name, this flag records whether a null merge value
							// should still be written.
							bool keyColumn = true;

							foreach (NameValueSet column in this.Columns)
							{
								if (column.aJ("columnname").ToLower().Equals(col2.ToLower()))
								{
									var type = column.aJ("systemdatatype");

									// string columns are updated with an empty string
									if (type.ToLower().Equals("string"))
									{
										postValue = "";
									}
									else
									{
										keyColumn = false;
									}
								}
							}

							// skip non-string columns that are null in merges (updates)
							if (!keyColumn)
							{
								continue;
							}
						}

						// only insert new searches/writes values, others will be modified (not removed)
						int index = inSet.IndexOf(fullcol.ToLower());

						// A value already loaded from the existing entity is replaced in place
						// instead of being added again.
						if (index >= 0)
						{
							inValues.y(index, postValue);
						}
						else
						{
							inSet.Add(fullcol.ToLower());
							inValues.Add(postValue);
						}
					}
				}
			}

			// Check for required values if it's a post operation...
			if (StringHelper.n(this.Action, "Post"))
			{
				using (ItemEnumerator<string> require = this.RequiredColumns.S())
				{
					string required;

					while (require.MoveNext())
					{
						required = require.get_Current();

						// A required column counts as present either plainly or as line item 1.
						if ((inSet.Contains(required.ToLower()) == false) && (inSet.Contains(required.ToLower() + "#" + 1) == false))
						{
							throw new XeroAdoException("XeroADO", "Missing required column: " + required);
						}
					}
				}
			}

			// Insert search object key values for Get operations
			if ((StringListSplitter.WR(RecordId) == false) && (inputCols.ContainsKey(KeyColumn.ToLower())))
			{
				string colpath;

				int colpos = inputCols.D(KeyColumn.ToLower());
				colpath = getColXmlPath(colpos, xpath);

				outIns.VN("xmlRequestPath#", colpath);
				outIns.VN("xmlRequestPathValue#", RecordId);
			}

			using (ItemEnumerator<string> values = inSet.S())
			{
				string lineColumn;

				while (values.MoveNext())
				{
					lineColumn = values.get_Current();

					var subelement = lineColumn;

					var subtag = (inValues.n(inSet.IndexOf(lineColumn)) != null) ? inValues.n(inSet.IndexOf(lineColumn)) : "";

					int recLineNum = 0;

					int hashIndex = subelement.IndexOf("#");

					if (hashIndex >= 0)
					{
						recLineNum = StringListSplitter.U(StringHelper.X(subelement, hashIndex + 1), 0);
						subelement = StringHelper.L(subelement, 0, hashIndex);
					}

					if (inputCols.ContainsKey(subelement.ToLower()))
					{
						int colpos = inputCols.D(subelement.ToLower());
						string datatype = Columns[colpos].aJ("datatype");
						string isReadOnly = Columns[colpos].aJ("isreadonly");

						if (StringListSplitter.Xc(isReadOnly, false) == true)
						{
							continue;
						}

						var colpath = getColXmlPath(colpos, xpath);

						// other:Category holds "path=value", which adds a fixed element beside the
						// column, for example a type marker, under the column's parent path.
						string xpathSegments = StringListSplitter.XI(this.Columns[colpos].aJ("other:Category"), "");

						string xpathCat = "";

						if (StringListSplitter.WR(xpathSegments) == false)
						{
							xpathCat = StringHelper.L(colpath, 0, colpath.LastIndexOf("/"));
							
							int endpos = xpathSegments.LastIndexOf("=");

							string value = xpathSegments.Substring(endpos + 1);

							xpathSegments = xpathSegments.Substring(0, endpos);

							xpathCat = xpathCat + "/" + xpathSegments;

							outIns.VN("xmlRequestPath#", xpathCat);
							outIns.VN("xmlRequestPathValue#", value);
						}

						// Line item numbers are 1-based in column names and 0-based in paths:
						// "Description#2" writes to index [1] of the sub repeat element.
						if (recLineNum > 0)
						{
							var subRepeatElementRemoved = StringHelper.X(this.SubRepeatElement, xpath.Length);

							if ((colpath.StartsWith(subRepeatElementRemoved)))
							{
								var colpathWithoutRepeatElement = StringHelper.X(colpath, subRepeatElementRemoved.Length + 1);

								var xpath2 = subRepeatElementRemoved + "[" + (recLineNum - 1) + "]/" + colpathWithoutRepeatElement;

								outIns.VN("xmlRequestPath#", xpath2);

								if (StringHelper.n(datatype, "boolean"))
								{
									outIns.VN("xmlRequestPathValue#", subtag.ToLower());
								}
								else if (StringHelper.n(datatype, "datetime") && !subtag.Equals(""))
								{
									XeroDate date2 = XeroDate.E(subtag, false, true);

									// Dates are written in the ISO form "yyyy-MM-ddTHH:mm:ss" the
									// API expects.
									var modifiedAfter2 = date2.D("yyyy-MM-dd'T'HH:mm:ss");

									outIns.VN("xmlRequestPathValue#", modifiedAfter2);
								}
								else
								{
									outIns.VN("xmlRequestPathValue#", subtag);
								}
							}
						}
						else if (ArrayColumns.Contains(lineColumn.ToLower()))  // handle only one ordered list
						{
							// Write each comma-separated value to its own indexed element
							var colsplit = colpath.LastIndexOf("/");
							var leftcol = StringHelper.L(colpath, 0, colsplit);
							var rightcol = StringHelper.X(colpath, colsplit + 1);

							var listValues = StringListSplitter.K(subtag, true, ",");

							for (int i = 0; i < listValues.Length; i++)
							{
								var xpath2 = leftcol + "[" + i + "]/" + rightcol;

								outIns.VN("xmlRequestPath#", xpath2);
								outIns.VN("xmlRequestPathValue#", listValues[i]);
							}
						}
						else
						{
							outIns.VN("xmlRequestPath#", colpath);

							if (StringHelper.n(datatype, "boolean"))
							{
								outIns.VN("xmlRequestPathValue#", subtag.ToLower());
							}
							else if (StringHelper.n(datatype, "datetime") && !subtag.Equals(""))
							{
								XeroDate date = XeroDate.E(subtag, false, true);

								var modifiedAfter = date.D("yyyy-MM-dd'T'HH:mm:ss");

								outIns.VN("xmlRequestPathValue#", modifiedAfter);
							}
							else
							{
								outIns.VN("xmlRequestPathValue#", subtag);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the xmlPath based on column position
		/// </summary>
		/// <param name="colpos">the position in the columns set</param>
		/// <param name="xpath">any prefix xpath</param>
		/// <returns>the calculated xpath</returns>
		private string getColXmlPath(int colpos, string xpath)
		{
			string colpath = StringListSplitter.XI(this.Columns[colpos].aJ("other:xPath"), "");
			string colName = StringListSplitter.XI(this.Columns[colpos].aJ("columnName"), "");

			if (StringListSplitter.WR(colpath))
			{
				colpath = StringHelper.X(this.RepeatElement, xpath.Length) + "/" + colName;
			}
			else if (colpath.StartsWith("/"))
			{
				colpath = StringHelper.X(colpath, xpath.Length);
			}
			else
			{
				colpath = StringHelper.X(this.RepeatElement, xpath.Length) + "/" + colpath;
			}

			return colpath;
		}

		private void setupColumnLists()
		{
			// Must run before any request building, since the required, sub repeat and array
			// column lists are read from here on.
			foreach (NameValueSet column in this.Columns)
			{
				bool isList = StringListSplitter.Xc(column.aJ("IsList"), false);
				bool required = StringListSplitter.Xc(column.aJ("Required"), false);
				var columnName = column.aJ("ColumnName");

				if (required)
				{
					RequiredColumns.Add(columnName);
				}

				// Set the list column sets here...
				if (isList)
				{
					if (StringListSplitter.WR(column.aJ("other:xPath")) == false)
					{
						var xPath = StringListSplitter.XI(column.aJ("other:xPath"), "");

						if (xPath.StartsWith("/") == false)
						{
							xPath = this.RepeatElement + "/" + xPath;
						}

						// List columns under the sub repeat element are line item fields; all
						// other list columns are plain repeated values.
						if ((StringListSplitter.WR(xPath) == false) && (StringListSplitter.WR(SubRepeatElement) == false) && (xPath.StartsWith(SubRepeatElement)))
						{
							SubRepeatColumns.Add(columnName.ToLower());
						}
						else
						{
							this.ArrayColumns.Add(columnName.ToLower());
						}
					}
				}
			}
		}

		/// <summary>
		/// Joins the repeated values of each array column into one comma-separated value, for
		/// example "a" and "b" become "a,b"; columns with no values are left untouched.
		/// </summary>
		public void JoinArrayValues(NameValueSet row)
		{
			// Join the multiple values of each array column into a comma-separated list
			using (ItemEnumerator<string> cols = this.ArrayColumns.S())
			{
				string col;

				while (cols.MoveNext())
				{
					col = cols.get_Current();

					var list = "";

					for (var i = 0; i < row.aR(col); i++)
					{
						if (list.Length > 0)
						{
							list = list + ",";
						}

						list = list + row.VV(col, i);
					}

					if (StringListSplitter.WR(list) == false)
					{
						row.VN(col, list);
					}
				}
			}
		}
	}
}
