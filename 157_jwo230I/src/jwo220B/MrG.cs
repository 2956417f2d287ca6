/*
 * Builds column metadata rows for each table found under a requested schema by walking schema
 * element definitions into column names, types, xpaths and descriptions. Tables whose metadata has
 * both a child type and a child xpath get an optional reference column and then the child's
 * columns. Other tables use the operation whose `q` matches the table's output message and take
 * one child of "Response_Data" whose `a` is "unbounded". `Ux` sets `output`, `catalogName`,
 * `schemaName`, `tableName` and `columns` before any helper runs, since `AddColumn` reads them.
 * After each table, the key column is marked and that table's rows are written.
 */
using System;
using jwo220B;
namespace jwo220B
{
	internal class MrG : MrN, Vf
	{
		/// <summary>
		/// Element paths skipped when turning elements into columns. Only the keys are checked; the
		/// values are never read.
		/// </summary>
		private static JSY<string, string> ignoredIdPaths = new JSY<string, string>();

		/// <summary>
		/// Names excluded when choosing the reference child in the child-xpath branch of `Ux`.
		/// </summary>
		private static JSY<string, string> ignoredReferences = new JSY<string, string>();

		private JGI output;

		private string catalogName;

		private string schemaName;

		private string tableName;

		private qCC<JID> columns;

		/// <summary>
		/// Fills both ignore sets before any instance reads them.
		/// </summary>
		static MrG()
		{
			MrG.InitializeIgnoredElements();
		}

		private static void InitializeIgnoredElements()
		{
			MrG.ignoredIdPaths.A("Get_Learning_Digital_Courses_Response/Response_Data/Learning_Digital_Course/Learning_Digital_Course_Reference/ID", "");
			MrG.ignoredReferences.A("Learning_Digital_Course_Reference", "");
			MrG.ignoredIdPaths.A("Get_Learning_Programs_Response/Response_Data/Learning_Program/Learning_Program_Reference/ID", "");
			MrG.ignoredReferences.A("Learning_Program_Reference", "");
			MrG.ignoredIdPaths.A("Get_Learning_Lessons_Response/Response_Data/Learning_Lesson/Learning_Lesson_Reference/ID", "");
			MrG.ignoredReferences.A("Learning_Lesson_Reference", "");
		}

		public string Dh()
		{
			string empty = "";
			return empty;
		}

