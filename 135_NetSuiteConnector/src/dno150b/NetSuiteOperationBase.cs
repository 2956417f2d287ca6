/*
 * Converts table rows into SOAP record XML for NetSuite list operations, sends it through the
 * provider session in batches, and writes the outcomes to temporary tables. Initialize has to run
 * first, because it sets Session, RequestProps and ConnectionProps, which most other methods read
 * instead of taking them as parameters. For updates, GetTableModel supplies a model tree,
 * BuildRecordModel and SetModelValue fill a copy of it from comma-separated InternalColumnName
 * paths, and WriteElement serialises that copy; inserts are written directly from the column data.
 * ProcessRecords passes record strings to Execute, which retries on session timeouts using cookie
 * values from the static CookieStore. ExpandAggregates and WriteAggregate rewrite aggregate XML
 * values held on rows, and the shared Results list is cleared before each session call and read
 * after it.
 */
using System;
using System.Security;

namespace dno150b
{
	/// <summary>
	/// Each instance holds the state that Initialize sets, along with the shared Results list and a
	/// cached postfix. Only DefaultBatchSize and CookieStore are static, so only those two are seen
	/// by every instance.
	/// </summary>
	internal class NetSuiteOperationBase
	{
		/**
		 * Prepares the request properties and reads the connection settings of the session.
		 *
		 * @param session The provider session
		 */
		protected internal void Initialize(klN session)
		{
			// Session is stored first, because GetTableModel, QueryRecords, ProcessRecords and the
			// describe methods read this field instead of taking the session as a parameter.
			Session = session;
			// RequestProps comes from session.Nx() and is reused for every later request from this
			// instance: DescribeTable, AddAggregateColumns and ProcessRecords all set attributes
			// on it.
			RequestProps = session.Nx();
			kJe.RN(session.gZ(), RequestProps, false);
			kHk.U(session, RequestProps);
			// ConnectionProps is the _connection entry of the language service; version,
			// usesandbox, batchsize, useasyncservices, AggregateColumnMode and useaggregatepostfix
			// are all read from it later.
			kYg languageService = (kYg)session.NI("language.service");
			this.ConnectionProps = languageService.Nf("_connection");
			// MaxRequestRetries keeps its default of 2 unless kJe.kx returns false for
			// maximumRequestRetries; kJe.p receives the current value as its second argument.
			if (kJe.kx(this.ConnectionProps.GetAttr("maximumRequestRetries")) == false)
			{
				this.MaxRequestRetries = kJe.p(this.ConnectionProps.GetAttr("maximumRequestRetries"), this.MaxRequestRetries);
			}
			// When L() of the kva result for this version and sandbox flag is 0, the kvl method is
			// run once through RequestProps with type SearchDate. kvl is the class that
			// GetServiceMethod returns for netsuiteListSimpleTypeValues.
			if (new kva(this.ConnectionProps.GetAttr("version"), kJe.b(this.ConnectionProps.GetAttr("usesandbox"), false)).X().L() == 0)
			{
				RequestProps.SetAttr("type", "SearchDate");
				((kli)Session).QN(new kvl(), RequestProps);
			}
		}

		/**
		 * Applies the given TableSchema information when there is any.
		 *
		 * @param session The provider session
		 * @param tableName The table the schema applies to
		 * @param schemaXml Contains the TableSchema information
		 */
		public void ApplyTableSchema(klN session, string tableName, string schemaXml)
		{
			// Nothing happens when kJe.kx returns true for schemaXml; otherwise the text goes to
			// kuW.W and V is called on the result with 2 and tableName. The session argument is
			// not used.
			if (kJe.kx(schemaXml) == false)
			{
				kuW.W(schemaXml).V(2, tableName);
			}
		}

		/**
		 * Executes the service method, retrying when the session has timed out.
		 */
		protected internal void Execute(mk serviceMethod, klN session, koe requestProps, qH output)
		{
			// Every call starts at attempt 0, so each Execute gets the full MaxRequestRetries
			// budget; ProcessRecords calls it once per batch.
			ExecuteWithRetry(serviceMethod, session, requestProps, output, 0);
		}

		/// <summary>
		/// Sends one request carrying a cookie value taken from the shared CookieStore, and calls
		/// itself on a session timeout. With MaxRequestRetries at 2 the request can go out three
		/// times, at attempts 0, 1 and 2; a timeout at attempt 2 is rethrown.
		/// </summary>
		private void ExecuteWithRetry(mk serviceMethod, klN session, koe requestProps, qH output, int attempt)
		{
			// Declared before the try so that the catch and finally blocks can use it even when
			// CookieStore.S throws; it then stays empty, and an empty value rules out a retry.
			string cookies = "";

			try
			{
				// A new cookie value is taken on every attempt, so a retry after CookieStore.V is
				// handed the previous value gets a fresh call to S.
				cookies = CookieStore.S(session, requestProps);
				requestProps.SetAttr("cookies", cookies);
				((kli)session).fK(serviceMethod, requestProps, output);
			}
			catch (kle ex)
			{
				// The retry test compares the start of the kJe.TP text with case-sensitive
				// StartsWith. Any other error code, or the timeout text appearing later in the
				// message, is rethrown unchanged.
				string message = kJe.TP(ex);

				// A retry needs all three conditions: the timeout prefix, attempt below
				// MaxRequestRetries, and a cookie value for which kJe.kx returns false. The old
				// cookie is then handed to CookieStore.V before the next attempt.
				if (message.StartsWith("Error Code: SESSION_TIMED_OUT") && (attempt < this.MaxRequestRetries) && (kJe.kx(cookies) == false))
				{
					CookieStore.V(cookies);

					// The retry runs inside this catch, so this level's finally block runs only
					// after the nested attempt has returned or thrown.
					ExecuteWithRetry(serviceMethod, session, requestProps, output, attempt + 1);
				}
				else
				{
					throw ex;
				}
			}
			finally
			{
				// Runs on success, on retry and on rethrow, so each attempt hands its own cookie
				// value to CookieStore.p, including the empty string when S failed.
				CookieStore.p(cookies);
			}

			// Reached only when the request, or a nested retry, returned normally; when an
			// exception leaves this method, the cookies attribute stays on requestProps.
			requestProps.ClearAttrs("cookies");
		}

		/**
		 * Returns the record model of the given table.
		 *
		 * @param tableName The table name to return the model for.
		 * @return The record model of the table
		 */
		protected internal kWJ GetTableModel(string tableName)
		{
			// The lock below covers reading the keys and the loop over them, so the shared models are
			// not read while another caller is changing them.
			kBc models = new kva(Session, this.ConnectionProps.GetAttr("version"), kJe.b(this.ConnectionProps.GetAttr("usesandbox"), false)).X();
			// Stays null when no model matches, which leads to the table-not-defined error below.
			kWJ table = null;
			kBH keys;

			lock (kva.V)
			{
				keys = models.i();

			while (keys.NP())
			{
				string key = (string)keys.Nr();
				kWJ model = (kWJ)models.M(key);

				// Only models whose w has the c value Record qualify, and of those only kWN
				// instances. The first whose c matches tableName under kTu.y is taken, so a later
				// match is never considered.
				if (model.w != null && model.w.c.Equals("Record"))
				{
					if (model is kWN)
					{
						if (kTu.y(tableName, model.c) == true)
						{
							table = model;
							break;
						}
					}
				}
			}
			}

			if (table == null)
			{
				throw kvB.q("Core", "The {0} table is not defined.", new object[] {
								tableName
							});
			}

			kWN record = (kWN)table;
			// Only the entries of record.o are passed to ResolveBaseTypes before returning; the
			// table model's own w is left as it is.
			ResolveBaseTypes(record.o);

			return table;
		}

		/**
		 * Links the base types of the given models and of their sub properties.
		 *
		 * @param models The models to update
		 */
		private void ResolveBaseTypes(kBd models)
		{
			// Recursive. Every model is linked to its base type and then descended, so the whole
			// tree is solrolin one call.
			for (int i = 0; i < models.T(); i++)
			{
				// Each model goes through three steps: w is filled from the shared model map when
				// it has none, the chain of w links is walked to resolve each base's t and o
				// lists, and then the model's own t and o lists are resolved.
				kWJ model = (kWJ)models.W(i);

				// Take the base type from the schema when the model has none yet
				if ((model.w == null) && (kJe.kx(model.A) == false) && (new kva(Session, this.ConnectionProps.GetAttr("version"), kJe.b(this.ConnectionProps.GetAttr("usesandbox"), false)).X().ContainsKey((object)(model.b + " " + model.A))))
				{
					// The map key is b, one space, then A. ContainsKey has just checked the same
					// key, and a separate kva is built for the check and for this lookup.
					model.w = (kWJ)new kva(Session, this.ConnectionProps.GetAttr("version"), kJe.b(this.ConnectionProps.GetAttr("usesandbox"), false)).X().M(model.b + " " + model.A);
				}

				kWJ current = model;
				bool more = true;

				// Follows w from base to base and stops at the first link that is null or is not a
				// kWN, so only kWN bases have their t and o lists resolved.
				while (more == true)
				{
					if ((current.w != null) && (current.w is kWN))
					{
						kWN baseModel = (kWN)current.w;

						ResolveBaseTypes(baseModel.t);
						ResolveBaseTypes(baseModel.o);

						current = baseModel;
					}
					else
					{
						more = false;
					}
				}

				if (model is kWN)
				{
					kWN record = (kWN)model;

					ResolveBaseTypes(record.t);

					ResolveBaseTypes(record.o);
				}
			}
		}

		/**
		 * Returns the names in sorted order.
		 *
		 * @param names The names to sort
		 * @return A sorted list of the names
		 */
		private kBd SortNames(string[] names)
		{
			// Insertion sort: each name goes in front of the first entry it compares below with
			// string.CompareTo, which uses the current culture. Example: b, a, c gives [b], then a
			// goes in front to give [a, b], then c falls through to the end to give [a, b, c].
			kBd sorted = new kBd();

			foreach (string name in names)
			{
				// Insert the name at its sorted position
				bool inserted = false;

				for (int i = 0; i < sorted.T(); i++)
				{
					string current = (string)sorted.W(i);

					if (name.CompareTo(current) < 0)
					{
						sorted.k((object)name, i);
						inserted = true;

						break;
					}
				}
				// A name that is not below any entry is appended. This covers the first name and
				// names equal to the entries after them, so equal names keep their input order.
				if (inserted == false)
				{
					sorted.Add(name);
				}

			}

			return sorted;
		}

		/**
		 * Build up the record's model hierarchy using the row values and the defined table model.
		 *
		 * @param row The row values
		 * @param columns The standard columns keyed by their lower case name
		 * @param table The definitive structure of the table
		 * @return The model of the record filled with the row values
		 */
		protected internal kWJ BuildRecordModel(koe row, kBc columns, kWJ table)
		{
			// The new record is passed to table.E before any value is set; SetModelValue then
			// grows it, using table as the template for each path.
			kWJ record = new kWN();

			table.E(record);

			string[] attrs = row.ListAttrs();
			// Row attributes are handled in sorted order, so new children are added to the record
			// in that order and not in the order the row lists them.
			kBd names = SortNames(attrs);
			for (int i = 0; i < names.T(); i++)
			{
				// Row attributes with no matching key in columns are skipped, and so are matching
				// columns whose InternalColumnName is empty as judged by kJe.kx.
				if (columns.ContainsKey(names.W(i)) == true)
				{
					koe column = (koe)columns.M(names.W(i));
					string columnName = column.GetAttr("ColumnName");
					// The row value is read under kJe.kP of ColumnName, not under the attribute
					// name that matched the column.
					string attrName = kJe.kP(columnName);
					string internalName = column.GetAttr("InternalColumnName");
					if (kJe.kx(internalName) == false)
					{
						string[] parts = kTu.H(internalName, ",");
						string repeatingPath = internalName;
						string remainder = "";
						string path = "";
						bool repeating = false;
						// Grows the path one comma segment at a time and stops at the shortest
						// prefix that IsRepeatingPath reports as repeating.
						for (int j = 0; j < parts.Length; j++)
						{
							if (path.Length > 0)
							{
								path += ",";
							}

							path += parts[j];
							if (IsRepeatingPath(path, table) == true)
							{
								repeating = true;

								repeatingPath = path;

								// When the repeating prefix is the whole internal name, remainder
								// stays empty and the index goes at the very end.
								if (repeatingPath.Length < internalName.Length)
								{
									remainder = kTu.a(internalName, repeatingPath.Length);
								}

								break;
							}
						}

						if (repeating == true)
						{
							// One path is written per stored value of the attribute. Example: for
							// internal name a,b,c where a,b repeats and the attribute holds two
							// values, the paths are a,b#1 plus remainder and a,b#2 plus remainder.
							// The #n marker keeps the two occurrences apart as separate nodes
							// until StripIndexSuffixes removes it.
							for (int index = 0; (index < row.GetAttrCount(attrName)); index++)
							{
								string indexedPath = repeatingPath + "#" + (index + 1) + remainder;
								SetModelValue(record, table, kTu.H(indexedPath, ","), row.GetAttr(attrName, index), column.GetAttr("internaltype"));
							}
						}
						else
						{
							// A non-repeating column uses only value index 0; any further values
							// on the attribute are not written.
							SetModelValue(record, table, kTu.H(internalName, ","), row.GetAttr(attrName, 0), column.GetAttr("internaltype"));
						}
					}
				}

			}

			return record;
		}

