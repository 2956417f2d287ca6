/*
 * Runs a Marketo SOAP MObject request and turns the reply into rows. Execute checks the
 * column-mapping inputs and then, unless a ResponseXML value is supplied, builds a request body. A
 * GetMObjects body comes from BuildWhereCriteria and a SyncMObjects body from BuildSyncXml; the
 * body is wrapped by BuildEnvelope and sent, and a reported status error goes to ThrowFault. The
 * stream position and hasMore flag are read from the reply before rows are written through a
 * ReportWriter. MapRecord works on one row at a time, flattening attribute lists into named
 * columns using ColumnNameMap and ObjectType, and adds nextpage when HasMore is set.
 */
using System;
using System.Security;

namespace MarketoConnector
{
	internal class MarketoOpsMObjects : SoapRequestBuilder, ActionBase, ISoapHandler
	{
		/// <summary>
		/// Built by BuildColumnMap in Execute from the colAPIName and colName inputs; MapRecord
		/// replaces a raw attribute name with the mapped value when that name is a key.
		/// </summary>
		protected internal ParameterMap<string, string> ColumnNameMap;

		/// <summary>
		/// Returns fixed rsb:info metadata listing the inputs and the wildcard output; only
		/// SoapRequestBuilder.NamespaceDeclaration is not a literal here.
		/// </summary>
		public String Describe()
		{
			StringAccumulator info = new StringAccumulator();
			info.fD("<rsb:info                                desc='Performs a SELECT or MERGE on Marketo MObjects.' >");
			info.fD(SoapRequestBuilder.NamespaceDeclaration);
			info.fD("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
			info.fD("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
			info.fD("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
			info.fD("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
			info.fD("<input name='ObjectType'                 desc='The type of Marketo MObject to perform the operation on.' />");
			info.fD("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
			info.fD("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
			info.fD("<input name='XMLRequestAttrName#'        desc='Collection of request attribute names, each name must have a XMLRequestAttrValue matching it.' />");
			info.fD("<input name='XMLRequestAttrValue#'       desc='Collection of request attribute values, each value must have an XMLRequestAttrName matching it.' />");
			info.fD("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
			info.fD("<output name='*'                         desc='Entities may be returned with many values.' />");
			info.fD("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		public void Execute(ExecutionContext context)
		{
			base.Context2 = context;
			// Per the Describe text, ResponseXML replaces the live request: the request block
			// below runs only when StringSplitter.uV holds for this value, and otherwise this text
			// is parsed as the reply.
			string response = StringSplitter.Y(context.Dk("ResponseXML"), "");
			// Both operation branches assign this same path, so rows are always read from the
			// successGetMObjects mObject list, whatever the operation.
			string rowPath = "/Envelope/Body/successGetMObjects/result/mObjectList/mObject";
			// Mismatched colAPIName and colName inputs are rejected before BuildColumnMap runs.
			if (context.DW("colAPIName") != context.DW("colName"))
			{
				throw new ConnectorException("MarketoOpsMObjects", "You must specify a colName for each colAPIName, and vice versa.");
			}
			ColumnNameMap = BuildColumnMap(context);
			if (StringSplitter.uV(response))
			{
				UserId = StringSplitter.Y(context.Dk("UserID"), "");
				EncryptionKey = StringSplitter.Y(context.Dk("EncryptionKey"), "");
				string operation = context.Dk("SOAPOperation");
				string endpoint = StringSplitter.Y(context.Dk("SOAPEndpoint"), "");
				ObjectType = StringSplitter.Y(context.Dk("ObjectType"), "");
				// ObjectType is checked only on the live-request path, but BuildWhereCriteria,
				// BuildSyncXml and MapRecord all depend on it.
				if (ObjectType.Length == 0)
				{
					throw new ConnectorException("MarketoOpsMObjects", "ObjectType must be specified.");
				}
				// The Operation input is separate from SOAPOperation; it is written only into the
				// <operation> element of a SyncMObjects body.
				string syncOperation = StringSplitter.Y(context.Dk("Operation"), "");
				base.SoapClient = new HttpRequestClient(context.DB());
				base.SoapClient.u(endpoint);
				base.SoapClient.I("application/xml");
				base.SoapClient.K("UTF-8");
				StringAccumulator body = new StringAccumulator();
				// offset stays empty unless a GetMObjects call supplies Offset, and its emptiness
				// later decides whether HttpRequestClient.T runs.
				string offset = "";
				if (operation.Equals("GetMObjects"))
				{
					// The strings spell out an element named ns1:params followed by the operation
					// value, for example <ns1:paramsGetMObjects>, closed after the criteria.
					body.fD("<ns1:params").fD(operation).fD(">");
					body.fD(this.BuildWhereCriteria(StringSplitter.Y(context.Dk("SOAPWhere"), "")));
					offset = StringSplitter.Y(context.Dk("Offset"), "");
					if (offset.Length > 0)
					{
						body.fD("<streamPosition>");
						body.fD(SecurityElement.Escape(offset));
						body.fD("</streamPosition>");
					}
					body.fD("</ns1:params").fD(operation).fD(">");
					rowPath = "/Envelope/Body/successGetMObjects/result/mObjectList/mObject";
				}
				else
				{
					// Operations other than GetMObjects and SyncMObjects add nothing to body, so
					// BuildEnvelope receives an empty string.
					if (operation.Equals("SyncMObjects"))
					{
						body.fD("<ns1:params").fD(operation).fD(">");
						body.fD(BuildSyncXml(ObjectType, context.DB()));
						body.fD("<operation>").fD(SecurityElement.Escape(syncOperation)).fD("</operation>");
						body.fD("</ns1:params").fD(operation).fD(">");
						rowPath = "/Envelope/Body/successGetMObjects/result/mObjectList/mObject";
					}
				}
				// HttpRequestClient.T is called only for a request without a stream position: a
				// first-page GetMObjects read or any SyncMObjects call.
				if (offset.Length == 0)
				{
					HttpRequestClient.T();
				}
				string envelope = BuildEnvelope(body.ToString());
				base.SoapClient.R(envelope);
				try
				{
					response = base.SoapClient.b();
					// The error path is built from success plus the operation name, e.g.
					// /Envelope/Body/successSyncMObjects/result/mObjStatusList/mObjStatus/error.
					// Any non-empty text found there becomes a ConnectorException.
					string error = EncryptValue(response, "/Envelope/Body/success" + operation + "/result/mObjStatusList/mObjStatus/error");
					if (error.Length > 0)
					{
						throw new ConnectorException("MarketoOpsMObjects", error);
					}
				}
				catch (ConnectorException ex)
				{
					// ThrowFault receives this action, the exception and SoapClient.F(). This also
					// covers the status error raised just above.
					ThrowFault(this, ex, base.SoapClient.F(), "MarketoOpsMObjects");
				}
			}
			// These paths are read after both branches, so a supplied ResponseXML also yields its
			// newStreamPosition and hasMore. HasMore passes false as the fallback argument to
			// StringSplitter.O.
			NextStreamPosition = EncryptValue(response, "/Envelope/Body/successGetMObjects/result/newStreamPosition");
			HasMore = StringSplitter.O(EncryptValue(response, "/Envelope/Body/successGetMObjects/result/hasMore"), false);
			// MapRecord reads ObjectType, HasMore and NextStreamPosition, so they are all set
			// before the writer receives this instance and the response with rowPath.
			ReportWriter writer = new ReportWriter(context);
			writer.n(this);
			writer.A(true);
			writer.b(false);
			writer.A(response, new JsonPathMap(), rowPath, true);
		}

		/// <summary>
		/// Builds the GetMObjects criteria XML: an escaped &lt;type&gt;, &lt;includeDetails&gt; for
		/// Program, then one &lt;mObjCriteria&gt; per value of each filter column parsed from
		/// where. Column text is written unescaped only in branches where it has matched a fixed
		/// name. Operators and values pass through SecurityElement.Escape.
		/// </summary>
		public string BuildWhereCriteria(string where)
		{
			StringAccumulator criteria = new StringAccumulator();
			criteria.fD("<type>").fD(SecurityElement.Escape(ObjectType)).fD("</type>");
			if (ObjectType.Equals("Program"))
			{
				criteria.fD("<includeDetails>true</includeDetails>");
			}
			if (where.Length > 0)
			{
				ParameterMap<string, string> operators = new ParameterMap<string, string>();
				ParameterMap<string, string> values = new ParameterMap<string, string>();
				// ParseColumnSpec fills values and operators under the same column keys, and the
				// loop below reads both maps by column.
				ParseColumnSpec(where, values, operators);
				criteria.fD("<mObjCriteriaList>");
				KeyEnumerator keys = values.Q();
				while (keys.Cx())
				{
					string column = (string)keys.CU();
					string[] valueList = StringSplitter.Ki(values.A(column), "|");
					string[] operatorList = StringSplitter.Ki(operators.A(column), "|");
					for (int index = 0; index < valueList.Length; index++)
					{
						// When operatorList is shorter than valueList, its last entry is reused:
						// values [1,2,3] with operators [EQ] give three criteria, all compared
						// with EQ.
						string op = (index < operatorList.Length) ? operatorList[index] : operatorList[operatorList.Length - 1];
						// LIKE is rejected for every object type before the column is even
						// checked.
						if (op.ToUpper().Equals("LIKE"))
						{
							throw new ConnectorException("MarketoOpsMObjects", "The LIKE operator is not supported when filtering a(n) " + ObjectType + ".");
						}
						criteria.fD("<mObjCriteria>");
						// CreatedAt and UpdatedAt are accepted for any ObjectType and written
						// under their spaced attribute names.
						if (column.Equals("CreatedAt"))
						{
							criteria.fD("<attrName>Created At</attrName>");
						}
						else
						{
							if (column.Equals("UpdatedAt"))
							{
								criteria.fD("<attrName>Updated At</attrName>");
							}
							else
							{
								if (ObjectType.Equals("Program"))
								{
									// For Program, Id and Name may carry several values; every
									// other accepted Program column is single-valued.
									if (column.Equals("Id") || column.Equals("Name"))
									{
										criteria.fD("<attrName>").fD(column).fD("</attrName>");
									}
									else
									{
										if (column.Equals("CRMId"))
										{
											// The Contains test on the criteria so far catches a
											// second criterion for the same attribute, in addition
											// to a multi-value list for this column.
											if (valueList.Length > 1 || criteria.ToString().Contains(">CRM Id<"))
											{
												throw new ConnectorException("MarketoOpsMObjects", "CRMId can only have one value specified.");
											}
											criteria.fD("<attrName>CRM Id</attrName>");
										}
										else
										{
											if (column.Equals("TagType"))
											{
												if (valueList.Length > 1 || criteria.ToString().Contains(">Tag Type<"))
												{
													throw new ConnectorException("MarketoOpsMObjects", "TagType can only have one value specified.");
												}
												criteria.fD("<attrName>Tag Type</attrName>");
											}
											else
											{
												if (column.Equals("TagValue"))
												{
													if (valueList.Length > 1 || criteria.ToString().Contains(">Tag Value<"))
													{
														throw new ConnectorException("MarketoOpsMObjects", "TagValue can only have one value specified.");
													}
													criteria.fD("<attrName>Tag Value</attrName>");
												}
												else
												{
													if (column.Equals("WorkspaceName"))
													{
														if (valueList.Length > 1 || criteria.ToString().Contains(">Workspace Name<"))
														{
															throw new ConnectorException("MarketoOpsMObjects", "WorkspaceName can only have one value specified.");
														}
														criteria.fD("<attrName>Workspace Name</attrName>");
													}
													else
													{
														if (column.Equals("WorkspaceId"))
														{
															if (valueList.Length > 1 || criteria.ToString().Contains(">Workspace Id<"))
															{
																throw new ConnectorException("MarketoOpsMObjects", "WorkspaceId can only have one value specified.");
															}
															criteria.fD("<attrName>Workspace Id</attrName>");
														}
														else
														{
															// IncludeArchive is the last Program column tried;
															// any other name fails as an invalid filter column.
															if (!column.Equals("IncludeArchive"))
															{
																throw new ConnectorException("MarketoOpsMObjects", "Invalid filter column specified: " + column);
															}
															// ToUpper makes the EQ match case-insensitive; the
															// message equates EQ with '='.
															if (!op.ToUpper().Equals("EQ"))
															{
																throw new ConnectorException("MarketoOpsMObjects", "Invalid operator. IncludeArchive must be specified using the '=' operator.");
															}
															if (valueList.Length > 1 || criteria.ToString().Contains(">Include Archive<"))
															{
																throw new ConnectorException("MarketoOpsMObjects", "IncludeArchive can only have one value specified.");
															}
															criteria.fD("<attrName>Include Archive</attrName>");
														}
													}
												}
											}
										}
									}
								}
								else
								{
									if (ObjectType.Equals("Opportunity"))
									{
										// Opportunity accepts Id, Name, Type and Stage, each at
										// most once.
										if (column.Equals("Id") || column.Equals("Name") || column.Equals("Type") || column.Equals("Stage"))
										{
											if (valueList.Length > 1 || criteria.ToString().Contains(">" + column + "<"))
											{
												throw new ConnectorException("MarketoOpsMObjects", column + " can only have one value specified.");
											}
											criteria.fD("<attrName>").fD(column).fD("</attrName>");
										}
										else
										{
											throw new ConnectorException("MarketoOpsMObjects", "Invalid filter column specified: " + column);
										}
									}
									else
									{
										// Object types other than Program, Opportunity and
										// OpportunityPersonRole accept only CreatedAt and
										// UpdatedAt, so any other column fails here.
										if (!ObjectType.Equals("OpportunityPersonRole"))
										{
											throw new ConnectorException("MarketoOpsMObjects", "Invalid filter column specified: " + column);
										}
										// OpportunityPersonRole accepts Id, Role and
										// OpportunityId, each at most once.
										if (column.Equals("Id") || column.Equals("Role") || column.Equals("OpportunityId"))
										{
											if (valueList.Length > 1 || criteria.ToString().Contains(">" + column + "<"))
											{
												throw new ConnectorException("MarketoOpsMObjects", column + " can only have one value specified.");
											}
											criteria.fD("<attrName>").fD(column).fD("</attrName>");
										}
										else
										{
											throw new ConnectorException("MarketoOpsMObjects", "Invalid filter column specified: " + column);
										}
									}
								}
							}
						}
						// Each criterion is completed with the escaped operator and the escaped
						// value at the same index.
						criteria.fD("<comparison>").fD(SecurityElement.Escape(op)).fD("</comparison>");
						criteria.fD("<attrValue>").fD(SecurityElement.Escape(valueList[index])).fD("</attrValue>");
						criteria.fD("</mObjCriteria>");
					}
					// Both maps have b applied to the finished column after its criteria are
					// written.
					operators.b(column);
					values.b(column);
				}
				criteria.fD("</mObjCriteriaList>");
			}
			else
			{
				// With no filter, Opportunity and OpportunityPersonRole still send a criteria
				// list, Id GE 0, which any record with a non-negative Id meets.
				if (ObjectType.Equals("Opportunity") || ObjectType.Equals("OpportunityPersonRole"))
				{
					criteria.fD("<mObjCriteriaList>");
					criteria.fD("<mObjCriteria>");
					criteria.fD("<attrName>Id</attrName>");
					criteria.fD("<comparison>GE</comparison>");
					criteria.fD("<attrValue>0</attrValue>");
					criteria.fD("</mObjCriteria>");
					criteria.fD("</mObjCriteriaList>");
				}
			}
			return criteria.ToString();
		}

		/// <summary>
		/// Builds the &lt;mObjectList&gt; for SyncMObjects from the XMLRequestAttrName and
		/// XMLRequestAttrValue pair at each index. Id goes to &lt;id&gt;. For Program, the four
		/// Cost names go to a Cost typeAttrib. Every other name goes to the Tag typeAttrib, and
		/// names starting with Tag are first passed through StringHelper.l(name, 3).
		/// </summary>
		public static string BuildSyncXml(string objectType, JsonResponse request)
		{
			StringAccumulator objectXml = new StringAccumulator();
			objectXml.fD("<mObjectList>");
			objectXml.fD("<mObject>");
			objectXml.fD("<type>").fD(SecurityElement.Escape(objectType)).fD("</type>");
			StringAccumulator tagXml = new StringAccumulator();
			tagXml.fD("<typeAttribList>");
			tagXml.fD("<typeAttrib>");
			tagXml.fD("<attrType>Tag</attrType>");
			tagXml.fD("<attrList>");
			StringAccumulator costXml = new StringAccumulator();
			for (int i = 0; i < request.CU("XMLRequestAttrName"); i++)
			{
				string name = request.JJ("XMLRequestAttrName", i);
				string value = request.JJ("XMLRequestAttrValue", i);
				if (name.Equals("Id"))
				{
					objectXml.fD("<id>").fD(SecurityElement.Escape(value)).fD("</id>");
				}
				else
				{
					if (objectType.Equals("Program") && (name.Equals("CostMonth") || name.Equals("CostAmount") || name.Equals("CostId") || name.Equals("CostNote")))
					{
						// The Cost typeAttrib header is written when costXml.j() is 0; its closing
						// tags are added later when costXml.j() is above 0.
						if (costXml.j() == 0)
						{
							costXml.fD("<typeAttrib>");
							costXml.fD("<attrType>Cost</attrType>");
							costXml.fD("<attrList>");
						}
						if (name.Equals("CostMonth"))
						{
							// CostMonth must be readable by DateParser.A. A parse failure is
							// rethrown with the offending value, and a readable date is rewritten
							// with the yyyy-MM pattern.
							DateParser month = null;
							try
							{
								month = DateParser.A(value);
							}
							catch (ConnectorException)
							{
								throw new ConnectorException("MarketoMObjects", "Invalid Datetime format specified for CostMonth: " + value);
							}
							value = month.Lf("yyyy-MM");
						}
						costXml.fD("<attrib>");
						costXml.fD("<name>").fD(StringHelper.l(name, 4)).fD("</name>");
						costXml.fD("<value>").fD(SecurityElement.Escape(value)).fD("</value>");
						costXml.fD("</attrib>");
					}
					else
					{
						if (name.StartsWith("Tag"))
						{
							name = StringHelper.l(name, 3);
						}
						tagXml.fD("<attrib>");
						tagXml.fD("<name>").fD(SecurityElement.Escape(name)).fD("</name>");
						tagXml.fD("<value>").fD(SecurityElement.Escape(value)).fD("</value>");
						tagXml.fD("</attrib>");
					}
				}
			}
			tagXml.fD("</attrList>");
			tagXml.fD("</typeAttrib>");
			// For Program, the Tag block is kept only when it holds an <attrib>; testing against 0
			// works because tagXml always starts with <typeAttribList>. Otherwise tagXml is
			// restarted so the list holds only the Cost block. Other object types always keep the
			// Tag block, even when its attrList is empty.
			if (objectType.Equals("Program"))
			{
				if (tagXml.ToString().IndexOf("<attrib>") > 0)
				{
					if (costXml.j() > 0)
					{
						costXml.fD("</attrList>");
						costXml.fD("</typeAttrib>");
					}
					tagXml.fD(costXml.ToString());
				}
				else
				{
					if (costXml.j() > 0)
					{
						costXml.fD("</attrList>");
						costXml.fD("</typeAttrib>");
					}
					tagXml = new StringAccumulator();
					tagXml.fD("<typeAttribList>");
					tagXml.fD(costXml.ToString());
				}
			}
			tagXml.fD("</typeAttribList>");
			objectXml.fD(tagXml.ToString());
			objectXml.fD("</mObject>");
			objectXml.fD("</mObjectList>");
			return objectXml.ToString();
		}

		/// <summary>
		/// Flattens one row from context.DJ(). Each attribute name is mapped through ColumnNameMap,
		/// stripped of spaces and lowercased, so an unmapped 'Created At' becomes 'createdat'. For
		/// Program, typeAttrib values are gathered into comma-joined tagtype, tagvalue and cost
		/// columns; for other types each typeAttrib name becomes a column directly.
		/// </summary>
		public void MapRecord(ExecutionContext context)
		{
			// After a fault, the row is only kept in FaultData: nothing is set on it and DC is not
			// called.
			if (FaultReported)
			{
				FaultData = context.DJ();
				return;
			}
			JsonResponse row = context.DJ();
			// The index is resolved with row.fr on the first row that finds it still -1, and the
			// stored value is reused for later rows.
			if (AttributeNameIndex < 0)
			{
				AttributeNameIndex = row.fr("attriblist_attrib_name");
			}
			if (AttributeValueIndex < 0)
			{
				AttributeValueIndex = row.fr("attriblist_attrib_value");
			}
			for (int i = 0; i < row.CU(AttributeNameIndex); i++)
			{
				String name = row.JJ(AttributeNameIndex, i);
				if (ColumnNameMap.ContainsKey(name))
				{
					name = ColumnNameMap.A(name);
				}
				name = name.Replace(" ", "");
				row.Jv(name.ToLower(), row.JJ(AttributeValueIndex, i));
			}
			StringAccumulator tagTypes = new StringAccumulator();
			StringAccumulator tagValues = new StringAccumulator();
			int costCount = 0;
			int idCount = 0;
			int noteCount = 0;
			StringAccumulator costMonths = new StringAccumulator();
			StringAccumulator costAmounts = new StringAccumulator();
			StringAccumulator costIds = new StringAccumulator();
			StringAccumulator costNotes = new StringAccumulator();
			if (TypeAttribNameIndex < 0)
			{
				TypeAttribNameIndex = row.fr("typeattriblist_typeattrib_attrlist_attrib_name");
			}
			if (TypeAttribValueIndex < 0)
			{
				TypeAttribValueIndex = row.fr("typeattriblist_typeattrib_attrlist_attrib_value");
			}
			for (int i = 0; i < row.CU(TypeAttribNameIndex); i++)
			{
				// Type attribute names are lowercased, so the comparisons below match whatever
				// case the reply uses.
				string attrName = row.JJ(TypeAttribNameIndex, i).ToLower();
				if (ObjectType.Equals("Program"))
				{
					if (attrName.Equals("type"))
					{
						if (tagTypes.j() > 0)
						{
							tagTypes.fD(",");
						}
						tagTypes.fD(row.JJ(TypeAttribValueIndex, i));
					}
					else
					{
						if (attrName.Equals("value"))
						{
							if (tagValues.j() > 0)
							{
								tagValues.fD(",");
							}
							tagValues.fD(row.JJ(TypeAttribValueIndex, i));
						}
						else
						{
							// Each month counts one cost entry. costCount is the reference for
							// lining up ids and notes, which the padding below allows to be absent
							// for some entries.
							if (attrName.Equals("month"))
							{
								if (costMonths.j() > 0)
								{
									costMonths.fD(",");
								}
								costMonths.fD(row.JJ(TypeAttribValueIndex, i));
								costCount++;
							}
							else
							{
								if (attrName.Equals("amount"))
								{
									if (costAmounts.j() > 0)
									{
										costAmounts.fD(",");
									}
									costAmounts.fD(row.JJ(TypeAttribValueIndex, i));
								}
								else
								{
									if (attrName.Equals("id"))
									{
										// Before an id is written, commas are added while idCount
										// is below costCount - 1, so the id lands in the slot of
										// the latest month. For example, costCount 3 with idCount
										// 1 adds one comma, then the separator comma precedes the
										// id.
										idCount = StringSplitter.Ki(costIds.ToString(), ",").Length;
										while (idCount < costCount - 1)
										{
											costIds.fD(",");
											idCount++;
										}
										if (costIds.j() > 0)
										{
											costIds.fD(",");
										}
										costIds.fD(row.JJ(TypeAttribValueIndex, i));
									}
									else
									{
										if (attrName.Equals("note"))
										{
											// Notes use the same alignment against costCount as
											// ids.
											noteCount = StringSplitter.Ki(costNotes.ToString(), ",").Length;
											while (noteCount < costCount - 1)
											{
												costNotes.fD(",");
												noteCount++;
											}
											if (costNotes.j() > 0)
											{
												costNotes.fD(",");
											}
											costNotes.fD(row.JJ(TypeAttribValueIndex, i));
										}
										else
										{
											row.Jv(attrName, row.JJ(TypeAttribValueIndex, i));
										}
									}
								}
							}
						}
					}
				}
				else
				{
					row.Jv(attrName, row.JJ(TypeAttribValueIndex, i));
				}
			}
			if (ObjectType.Equals("Program"))
			{
				// After the loop, ids and notes are padded until their counts reach costCount,
				// leaving empty slots for trailing costs without an id or note.
				idCount = StringSplitter.Ki(costIds.ToString(), ",").Length;
				while (idCount < costCount)
				{
					costIds.fD(",");
					idCount++;
				}
				noteCount = StringSplitter.Ki(costNotes.ToString(), ",").Length;
				while (noteCount < costCount)
				{
					costNotes.fD(",");
					noteCount++;
				}
				row.Jv("tagtype", tagTypes.ToString());
				row.Jv("tagvalue", tagValues.ToString());
				row.Jv("costmonth", costMonths.ToString());
				row.Jv("costamount", costAmounts.ToString());
				row.Jv("costid", costIds.ToString());
				row.Jv("costnote", costNotes.ToString());
			}
			// When the reply reported more data, each row carries the stream position from Execute
			// as nextpage.
			if (HasMore)
			{
				context.BC("nextpage", NextStreamPosition);
			}
			context.DC();
		}

		/// <summary>
		/// Execute sets ObjectType only on the live-request path, so it stays empty when
		/// ResponseXML is supplied; BuildWhereCriteria, BuildSyncXml (as an argument) and MapRecord
		/// read it.
		/// </summary>
		public string ObjectType = "";

		protected internal bool HasMore = false;

		protected internal string NextStreamPosition = "";

		/// <summary>
		/// The four index fields start at -1, meaning not yet resolved; MapRecord fills each one
		/// from the first row it sees.
		/// </summary>
		protected internal int AttributeNameIndex = -1;

		protected internal int AttributeValueIndex = -1;

		protected internal int TypeAttribNameIndex = -1;

		protected internal int TypeAttribValueIndex = -1;
	}
}