		public void Ux(JGI request)
		{
			// In this case the request gets a new `MoG` and no columns are listed.
			if (Mra.k(request))
			{
				request.aD(new MoG());
				return;
			}
			this.u(request);
			// If `tx.hB` holds for the resolved schema name, the method ends without writing
			// anything.
			this.schemaName = MrN.e(request.aM("schemaname"), this.y);
			if (tx.hB(this.schemaName))
			{
				return;
			}
			// Stored so `AddColumn` and `WriteColumns` can reach the request after `Ux` hands off
			// to them.
			this.output = request;
			this.catalogName = this.y.Kq();
			MrN.j(request, this.y, this.o, this.schemaName);
			qxN[] tables = null;
			// A `UV` is rethrown unchanged. Any other exception is wrapped in a `UV` tagged
			// "ListColumns", with the original kept as the inner exception.
			try
			{
				tables = this.y.qE(this.y.Kq(), this.schemaName, request.aM("tableName"));
			}
			catch (UV)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new UV("ListColumns", tx.LY(exception), exception);
			}
			// Stays false, so the operation branch passes false for `includeAggregates`, while the
			// child-xpath branch passes true.
			bool expandAggregates = false;
			JSY<string, MfC> elements = Mrx.k(MrN.m(this.y, this.schemaName));
			JhS<Mff> operations = Mrx.B(MrN.m(this.y, this.schemaName));
			for (int i = 0; i < tables.Length; i++)
			{
				qxN table = tables[i];
				// Overwritten for every table, and `columns` is reset, so each table's rows hold
				// only its own columns.
				this.tableName = table.j();
				this.schemaName = table.u();
				this.columns = new qCC<JID>();
				JEM basePath = new JEM();
				JEM referencePath = new JEM();
				string outputMessage = table.SE("other:tableoutputmsg");
				// A table without this value aborts the whole listing, and later tables are not
				// processed.
				if (outputMessage == null)
				{
					throw new UV("ListColumns", "Unable to find columns for table [" + this.tableName + "].");
				}
				string childType = table.SE("other:childtype");
				string childXPath = table.SE("other:childxpath");
				if (!tx.hB(childType) && !tx.hB(childXPath))
				{
					referencePath.s(0);
					string[] parts = tx.wj(childXPath, true, "/");
					string previousPart = null;
					string columnName = null;
					string referenceName = null;
					// Builds `referencePath` segment by segment and stops right after the segment
					// that follows "Response_Data". That segment, with "-" and "_" removed,
					// becomes the base column name: "Worker_Data" gives "WorkerData". With no
					// "Response_Data" segment, `columnName` stays null.
					for (int j = 0; j < parts.Length; j++)
					{
						if (referencePath.j() > 0)
						{
							referencePath.NY("/");
						}
						referencePath.NY(parts[j]);
						if (previousPart != null && previousPart.Equals("Response_Data"))
						{
							columnName = parts[j].Replace("-", "").Replace("_", "");
							break;
						}
						previousPart = parts[j];
					}
					string responseType = table.SE("other:responsetype");
					MfC response = elements.e("urn:com.workday/bsvc:" + responseType);
					// Only table names containing "_" get a reference column. `parentTable` is the
					// text before the first "_", so "Worker_Jobs" gives "Worker".
					if (this.tableName.Contains("_"))
					{
						if (response is Mfr)
						{
							Mfr responseData = (Mfr)response;
							foreach (MfC child in responseData.d)
							{
								// The break at the end of this block means only the first matching
								// child is used.
								if ((child.R.EndsWith("_Reference") || child.q.EndsWith("_DataType")) && !MrG.ignoredReferences.ContainsKey(child.R))
								{
									referencePath.NY("/").NY(child.R);
									columnName = columnName + "_" + child.R;
									referenceName = child.R;
									foreach (MfC field in ((Mfr)child.g).d)
									{
										if (field.R.Equals("ID"))
										{
											if (field.g != null)
											{
												foreach (MfC attribute in ((Mfr)field.g).C)
												{
													if (attribute.R.Equals("type"))
													{
														// The first value of the "type" attribute extends
														// the path and both names. For example,
														// `referenceName` "Worker_Reference" with value
														// "WID" becomes "Worker_Reference_WID".
														referencePath.NY("/").NY(((Mfo)attribute.g).A.v(0));
														columnName = columnName + "_" + ((Mfo)attribute.g).A.v(0);
														referenceName = referenceName + "_" + ((Mfo)attribute.g).A.v(0);
														string parentTable = this.tableName.Substring(0, this.tableName.IndexOf('_'));
														// A "References" entry in the form
														// "[schema].[parent].[reference]" is written only
														// when the child's `a` is not "unbounded".
														if (!child.a.Equals("unbounded"))
														{
															this.output.tS("References", string.Concat(new string[]
															{
																"[",
																this.schemaName,
																"].[",
																parentTable,
																"].[",
																referenceName,
																"]"
															}));
														}
														this.AddColumn(columnName, "string", referencePath.ToString(), (tx.hB(attribute.V) && attribute.g != null) ? attribute.g.V : attribute.V, null, 0);
														break;
													}
												}
											}
											else if (field.cxi.Equals("string"))
											{
												referencePath.NY("/ID");
												columnName += "_ID";
												referenceName += "_ID";
												string parentTable = this.tableName.Substring(0, this.tableName.IndexOf('_'));
												if (!child.a.Equals("unbounded"))
												{
													this.output.tS("References", string.Concat(new string[]
													{
														"[",
														this.schemaName,
														"].[",
														parentTable,
														"].[",
														referenceName,
														"]"
													}));
												}
												this.AddColumn(columnName, "string", referencePath.ToString(), field.V, null, 0);
											}
											break;
										}
									}
									break;
								}
							}
						}
					}
					basePath.NY(childXPath);
					MfC childElement = elements.e("urn:com.workday/bsvc:" + childType);
					// Child columns here always include aggregates.
					this.AddChildColumns(basePath, childElement, elements, true, null, null);
				}
				else
				{
					foreach (Mff operation in operations)
					{
						if (operation.q.Equals(outputMessage))
						{
							// An operation with other than one `S` entry ends the search at the
							// break below, and the table gets no columns.
							if (operation.S.c() == 1)
							{
								basePath.s(0);
								string elementName = operation.S.v(0).a.e("element");
								if (elementName == null)
								{
									// A missing "element" value ends the search, whereas a missing
									// element definition below moves on to the next operation.
									break;
								}
								// The "wd:" prefix is replaced with the namespace URN because the
								// keys of `elements` carry the full URN.
								elementName = elementName.Replace("wd:", "urn:com.workday/bsvc:");
								MfC responseElement = elements.e(elementName);
								if (responseElement == null)
								{
									continue;
								}
								MrN.L(basePath, responseElement.R);
								// The element is looked up again through its `cxi`, so the content
								// comes from the named type and not from the element entry.
								responseElement = elements.e("urn:com.workday/bsvc:" + responseElement.cxi);
								MfC responseContent = MrN.s(elements, responseElement);
								if (responseContent != null && responseContent is Mfr)
								{
									MrN.L(basePath, "Response_Data");
									Mfr responseData = (Mfr)responseContent;
									foreach (MfC child in responseData.d)
									{
										// Only the first repeating child becomes the row source.
										// When a mapping exists for this table's name, only
										// the mapped child is taken.
										if (child.a.Equals("unbounded") && (!MrN.cwi.ContainsKey(table.j()) || child.R.Equals(MrN.cwi.e(table.j()))))
										{
											string foreignKey = null;
											string masterColumnName = null;
											// The foreign key and master column are set only when
											// `MrN.V` has an entry for this table; otherwise both
											// stay null.
											if (MrN.V.ContainsKey(this.tableName))
											{
												foreignKey = MrN.V.e(this.tableName);
												masterColumnName = MrN.cwj.e(this.tableName);
											}
											MrN.L(basePath, child.R);
											this.AddChildColumns(basePath, child, elements, expandAggregates, foreignKey, masterColumnName);
											break;
										}
									}
								}
							}
							break;
						}
					}
				}
				// Marking runs before writing so that the IsKey value is included in the written
				// rows.
				this.MarkKeyColumn();
				this.WriteColumns();
			}
		}