		/**
		 * Stores the custom field lists on the row under the name of the custom field list.
		 *
		 * @param row The row values
		 * @param lists The custom field lists
		 * @param listColumns The columns that belong to a custom field list
		 */
		protected internal void SetCustomFieldLists(koe row, kBe<string> lists, kBd listColumns)
		{
			// Does nothing unless there is at least one list and one list column. The attribute
			// name comes from the first list column alone, and list i is written at value index i
			// of that attribute.
			if ((lists.H() > 0) && (listColumns.T() > 0))
			{
				koe column = (koe)listColumns.W(0);

				string listName = column.GetAttr("customFieldListName");
				for (int i = 0; i < lists.H(); i++)
				{
					row.SetAttr(listName, lists.S(i), i);
				}
			}
		}

		/**
		 * Builds one custom field list for every value index found on the row.
		 *
		 * @param row The row values
		 * @param columns The custom columns
		 * @param prefix The namespace prefix of the list
		 * @return The custom field lists
		 */
		protected internal kBe<string> BuildCustomFieldLists(koe row, kBd columns, string prefix)
		{
			kBe<string> lists = new kBe<string>();
			int count = 0;

			// count becomes the highest value count over all list columns. Example: one column
			// with 2 values and one with 3 give three lists, and the third list holds only the
			// column that has a third value.
			for (int i = 0; (i < columns.T()); i++)
			{
				string attrName = kJe.kP(((koe)columns.W(i)).GetAttr("columnname"));

				if (row.GetAttrCount(attrName) > count)
				{
					count = row.GetAttrCount(attrName);
				}
			}

			for (int index = 0; (index < count); index++)
			{
				// Each list is built without the customFieldList wrapper, uses a 12-space indent
				// and starts with a line break, so the caller supplies any enclosing element.
				lists.Add("\r\n" + BuildCustomFields(row, columns, prefix, index, "            ", false));
			}

			return lists;
		}

		/**
		 * Builds the custom field list of the record.
		 *
		 * @param row The row values
		 * @param columns The custom columns
		 * @param prefix The namespace prefix of the list
		 * @return The custom field list
		 */
		protected internal string BuildCustomFieldList(koe row, kBd columns, string prefix)
		{
			// A record's custom field list is built from value index 0 only, with an 8-space
			// indent and the customFieldList wrapper, so later values of a custom column are not
			// written here.
			string list = BuildCustomFields(row, columns, prefix, 0, "        ", true);

			return list;
		}

		/// <summary>
		/// Writes one platformCore:customField element for each custom column that has a value at
		/// the given index. Select and multi-select columns are collected by field name in
		/// references and written together by WriteReferenceFields at the end; all other types are
		/// written in place.
		/// </summary>
		protected internal string BuildCustomFields(koe row, kBd columns, string prefix, int index, string indent, bool wrap)
		{
			kBc references = new kBc();
			kTf output = new kTf();

			for (int i = 0; i < columns.T(); i++)
			{
				koe column = (koe)columns.W(i);

				string columnName = column.GetAttr("ColumnName");
				string attrName = kJe.kP(columnName);

				// A column with no value at this index is skipped entirely, including any
				// reference part it would add.
				if (row.GetAttrCount(attrName) > index)
				{
					string internalName = column.GetAttr("InternalColumnName");
					string dataType = column.GetAttr("SystemDataType");

					string value = row.GetAttr(attrName, index);

					// SystemDataType controls the value text, compared with kTu.y: boolean becomes
					// true or false; datetime goes through kJu.R, then R, then the
					// yyyy-MM-ddTHH:mm:ss format plus Z; date gets the yyyy-MM-dd format plus
					// T00:00:00. Datetime is tested before date.
					if (kTu.y(dataType, "boolean") == true)
					{
						value = (kJe.b(value, false) ? "true" : "false");
					}
					if (kTu.y(dataType, "datetime") == true)
					{
						string format = "yyyy-MM-dd'T'HH:mm:ss";
						kJu date;

						date = kJu.R(value).R();
						value = date.kR(format) + "Z";
					}
					else
					{
						if (kTu.y(dataType, "date") == true)
						{
							string format = "yyyy-MM-dd";
							kJu date;

							date = kJu.R(value);
							value = date.kR(format) + "T00:00:00";
						}
					}

					// The opening wrapper is written with the first column that has a value at
					// this index, before that column adds anything, so it also comes before
					// reference fields written at the end.
					if ((output.G() == 0) && (wrap == true))
					{
						output.Kl((indent + "<" + prefix) + ":customFieldList>\r\n");
					}

					string fieldType = "";
					string internalType = column.GetAttr("internaltype");

					// internaltype selects the xsi type of the field using case-sensitive Equals;
					// any type not listed, including an empty one, becomes StringCustomFieldRef.
					if (internalType.Equals("_listRecord") || internalType.Equals("_document") || internalType.Equals("_image"))
					{
						fieldType = "SelectCustomFieldRef";

						// A bare internal name gets ,name appended, so AddReferenceField stores
						// the value as the reference's name part. Example: custentity_x becomes
						// custentity_x,name, which splits into field custentity_x and part name.
						if ((internalName.IndexOf(',') == -1) && (internalName.IndexOf('.') == -1))
						{
							internalName += ",name";
						}

						// Values for which kJe.kx returns true add no reference part, so a select
						// column with no value may produce no element at all.
						if (kJe.kx(value) == false)
						{
							this.AddReferenceField(internalName, references, value, column.GetAttr("internalid"),
								fieldType);
						}
					}
					else
					{
						if (internalType.Equals("_multipleSelect"))
						{
							fieldType = "MultiSelectCustomFieldRef";

							if ((internalName.IndexOf(',') == -1) && (internalName.IndexOf('.') == -1))
							{
								internalName += ",name";
							}

							if (kJe.kx(value) == false)
							{
								this.AddReferenceField(internalName, references, value, column.GetAttr("internalid"),
									fieldType);
							}
						}
						else
						{
							if ((internalType.Equals("_datetime")) ||
								(internalType.Equals("_date")) ||
								(internalType.Equals("_timeOfDay")))
							{
								fieldType = "DateCustomFieldRef";
							}
							else
							{
								if ((internalType.Equals("_currency")) ||
									(internalType.Equals("_decimalNumber")) ||
									(internalType.Equals("_percent")))
								{
									fieldType = "DoubleCustomFieldRef";
								}
								else
								{
									if (internalType.Equals("_checkBox"))
									{
										fieldType = "BooleanCustomFieldRef";
									}
									else
									{
										if (internalType.Equals("_integerNumber"))
										{
											fieldType = "LongCustomFieldRef";
										}
										else
										{
											fieldType = "StringCustomFieldRef";
										}
									}
								}
							}

							// String fields are written even when the value is empty, while the
							// other scalar types are skipped then. The value goes through kJe.kZ
							// before it becomes element text.
							if ((fieldType.Equals("StringCustomFieldRef")) || (kJe.kx(value) == false))
							{
								output.Kl(string.Format(indent + "  <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"><platformCore:value>{2}</platformCore:value></platformCore:customField>\r\n", column.GetAttr("internalid"), fieldType, kJe.kZ(value)));
							}

						}
					}
				}

			}

			// Reference fields always follow the scalar fields inside the list, whatever the
			// column order.
			WriteReferenceFields(references, output, indent + "  ");

			// The closing wrapper is written only when something was written, which matches the
			// condition for the opening wrapper.
			if ((output.G() > 0) && (wrap == true))
			{
				output.Kl((indent + "</") + prefix + ":customFieldList>\r\n");
			}

			string result = output.ToString();

			return result;
		}

		/// <summary>
		/// Writes one customField element per collected reference, with D and O passed through
		/// SecurityElement.Escape as internalId and type. A multi-select reference writes one value
		/// element per entry of its k list; any other reference writes itself as its single value.
		/// </summary>
		private void WriteReferenceFields(kBc references, kTf output, string indent)
		{
			kBH keys = references.i();

			while (keys.NP())
			{
				kHl reference = (kHl)references.M(keys.Nr());

				output.Kl(string.Format(indent + "<platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\">\r\n", SecurityElement.Escape(reference.D), SecurityElement.Escape(reference.O)));

				if (reference.O.Equals("MultiSelectCustomFieldRef"))
				{
					for (int i = 0; (i < reference.k.H()); i++)
					{
						WriteReferenceValue(output, reference.k.S(i), indent);
					}
				}
				else
				{
					WriteReferenceValue(output, reference, indent);
				}

				output.Kl(indent + "</platformCore:customField>\r\n");
			}
		}

		/// <summary>
		/// Each of the three attributes, and the name element, is left out when its field equals
		/// the empty string. The attributes are escaped with SecurityElement.Escape and the name
		/// with kJe.kZ, so a reference with only h set gives a value element with an internalId and
		/// no content.
		/// </summary>
		private void WriteReferenceValue(kTf output, kHl reference, string indent)
		{
			string internalId = ((!reference.h.Equals("") ? ("platformCore:internalId=\"" + SecurityElement.Escape(reference.h)) + "\" " : ""));
			string externalId = ((!reference.I.Equals("") ? ("platformCore:externalId=\"" + SecurityElement.Escape(reference.I)) + "\" " : ""));
			string typeId = ((!reference.r.Equals("") ? ("platformCore:typeId=\"" + SecurityElement.Escape(reference.r)) + "\" " : ""));
			string name = ((!reference.e.Equals("") ? (("<platformCore:name>" + kJe.kZ(reference.e)) + "</platformCore:name>") : ""));

			output.Kl(string.Format(indent + "  <platformCore:value {0}{1}{2}>{3}</platformCore:value>\r\n", internalId, externalId, typeId, name));
		}

		/**
		 * Builds the record elements for the update request.
		 *
		 * @param columns The columns of the table
		 * @param table The table model
		 * @param rows The row values
		 * @param namespaceUri The namespace of the record type
		 * @param internalId The internal id used when the session provides none
		 * @return The record elements
		 */
		protected internal kBd BuildUpdateRecords(kBd columns, kWJ table, kBd rows, string namespaceUri, string internalId)
		{
			kBd records = new kBd();
			kBd models = new kBd();
			kBd customFieldLists = new kBd();
			kBd customFields = new kBd();
			kBd listColumns = new kBd();

			kBc standardColumns = new kBc();

			// Columns are split three ways by iscustom and customfieldlistname: custom list
			// columns, other custom columns, and standard columns keyed by lower-case columnname
			// for BuildRecordModel.
			for (int i = 0; (i < columns.T()); i++)
			{
				koe column = (koe)columns.W(i);

				if (kJe.b(column.GetAttr("iscustom"), false) == true)
				{
					if (kJe.kx(column.GetAttr("customfieldlistname")) == false)
					{
						listColumns.Add(column);
					}
					else
					{
						customFields.Add(column);
					}
				}
				else
				{
					standardColumns.p((column.GetAttr("columnname").ToLower()), (column));
				}
			}

			for (int i = 0; (i < rows.T()); i++)
			{
				koe row = (koe)rows.W(i);
				// The list strings are built and stored on the row before BuildRecordModel runs,
				// because that method walks every row attribute and can then pick them up when a
				// standard column has the list's name.
				kBe<string> lists = this.BuildCustomFieldLists(row, listColumns, table.r);
				this.SetCustomFieldLists(row, lists, listColumns);
				kWJ model = BuildRecordModel(row, standardColumns, table);
				// The custom field list uses the model's r as its prefix and is built before
				// StripIndexSuffixes changes the model.
				string customFieldList = BuildCustomFieldList(row, customFields, model.r);
				// Removes the #n markers added for repeating paths, so the element names that
				// WriteElement writes are plain.
				StripIndexSuffixes(model);

				models.Add(model);
				customFieldLists.Add(customFieldList);
			}

			kBc namespaces = new kBc();

			// The three platform prefixes are registered in advance with URNs built from the
			// connection's version, before any element is written.
			namespaces.p("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", this.ConnectionProps.GetAttr("version")));
			namespaces.p("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", this.ConnectionProps.GetAttr("version")));
			namespaces.p("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", this.ConnectionProps.GetAttr("version")));

			for (int i = 0; (i < models.T()); i++)
			{
				kTf body = new kTf();
				kWJ model = (kWJ)models.W(i);
				string customFieldList = (string)customFieldLists.W(i);

				// The model's own prefix and its s value are registered for each record before
				// that record's children are written.
				namespaces.p(model.r, model.s);
				string attributes = "";

				if (model is kWN)
				{
					kWN record = (kWN)model;

					for (int j = 0; (j < record.o.T()); j++)
					{
						body.Kl(WriteElement((kWJ)record.o.W(j), "        ", namespaces, true));
					}

					for (int j = 0; (j < record.t.T()); j++)
					{
						kWJ attribute = (kWJ)record.t.W(j);

						// Record-level attributes with a value go onto the record element itself
						// with a platformCore prefix; attributes for which kJe.kx returns true are
						// left out.
						if (kJe.kx(attribute.D) == false)
						{
							attributes = attributes + " platformCore:" + attribute.c + "=\"" + SecurityElement.Escape(attribute.D) + "\"";
						}
					}
				}

				// The session's internalid value, read through NA, takes priority; the internalId
				// parameter is used only when the session gives none. Both are escaped.
				string idAttr = kJe.kx((Session.NA("internalid"))) ? "" : (("internalId=\"" + SecurityElement.Escape(Session.NA("internalid"))) + "\"");
				if (idAttr.Equals("") && (kJe.kx(internalId) == false))
				{
					idAttr = "internalId=\"" + SecurityElement.Escape(internalId) + "\"";
				}
				string recordXml = "";
				// The record element declares the model's prefix with namespaceUri, and its body
				// comes before the custom field list.
				recordXml = string.Format("      <platformMsgs:record {0} xsi:type=\"{1}:{2}\" xmlns:{3}=\"{4}\"{5}>\r\n{6}{7}      </platformMsgs:record>\r\n", idAttr, model.r, table.c, model.r, namespaceUri, attributes, body.ToString(), customFieldList.ToString());

				records.Add(recordXml);
			}

			return records;
		}

		/// <summary>
		/// Writes a model node and, through recursion, its own o children followed by its base
		/// type's o children, two spaces deeper at each level.
		/// </summary>
		private string WriteElement(kWJ model, string indent, kBc namespaces, bool writeTag)
		{
			kBd addedPrefixes = new kBd();
			kTf output = new kTf();
			string prefix = model.r;

			// An empty value on a node of type double, int, boolean, long or dateTime turns the
			// tags off, so such a node writes no element of its own; only any children are
			// written.
			if ((model.f.Equals("double") || model.f.Equals("int") || model.f.Equals("boolean") || model.f.Equals("long") || model.f.Equals("dateTime")) && (model.D.Length == 0))
			{
				writeTag = false;
			}

			if (writeTag == true)
			{
				// Prefixes declared on this element are collected in addedPrefixes and passed to
				// namespaces.o after the closing tag.
				string declaration = GetNamespaceDeclaration(model, namespaces);

				if (declaration.Length > 0)
				{
					addedPrefixes.Add(prefix);
				}

				string typeAttr = "";
				// No xsi:type is written when i is empty or is xsd.
				if ((kJe.kx(model.f) == false) && (kJe.kx(model.i) == false) && (model.i.Equals("xsd") == false))
				{
					typeAttr = typeAttr + " xsi:type=\"" + model.i + ":" + model.f + "\"";
				}

				output.Kl(indent + "<" + prefix + ":" + model.c + declaration + typeAttr);

				output.Kl(WriteElementAttributes(model, namespaces, addedPrefixes));
				output.Kl(">");
			}

			// A node with a value is written as text only, and its children are not visited. With
			// cba set, which SetModelValue does for aggregate columns, the value is written
			// unchanged and followed by the indent, instead of going through kJe.kZ.
			if (model.D.Length > 0)
			{
				if (model.cba == false)
				{
					output.Kl(kJe.kZ(model.D));
				}
				else
				{
					output.Kl((model.D + indent));
				}
			}
			else
			{
				bool hasChildren = false;

				if (model is kWN)
				{
					kWN record = (kWN)model;

					for (int i = 0; (i < record.o.T()); i++)
					{
						if (i == 0)
						{
							output.Kl("\r\n");
						}

						output.Kl(WriteElement((kWJ)record.o.W(i), "  " + indent, namespaces, true));

						hasChildren = true;
					}
				}

				// Children of the base type are written after the node's own children, inside the
				// same element.
				if ((model.w != null) && (model.w is kWN))
				{
					kWN record = (kWN)model.w;

					for (int i = 0; (i < record.o.T()); i++)
					{
						if (i == 0)
						{
							output.Kl("\r\n");
						}

						output.Kl(WriteElement((kWJ)record.o.W(i), "  " + indent, namespaces, true));

						hasChildren = true;
					}
				}

				// The indent before the closing tag is needed only when children have moved the
				// text onto new lines.
				if ((writeTag == true) && (hasChildren == true))
				{
					output.Kl(indent);
				}
			}

			if (writeTag == true)
			{
				output.Kl((((("</" + prefix) + ":") + model.c) + ">\r\n"));
			}

			for (int i = 0; (i < addedPrefixes.T()); i++)
			{
				namespaces.o(addedPrefixes.W(i));
			}

			string result = output.ToString();

			return result;
		}

		/// <summary>
		/// Collects attribute text from the base chain first, so base attributes come before the
		/// node's own. Only attributes with a value are written, and a declaration is added when
		/// the attribute's prefix is not yet a key of namespaces.
		/// </summary>
		private string WriteElementAttributes(kWJ model, kBc namespaces, kBd addedPrefixes)
		{
			kTf output = new kTf();

			if (model.w != null)
			{
				output.Kl(WriteElementAttributes(model.w, namespaces, addedPrefixes));
			}

			if (model is kWN)
			{
				kWN record = (kWN)model;

				for (int i = 0; (i < record.t.T()); i++)
				{
					kWJ attribute = (kWJ)record.t.W(i);

					if (kJe.kx(attribute.D) == false)
					{
						if (namespaces.ContainsKey(attribute.r) == false)
						{
							output.Kl(GetNamespaceDeclaration(attribute, namespaces));

							addedPrefixes.Add(attribute.r);
						}

						output.Kl(((((((" " + attribute.r) + ":") + attribute.c) + "=\"") + SecurityElement.Escape(attribute.D)) + "\""));
					}

				}
			}

			string result = output.ToString();

			return result;
		}

		/// <summary>
		/// Returns an xmlns declaration only when the prefix is not yet a key of namespaces, and
		/// passes prefix and uri to namespaces.p. For a known prefix it returns an empty string,
		/// which callers use to decide whether to record the prefix in addedPrefixes.
		/// </summary>
		private string GetNamespaceDeclaration(kWJ model, kBc namespaces)
		{
			string uri = model.s;
			string prefix = model.r;
			string declaration = "";

			if (namespaces.ContainsKey(prefix) == false)
			{
				namespaces.p(prefix, uri);

				declaration = " xmlns:" + prefix + "=\"" + uri + "\"";
			}

			return declaration;
		}

		/**
		 * Remove the #xxx from the names in the model
		 *
		 * @param model The table model
		 */
		protected internal void StripIndexSuffixes(kWJ model)
		{
			// Only a # after the first character counts, so a name starting with # is left
			// unchanged. The walk covers the t list, the o list and the w chain of every node.
			if (model.c.IndexOf('#') > 0)
			{
				string name = model.c;

				model.c = kTu.S(name, 0, name.IndexOf('#'));
			}

			if (model is kWN)
			{
				kWN record = (kWN)model;

				for (int i = 0; (i < record.t.T()); i++)
				{
					StripIndexSuffixes((kWJ)record.t.W(i));
				}

				for (int i = 0; (i < record.o.T()); i++)
				{
					StripIndexSuffixes((kWJ)record.o.W(i));
				}
			}

			if (model.w != null)
			{
				StripIndexSuffixes(model.w);
			}
		}