		private void MarkKeyColumn()
		{
			// Table names containing "_" never get a key column.
			if (this.tableName.Contains("_"))
			{
				return;
			}
			JhG<JID> enumerator = this.columns.p();
			try
			{
				while (enumerator.MoveNext())
				{
					JID current = enumerator.get_Current();
					string columnName = current.aN("ColumnName");
					// The first column named "ID" becomes the key. Returning here skips the
					// fallback below, so at most one column is marked.
					if ("ID".Equals(columnName))
					{
						current.YD("IsKey", "true");
						return;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			// Fallback: only the first column is checked, and it becomes the key only if its name
			// ends with "_Reference_WID".
			if (this.columns.CW() > 0)
			{
				string firstColumnName = this.columns.YI(0).aN("ColumnName");
				if (!tx.hB(firstColumnName) && firstColumnName.EndsWith("_Reference_WID"))
				{
					this.columns.YI(0).YD("IsKey", "true");
				}
			}
		}

		private void WriteColumns()
		{
			JhG<JID> enumerator = this.columns.p();
			try
			{
				// Writes one output row per collected column, in the order the columns were added.
				while (enumerator.MoveNext())
				{
					JID current = enumerator.get_Current();
					this.output.Nx().aI(false);
					tx.wz(current, this.output.Nx(), false);
					this.output.NZ();
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		private void AddChildColumns(JEM path, MfC element, JSY<string, MfC> elements, bool includeAggregates, string foreignKey, string masterColumnName)
		{
			qCC<MrW> elementList = new qCC<MrW>();
			JSY<string, qCC<MrW>> elementsByName = new JSY<string, qCC<MrW>>();
			// Fresh, empty list and map are passed to `MrN.k`, and whatever it fills in is turned
			// into columns.
			MrN.k(elements, element, elementList, elementsByName, null, new JEM(), path, foreignKey, masterColumnName, true);
			this.AddColumnsFromElements(elementsByName, elementList, elements, includeAggregates);
		}

		private void AddColumnsFromElements(JSY<string, qCC<MrW>> elementsByName, qCC<MrW> elementList, JSY<string, MfC> schemaElements, bool includeAggregates)
		{
			JEM nameBuilder = new JEM();
			int ordinal = 0;
			JSY<string, bool> uniquePrefixes = new JSY<string, bool>();
			JSY<string, string> usedNames = new JSY<string, string>();
			JhG<MrW> enumerator = elementList.p();
			try
			{
				while (enumerator.MoveNext())
				{
					MrW current = enumerator.get_Current();
					// Paths listed in `ignoredIdPaths` produce no column.
					if (MrG.ignoredIdPaths.ContainsKey(current.i))
					{
						continue;
					}
					if (current.m == null)
					{
						string baseName = MrN.i(current, nameBuilder);
						qCC<MrW> sameNamed = elementsByName.e(baseName);
						// A name used by exactly one element is taken as it is; shared names go
						// through the prefixing loop below.
						if (sameNamed.CW() == 1)
						{
							current.m = baseName;
							usedNames.A(baseName, baseName);
						}
						else
						{
							JEM[] prefixes = new JEM[sameNamed.CW()];
							bool[] resolved = new bool[sameNamed.CW()];
							bool[] movedToParent = new bool[sameNamed.CW()];
							for (int i = 0; i < resolved.Length; i++)
							{
								resolved[i] = false;
								movedToParent[i] = false;
								prefixes[i] = new JEM();
							}
							qCC<MrW> ancestors = new qCC<MrW>(sameNamed.CW());
							for (int i = 0; i < sameNamed.CW(); i++)
							{
								ancestors.Add(sameNamed.YI(i));
							}
							bool done;
							do
							{
								done = true;
								uniquePrefixes.Clear();
								for (int i = 0; i < ancestors.CW(); i++)
								{
									if (!resolved[i])
									{
										done = false;
										MrW ancestor = ancestors.YI(i);
										if (prefixes[i].j() == 0)
										{
											prefixes[i].NY(ancestor.s.R);
										}
										else
										{
											prefixes[i].Yo(0, "_").Yo(0, ancestor.s.R);
										}
										string prefix = prefixes[i].ToString();
										if (uniquePrefixes.ContainsKey(prefix))
										{
											uniquePrefixes.A(prefix, false);
										}
										else
										{
											uniquePrefixes.A(prefix, true);
										}
									}
								}
								for (int i = 0; i < ancestors.CW(); i++)
								{
									if (!resolved[i])
									{
										MrW ancestor = ancestors.YI(i);
										string prefix = prefixes[i].ToString();
										// A candidate is built once its prefix is unique or its
										// ancestor has no `l`. If the candidate is taken, the walk
										// moves up: first to the element's own `l`, then along
										// `l`. An ancestor without `l` that has already moved
										// accepts the candidate even when it is taken, which ends
										// the loop for that entry.
										if (uniquePrefixes.e(prefix) || ancestor.l == null)
										{
											MrW element = sameNamed.YI(i);
											string candidate = MrN.F(ancestor.s.R, baseName);
											if (usedNames.ContainsKey(candidate) && !(ancestor.l == null && movedToParent[i]))
											{
												if (!movedToParent[i])
												{
													ancestors.n(i, element.l);
													movedToParent[i] = true;
												}
												else if (ancestor.l != null)
												{
													ancestors.n(i, ancestor.l);
												}
											}
											else
											{
												element.m = candidate;
												usedNames.A(candidate, candidate);
												resolved[i] = true;
											}
										}
										else
										{
											ancestors.n(i, ancestor.l);
										}
									}
								}
							}
							while (!done);
						}
					}
					if (current.s.R.Equals("ID") && current.s.g is Mfr)
					{
						MfC typeAttribute = ((Mfr)current.s.g).C.v(0);
						Mfo typeRestriction = (Mfo)typeAttribute.g;
						string xpath = current.i;
						string columnName = current.m;
						bool trimmed = false;
						// Trims the last two characters of both the name and the path. For
						// example, "Worker_ID" becomes "Worker_", and each type value is then
						// appended, giving "Worker_WID".
						if (columnName.Length > 2)
						{
							xpath = xpath.Substring(0, xpath.Length - 2);
							columnName = columnName.Substring(0, columnName.Length - 2);
							trimmed = true;
						}
						if (typeRestriction != null)
						{
							foreach (string typeName in typeRestriction.A)
							{
								this.AddColumn(columnName + typeName, current.s.L.Equals("xsd") ? current.s.cxi : "string", xpath + typeName, (tx.hB(current.s.V) && current.s.g != null) ? current.s.g.V : current.s.V, current.s, ordinal);
								ordinal++;
							}
						}
						else if (includeAggregates)
						{
							// With no type restriction, a trimmed name loses one more character,
							// so "Worker_" becomes "Worker".
							this.AddColumn(trimmed ? columnName.Substring(0, columnName.Length - 1) : columnName, "primitiveaggregate", xpath, (tx.hB(current.s.V) && current.s.g != null) ? current.s.g.V : current.s.V, current.s, ordinal);
							ordinal++;
						}
					}
					else
					{
						string dataType = current.s.cxi;
						// A type outside "xsd" is looked up by `cxi`. It is "primitiveaggregate"
						// if that type's `L` is "xsd", and "aggregate" otherwise.
						if (!current.s.L.Equals("xsd"))
						{
							MfC typeElement = schemaElements.e("urn:com.workday/bsvc:" + current.s.cxi);
							if (typeElement.L.Equals("xsd"))
							{
								dataType = "primitiveaggregate";
							}
							else
							{
								dataType = "aggregate";
							}
							// Aggregates are dropped when not requested, unless the name ends with
							// "_Reference".
							if (!includeAggregates && !current.s.R.EndsWith("_Reference"))
							{
								continue;
							}
						}
						// The description falls back to `g.V` when `tx.hB` holds for `V` and `g`
						// exists; the other `AddColumn` calls use the same fallback.
						this.AddColumn(current.m, dataType, current.i, (tx.hB(current.s.V) && current.s.g != null) ? current.s.g.V : current.s.V, current.s, ordinal);
						ordinal++;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		private void AddColumn(string columnName, string dataType, string xpath, string description, MfC element, int ordinal)
		{
			JID column = this.output.NE();
			column.YD("TableName", this.tableName);
			column.YD("Description", description);
			column.YD("BaseCatalogName", this.catalogName);
			column.YD("BaseSchemaName", this.schemaName);
			JSY<string, string> facets = null;
			// Size and precision values come only from an `Mfo` element's `S`; a facet is copied
			// only when `tx.hB` does not hold for it.
			if (element is Mfo)
			{
				facets = ((Mfo)element).S;
			}
			if (facets != null)
			{
				string maxLength = facets.e("maxLength");
				string totalDigits = facets.e("totalDigits");
				string fractionDigits = facets.e("fractionDigits");
				if (!tx.hB(maxLength))
				{
					column.YD("ColumnSize", maxLength);
				}
				if (!tx.hB(totalDigits))
				{
					column.YD("NumericPrecision", totalDigits);
				}
				if (!tx.hB(fractionDigits))
				{
					column.YD("NumericScale", fractionDigits);
				}
			}
			// Aggregates are stored as "string", with the aggregate kind kept in
			// "other:aggregatetype".
			if (dataType.Equals("aggregate") || dataType.Equals("primitiveaggregate"))
			{
				column.YD("DataTypeName", "string");
				column.YD("other:aggregatetype", dataType);
			}
			else
			{
				column.YD("DataTypeName", dataType);
			}
			column.YD("ColumnName", columnName);
			column.YD("other:xpath", xpath);
			this.columns.Add(column);
		}
	}
}