		/**
		 * Builds the record elements for the insert request.
		 *
		 * @param columns The columns of the table
		 * @param recordType The record type
		 * @param namespaceUri The namespace of the record type
		 * @param recTypeName The name of the custom record type
		 * @param recTypeId The internal id of the custom record type
		 * @param rows The row values
		 * @return The record elements
		 */
		protected internal kBd BuildInsertRecords(kBd columns, string recordType, string namespaceUri, string recTypeName, string recTypeId, koe[] rows)
		{
			kBd records = new kBd();

			// Each row gets its own reference maps and text buffers, so nothing carries over from
			// one record to the next.
			for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
			{
				kBc references = new kBc();
				kBc customReferences = new kBc();
				kTf fields = new kTf();
				kTf customFields = new kTf();

				koe row = rows[rowIndex];

				// The row's own internalid, escaped, becomes the record's internalId attribute; it
				// is left out when kJe.kx returns true for it.
				string idAttr = kJe.kx(row.GetAttr("internalid")) ? "" : ((("internalId=\"" + SecurityElement.Escape(row.GetAttr("internalid"))) + "\""));

				for (int i = 0; (i < columns.T()); i++)
				{
					koe column = (koe)columns.W(i);
					string columnName = column.GetAttr("ColumnName");

					// A column whose value is null on the row is skipped, while an empty string is
					// still processed.
					if (row.GetAttr(kJe.kP(columnName)) != null)
					{
						string value = row.GetAttr(kJe.kP(columnName));
						string dataType = column.GetAttr("SystemDataType");
						string internalName = column.GetAttr("InternalColumnName");

						// The value conversions here are the same as in BuildCustomFields.
						if (kTu.y(dataType, "boolean") == true)
						{
							value = ((kJe.b(value, false)) ? "true" : "false");
						}

						if (kTu.y(dataType, "datetime") == true)
						{
							string format = "yyyy-MM-dd'T'HH:mm:ss";
							kJu date;

							date = kJu.R(value).R();
							value = date.kR(format) + "Z";
						}
						else
						{
							if (kTu.y(dataType, "date") == true)
							{
								string format = "yyyy-MM-dd";
								kJu date;

								date = kJu.R(value);
								value = date.kR(format) + "T00:00:00";
							}
						}

						if (kJe.b(column.GetAttr("iscustom"), false) == false)
						{
							// A standard column whose internal name has no underscore, dot or
							// comma becomes a direct platformInsert element with the value as
							// text. Every other standard column becomes a reference part in
							// references, with no internal id or field type.
							if ((internalName.IndexOf('_') == -1) &&
								(internalName.IndexOf('.') == -1) &&
								(internalName.IndexOf(',') == -1))
							{
								fields.Kl(string.Format("        <platformInsert:{0}>{1}</platformInsert:{0}>\r\n", internalName, kJe.kZ(value)));
							}
							else
							{
								// AddReferenceField needs a dot or a comma to find the part. A
								// name with only an underscore leaves the part empty and reaches
								// its error, because no field type is passed here.
								this.AddReferenceField(internalName, references, value, "", "");
							}
						}
						else
						{
							// The customFieldList opening tag is written at the first custom
							// column present on the row, even when that column then adds no field.
							if (customFields.G() == 0)
							{
								customFields.Kl("        <platformInsert:customFieldList>\r\n");
							}

							string fieldType = "";
							string internalType = column.GetAttr("internaltype");

							if (internalType.Equals("_listRecord") || internalType.Equals("_document") || internalType.Equals("_image"))
							{
								fieldType = "SelectCustomFieldRef";

								if ((internalName.IndexOf(',') == -1) && (internalName.IndexOf('.') == -1))
								{
									internalName += ",name";
								}

								if (kJe.kx(value) == false)
								{
									this.AddReferenceField(internalName, customReferences, value, column.GetAttr("internalid"),
										fieldType);
								}
							}
							else
							{
								if (internalType.Equals("_multipleSelect"))
								{
									fieldType = "MultiSelectCustomFieldRef";

									if ((internalName.IndexOf(',') == -1) && (internalName.IndexOf('.') == -1))
									{
										internalName += ",name";
									}

									if (kJe.kx(value) == false)
									{
										this.AddReferenceField(internalName, customReferences, value, column.GetAttr("internalid"),
											fieldType);
									}
								}
								else
								{
									if ((internalType.Equals("_datetime")) ||
										(internalType.Equals("_date")) ||
										(internalType.Equals("_timeOfDay")))
									{
										fieldType = "DateCustomFieldRef";
									}
									else
									{
										if ((internalType.Equals("_currency")) ||
											(internalType.Equals("_decimalNumber")) ||
											(internalType.Equals("_percent")))
										{
											fieldType = "DoubleCustomFieldRef";
										}
										else
										{
											if (internalType.Equals("_checkBox"))
											{
												fieldType = "BooleanCustomFieldRef";
											}
											else
											{
												if (internalType.Equals("_integerNumber"))
												{
													fieldType = "LongCustomFieldRef";
												}
												else
												{
													fieldType = "StringCustomFieldRef";
												}
											}
										}
									}


									// Same rule as in BuildCustomFields: string fields are written
									// even when empty, and the other types only when they have a
									// value.
									if ((fieldType.Equals("StringCustomFieldRef") == true) || (kJe.kx(value) == false))
									{
										customFields.Kl(string.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"><platformCore:value>{2}</platformCore:value></platformCore:customField>\r\n", column.GetAttr("internalid"), fieldType, kJe.kZ(value)));
									}
								}
							}
						}

					}

				}

				// Custom reference fields follow the custom scalar fields at a ten-space indent,
				// and the list is closed only when it holds some text.
				WriteReferenceFields(customReferences, customFields, "          ");

				if (customFields.G() > 0)
				{
					customFields.Kl("        </platformInsert:customFieldList>\r\n");
				}

				kBH keys;

				keys = references.i();

				// Standard reference fields are written after the direct fields, as platformInsert
				// elements named by the reference's field name. They carry a type attribute,
				// whereas WriteReferenceValue writes typeId.
				while (keys.NP())
				{
					kHl reference;

					reference = (kHl)references.M(keys.Nr());
					string internalId = (!reference.h.Equals("") ? "platformCore:internalId=\"" + SecurityElement.Escape(reference.h) + "\" " : "");
					string externalId = (!reference.I.Equals("") ? "platformCore:externalId=\"" + SecurityElement.Escape(reference.I) + "\" " : "");
					string type = (!reference.r.Equals("") ? "platformCore:type=\"" + SecurityElement.Escape(reference.r) + "\" " : "");
					string name = (!reference.e.Equals("") ? "<platformCore:name>" + kJe.kZ(reference.e) + "</platformCore:name>" : "");
					fields.Kl(string.Format("        <platformInsert:{0} {1}{2}{3}>{4}</platformInsert:{0}>\r\n", reference.A, internalId, externalId, type, name));
				}

				string recordXml = "";

				// A CustomRecord also gets a recType element carrying recTypeId and recTypeName
				// ahead of the fields; neither value is escaped here.
				if (recordType.Equals("CustomRecord") == false)
				{
					recordXml = string.Format("      <platformMsgs:record {0} xsi:type=\"platformInsert:{1}\" xmlns:platformInsert=\"{2}\">\r\n{3}{4}      </platformMsgs:record>\r\n", idAttr, recordType, namespaceUri, fields.ToString(), customFields.ToString());
				}
				else
				{
					recordXml = string.Format("      <platformMsgs:record {0} xsi:type=\"platformInsert:{1}\" xmlns:platformInsert=\"{2}\">\r\n        <platformInsert:recType internalId=\"{3}\"><platformCore:name>{4}</platformCore:name></platformInsert:recType>\r\n{5}{6}      </platformMsgs:record>\r\n", idAttr, recordType, namespaceUri, recTypeId, recTypeName, fields.ToString(), customFields.ToString());
				}

				records.Add(recordXml);
			}

			return records;
		}

		/**
		 * Stores the value of a reference field part (name, type, externalid or internalid)
		 * in the reference collected for the field.
		 *
		 * @param path The internal column path of the field
		 * @param references The references collected so far, keyed by field name
		 * @param value The value of the field part
		 * @param internalId The internal id of the custom field
		 * @param fieldType The custom field reference type
		 */
		private void AddReferenceField(string path, kBc references, string value, string internalId, string fieldType)
		{
			// The path may hold at most one dot, at most one comma, and not both; any other shape
			// throws the column information error. Example: entity.internalId and entity,name
			// pass, while entity,a,b does not.
			if ((path.IndexOf('.') > -1) && (path.IndexOf('.') != path.LastIndexOf('.')))
			{
				throw kvB.q("Core", "Error when reading information about the columns.", new object[0]);
			}

			if ((path.IndexOf(',') > -1) && (path.IndexOf(',') != path.LastIndexOf(',')))
			{
				throw kvB.q("Core", "Error when reading information about the columns.", new object[0]);
			}

			if ((path.IndexOf(',') > -1) && (path.IndexOf('.') > -1))
			{
				throw kvB.q("Core", "Error when reading information about the columns.", new object[0]);
			}

			string fieldName = path;
			string part = "";

			// The field name is the text before the dot, or before the last comma, and part is the
			// text after it. A path with neither keeps the whole path as the field name and an
			// empty part. Example: entity,name gives field entity and part name.
			if (path.IndexOf('.') > -1)
			{
				fieldName = kTu.S(path, 0, path.IndexOf('.'));
				part = kTu.a(path, (path.IndexOf('.') + 1));
			}
			else if (path.IndexOf(',') > -1)
			{
				fieldName = kTu.S(fieldName, 0, fieldName.LastIndexOf(','));
				part = kTu.a(path, (path.LastIndexOf(',') + 1));
			}

			kHl reference = null;

			// The first call for a field creates the reference and fixes its internal id and field
			// type; later calls for the same field only add parts and leave those two unchanged.
			if (references.ContainsKey(fieldName) == true)
			{
				reference = (kHl)references.M(fieldName);
			}
			else
			{
				reference = new kHl();
				reference.A = fieldName;
				reference.D = internalId;
				reference.O = fieldType;

				references.p(fieldName, reference);
			}

			// part is matched with kTu.y against name, type or typeid, externalid and internalid;
			// type and typeid set the same field.
			bool isName = kTu.y(part, "name");
			bool isType = kTu.y(part, "type") || kTu.y(part, "typeid");
			bool isExternalId = kTu.y(part, "externalid");
			bool isInternalId = kTu.y(part, "internalid");

			// For multi-select, kcB splits value using , and \r\n, and the first result row
			// supplies one value per entry. The first part to arrive sets the entry count, and
			// later parts fill only the smaller of that count and their own. Example: internalid
			// with three values makes three entries, and a later name with two values fills only
			// the first two.
			if (reference.O.Equals("MultiSelectCustomFieldRef"))
			{
				kcB parser = new kcB(value, ",", "\r\n", false);
				kBd values = parser.T();

				if (values.T() > 0)
				{
					values = (kBd)values.W(0);

					if (reference.k.H() == 0)
					{
						for (int i = 0; (i < values.T()); i++)
						{
							reference.k.Add(new kHl());
						}
					}

					int count = ((reference.k.H() < values.T()) ? reference.k.H() : values.T());
					for (int i = 0; (i < count); i++)
					{
						if (isName == true)
						{
							reference.k.S(i).e = (string)values.W(i);
						}
						else
						{
							if (isType == true)
							{
								reference.k.S(i).r = (string)values.W(i);
							}
							else
							{
								if (isExternalId == true)
								{
									reference.k.S(i).I = (string)values.W(i);
								}
								else
								{
									if (isInternalId == true)
									{
										reference.k.S(i).h = (string)values.W(i);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Outside multi-select, an unknown or empty part throws; in the multi-select
				// branch such a part sets nothing.
				if (isName == true)
				{
					reference.e = value;
				}
				else
				{
					if (isType == true)
					{
						reference.r = value;
					}
					else
					{
						if (isExternalId == true)
						{
							reference.I = value;
						}
						else
						{
							if (isInternalId == true)
							{
								reference.h = value;
							}
							else
							{
								throw kvB.q("Core", "Error when reading information about the columns.", new object[0]);
							}
						}
					}
				}
			}
		}

		/**
		 * Build up the record's model hierarchy using the column path and the defined table
		 * model.
		 *
		 * @param target The record model being built
		 * @param source The defined table model
		 * @param path The column path, including the '.' for the attributes
		 * @param value The value of the column
		 * @param internalType The internal type of the column
		 */
		protected internal void SetModelValue(kWJ target, kWJ source, string[] path, string value, string internalType)
		{
			// field ends up as the node created or reused for the last segment, and it receives
			// the value.
			kWJ field = new kWJ();
			bool isAttribute = false;

			// A path whose first segment is internalid or externalid, in any case, is looked up in
			// the attribute lists starting from that first segment.
			if ((path[0].ToLower().Equals("internalid")) || (path[0].ToLower().Equals("externalid")))
			{
				isAttribute = true;
			}

			for (int i = 0; i < path.Length; i++)
			{
				//Remove out the #xxx if it exists
				string name = path[i];
				// The #n marker is dropped only for looking up the template in source. A segment
				// without a dot keeps the marker in the created node's name, so each occurrence of
				// a repeating element becomes a separate node until StripIndexSuffixes runs.
				if (name.IndexOf('#') > 0)
				{
					name = kTu.S(name, 0, name.IndexOf('#'));
				}

				// In attribute mode the segment is searched for in the t list of source.
				if ((source is kWN) && (isAttribute == true))
				{
					bool found = false;
					kWN record = (kWN)source;

					for (int index = 0; (index < record.t.T()); index++)
					{
						kWJ attribute = (kWJ)record.t.W(index);

						if (attribute.c.Equals(name))
						{
							source = attribute;
							found = true;

							break;
						}
					}

					// A segment missing at this level is looked for in the base type. source moves
					// to record.w, target moves to its own w (created and passed to record.w.E the
					// first time), and i-- repeats the same segment there. With no kWN base, the
					// metadata error is thrown.
					if (found == false)
					{
						if (((record.w != null) && (record.w is kWN)))
						{
							source = record.w;

							if (target.w == null)
							{
								target.w = new kWN();
								record.w.E(target.w);

								target = target.w;
							}
							else
							{
								target = target.w;
							}

							i--;

							continue;
						}
						else
						{
							throw kvB.q("Core", "Error when reading the table metadata.", new object[0]);
						}
					}
				}
				else
				{
					if (source is kWN)
					{
						// For an element segment, the text after a dot is set aside here; the dot
						// is handled after the node has been created.
						if (name.IndexOf('.') > 0)
						{
							name = kTu.S(name, 0, name.IndexOf('.'));
						}

						bool found = false;
						kWN record = (kWN)source;

						for (int index = 0; (index < record.o.T()); index++)
						{
							kWJ child = (kWJ)record.o.W(index);

							if (child.c.Equals(name))
							{
								source = child;
								found = true;

								break;
							}
						}

						if (found == false)
						{
							if (((record.w != null) && (record.w is kWN)))
							{
								source = record.w;

								if (target.w == null)
								{
									target.w = new kWN();
									record.w.E(target.w);

									target = target.w;
								}
								else
								{
									target = target.w;
								}

								i--;

								continue;
							}
							else
							{
								throw new kle("500", "Error when reading the table metadata.");
							}
						}
					}
				}

				// Nodes are added under target when it is a kWN, otherwise under its w when that
				// is a kWN; when neither applies, no node is created for this segment.
				kWN parent = null;

				if (target is kWN)
				{
					parent = (kWN)target;
				}
				else
				{
					if ((target.w != null) && (target.w is kWN))
					{
						parent = (kWN)target.w;
					}
				}

				if (parent != null)
				{
					field = new kWJ();

					string fieldName = path[i];

					if (fieldName.IndexOf('.') > 0)
					{
						fieldName = kTu.S(fieldName, 0, fieldName.IndexOf('.'));

						if (path[i].IndexOf('#') > 0)
						{
							fieldName += path[i].Substring(path[i].IndexOf('#'));
						}
					}

					// An existing child with the same name is reused, so several columns that
					// share a path prefix build into one subtree.
					for (int index = 0; (index < parent.o.T()); index++)
					{
						if (fieldName.Equals(((kWJ)parent.o.W(index)).c))
						{
							field = (kWJ)parent.o.W(index);

							break;
						}
					}

					// A new node gets the same class as its source template (kWN, kvN or plain
					// kWJ) and is passed to source.E.
					if (kJe.kx(field.c) == true)
					{
						if (source is kWN)
						{
							field = new kWN();
						}
						else
						{
							if (source is kvN)
							{
								field = new kvN();
							}
							else
							{
								field = new kWJ();
							}
						}

						source.E(field);

						if (path[i].IndexOf('.') == -1)
						{
							field.c = path[i];
						}
						else
						{
							field.c = name;
						}

						// In attribute mode the node goes into the parent's t list, otherwise into
						// its o list.
						if (isAttribute == true)
						{
							parent.t.Add(field);
						}
						else
						{
							parent.o.Add(field);
						}
					}
				}

				// When the node is not a kWN but its w is, the walk continues in the base of both
				// source and node, since the parent search above only adds under a kWN.
				if (!(field is kWN) && (field.w != null) && (field.w is kWN))
				{
					source = source.w;
					target = field.w;
				}
				else
				{
					target = field;
				}

				// A segment such as entity.internalId is handled twice: first as the element
				// entity, then path[i] is cut to internalId, attribute mode is turned on and i--
				// revisits the segment. Attribute mode stays on for any later segments, and the
				// path array is changed in place.
				if (path[i].IndexOf('.') > 0)
				{
					isAttribute = true;
					path[i] = path[i].Substring((path[i].IndexOf('.') + 1));

					i--;
				}
			}

			// The conversion uses the f of the final target, which may be the base node of field,
			// while the text is stored on field.
			if (target.f.ToLower().Equals("boolean"))
			{
				value = (kJe.b(value, false) ? "true" : "false");
			}

			if (target.f.ToLower().Equals("datetime"))
			{
				string format = "yyyy-MM-dd'T'HH:mm:ss";
				kJu date;

				date = kJu.R(value).R();
				value = date.kR(format) + "Z";
			}
			else
			{
				if (target.f.ToLower().Equals("date"))
				{
					string format = "yyyy-MM-dd";
					kJu date;

					date = kJu.R(value);
					value = date.kR(format) + "T00:00:00";
				}
			}

			// Aggregate columns set cba, so WriteElement writes the value without passing it
			// through kJe.kZ.
			if (internalType.Equals("aggregate"))
			{
				field.cba = true;
			}

			field.D = value;
		}

		/**
		 * Determine if the path leads through an element that may occur more than once
		 * in the table model.
		 *
		 * @param path The comma separated column path
		 * @param model The table model
		 * @return True if a repeating element is found on the path
		 */
		protected internal bool IsRepeatingPath(string path, kWJ model)
		{
			// repeating is reset for every segment, so the result depends only on the last
			// segment. BuildRecordModel relies on this by calling with ever longer prefixes and
			// stopping at the first true result.
			string[] parts = kTu.H(path, ",");
			bool repeating = false;

			for (int i = 0; i < parts.Length; i++)
			{
				repeating = false;

				string part = parts[i];
				bool isAttribute = false;

				if (parts[i].IndexOf('.') > 0)
				{
					isAttribute = true;
				}

				if (model is kWN)
				{
					kWN record = (kWN)model;

					if (isAttribute == false)
					{
						for (int j = 0; (j < record.o.T()); j++)
						{
							kWJ child = (kWJ)record.o.W(j);

							if (child.c.Equals(part))
							{
								// An element counts as repeating when kJe.kx returns false for its
								// k and k is not 1. A segment with no matching child leaves model
								// where it was and does not count as repeating.
								if ((kJe.kx(child.k) == false) && (child.k.Equals("1") == false))
								{
									repeating = true;
								}

								// The walk continues into the child, or into the child's w when
								// the child is not a kWN but its w is.
								if (child is kWN)
								{
									model = child;
								}
								else
								{
									if ((child.w != null) && (child.w is kWN))
									{
										model = child.w;
									}
									else
									{
										model = child;
									}
								}
								break;
							}
						}
					}
					else
					{
						// For elem.attr, the element is first searched for among the children
						// unless the current model already has that name. The attribute is then
						// looked up in the resulting t list and becomes the model.
						string parentName = kTu.S(part, 0, part.IndexOf('.'));

						if (model.c.Equals(parentName) == false)
						{
							for (int j = 0; (j < record.o.T()); j++)
							{
								kWJ child = (kWJ)record.o.W(j);

								if (child.c.Equals(parentName))
								{
									model = child;

									if (model is kWN)
									{
										record = (kWN)model;
									}
									else
									{
										if ((model.w != null) && (model.w is kWN))
										{
											record = (kWN)model.w;
										}
									}

									if ((kJe.kx(child.k) == false) && (child.k.Equals("1") == false))
									{
										repeating = true;
									}
								}

							}
						}

						string attributeName = kTu.S(part, (part.IndexOf('.') + 1), part.Length);
						for (int j = 0; (j < record.t.T()); j++)
						{
							kWJ attribute = (kWJ)record.t.W(j);

							if (attribute.c.Equals(attributeName))
							{
								model = attribute;
								break;
							}
						}
					}
				}
				else
				{
					// Reaching a node that is not a kWN is accepted only on the last segment and
					// only when the names match; otherwise the path error is thrown.
					if ((model.c.Equals(part) == false) || (i != (parts.Length - 1)))
					{
						throw kvB.q("Core", "A valid path could not be determined given the table model.", new object[0]);
					}
				}
			}

			return repeating;
		}

		/**
		 * Determine if the column is a custom field list column or leads through an element
		 * that may occur more than once in the table model.
		 *
		 * @param column The column information
		 * @param model The table model
		 * @return True for a custom field list column or a repeating column
		 */
		protected internal bool IsRepeatingColumn(koe column, kWJ model)
		{
			bool repeating = false;
			bool isCustom = kJe.b(column.GetAttr("iscustom"), false);

			// Custom columns with a customfieldlistname count as repeating without their path
			// being examined.
			if ((isCustom == true) && (kJe.kx(column.GetAttr("customfieldlistname")) == false))
			{
				repeating = true;
			}

			string internalName = column.GetAttr("internalcolumnname");
			string[] parts = kTu.H(internalName, ",");

			// Unlike IsRepeatingPath, this loop stops at the first repeating element, so any
			// repeating segment on the path makes the column repeating.
			for (int i = 0; (i < parts.Length) && (repeating == false); i++)
			{
				string part = parts[i];
				bool isAttribute = false;

				if (parts[i].IndexOf('.') > 0)
				{
					isAttribute = true;
				}

				if (model is kWN)
				{
					kWN record = (kWN)model;

					if (isAttribute == false)
					{
						for (int j = 0; (j < record.o.T()) && (repeating == false); j++)
						{
							kWJ child = (kWJ)record.o.W(j);

							if (child.c.Equals(part))
							{
								if ((kJe.kx(child.k) == false) && (child.k.Equals("1") == false))
								{
									repeating = true;

									break;
								}

								if (child is kWN)
								{
									model = child;
								}
								else
								{
									if ((child.w != null) && (child.w is kWN))
									{
										model = child.w;
									}
									else
									{
										model = child;
									}
								}

								break;
							}
						}
					}
					else
					{
						part = kTu.S(part, part.IndexOf('.'), part.Length);
						for (int j = 0; (j < record.t.T()); j++)
						{
							kWJ attribute = (kWJ)record.t.W(j);

							if (attribute.c.Equals(part))
							{
								model = attribute;
								break;
							}
						}
					}
				}
				else
				{
					if ((model.c.Equals(part) == false) || (i != (parts.Length - 1)))
					{
						throw kvB.q("Core", "A valid path could not be determined given the table model.", new object[0]);
					}
				}
			}

			return repeating;
		}

		/**
		 * Expands the aggregate XML values of the rows into their columns.
		 *
		 * @param aggregates The aggregate columns mapped to their internal paths
		 * @param rows The rows to update
		 * @param table The table model
		 * @param prefix The prefix of the aggregate columns that are written out as XML
		 * @return The updated rows
		 */
		protected internal kBd ExpandAggregates(kBc aggregates, koe[] rows, kWJ table, string prefix)
		{
			kBd result = new kBd();
			kBc namespaces = new kBc();

			// The platform prefixes are registered once, and this map is shared by every
			// WriteAggregate call below.
			namespaces.p("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", this.ConnectionProps.GetAttr("version")));
			namespaces.p("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", this.ConnectionProps.GetAttr("version")));
			namespaces.p("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", this.ConnectionProps.GetAttr("version")));

			kBH keys;

			for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
			{
				koe row = rows[rowIndex];

				// A new key iterator is taken for each row.
				keys = aggregates.i();

				while (keys.NP())
				{
					// clear stays true unless a value written back lands on this key. When it
					// stays true, the key is set to null after all its values are handled, so
					// aggregate text that matched nothing is removed from the row.
					bool clear = true;

					string key = (string)keys.Nr();

					for (int valueIndex = 0; (valueIndex < row.GetAttrCount(key)); valueIndex++)
					{
						// A new reader is made for each value and set up with
						// ResolveXPathOnSet=false.
						eW reader = new eW();

						reader.Hp("ResolveXPathOnSet=false");

						try
						{
							string value = row.GetAttr(key, valueIndex);

							if (kJe.kx(value) == false)
							{
								// Keys starting with prefix, compared in lower case, are rewritten
								// in place as XML for the model found along the aggregate's path,
								// with escaping turned on.
								if (kJe.kx(prefix) == false && (key.ToLower().StartsWith(prefix.ToLower())))
								{
									reader.Hn(value);
									reader.HD("/[1]");

									string path = (string)aggregates.M(key);
									kWJ field = table;

									// The stored path is split at underscores, and each segment is
									// found under the previous one with FindField. Example: a_b_c
									// looks up a in table, then b in a, then c in b.
									while (path.IndexOf('_') > -1)
									{
										string part = kTu.S(path, 0, path.IndexOf('_'));
										field = FindField(field, part);
										path = kTu.a(path, path.IndexOf('_') + 1);
									}
									field = FindField(field, path);

									if (field != null)
									{
										string xml = WriteAggregate(field, "            ", reader, false, namespaces, true);

										row.SetAttr(key, xml, valueIndex);

										clear = false;
									}
								}
								else
								{
									// A value starting with <Row> gets a Top wrapper, so several
									// Row elements share one root.
									if (value.StartsWith("<Row>") == true)
									{
										value = "<Top>\r\n" + value + "\r\n</Top>";
									}

									reader.Hn(value);
									reader.HD("/[1]");

									string name;

									// The column base name is the root element's name after its
									// first underscore, or the whole name when it has none.
									if (reader.n().IndexOf('_') > -1)
									{
										name = reader.n().Substring(reader.n().IndexOf('_') + 1);
									}
									else
									{
										name = reader.n();
									}

									kWJ field;

									field = FindField(table, name);

									// The value is expanded into columns only when the root has
									// children, its first child is named row in any case, and a
									// matching field was found.
									if ((reader.M() > 0) && "row".Equals(reader.S(0).ToLower()) && (field != null))
									{
										// A field with exactly one child, directly or through its
										// w, is replaced by that child, so the children of each
										// row are looked up one level deeper.
										if ((field is kWN) && (((kWN)field).o.T() == 1))
										{
											field = (kWJ)((kWN)field).o.W(0);
										}
										else
										{
											if (field.w is kWN && (((kWN)field.w).o.T() == 1))
											{
												field = (kWJ)((kWN)field.w).o.W(0);
											}
										}

										// Row n of the XML becomes value index n of every column
										// it fills.
										for (int rowNumber = 0; (rowNumber < reader.M()); rowNumber++)
										{
											reader.HD("/[1]/[" + (rowNumber + 1) + "]");

											for (int child = 0; (child < reader.M()); child++)
											{
												string childName = reader.S(child);

												reader.HD("/[1]/[" + (rowNumber + 1) + "]/" + childName);


												// Leaf children become column values. Example: under
												// name items, a child line_qty writes to items_qty,
												// while a child name with no underscore after its
												// first character writes to items itself. The text
												// goes through kJe.Tl.
												if (reader.M() == 0)
												{
													string columnName = name;

													if (childName.IndexOf('_') > 0)
													{
														columnName = name + "_" + kTu.a(childName, childName.IndexOf('_') + 1);
													}

													string text = reader.T();

													row.SetAttr(columnName, kJe.Tl(text), rowNumber);

													// When the column written is the key itself,
													// compared in lower case, the key keeps its new
													// values instead of being cleared.
													if (columnName.ToLower().Equals(key))
													{
														clear = false;
													}
												}
												else
												{
													// Nested children become XML columns named
													// name_child plus the aggregate postfix. A child
													// name that already ends in the postfix has it
													// removed first, so the postfix is not doubled.
													if ((kJe.kx(GetAggregatePostfix()) == false) && (childName.EndsWith(GetAggregatePostfix()) == true))
													{
														childName = kTu.S(childName, 0, (childName.Length - GetAggregatePostfix().Length));
													}

													string xml = WriteAggregate(FindField(field, childName), "            ", reader, false, namespaces, false);
													row.SetAttr((name + "_") + childName + GetAggregatePostfix(), xml, rowNumber);

													if (((name + "_") + childName + GetAggregatePostfix()).ToLower().Equals(key))
													{
														clear = false;
													}
												}

												reader.HD("/[1]/[" + (rowNumber + 1) + "]");
											}

											reader.HD("/[1]");
										}
									}
									else
									{
										// The customfieldlistaggregate key is written back as XML
										// for the CustomFieldList field at value index 0.
										if (key.Equals("customfieldlistaggregate") == true)
										{
											field = FindField(table, "CustomFieldList");

											if (field != null)
											{
												string xml = WriteAggregate(field, "            ", reader, false, namespaces, false);

												row.SetAttr(key, xml, 0);

												clear = false;
											}
										}
									}
								}
							}
						}
						catch (Exception)
						{
							// Any exception while a value is being handled is reported as the
							// invalid aggregate XML error.
							throw kvB.q("Core", "The aggregate is not valid XML.", new object[0]);
						}

					}
					if (clear == true)
					{
						row.SetAttr(key, (string)null);
					}
				}

				// internalid is written again from its first value, using the SetAttr form without
				// an index.
				if (row.GetAttrCount("internalid") > 0)
				{
					row.SetAttr("internalid", row.GetAttr("internalid", 0));
				}

				result.Add(row);
			}

			return result;
		}

		/**
		 * Writes the element the reader points at as XML, following the given model. Reference
		 * values are written with their type, internal id, type id, script id and external id.
		 *
		 * @param model The model of the element
		 * @param indent The indentation of the element
		 * @param reader The XML reader positioned on the element
		 * @param writeTag Indicates if the element's own tag is written
		 * @param namespaces The namespaces declared so far
		 * @param escape Indicates if values are escaped
		 * @return The XML of the element
		 */
		protected internal string WriteAggregate(kWJ model, string indent, eW reader, bool writeTag, kBc namespaces, bool escape)
		{
			kTf output = new kTf();
			kBd addedPrefixes = new kBd();

			bool hasChildren = false;

			if (writeTag == true)
			{
				string typeAttr = "";

				// A type attribute on the source element, in any case, becomes xsi:type and takes
				// priority over the model's own type.
				for (int i = 0; (i < reader.R()); i++)
				{
					string attrName = reader.J(i).ToLower();

					if (attrName.Equals("type"))
					{
						typeAttr = (typeAttr + " xsi:type=\"" + SecurityElement.Escape(reader.c(i)) + "\"");
					}
				}

				if ((typeAttr.Equals("") == true) && (kJe.kx(model.f) == false) && (kJe.kx(model.i) == false) && (model.i.Equals("xsd") == false))
				{
					typeAttr = typeAttr + " xsi:type=\"" + model.i + ":" + model.f + "\"";
				}

				// The prefix is recorded in addedPrefixes when GetNamespaceDeclaration returns
				// text, and those prefixes are passed to namespaces.o at the end.
				string declaration = GetNamespaceDeclaration(model, namespaces);
				if (declaration.Length > 0)
				{
					addedPrefixes.Add(model.r);
				}

				output.Kl(indent + "<" + model.r + ":" + model.c + typeAttr);

				WriteAggregateAttributes(model, reader, output, namespaces, addedPrefixes);
			}

			// For a kWN, each child element of the source is matched by name through FindField,
			// which also searches the base chain.
			if (model is kWN)
			{
				if (writeTag == true)
				{
					output.Kl(">\r\n");
				}

				for (int i = 0; (i < reader.M()); i++)
				{
					hasChildren = true;

					// currentPath is saved so the reader can be set back after each child, because
					// the recursive call moves it.
					kWJ child = W_Find(model, reader.S(i));
					string currentPath = reader.y();

					if (child != null)
					{
						reader.HD(reader.y() + "/[" + (i + 1) + "]");

						output.Kl((WriteAggregate(child, "  " + indent, reader, true, namespaces, escape) + "\r\n"));

						reader.HD(currentPath);
					}
					else
					{
						// A child with no model is written only when it is named value. Its type,
						// internalid, typeid, scriptid and externalid attributes are mapped to xsi
						// and platformCore names; other unmatched children are not written.
						if (reader.S(i).ToLower().Equals("value"))
						{
							reader.HD(reader.y() + "/[" + (i + 1) + "]");

							string attributes = "";

							for (int j = 0; (j < reader.R()); j++)
							{
								string attrName = reader.J(j).ToLower();

								if (attrName.Equals("type"))
								{
									attributes = attributes + " xsi:type=\"" + SecurityElement.Escape(reader.c(j)) + "\"";
								}
								else if (attrName.Equals("internalid"))
								{
									attributes = attributes + " platformCore:internalId=\"" + SecurityElement.Escape(reader.c(j)) + "\"";
								}
								else if (attrName.Equals("typeid"))
								{
									attributes = attributes + " platformCore:typeId=\"" + SecurityElement.Escape(reader.c(j)) + "\"";
								}
								else if (attrName.Equals("scriptid"))
								{
									attributes = attributes + " platformCore:scriptId=\"" + SecurityElement.Escape(reader.c(j)) + "\"";
								}
								else if (attrName.Equals("externalid"))
								{
									attributes = attributes + " platformCore:externalId=\"" + SecurityElement.Escape(reader.c(j)) + "\"";
								}
							}

							// escape decides whether the text goes through kJe.kZ;
							// ExpandAggregates passes true only for keys that start with its
							// prefix.
							string text = ((escape == true) ? kJe.kZ(reader.T()) : reader.T());

							output.Kl(indent + "  <platformCore:value" + attributes + ">" + text + "</platformCore:value>\r\n");

							reader.HD(currentPath);
						}
					}

				}
			}
			else
			{
				// Leaf text gets the same boolean, datetime and date conversions as in
				// SetModelValue, chosen by the model's f in lower case.
				if (writeTag == true)
				{
					output.Kl(">");

					string text = reader.T();

					if (model.f.ToLower().Equals("boolean") == true)
					{
						text = ((kJe.b(text, false)) ? "true" : "false");
					}

					if (model.f.ToLower().Equals("datetime") == true)
					{
						string format = "yyyy-MM-dd'T'HH:mm:ss";
						kJu date;

						date = kJu.R(text).R();
						text = date.kR(format) + "Z";
					}
					else
					{
						if (model.f.ToLower().Equals("date") == true)
						{
							string format = "yyyy-MM-dd";
							kJu date;

							date = kJu.R(text);
							text = date.kR(format) + "T00:00:00";
						}
					}

					output.Kl(text);
				}
			}

			// The base type is written with writeTag false inside this element, on a new line, and
			// when it returns text it counts as content for the closing indent.
			if (model.w != null)
			{
				string baseXml = WriteAggregate(model.w, indent, reader, false, namespaces, escape);

				if (baseXml.Length > 0)
				{
					output.Kl("\r\n" + baseXml);
					hasChildren = true;
				}
			}

			if (writeTag == true)
			{
				if (hasChildren == true)
				{
					output.Kl(indent);
				}

				output.Kl("</" + model.r + ":" + model.c + ">");
			}

			for (int i = 0; (i < addedPrefixes.T()); i++)
			{
				namespaces.o(addedPrefixes.W(i));
			}

			string result = output.ToString();

			return result;
		}

		/// <summary>
		/// Forwards to FindField unchanged.
		/// </summary>
		private kWJ W_Find(kWJ model, string name)
		{
			return FindField(model, name);
		}

		/// <summary>
		/// Attributes of the source element are matched to model nodes with FindField. A matched
		/// attribute is written with the node's prefix and its escaped value, followed by a
		/// declaration when that prefix is new. The base chain is then processed the same way.
		/// </summary>
		private void WriteAggregateAttributes(kWJ model, eW reader, kTf output, kBc namespaces, kBd addedPrefixes)
		{
			if (model is kWN)
			{
				for (int i = 0; (i < reader.R()); i++)
				{
					kWJ attribute = FindField(model, reader.J(i));

					if (attribute != null)
					{
						output.Kl(" " + attribute.r + ":" + attribute.c + "=\"" + SecurityElement.Escape(reader.c(i)) + "\"");

						string declaration = GetNamespaceDeclaration(attribute, namespaces);

						if (declaration.Length > 0)
						{
							output.Kl(declaration);

							addedPrefixes.Add(attribute.r);
						}
					}
				}
			}

			if (model.w != null)
			{
				WriteAggregateAttributes(model.w, reader, output, namespaces, addedPrefixes);
			}
		}

		/**
		 * Update the response properties so that the data schema accurately represents the aggregates
		 * returned by the operation.
		 *
		 * @param aggregates The aggregate columns mapped to their internal names
		 * @param tableName The table the aggregates belong to
		 * @param output The operation output
		 * @param columnNames The names of the columns known so far
		 * @param columns The column information; the aggregate columns are added to it
		 * @param rows The rows returned by the operation
		 * @param originalRows The rows returned before this modification was done
		 */
		protected internal void AddAggregateColumns(kBc aggregates, string tableName, qH output, kBd columnNames, kBd columns, kBd rows, kBd originalRows)
		{
			string mode = this.ConnectionProps.GetAttr("AggregateColumnMode");
			// Runs unless AggregateColumnMode is ignore in any case; an empty setting also runs.
			if (kJe.kx(mode) || mode.ToLower().Equals("ignore") == false)
			{
				kBH keys = aggregates.i();

				while (keys.NP())
				{
					string key = (string)keys.Nr();

					// Only keys with no underscore after their first character, and not ending in
					// customfieldlistaggregate, are considered.
					if ((key.IndexOf('_') <= 0) && key.ToLower().EndsWith("customfieldlistaggregate") == false)
					{
						string aggregate = (string)aggregates.M(key);
						// A key is described only when some row, in rows or originalRows, lists
						// attributes matching the aggregate name followed by _*. Either list may
						// be null.
						string pattern = aggregate + "_*";
						bool found = false;

						if (rows != null)
						{
							for (int i = 0; (i < rows.T()) && (found == false); i++)
							{
								koe row = (koe)rows.W(i);

								if (row.ListAttrs(pattern).Length > 0)
								{
									found = true;
								}
							}
						}

						if (originalRows != null)
						{
							for (int i = 0; (i < originalRows.T()) && (found == false); i++)
							{
								koe row = (koe)originalRows.W(i);

								if (row.ListAttrs(pattern).Length > 0)
								{
									found = true;
								}
							}
						}

						if (found == true)
						{
							// The aggregate's columns come from describing the table named
							// tableName, an underscore and the aggregate; RequestProps keeps this
							// query:table value afterwards.
							string aggregateTable = tableName + "_" + aggregate;

							RequestProps.SetAttr("query:table", aggregateTable);
							Results.Clear();

							// An exception from the describe call or the loop is caught, and any
							// columns added before it stay in place.
							try
							{
								((kli)Session).fK(new ml(), RequestProps, output);

								for (int i = 0; (i < Results.T()); i++)
								{
									koe column = (koe)Results.W(i);

									// Columns whose name is already in columnNames are skipped, so
									// overlaps with the main table or with other aggregates are
									// not added twice.
									if (columnNames.Contains(column.GetAttr("columnname")) == false)
									{
										columns.Add(Results.W(i));
										columnNames.Add(column.GetAttr("columnname"));
									}
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
		}

		/**
		 * Collects the columns of the table and its aggregate columns.
		 *
		 * @param columns The column information of the table
		 * @param columnNames The column names
		 * @param aggregates The aggregate columns mapped to their internal names
		 * @param output The operation output
		 * @param tableName The table to describe
		 */
		protected internal void DescribeTable(kBd columns, kBd columnNames, kBc aggregates, qH output, string tableName)
		{
			// Describes tableName through the ml method on RequestProps and then reads the columns
			// from Results; clearing Results first keeps older entries out of the loop.
			RequestProps.SetAttr("query:table", tableName);
			Results.Clear();

			((kli)Session).fK(new ml(), RequestProps, output);

			for (int i = 0; (i < Results.T()); i++)
			{
				koe column = (koe)Results.W(i);

				columns.Add(Results.W(i));

				columnNames.Add(column.GetAttr("columnname"));

				// Aggregate columns are also mapped from the lower-case kJe.kP of ColumnName to
				// the kJe.kP of InternalColumnName, the form that ExpandAggregates and
				// AddAggregateColumns read.
				if (column.GetAttr("internaltype").Equals("aggregate"))
				{
					aggregates.p(kJe.kP(column.GetAttr("ColumnName")).ToLower(), kJe.kP(column.GetAttr("InternalColumnName")));
				}
			}
		}

		/**
		 * Queries the records with the given internal ids, including the repeating columns,
		 * or the values of a custom list.
		 *
		 * @return The records keyed by internal id, or the custom list values under "customList"
		 */
		protected internal kBc QueryRecords(kBd columns, kWJ table, string tableName, kBd internalIds, kBd columnNames, qH output, string aggregatePrefix, bool isCustomList)
		{
			kTf selectList = new kTf();
			kBc records = new kBc();

			// A custom list selects its fixed value columns and registers their names. Otherwise
			// internalid is selected first, and further columns are added by the rules below.
			if (isCustomList == true)
			{
				selectList.Kl("valueId, value, isInactive");

				columnNames.Add("valueid");
				columnNames.Add("value");
				columnNames.Add("isinactive");
				columnNames.Add("abbreviation");
			}
			else
			{
				selectList.Kl("[internalid]");

				for (int i = 0; i < columns.T(); i++)
				{
					koe column = (koe)columns.W(i);

					bool isHidden = kJe.b(column.GetAttr("ishidden"), false);

					// Hidden columns are left out. Repeating columns are always registered in
					// columnNames but are selected only when their name starts with
					// aggregatePrefix; non-repeating custom columns are selected but not
					// registered.
					if (!isHidden)
					{
						if (IsRepeatingColumn(column, table))
						{
							string columnName = column.GetAttr("columnname");

							columnNames.Add(kJe.kP(columnName).ToLower());

							if (columnName.ToLower().StartsWith(aggregatePrefix.ToLower()))
							{
								selectList.Kl("," + "[" + columnName + "]");
							}
						}
						else
						{
							if (kJe.b(column.GetAttr("iscustom"), false))
							{
								selectList.Kl("," + "[" + column.GetAttr("columnname") + "]");
							}
						}
					}
				}
			}

			koe list = null;
			kTf where = new kTf();

			// Each id becomes internalid='id', with single quotes doubled, and the ids are joined
			// with OR. Example: ids 1 and O'K give WHERE internalid='1' OR internalid='O''K'.
			for (int i = 0; (i < internalIds.T()); i++)
			{
				if (where.G() > 0)
				{
					where.Kl(" OR ");
				}
				else
				{
					where.Kl(" WHERE ");
				}

				where.Kl("internalid='" + Convert.ToString(internalIds.W(i)).Replace("'", "''") + "'");
			}

			// PushExactNetSuiteAggregates='true' is always appended: with AND after the id list,
			// or as the only WHERE condition when there are no ids.
			if (where.G() > 0)
			{
				where.Kl(" AND PushExactNetSuiteAggregates='true'");
			}
			else
			{
				where.Kl(" WHERE PushExactNetSuiteAggregates='true'");
			}

			koe request = Session.Nx();
			// The table name is put in brackets with any ] doubled, and a null name becomes empty.
			request.SetAttr("query", (((((("SELECT " + selectList.ToString()) + " FROM [" + (tableName ?? "").Replace("]", "]]")) + "]") + where.ToString()))));
			// A separate request object from Session.Nx() is used, so this query leaves
			// RequestProps unchanged; its connection attribute is set to empty.
			request.SetAttr("connection", "");

			koe[] rows = ((kli)Session).QN(new mT(), request);

			for (int i = 0; (i < rows.Length); i++)
			{
				koe row = rows[i];

				if (isCustomList == true)
				{
					// All custom list rows go into one object stored under the key customList,
					// each value written under its column name plus #.
					if (records.L() == 0)
					{
						list = (koe)Session.Nx();
						records.p("customList", list);
					}

					list.SetAttr("valueid#", row.GetAttr("valueid"));
					list.SetAttr("value#", row.GetAttr("value"));
					list.SetAttr("isinactive#", row.GetAttr("isinactive"));
					list.SetAttr("abbreviation#", row.GetAttr("abbreviation"));
				}
				else
				{
					// The first row for an internal id is kept whole after G(true). Later rows
					// with the same id only add the attributes listed in columnNames, under their
					// names plus #. Example: three rows with id 7 give one record, built from the
					// first row, that also receives the matching attributes of the other two.
					if (records.ContainsKey(row.GetAttr("internalid")) == true)
					{
						list = (koe)records.M(row.GetAttr("internalid"));

						string[] attrs;

						attrs = (row.ListAttrs("*"));

						for (int j = 0; j < attrs.Length; j++)
						{
							if (columnNames.Contains(attrs[j].ToLower()))
							{
								list.SetAttr(attrs[j] + "#", row.GetAttr(attrs[j]));
							}
						}
					}
					else
					{
						((kom)row).G(true);

						records.p(row.GetAttr("internalid"), row);
					}
				}
			}

			return records;
		}

		/**
		 * Reads the rows of the temporary table used by the bulk operation.
		 *
		 * @param tempTable Name of the temporary table
		 * @return The rows of the temporary table
		 */
		public koe[] LoadTempTable(string tempTable)
		{
			// A name for which kJe.kx returns true stops with a NetSuiteProviderQueryValidation
			// error before anything is read.
			if (kJe.kx(tempTable))
			{
				throw kvB.q("NetSuiteProviderQueryValidation", "The name of the temporary table used to" + " perform the bulk operation could not be determined.", new object[0]);
			}

			vs store = new vs(Session);

			koe[] rows = store.k(tempTable);

			// G(true) is called on each row read, as QueryRecords does for the rows it keeps.
			for (int i = 0; (i < rows.Length); i++)
			{
				((kom)rows[i]).G(true);
			}

			return rows;
		}

		/**
		 * Helper function that returns the WS service method based on the method type.
		 *
		 * @param methodType The method type to return the service method for
		 * @return A mk for a service operation, or null for an unknown method type
		 */
		public mk GetServiceMethod(string methodType)
		{
			// Matching uses case-sensitive string.Equals, and a null methodType throws
			// NullReferenceException at the first test. Each match returns a new instance; the
			// four Async names map to the classes that ProcessRecords switches to when
			// useasyncservices is set.
			mk method = null;

			if (methodType.Equals("netsuiteAddList"))
			{
				method = new kWB();
			}
			else
			{
				if (methodType.Equals("netsuiteAddListAsync"))
				{
					method = new kWT();
				}
				else
				{
					if (methodType.Equals("netsuiteAttach"))
					{
						method = new kWa();
					}
					else
					{
						if (methodType.Equals("netsuiteCheckAsyncStatus"))
						{
							method = new kWu();
						}
						else
						{
							if (methodType.Equals("netsuiteDeleteList"))
							{
								method = new kWf();
							}
							else
							{
								if (methodType.Equals("netsuiteDeleteListAsync"))
								{
									method = new kWd();
								}
								else
								{
									if (methodType.Equals("netsuiteDescribeNativeLists"))
									{
										method = new kWe();
									}
									else
									{
										if (methodType.Equals("netsuiteExecuteSoapRequest"))
										{
											method = new kWq();
										}
										else
										{
											if (methodType.Equals("netsuiteGetAll"))
											{
												method = new kWH();
											}
											else
											{
												if (methodType.Equals("netsuiteGetAllCustomizations"))
												{
													method = new kWW();
												}
												else
												{
													if (methodType.Equals("netsuiteGetAsyncResults"))
													{
														method = new kWv();
													}
													else
													{
														if (methodType.Equals("netsuiteGetCustomizationBasicInformation"))
														{
															method = new kWc();
														}
														else
														{
															if (methodType.Equals("netsuiteGetDataCenterUrls"))
															{
																method = new kWx();
															}
															else
															{
																if (methodType.Equals("netsuiteGetDeleted"))
																{
																	method = new kWP();
																}
																else
																{
																	if (methodType.Equals("netsuiteGetList"))
																	{
																		method = new kWZ();
																	}
																	else
																	{
																		if (methodType.Equals("netsuiteGetRoles"))
																		{
																			method = new kvR();
																		}
																		else
																		{
																			if (methodType.Equals("netsuiteGetSavedSearch"))
																			{
																				method = new kvk();
																			}
																			else
																			{
																				if (methodType.Equals("netsuiteGetServerTime"))
																				{
																					method = new kvY();
																				}
																				else
																				{
																					if (methodType.Equals("netsuiteListSimpleTypeValues"))
																					{
																						method = new kvl();
																					}
																					else
																					{
																						if (methodType.Equals("netsuiteLogin"))
																						{
																							method = new kvs();
																						}
																						else
																						{
																							if (methodType.Equals("netsuiteLogout"))
																							{
																								method = new kvo();
																							}
																							else
																							{
																								if (methodType.Equals("netsuiteSearch"))
																								{
																									method = new kvu();
																								}
																								else
																								{
																									if (methodType.Equals("netsuiteSearchMoreWithId"))
																									{
																										method = new kvJ();
																									}
																									else
																									{
																										if (methodType.Equals("netsuiteUpdateList"))
																										{
																											method = new kvf();
																										}
																										else
																										{
																											if (methodType.Equals("netsuiteUpdateListAsync"))
																											{
																												method = new kvd();
																											}
																											else
																											{
																												if (methodType.Equals("netsuiteUpsertList"))
																												{
																													method = new kve();
																												}
																												else
																												{
																													if (methodType.Equals("netsuiteUpsertListAsync"))
																													{
																														method = new kvm();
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
										}
									}
								}
							}
						}
					}
				}
			}

			return method;
		}

		/**
		 * Drive processing to handle the passing record list to the service method
		 * itself.  The list will be processed in batches of 1000 (or as defined by the
		 * batchSize property).
		 *
		 * @param tableName The target table
		 * @param serviceMethod Record manipulation's service method i.e. add, delete, update, upsert
		 * @param records List of record elements to process
		 * @param output The operation output
		 * @param isAsyncTable Indicates that the job information table is recreated
		 */
		protected internal void ProcessRecords(string tableName, mk serviceMethod, kBd records, qH output, bool isAsyncTable)
		{
			bool useAsync = false;

			// useasyncservices is read only when kJe.kx returns false for it; otherwise the
			// requests are synchronous.
			if (kJe.kx(this.ConnectionProps.GetAttr("useasyncservices")) == false)
			{
				useAsync = kJe.b(this.ConnectionProps.GetAttr("useasyncservices"), useAsync);
			}

			// Only the add, delete, update and upsert methods have async forms: kWB, kWf, kvf and
			// kve become kWT, kWd, kvd and kvm, the classes GetServiceMethod returns for the
			// matching Async names. Any other method is sent as given.
			if (useAsync == true)
			{
				if (serviceMethod is kWB)
				{
					serviceMethod = new kWT();
				}
				else
				{
					if (serviceMethod is kWf)
					{
						serviceMethod = new kWd();
					}
					else
					{
						if (serviceMethod is kvf)
						{
							serviceMethod = new kvd();
						}
						else
						{
							if (serviceMethod is kve)
							{
								serviceMethod = new kvm();
							}
						}
					}
				}
			}

			kYg languageService;

			languageService = (kYg)Session.NI("language.service");

			koe query;

			// The _query entry supplies TempSelectTable, which is passed to store.L at the end.
			query = languageService.Nf("_query");

			int batchSize = DefaultBatchSize;

			if (kJe.kx(this.ConnectionProps.GetAttr("batchsize")) == false)
			{
				// A batchsize below 1 means one batch of all records. Example: batchsize 0 with
				// 2500 records sends all 2500 in a single request.
				batchSize = kJe.kf(this.ConnectionProps.GetAttr("batchsize"));

				if (batchSize < 1)
				{
					batchSize = records.T();
				}
			}

			kBd responses = new kBd();

			int pending = 0;
			// pusherrors is set to true for every batch, and any record attributes left from
			// earlier use are cleared before the first one is added.
			RequestProps.SetAttr("pusherrors", "true");
			RequestProps.ClearAttrs("record");

			for (int i = 0; i < records.T(); i++)
			{
				RequestProps.SetAttr("record#", (string)records.W(i));

				pending++;

				// A batch is sent each time batchSize records are pending. Records are removed from
				// RequestProps after each batch. For example, 2500 records with a batch size of
				// 1000 give two batches of 1000 inside the loop and one of 500 after it.
				if (pending == batchSize)
				{
					// Results is cleared before each batch and copied into responses after it, so
					// responses holds the results of all batches in order.
					Results.Clear();
					Execute(serviceMethod, Session, RequestProps, output);

					for (int j = 0; (j < Results.T()); j++)
					{
						responses.Add(Results.W(j));
					}

					RequestProps.ClearAttrs("record");
					pending = 0;
				}
			}

			// Sends the final partial batch; when the record count is an exact multiple of
			// batchSize, pending is 0 and nothing more is sent.
			if (pending != 0)
			{
				Results.Clear();
				Execute(serviceMethod, Session, RequestProps, output);

				for (int j = 0; (j < Results.T()); j++)
				{
					responses.Add(Results.W(j));
				}
			}

			vs store = new vs(Session);

			if (useAsync == true)
			{
				// In async mode no per-record rows are written; StoreJobInfo stores the first job
				// entry instead.
				StoreJobInfo(tableName, isAsyncTable);
			}
			else
			{
				// store.L receives LastResultInfo, and store.c returns the result columns built
				// from the InternalId and ExternalId definitions. Each position is found by name,
				// and -1 marks a column that store.c did not return, which is then left out of the
				// values.
				store.L("LastResultInfo");

				HB[] idColumns;

				idColumns = new HB[2];
				idColumns[0] = new HB("InternalId", "VARCHAR", 255);
				idColumns[1] = new HB("ExternalId", "VARCHAR", 255);

				HB[] resultColumns;

				resultColumns = store.c(idColumns);

				int errorIndex = -1;
				int successIndex = -1;
				int internalIdIndex = -1;
				int externalIdIndex = -1;

				for (int i = 0; (i < resultColumns.Length); i++)
				{
					if (resultColumns[i].V().Equals("ErrorMessage"))
					{
						errorIndex = i;
					}
					else
					{
						if (resultColumns[i].V().Equals("Success"))
						{
							successIndex = i;
						}
						else
						{
							if (resultColumns[i].V().Equals("InternalId"))
							{
								internalIdIndex = i;
							}
							else
							{
								if (resultColumns[i].V().Equals("ExternalId"))
								{
									externalIdIndex = i;
								}
							}
						}
					}
				}

				// Writes one row per response: the base reference ids, the error message, and
				// Success as True when kJe.kx returns true for the message, otherwise False.
				for (int j = 0; (j < responses.T()); j++)
				{
					koe response = (koe)responses.W(j);

					string[] values = new string[resultColumns.Length];

					string errorMessage = response.GetAttr("errormessage");

					if (internalIdIndex > -1)
					{
						values[internalIdIndex] = (response.GetAttr("baseref_internalid"));
					}

					if (externalIdIndex > -1)
					{
						values[externalIdIndex] = (response.GetAttr("baseref_externalid"));
					}

					if (errorIndex > -1)
					{
						values[errorIndex] = errorMessage;
					}

					if (successIndex > -1)
					{
						values[successIndex] = ((kJe.kx(errorMessage) ? "True" : "False"));
					}

					store.T("LastResultInfo", resultColumns, values);
				}


			}

			// Runs in both modes: store.L receives the temporary select table, and Results is
			// cleared so that no batch results remain in it.
			store.L(query.GetAttr("TempSelectTable"));
			Results.Clear();
		}

		/**
		 * Return the field in a model hierarchy.
		 *
		 * @param model The node in the model to check
		 * @param name The name of the single column
		 * @return The (recursively) found column
		 */
		protected internal kWJ FindField(kWJ model, string name)
		{
			// The base chain is searched first, starting at the deepest base, then the node's
			// attributes, then its children; the first kTu.y match wins. Example: when both a base
			// and the node define Name, the base's Name is returned.
			kWJ found = null;

			if (model.w != null)
			{
				found = FindField(model.w, name);
			}

			if (found == null)
			{
				if (model is kWN)
				{
					kWN record = (kWN)model;

					for (int i = 0; (i < record.t.T()); i++)
					{
						kWJ attribute = (kWJ)record.t.W(i);

						if (kTu.y(name, attribute.c))
						{
							found = attribute;
							break;
						}
					}

					if (found == null)
					{
						for (int i = 0; (i < record.o.T()); i++)
						{
							kWJ child = (kWJ)record.o.W(i);

							if (kTu.y(name, child.c))
							{
								found = child;
								break;
							}
						}
					}
				}
			}

			return found;
		}

		/**
		 * Store the job id of the asynchronous operation in the table Info#TEMP
		 * in case the table we are writing to wants us to do a CheckAsyncStatus.
		 *
		 * @param tableName The table the job was run for
		 * @param clear Indicates that the existing job information is removed first
		 */
		protected internal void StoreJobInfo(string tableName, bool clear)
		{
			vs store = new vs(Session);

			// With clear set, store.L is called with Info#TEMP before anything else.
			if (clear == true)
			{
				store.L("Info#TEMP");
			}

			// Nothing is written when Results is empty. Otherwise the table definition goes to
			// store.E, the first response's jobid and status are stored together with tableName,
			// and Results is cleared.
			if (Results.T() > 0)
			{
				HB[] columns = new HB[3];
				columns[0] = new HB("JobId", "VARCHAR", 30);

				columns[1] = new HB("Status", "VARCHAR", 30);

				columns[2] = new HB("TableName", "VARCHAR", 255);


				store.E("Info#TEMP", columns);


				//NOTE: Write Only a single BulkJobId
				koe response = (koe)Results.W(0);

				string[] values = new string[3];
				values[0] = response.GetAttr("netsuite:jobid");

				values[1] = response.GetAttr("netsuite:status");

				values[2] = tableName;

				store.T("Info#TEMP", columns, values);


				Results.Clear();
			}
		}

		/**
		 * Get the aggregate postfix, determined once from the connection properties.
		 * @return The aggregate postfix
		 */
		protected internal string GetAggregatePostfix()
		{
			// Worked out on first use and cached in AggregatePostfix: it is Aggregate unless
			// useaggregatepostfix is given and kJe.b reads it as false, in which case it is empty.
			// Later changes to the setting are not picked up.
			if (AggregatePostfix == null)
			{
				bool usePostfix = true;

				if (kJe.kx(this.ConnectionProps.GetAttr("useaggregatepostfix")) == false)
				{
					usePostfix = kJe.b(this.ConnectionProps.GetAttr("useaggregatepostfix"), usePostfix);
				}

				if (usePostfix == true)
				{
					AggregatePostfix = "Aggregate";
				}
				else
				{
					AggregatePostfix = "";
				}
			}

			string postfix = AggregatePostfix;

			return postfix;
		}

		/// <summary>
		/// Falls back to 2013_1 when ConnectionProps is null or kJe.kx returns true for its
		/// version. A value longer than five characters with an underscore at index 4 has its
		/// underscores turned into dots before kJe.H, so 2013_1 is read as 2013.1; any other value
		/// is passed as it is, with -1 as the fallback.
		/// </summary>
		public double GetVersion()
		{
			string version = "2013_1";
			if ((this.ConnectionProps != null) && (kJe.kx(this.ConnectionProps.GetAttr("version")) == false))
			{
				version = this.ConnectionProps.GetAttr("version");
			}

			double number = -1;
			if ((version.Length > 5) && (version.IndexOf('_') == 4))
			{
				number = kJe.H(version.Replace('_', '.'), number);
			}
			else
			{
				number = kJe.H(version, number);
			}

			return number;
		}


		/// <summary>
		/// Cleared before each session call and read after it; DescribeTable, AddAggregateColumns,
		/// ProcessRecords and StoreJobInfo all share this one list.
		/// </summary>
		protected internal kBd Results = new kBd();

		protected internal klN Session = null;

		/// <summary>
		/// Created in Initialize and reused for each request; ProcessRecords and the describe
		/// methods change its attributes as they go.
		/// </summary>
		protected internal koe RequestProps = null;

		protected internal koe ConnectionProps = null;

		/// <summary>
		/// Number of further attempts after the first on a session timeout; Initialize may replace
		/// it from maximumRequestRetries.
		/// </summary>
		protected internal int MaxRequestRetries = 2;

		/// <summary>
		/// Null until GetAggregatePostfix sets it.
		/// </summary>
		protected internal string AggregatePostfix = null;
		/// <summary>
		/// Static, so changing it affects every instance; ProcessRecords uses it when batchsize is
		/// not set.
		/// </summary>
		protected internal static int DefaultBatchSize = 1000;

		/// <summary>
		/// Static and shared by all instances: ExecuteWithRetry takes cookie values from it with S,
		/// hands them back with p, and passes timed-out ones to V.
		/// </summary>
		protected internal static kWY CookieStore = new kWY();
	}
}
