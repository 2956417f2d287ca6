/*
 * Produces CRM query text for a parsed query held in a TW. Jg is given a piece name, and for the
 * names this class knows, GenerateQuery builds one of several outputs: a comma list of columns, an
 * order list, a Criteria XML tree in CRM 4.0 or 2011 form, or FetchXML attribute, filter and order
 * text. Other names, and empty results, go to the base Fl.Jg. Selected columns are matched to
 * metadata rows (Ayy) by ColumnName, and ConvertAttributeName rewrites their internal names.
 * Filters are walked recursively, where Sk nodes join two children with And or Or and Sn nodes
 * hold one comparison. The metadataLookup field is set by the FetchXML and join branches and read
 * later by DropCollectionFromAttributeName and ResolveLookupName, so it carries state between
 * calls on one instance.
 */
using System;
using System.Data.Odbc;
using System.Windows.Forms;

#pragma warning disable 219,168 // Variable assigned but never used
#pragma warning disable 108,114 // Member hides inherited member; missing new keyword

namespace valritec
{
	/// <summary>
	/// Extends Fl with CRM-specific pieces; only the names listed in the static fields at the end
	/// are handled here.
	/// </summary>
	internal class ASk : Fl
	{
		/// <summary>
		/// Table-name mapping copied from the query's bei, whose values ClearTableName searches to
		/// find the matching key. It stays null until a FetchXML or join branch assigns it, and
		/// while it is null DropCollectionFromAttributeName returns names unchanged; later calls on
		/// the same instance see the last value assigned.
		/// </summary>
		private Aho<string, string> metadataLookup;

		public ASk()
		{
		}

		/// <summary>
		/// Adds the three MSCRM piece names to the base list; FetchXML, the join names and
		/// AGGREGATE are still answered by GenerateQuery but are not added to this list.
		/// </summary>
		public override AhV<string> wy()
		{
			AhV<string> queryTypes = base.wy();
			queryTypes.Add(ASk.MSCRMOrderBy);
			queryTypes.Add(ASk.MSCRMSelect);
			queryTypes.Add(ASk.MSCRMQuery);
			return queryTypes;
		}

		/// <summary>
		/// A null or empty result falls back to the base, and that includes every unrecognised
		/// name, which reaches GenerateQuery's final empty return, and any branch that finds
		/// nothing to emit.
		/// </summary>
		public override string Jg(string b, TW d)
		{
			String generated = this.GenerateQuery(b, d);

			if (generated != null && generated.Length > 0)
				return generated;
			else
				return base.Jg(b, d);
		}

		/// <summary>
		/// Compares the piece name b with each known name through AUB.m, and each branch reads the
		/// select list ((Sj)d.o.v()).E and the query node d.o.q. Exceptions raised inside,
		/// including the QueryItemImplException errors built by AWp.a, are caught at the end and
		/// rethrown as an Anj built from Any.Qa(ex).
		/// </summary>
		private string GenerateQuery(string b, TW d)
		{
			AhV<Ayy> resultColumns;

			try
			{
				// d.S gives the column metadata used by the select, order-by, query and FetchXML
				// branches; the join branches look tables up in d.n instead.
				resultColumns = d.S;
				// Comma list of original column names for the selected items. A metadata row whose
				// originalname yields several pieces from Any.km with AWW.V adds one entry per
				// piece, each converted with the type piece at the same index. For example, pieces
				// x_id and y with types lookup and string give "x,y".
				if (AUB.m(b, MSCRMSelect))
				{
					string result = "";
					if (d.o != null && d.o.v() != null && ((Sj)d.o.v()).E != null)
					{
						foreach (SD item in ((Sj)d.o.v()).E)
						{
							foreach (Ayy col in resultColumns)
							{
								if (col.GetAttr("ColumnName") != null && AkF.HH(col.GetAttr("ColumnName"), item.y))
								{
									if (!Any.Rx(col.GetAttr("datasourcedatatype")))
									{
										String[] colTypes = Any.km(col.GetAttr("datasourcedatatype"), AWW.V);
										String[] colNames = Any.km(col.GetAttr("originalname"), AWW.V);

										// colTypes is read at the same index j, so originalname
										// and datasourcedatatype must yield the same number of
										// pieces; otherwise the index fails and the catch turns
										// the failure into an Anj.
										for (int j = 0; j < colNames.Length; j++)
										{
											if (result != "")
												result += ",";

											result += ConvertAttributeName(colNames[j], colTypes[j]);
										}
									}
									// Only the first metadata row whose ColumnName matches is used
									// for each selected item, even when that row adds nothing.
									break;
								}
							}
						}
					}
					return result;
				}
				else if (AUB.m(b, MSCRMOrderBy))
				{
					string result = "";
					// Same matching as the select list, but it walks the order items in d.o.q.bem
					// by their A name and adds the sort direction.
					if (d.o.q != null && d.o.q.bem != null)
					{
						foreach (SZ item in d.o.q.bem)
						{
							foreach (Ayy col in resultColumns)
							{
								if (col.GetAttr("ColumnName") != null && AkF.HH(col.GetAttr("ColumnName"), item.A))
								{
									if (!Any.Rx(col.GetAttr("datasourcedatatype")))
									{
										String[] colTypes = Any.km(col.GetAttr("datasourcedatatype"), AWW.V);
										String[] colNames = Any.km(col.GetAttr("originalname"), AWW.V);

										// ascDesc stays empty when the direction is neither
										// Descending nor Ascending. The same suffix is added to
										// every piece of a multi-part column, giving for example
										// "a desc,b desc".
										string ascDesc = "";

										if (item.c == SA.Descending)
											ascDesc = " desc";

										if (item.c == SA.Ascending)
											ascDesc = " asc";

										for (int j = 0; j < colNames.Length; j++)
										{
											if (result != "")
												result += ",";

											result += ConvertAttributeName(colNames[j], colTypes[j]) + ascDesc;
										}
									}
									break;
								}
							}
						}
					}
					return result;
				}
				else if (AUB.m(b, MSCRMQuery))
				{
					// Criteria XML is produced only when the query node is an xi that has a filter
					// bel; otherwise this branch falls through to the final empty string and Jg
					// uses the base.
					AUm queryXml = new AUm();
					if ((d.o.q is xi) && d.o.q.bel != null)
					{
						Boolean isCrm4 = false;
						Boolean uniqueName = Any.kg(d.B.n(AWg.G), true);
						// Spaces are removed so that a setting written as "CRM 4.0" is compared as
						// "CRM4.0".
						String serverVersion = Any.kP(d.B.n("CRMVersion"), "CRM2011").Replace(" ", "");
						Boolean crmService4 = Any.kg(d.B.n("crm4.0services"), false);
						// The CRM 4.0 form (quer: elements) is chosen for CRM4.0 and CRM4.0IFD,
						// for CRM2011 when crm4.0services is set, and when Any.Rx holds for the
						// version. Every other version gets the 2011 form (b: elements).
						if (Any.Rx(serverVersion) || AUB.m(serverVersion, "CRM4.0") || AUB.m(serverVersion, "CRM4.0IFD") || (AUB.m(serverVersion, "CRM2011") && crmService4))
						{
							isCrm4 = true;
						}
						// Passing isRoot as true makes the outer element a Criteria element that
						// carries the namespace declaration, and every nested level becomes a
						// filter element.
						GetQueryCriteria(d.o.q.bel, queryXml, d.O, resultColumns, ((Sj)d.o.v()).E, true, isCrm4, uniqueName);

						return queryXml.ToString();
					}
				}
				else if (AUB.m(b, FetchXML))
				{
					// Builds FetchXML body text: the attribute elements in queryXml, then the
					// order elements, then a wrapped filter, concatenated in that order at the end
					// of this branch.
					string orderByText = "";
					string xmlText = "";
					AUm queryXml = new AUm();
					AUm filterXml = new AUm();
					Boolean isDistinct = false;
					int aggregateCount = 0;
					// Each selected SQ that d.B.bai.F accepts is counted in aggregateCount and
					// switches on aggregate mode (isDistinct). A non-empty group-by list T also
					// switches it on.
					if (((Sj)d.o.v()).E != null)
					{
						foreach (SD item in ((Sj)d.o.v()).E)
						{
							if ((item is SQ) && d.B.bai.F((SQ)item))
							{
								isDistinct = true;
								aggregateCount++;
							}
						}
					}
					if (d.o.q.T != null && d.o.q.T.j() > 0)
					{
						isDistinct = true;
					}

					Boolean isCrm4 = false;
					// Here the version is compared without case after removing spaces, and only
					// CRM4.0 and CRM4.0IFD count as CRM 4.0; crm4.0services is not read in this
					// branch.
					String serverVersion = Any.kP(d.B.n("CRMVersion"), "CRM2011");
					if (serverVersion.ToLower().Replace(" ", "").Equals("CRM4.0".ToLower()) || serverVersion.ToLower().Replace(" ", "").Equals("CRM4.0IFD".ToLower()))
					{
						isCrm4 = true;
					}
					// For CRM 4.0, a grouped query is rejected, and so is a query with more than
					// one aggregate. For example, two aggregates in the select list give
					// aggregateCount 2 and throw.
					if (isCrm4 && isDistinct)
					{
						if (d.o.q.T != null && d.o.q.T.j() > 0)
						{
							throw AWp.a("QueryItemImplException", "GROUP BY in the query is not supported by CRM 4.0.");
						}
						if (aggregateCount > 1)
						{
							throw AWp.a("QueryItemImplException", "CRM 4.0 does not support more than one aggregate function.");
						}
					}
					if (((Sj)d.o.v()).E != null)
					{
						// stopFlag is a one-element array so that ValidateResultColumns, and its
						// recursive calls, can report that <all-attributes/> was written; the loop
						// then stops processing select items.
						Boolean[] stopFlag = new Boolean[1];
						// Set before ValidateResultColumns runs, because that method normalises
						// names through DropCollectionFromAttributeName, which reads this field.
						metadataLookup = d.o.v().bei;
						foreach (SD item in ((Sj)d.o.v()).E)
						{
							ValidateResultColumns(item, d, queryXml, resultColumns, isCrm4, isDistinct, stopFlag);
							if (stopFlag[0])
							{
								break;
							}
						}
					}

					Boolean uniqueName = Any.kg(d.B.n(AWg.G), true);
					if (d.o != null && d.o.v() != null && d.o.v().bel != null)
					{
						metadataLookup = d.o.v().bei;
						// The FROM table name bej is mapped through metadataLookup, and the raw
						// name is used when Any.Rx holds for the mapped one. GetFetchXmlFilter
						// compares condition prefixes with this name and drops conditions for
						// other tables.
						String entityName = metadataLookup.t(d.o.q.bej);
						if (Any.Rx(entityName))
						{
							entityName = d.o.q.bej;
						}

						GetFetchXmlFilter(d.o.v().bel, filterXml, d.O, resultColumns, ((Sj)d.o.v()).E, "    ", uniqueName, entityName);
						// The filter wrapper is written only when filterXml.I() is positive after
						// GetFetchXmlFilter, so an empty filter adds no text.
						if (filterXml.I() > 0)
						{
							xmlText += "    <filter>\r\n";
							xmlText += filterXml.ToString();
							xmlText += "    </filter>\r\n";
						}
					}
					// Order items are resolved against d.S. When the query has joins, only items
					// prefixed with the FROM table name are kept, and that prefix is removed
					// before lookup; for example, "account.name" with FROM account is looked up as
					// "name".
					if (d.o.q != null && d.o.q.bem != null)
					{
						foreach (SZ item in d.o.q.bem)
						{
							String orderByField = item.A.ToLower();
							String tableName = d.o.q.bej.ToLower();
							if (d.o.q.ben != null)
							{
								if (d.o.q.ben.j() > 0 && !orderByField.StartsWith(tableName + "."))
								{
									continue;
								}
							}
							if (orderByField.StartsWith(tableName + "."))
							{
								orderByField = Any.F(orderByField, tableName + ".", "");
							}
							foreach (Ayy resultItem in resultColumns)
							{
								if (resultItem.GetAttr("ColumnName") != null && AkF.HH(resultItem.GetAttr("ColumnName"), orderByField))
								{
									String[] internalNames = Any.km(resultItem.GetAttr("internalcolumnname"), AWW.V);
									String[] dataTypes = Any.km(resultItem.GetAttr("datasourcedatatype"), AWW.V);
									for (int i = 0; i < internalNames.Length; i++)
									{
										// In aggregate mode, FetchXML orders by alias rather than
										// by attribute, and the alias written is the converted
										// internal name. The type piece at index 0 is used for
										// every internal name piece.
										if (isDistinct)
										{
											orderByText += Any.ky("    <order alias=\"{0}\" descending=\"{1}\"/>\r\n",
												ConvertAttributeName(internalNames[i], dataTypes[0]), item.c == SA.Descending ? "true" : "false");
										}
										else
										{
											orderByText += Any.ky("    <order attribute=\"{0}\" descending=\"{1}\"/>\r\n",
												ConvertAttributeName(internalNames[i], dataTypes[0]), item.c == SA.Descending ? "true" : "false");
										}
									}
									break;
								}
							}
						}
					}

					return queryXml.ToString() + orderByText + xmlText;
				}
				else if (AUB.m(b, "JOIN_QUERY"))
				{
					// Builds attribute, filter and order text for each joined table in d.o.q.ben.
					// Each join condition is checked first, so that it names columns that exist in
					// both tables.
					string attributeText = "";
					string filterText = "";
					string orderByText = "";
					Boolean isDistinct = false;
					if (((Sj)d.o.v()).E != null)
					{
						foreach (SD item in ((Sj)d.o.v()).E)
						{
							if ((item is SQ) && d.B.bai.F(((SQ)item)))
							{
								isDistinct = true;
								break;
							}
						}
					}
					if (d.o.q != null && d.o.q.ben != null)
					{
						foreach (SF item in d.o.q.ben)
						{
							// The join condition O is cast to Sn, and both sides are normalised
							// and lowercased. Whichever side carries the join-table prefix becomes
							// joinAttributeLeft. For example, "contact.parentid =
							// account.accountid" with join table contact and FROM account gives
							// left "parentid" and right "accountid". When neither pattern fits,
							// both stay empty.
							Sn joinCriteria = (Sn)item.O;
							String joinCriteriaLeft = DropCollectionFromAttributeName(joinCriteria.A.P).ToLower();
							String joinCriteriaRight = DropCollectionFromAttributeName(joinCriteria.bew.P).ToLower();
							String queryFromTableName = d.o.q.bej.ToLower();
							String joinTableName = item.e.ToLower();
							String joinAttributeLeft = "";
							String joinAttributeRight = "";

							if (joinCriteriaLeft.StartsWith(joinTableName + ".") && joinCriteriaRight.StartsWith(queryFromTableName + "."))
							{
								joinAttributeLeft = joinCriteriaLeft.Replace(joinTableName + ".", "");
								joinAttributeRight = joinCriteriaRight.Replace(queryFromTableName + ".", "");
							}
							else if (joinCriteriaRight.StartsWith(joinTableName + ".") && joinCriteriaLeft.StartsWith(queryFromTableName + "."))
							{
								joinAttributeLeft = joinCriteriaRight.Replace(joinTableName + ".", "");
								joinAttributeRight = joinCriteriaLeft.Replace(queryFromTableName + ".", "");
							}

							// Each join column must appear in its table's metadata from d.n;
							// otherwise a QueryItemImplException names the column and the table.
							AhV<Ayy> joinTableMetadata = d.n.t(joinTableName);
							Boolean validLeft = false;
							foreach (Ayy metadataItem in joinTableMetadata)
							{
								if (metadataItem.GetAttr("ColumnName") != null && AkF.HH(metadataItem.GetAttr("ColumnName"), joinAttributeLeft))
								{
									validLeft = true;
									break;
								}
							}
							if (!validLeft)
							{
								throw AWp.a("QueryItemImplException", "The column {0} does not belong to the table {1}.", joinAttributeLeft, joinTableName);
							}

							Boolean validRight = false;
							AhV<Ayy> queryFromTableMetadata = d.n.t(queryFromTableName);
							foreach (Ayy metadataItem in queryFromTableMetadata)
							{
								if (metadataItem.GetAttr("ColumnName") != null && AkF.HH(metadataItem.GetAttr("ColumnName"), joinAttributeRight))
								{
									validRight = true;
									break;
								}
							}
							if (!validRight)
							{
								throw AWp.a("QueryItemImplException", "The column {0} does not belong to the table {1}.", joinAttributeRight, queryFromTableName);
							}
						}
					}

					// Counter for generated aliases of grouped columns that have no alias of their
					// own. It runs across all joined tables, so the first such item named x gets
					// xAlias0 and the next one gets xAlias1.
					int aliasIndex = 0;

					AUm filterXml = new AUm();
					if (d.o.q != null && d.o.q.ben != null)
					{
						foreach (SF item in d.o.q.ben)
						{
							AhV<Ayy> metaData = d.n.t(item.e.ToLower());

							// A select list holding only "*" requests every attribute of each
							// joined table.
							if (((Sj)d.o.v()).E.j() == 1 && "*".Equals(((Sj)d.o.v()).E.e(0).y))
							{
								attributeText += "      <all-attributes/>\r\n";
							}
							else
							{
								foreach (SD selectItem in ((Sj)d.o.v()).E)
								{
									String tableAndColumn = "";
									// An aggregate must have exactly one parameter, and a
									// parameter that is not an SD is skipped. A non-aggregate SQ
									// leaves tableAndColumn empty, so the prefix test below skips
									// it.
									if (selectItem is SQ)
									{
										SQ func = (SQ)selectItem;
										if (d.B.bai.F(func))
										{
											if (func.r.Y() != 1)
											{
												throw AWp.a("QueryItemImplException", "The count of the parameters must be 1.");
											}
											if (!(func.r.c(0) is SD))
											{
												continue;
											}
											SD funcParam = (SD)func.r.c(0);
											tableAndColumn = DropCollectionFromAttributeName(funcParam.y.ToLower()).ToLower();
										}
									}
									else
									{
										tableAndColumn = DropCollectionFromAttributeName(selectItem.y).ToLower();
									}

									// Only columns prefixed with this joined table's name belong
									// here. The column name is element 1 of the pieces from Any.km
									// with ".".
									if (!tableAndColumn.StartsWith(item.e.ToLower() + "."))
									{
										continue;
									}

									String columnName = Any.km(tableAndColumn, ".")[1];

									if (columnName.Equals("*"))
									{
										attributeText += "      <all-attributes/>\r\n";
										continue;
									}

									foreach (Ayy metaDataItem in metaData)
									{
										if (metaDataItem.GetAttr("ColumnName") != null && AkF.HH(metaDataItem.GetAttr("ColumnName"), columnName))
										{
											String[] internalNames = Any.km(metaDataItem.GetAttr("internalcolumnname"), AWW.V);
											String[] dataTypes = Any.km(metaDataItem.GetAttr("datasourcedatatype"), AWW.V);

											for (int i = 0; i < internalNames.Length; i++)
											{
												if (isDistinct)
												{
													// In aggregate mode, an aggregate uses its own name
													// as the aggregate value, with count_distinct
													// written as countcolumn plus distinct="true", and
													// its alias comes from TS.o. Plain columns become
													// groupby attributes with an alias.
													if (selectItem is SQ)
													{
														String func = selectItem.y.ToLower();
														String funcDistinct = "";
														if (func.Equals("count_distinct"))
														{
															func = "countcolumn";
															funcDistinct = "distinct=\"true\"";
														}
														String alias = TS.o((SQ)selectItem);

														attributeText += Any.ky("      <attribute name=\"{0}\" alias=\"{1}\" aggregate=\"{2}\" {3}/>\r\n",
															ConvertAttributeName(internalNames[i], dataTypes[i]), alias.ToLower(), func, funcDistinct);
													}
													else
													{
														String alias = Any.Rx(selectItem.C) ? selectItem.y + "Alias" + aliasIndex++ : selectItem.C;
														attributeText += Any.ky("      <attribute name=\"{0}\" alias=\"{1}\" groupby=\"true\"/>\r\n",
															ConvertAttributeName(internalNames[i], dataTypes[i]), alias);
													}
												}
												else
												{
													attributeText += Any.ky("      <attribute name=\"{0}\"/>\r\n", ConvertAttributeName(internalNames[i], dataTypes[i]));
												}
											}
										}
									}
								}
							}
						}
					}

					// For each joined table, the top-level filter bel is first rewritten by
					// ResolveLookupName, which removes join equalities and stores them on the
					// matching SF entries. The rest of the filter is then emitted with that
					// table's metadata and mapped name.
					Boolean uniqueName = Any.kg(d.B.n(AWg.G), true);
					if (d.o != null && d.o.v() != null && d.o.v().bel != null && d.o.q.ben != null)
					{
						foreach (SF ent in d.o.q.ben)
						{
							AhV<Ayy> metaData = d.n.t(ent.e.ToLower());

							metadataLookup = d.o.v().bei;
							String entityName = metadataLookup.t(ent.e);
							if (Any.Rx(entityName))
							{
								entityName = ent.e;
							}

							// The rewritten filter is assigned back to d.o.v().bel, so later
							// pieces requested for the same query see it without the join
							// conditions.
							d.o.v().bel = ResolveLookupName(d.o.v().bel, d.n, d.o.v().ben);
							GetFetchXmlFilter(d.o.v().bel, filterXml, d.O, metaData, ((Sj)d.o.v()).E, "    ", uniqueName, entityName);
							if (filterXml.I() > 0)
							{
								filterText += "    <filter>\r\n";
								filterText += filterXml.ToString();
								filterText += "    </filter>\r\n";
							}
						}
					}
					// Order items are emitted per joined table only when they carry that table's
					// prefix. Unlike the FetchXML branch, this branch always uses the attribute
					// form.
					if (d.o.q != null && d.o.q.bem != null)
					{
						foreach (SF topTable in d.o.q.ben)
						{
							AhV<Ayy> metaData = d.n.t(topTable.e.ToLower());
							foreach (SZ orderItem in d.o.q.bem)
							{
								String orderByField = orderItem.A.ToLower();
								String tableName = topTable.e.ToLower();
								if ((d.o.q.ben != null) && !(orderByField.StartsWith(tableName + ".")))
								{
									continue;
								}
								if (orderByField.StartsWith(tableName + "."))
								{
									orderByField = Any.F(orderByField, tableName + ".", "");
								}
								foreach (Ayy resultItem in metaData)
								{
									if (resultItem.GetAttr("ColumnName") != null && AkF.HH(resultItem.GetAttr("ColumnName"), orderByField))
									{
										String[] internalNames = Any.km(resultItem.GetAttr("internalcolumnname"), AWW.V);
										String[] dataTypes = Any.km(resultItem.GetAttr("datasourcedatatype"), AWW.V);

										for (int i = 0; i < internalNames.Length; i++)
										{
											orderByText += Any.ky("    <order attribute=\"{0}\" descending=\"{1}\"/>\r\n",
												ConvertAttributeName(internalNames[i], dataTypes[0]), orderItem.c == SA.Descending ? "true" : "false");
										}
										break;
									}
								}
							}
						}
					}
					return attributeText + filterText + orderByText;
				}
				else if (AUB.m(b, JOIN_TYPE))
				{

					// More than one joined table is rejected; with exactly one, its n value is
					// returned. With none, the empty result sends Jg to the base.
					if (d.o.q != null && d.o.q.ben != null)
					{
						if (d.o.q.ben.j() > 1)
						{
							throw AWp.a("QueryItemImplException", "The current version does not support more than two tables in a JOIN.");
						}
						else if (d.o.q.ben.j() == 1)
						{
							SF topTable = d.o.v().ben.e(0);
							return topTable.n;
						}
					}
				}
				else if (AUB.m(b, JOIN_CRITERIA_LEFT))
				{
					// The join condition is read from the first joined table's O. If O is not set
					// yet, ResolveLookupName runs only for its side effect of storing equality
					// conditions on the SF entries; its returned filter is discarded.
					SF topTable = d.o.v().ben.e(0);
					metadataLookup = d.o.v().bei;
					if (topTable.O == null)
					{
						this.ResolveLookupName(d.o.v().bel, d.n, d.o.v().ben);
					}
					if (topTable.O != null)
					{
						Sn joinCriteria = (Sn)topTable.O;
						return ResolveJoinCriteria(d, joinCriteria.A.P);
					}
				}
				else if (AUB.m(b, JOIN_CRITERIA_RIGHT))
				{
					// Mirrors the left branch, but resolves the condition's right operand bew.
					SF topTable = d.o.v().ben.e(0);
					metadataLookup = d.o.v().bei;
					if (topTable.O == null)
					{
						this.ResolveLookupName(d.o.v().bel, d.n, d.o.v().ben);
					}
					if (topTable.O != null)
					{
						Sn joinCriteria = (Sn)topTable.O;
						return ResolveJoinCriteria(d, joinCriteria.bew.P);
					}
				}
				else if (AUB.m(b, AGGREGATE))
				{

					// Returns the aggregate="true" text when any selected item contains an
					// aggregate at any depth, or when the query has a group-by list. Otherwise it
					// returns an empty string, which makes Jg use the base.
					if (((Sj)d.o.v()).E != null)
					{
						foreach (SD resultItem in ((Sj)d.o.v()).E)
						{
							if (containsFunction(resultItem, d))
							{
								return "aggregate=\"true\"";
							}
						}
					}
					if (d.o.q.T != null && d.o.q.T.j() > 0)
					{
						return "aggregate=\"true\"";
					}
					return "";
				}
			}
			catch (System.Exception ex)
			{
				throw new Anj(Any.Qa(ex));
			}

			return "";
		}

		/// <summary>
		/// Searches recursively. An SQ accepted by d.B.bai.F counts, otherwise each parameter from
		/// U() is searched in turn, so a function that wraps an aggregate is still found. Any other
		/// SD gives false.
		/// </summary>
		private Boolean containsFunction(SD b, TW d)
		{
			if (b is SQ)
			{
				SQ func = (SQ)b;
				if (d.B.bai.F(func))
				{
					return true;
				}
				foreach (SD param in func.U())
				{
					if (containsFunction(param, d))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Writes the FetchXML attribute element or elements for one select item into queryXml. An
		/// aggregate's single parameter supplies the column, and COUNT(*) uses the metadata row
		/// marked ISKEY. Other functions are searched recursively for column arguments. Columns
		/// prefixed with another table are ignored, and a bare * writes &lt;all-attributes/&gt; and
		/// sets breakFlag[0].
		/// </summary>
		private void ValidateResultColumns(SD colName, TW d, AUm queryXml, AhV<Ayy> resultColumnsMetadata, Boolean isCrm4, Boolean distinctBlock, Boolean[] breakFlag)
		{
			string column = DropCollectionFromAttributeName(colName.y).ToLower();
			string attrName = column;
			Boolean isCountFunction = false;

			if (colName is SQ)
			{
				SQ func = (SQ)colName;
				if (d.B.bai.F(func))
				{
					if (func.r.Y() != 1)
					{
						throw AWp.a("QueryItemImplException", "The count of the parameters must be 1.");
					}
					if (!(func.r.c(0) is SD))
					{
						return;
					}
					SD funcParam = (SD)func.r.c(0);
					column = DropCollectionFromAttributeName(funcParam.y.ToLower()).ToLower();
					attrName = column;

					String funcName = func.y.ToLower();
					if (funcName.Equals("count"))
					{
						isCountFunction = true;
					}
					// COUNT_DISTINCT(*) is rejected. Under CRM 4.0, every aggregate except count
					// and count_distinct is rejected by name.
					if (funcName.Equals("count_distinct") && attrName.Equals("*"))
					{
						throw AWp.a("QueryItemImplException", "* is invalid for the COUNT_DISTINCT function.");
					}
					if (isCrm4
					&& !funcName.Equals("count")
					&& !funcName.Equals("count_distinct"))
					{
						throw AWp.a("QueryItemImplException", "The aggregate function {0} used in the query is not supported by CRM 4.0.", funcName);
					}
				}
				else
				{
					// After this recursion the method still goes on to match the function's own
					// name y against the metadata below.
					foreach (SD param in func.U())
					{
						ValidateResultColumns(param, d, queryXml, resultColumnsMetadata, isCrm4, distinctBlock, breakFlag);
					}
				}
			}

			// A dotted column is kept only when it starts with the FROM table name, and element 1
			// of its pieces then becomes the attribute name.
			if (column.Contains("."))
			{
				if (column.StartsWith(d.o.q.bej.ToLower() + "."))
				{
					attrName = Any.km(column, ".")[1];
				}
				else
				{
					return;
				}
			}

			// Outside COUNT, * means every attribute; breakFlag[0] tells GenerateQuery to stop
			// processing further select items.
			if (attrName.Equals("*") && !isCountFunction)
			{
				queryXml.gE("    <all-attributes/>\r\n");
				breakFlag[0] = true;
				return;
			}

			foreach (Ayy resultItem in resultColumnsMetadata)
			{
				String[] internalNames = null, dataTypes = null;
				// For COUNT(*), the first row whose ISKEY reads as true supplies the names;
				// otherwise the row whose ColumnName matches does. The loop stops after the first
				// row that supplies names.
				if (attrName.Equals("*") && Any.kg(resultItem.GetAttr("ISKEY"), false) && isCountFunction)
				{
					internalNames = Any.km(resultItem.GetAttr("internalcolumnname"), AWW.V);
					dataTypes = Any.km(resultItem.GetAttr("datasourcedatatype"), AWW.V);
				}
				else if (resultItem.GetAttr("ColumnName") != null && AkF.HH(resultItem.GetAttr("ColumnName"), attrName))
				{
					internalNames = Any.km(resultItem.GetAttr("internalcolumnname"), AWW.V);
					dataTypes = Any.km(resultItem.GetAttr("datasourcedatatype"), AWW.V);
				}
				if (internalNames != null && dataTypes != null)
				{
					for (int i = 0; i < internalNames.Length; i++)
					{
						// Aggregates get their alias from TS.o. In aggregate mode, plain columns
						// become groupby attributes aliased with their own converted name;
						// otherwise a plain attribute is written.
						if (colName is SQ)
						{
							String func = colName.y.ToLower();
							String funcDistinct = "";
							if (func.Equals("count_distinct"))
							{
								func = "countcolumn";
								funcDistinct = "distinct=\"true\"";
							}
							String alias = TS.o((SQ)colName);

							queryXml.gE(Any.ky("    <attribute name=\"{0}\" alias=\"{1}\" aggregate=\"{2}\" {3}/>\r\n",
								ConvertAttributeName(internalNames[i], dataTypes[i]), alias.ToLower(), func, funcDistinct));
						}
						else if (distinctBlock)
						{
							queryXml.gE(Any.ky("    <attribute name=\"{0}\" alias=\"{0}\" groupby=\"true\"/>\r\n",
								ConvertAttributeName(internalNames[i], dataTypes[i])));
						}
						else
						{
							queryXml.gE(Any.ky("    <attribute name=\"{0}\" />\r\n", ConvertAttributeName(internalNames[i], dataTypes[i])));
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Turns one side of the join condition into table.column form. A name ending ".id" is
		/// replaced by the table's key column: the InternalColumnName of the first IsKey row in
		/// b.n, or the table name followed by "id" when no such row exists, so "account.id" then
		/// becomes "account.accountid".
		/// </summary>
		private string ResolveJoinCriteria(TW b, string d)
		{
			d = DropCollectionFromAttributeName(d.ToLower());
			if (d.EndsWith("_id"))
			{
				d = Any.F(d, "_id", "");
			}
			if (d.EndsWith(".id"))
			{
				String[] nameParts = Any.km(d, ".");// table and guid name
				String tableName = nameParts[0];// table name
				String keyColumn = null;// primary key column name
				AhV<Ayy> metadata = b.n == null ? null : b.n.t(tableName.ToLower());
				if (metadata != null)
				{
					foreach (Ayy columnItem in metadata)
					{
						if (Any.kg(columnItem.GetAttr("IsKey"), false))
						{
							keyColumn = columnItem.GetAttr("InternalColumnName");
							break;
						}
					}
				}
				if (keyColumn != null)
				{
					d = tableName + "." + keyColumn;
				}
				else
				{
					d = tableName + "." + tableName + "id";
				}
			}
			return d;
		}

		/// <summary>
		/// Only runs when metadataLookup is set and the name has a dot after its first character.
		/// It keeps the last two pieces from Any.km with ".", maps the table piece through
		/// ClearTableName, and rejoins the two pieces as table.attribute.
		/// </summary>
		private string DropCollectionFromAttributeName(string attributeName)
		{
			if ((metadataLookup != null) && attributeName.IndexOf('.') > 0)
			{
				String[] parts = Any.km(attributeName, ".");
				String entityName = parts[parts.Length - 2];
				String attribute = parts[parts.Length - 1];
				entityName = ClearTableName(entityName, metadataLookup);
				return entityName + "." + attribute;

			}
			return attributeName;
		}

		/// <summary>
		/// Writes one Sn comparison as Criteria XML. The SQL operator maps to an operator name, for
		/// example = to Equal and IS NOT to NotNull, and an unlisted operator leaves the name
		/// empty. If a select alias C equals the left name, the item's real name y is used instead.
		/// Metadata then supplies the original name, the type and the value list.
		/// </summary>
		private void ProcessConditionOperator(Sn b, AUm queryXml, AhV<Tx> a, AhV<Ayy> resultColumnsMetadata, AhV<SD> selectedColumns, Boolean isCrm4, Boolean uniqueName)
		{
			string filterOp = b.V.ToUpper();
			String filterOperator = "";
			if (filterOp.Equals("="))
			{
				filterOperator = "Equal";
			}
			else if (filterOp.Equals(">="))
			{
				filterOperator = "GreaterEqual";
			}
			else if (filterOp.Equals("<>") || filterOp.Equals("!="))
			{
				filterOperator = "NotEqual";
			}
			else if (filterOp.Equals("<="))
			{
				filterOperator = "LessEqual";
			}
			else if (filterOp.Equals("<"))
			{
				filterOperator = "LessThan";
			}
			else if (filterOp.Equals(">"))
			{
				filterOperator = "GreaterThan";
			}
			else if (filterOp.Equals("IS"))
			{
				filterOperator = "Null";
			}
			else if (filterOp.Equals("IS NOT"))
			{
				filterOperator = "NotNull";
			}
			else if (filterOp.Equals("CONTAINS"))
			{
				filterOperator = "Contains";
			}
			else if (filterOp.Equals("LIKE"))
			{
				filterOperator = "Like";
			}
			else if (filterOp.Equals("NOT LIKE"))
			{
				filterOperator = "NotLike";
			}

			string attrName = b.A.P;
			foreach (SD resultItem in selectedColumns)
			{
				if (resultItem.C.Equals(attrName))
				{
					attrName = resultItem.y;
				}
			}

			// Defaults to string when no metadata row matches or the matching row has no type.
			String attrDataType = "string";
			String attrValues = "";
			foreach (Ayy resultItem in resultColumnsMetadata)
			{
				if (resultItem.GetAttr("ColumnName") != null && AkF.HH(resultItem.GetAttr("ColumnName"), attrName))
				{
					String dataType = resultItem.GetAttr("datasourcedatatype");
					attrName = resultItem.GetAttr("originalname");
					attrValues = resultItem.GetAttr("values");
					if (dataType != null && dataType.Length > 0)
					{
						attrDataType = dataType.ToLower();
					}
					break;
				}
			}

			String resultedColumnName = attrName;
			// A parameter marker (bew.c()) takes its value from a, which may be null; a literal is
			// used as written.
			String resultedValue = b.bew.c() ? ResolveParameterValue(a, b.bew.P) : b.bew.P;
			// An original name containing AWW.V is a combined key. Only = is allowed, and names,
			// values (pieces by AWW.F) and types must have equal counts. Each piece becomes its
			// own filter inside an And group.
			if (attrName.Contains(AWW.V))
			{
				if (!filterOperator.Equals("Equal"))
				{
					throw AWp.a("QueryItemImplException", "'{0}' is a combined primary key and cannot be used with any other comparison except '='.", b.A.P);
				}
				String[] variousColumnNames = Any.km(attrName, AWW.V);
				String[] variousColumnValues = Any.km(resultedValue, AWW.F);
				String[] variousColumnTypes = Any.km(attrDataType, AWW.V);

				if (!(variousColumnNames.Length == variousColumnValues.Length) || !(variousColumnNames.Length == variousColumnTypes.Length))
				{
					throw AWp.a("QueryItemImplException", "{0} has an invalid format in the WHERE clause.", attrName);
				}

				ProcessCombineStartOperator(queryXml, isCrm4, SS.And);
				for (int i = 0; i < variousColumnNames.Length; i++)
				{
					ProcessCriteriaStart(queryXml, false, isCrm4);
					ProcessConditionCriteria(queryXml, variousColumnNames[i], variousColumnTypes[i], variousColumnValues[i], filterOperator, "", isCrm4, uniqueName);
					ProcessCriteriaEnd(queryXml, false, isCrm4);
				}
				ProcessCombineEndOperator(queryXml, isCrm4);
			}
			else
			{
				ProcessConditionCriteria(queryXml, resultedColumnName, attrDataType, resultedValue, filterOperator, attrValues, isCrm4, uniqueName);
			}
		}

		/// <summary>
		/// Each call opens and closes one Criteria element (at the root) or one filter element. An
		/// Sk adds its And or Or operator and a Filters list holding its two children; an Sn writes
		/// its conditions. For example, a=1 AND b=2 gives Criteria, the And operator, and Filters
		/// holding two filter elements with one condition each.
		/// </summary>
		private void GetQueryCriteria(SU filter, AUm queryXml, AhV<Tx> a, AhV<Ayy> resultColumnsMetadata, AhV<SD> selectedColumns, Boolean isRoot, Boolean isCrm4, Boolean uniqueName)
		{
			ProcessCriteriaStart(queryXml, isRoot, isCrm4);
			if (filter is Sn)
			{
				ProcessConditionOperator((Sn)filter, queryXml, a, resultColumnsMetadata, selectedColumns, isCrm4, uniqueName);
			}
			else if (filter is Sk)
			{
				Sk filterObj = (Sk)filter;
				ProcessCombineStartOperator(queryXml, isCrm4, filterObj.X);
				GetQueryCriteria(filterObj.beu, queryXml, a, resultColumnsMetadata, selectedColumns, false, isCrm4, uniqueName);
				GetQueryCriteria(filterObj.Y, queryXml, a, resultColumnsMetadata, selectedColumns, false, isCrm4, uniqueName);
				ProcessCombineEndOperator(queryXml, isCrm4);
			}
			ProcessCriteriaEnd(queryXml, isRoot, isCrm4);
		}

		/// <summary>
		/// Formats the value, then writes one Conditions block. Datetime values go through Any.W
		/// with the pattern, and % in Like values is doubled. With uniqueName, a statuscode type is
		/// rejected and the value goes through AWW.a with the column's value list. CRM 4.0 writes a
		/// plain value, 2011 writes an anyType value typed by GetAttributeTypeInfo, and Null and
		/// NotNull write no Values element.
		/// </summary>
		private void ProcessConditionCriteria(AUm queryXml, String columnName, String columnType, String value, String filterOperator, String attrValues, Boolean isCrm4, Boolean uniqueName)
		{
			String resultedValue = value;
			if (columnType.Equals("datetime"))
			{
				resultedValue = Any.W(resultedValue, "", "yyyy-MM-dd'T'HH:mm:sszzz");
			}
			if (filterOperator.Equals("Like") || filterOperator.Equals("NotLike"))
			{
				resultedValue = resultedValue.Replace("%", "%%");
			}
			if (uniqueName)
			{
				if (columnType.ToLower().Equals("statuscode"))
				{
					throw AWp.a("QueryItemImplException", "Specifying the StatusCode field in the WHERE clause is not supported.");
				}
				resultedValue = AWW.a(columnName, columnType, resultedValue, attrValues, (string)null);
			}
			if (!Any.Rx(resultedValue))
			{
				resultedValue = Any.Ru(resultedValue);
			}

			if (isCrm4)
			{
				String[] attrInfo = GetCrm4AttributeInfo(columnName, columnType, resultedValue);
				queryXml.gE("<quer:Conditions>        <quer:Condition>          <quer:AttributeName>" + attrInfo[0] +
					"</quer:AttributeName>          <quer:Operator>" + filterOperator + "</quer:Operator>");
				if (!(filterOperator.Equals("Null") || filterOperator.Equals("NotNull")))
				{
					queryXml.gE("         <quer:Values>\n           <quer:Value>" + attrInfo[1] + "</quer:Value>\n         </quer:Values>\n");
				}
				queryXml.gE("        </quer:Condition>\n     </quer:Conditions>\n");
			}
			else
			{
				String[] attrInfo = GetAttributeTypeInfo(columnName, columnType, resultedValue);
				queryXml.gE("<b:Conditions>\n        <b:ConditionExpression>\n            <b:AttributeName>" + attrInfo[0] +
					"</b:AttributeName>\n            <b:Operator>" + filterOperator + "</b:Operator>\n");
				if (!(filterOperator.Equals("Null") || filterOperator.Equals("NotNull")))
				{
					queryXml.gE("            <b:Values>\n                <anyType i:type='d:" + attrInfo[1] +
						"' \n                xmlns='http://schemas.microsoft.com/2003/10/Serialization/Arrays' \n                xmlns:d='" + attrInfo[2] +
						"'>" + attrInfo[3] + "</anyType>\n            </b:Values>\n");
				}
				queryXml.gE("        </b:ConditionExpression>\n     </b:Conditions>\n");
			}
		}

		/// <summary>
		/// Calls must be paired with ProcessCriteriaEnd using the same isRoot and isCrm4, or the
		/// elements will not match.
		/// </summary>
		private void ProcessCriteriaStart(AUm queryXml, Boolean isRoot, Boolean isCrm4)
		{
			if (isRoot)
			{
				queryXml.gE(isCrm4 ? "<quer:Criteria xmlns:quer=\"http://schemas.microsoft.com/crm/2006/Query\">" : "<b:Criteria xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">");
			}
			else
			{
				queryXml.gE(isCrm4 ? "<quer:Filter>" : "<b:FilterExpression>");
			}
		}

		private void ProcessCriteriaEnd(AUm queryXml, Boolean isRoot, Boolean isCrm4)
		{
			if (isRoot)
			{
				queryXml.gE(isCrm4 ? "</quer:Criteria>" : "</b:Criteria>");
			}
			else
			{
				queryXml.gE(isCrm4 ? "</quer:Filter>" : "</b:FilterExpression>");
			}
		}

		/// <summary>
		/// Writes the operator only for And or Or, then opens the Filters list that
		/// ProcessCombineEndOperator closes.
		/// </summary>
		private void ProcessCombineStartOperator(AUm queryXml, Boolean isCrm4, SS combineOperator)
		{
			if (combineOperator == SS.And)
			{
				queryXml.gE(isCrm4 ? "<quer:FilterOperator>And</quer:FilterOperator>" : "<b:FilterOperator>And</b:FilterOperator>");
			}
			else if (combineOperator == SS.Or)
			{
				queryXml.gE(isCrm4 ? "<quer:FilterOperator>Or</quer:FilterOperator>" : "<b:FilterOperator>Or</b:FilterOperator>");
			}
			queryXml.gE(isCrm4 ? "<quer:Filters>" : "<b:Filters>");
		}

		private void ProcessCombineEndOperator(AUm queryXml, Boolean isCrm4)
		{
			queryXml.gE(isCrm4 ? "</quer:Filters>" : "</b:Filters>");
		}

		/// <summary>
		/// Maps a column type to the schema type name and namespace used for the anyType value, and
		/// returns name, type, namespace and value in that order. Types left with an empty
		/// namespace (calendarrules, entityname, managedproperty, partylist, virtual), and unknown
		/// types, are rejected as unsupported. Boolean values are lowercased.
		/// </summary>
		private string[] GetAttributeTypeInfo(String attrName, String attrType, String attrValue)
		{
			String valueType = attrType.ToLower();
			String typeNamespace = "";
			String value = attrValue;
			String name = attrName;

			if (valueType.Equals("bigint"))
			{
				valueType = "long";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (valueType.Equals("boolean"))
			{
				value = value.ToLower();
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (valueType.Equals("calendarrules"))
			{
				typeNamespace = "";
			}
			else if (valueType.Equals("datetime"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
				valueType = "dateTime";
			}
			else if (valueType.Equals("decimal"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (valueType.Equals("double"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (valueType.Equals("entityname"))
			{
				typeNamespace = "";
			}
			else if (valueType.Equals("integer"))
			{
				valueType = "int";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (valueType.Equals("lookup") || valueType.Equals("owner") || valueType.Equals("customer"))
			{
				// Lookup, owner and customer names must end in _id, compared with case; AUB.k is
				// then given the length minus three, the length of "_id".
				valueType = "guid";
				typeNamespace = "http://schemas.microsoft.com/2003/10/Serialization/";
				if (name.EndsWith("_id"))
				{
					name = AUB.k(name, 0, name.Length - 3);
				}
				else
				{
					throw AWp.a("QueryItemImplException", "An Id field must be used to submit the Lookup, Customer, and Owner columns.");
				}
			}
			else if (valueType.Equals("managedproperty"))
			{
				typeNamespace = "";
			}
			else if (valueType.Equals("memo"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
				valueType = "string";
			}
			else if (valueType.Equals("money"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
				valueType = "decimal";
			}
			else if (valueType.Equals("partylist"))
			{
				typeNamespace = "";
			}
			else if (valueType.Equals("picklist"))
			{
				valueType = "int";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (valueType.Equals("state"))
			{
				valueType = "int";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (valueType.Equals("status"))
			{
				valueType = "int";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (valueType.Equals("string"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (valueType.Equals("guid") || valueType.Equals("uniqueidentifier"))
			{
				valueType = "guid";
				typeNamespace = "http://schemas.microsoft.com/2003/10/Serialization/";
			}
			else if (valueType.Equals("virtual"))
			{
				typeNamespace = "";
			}

			if (Any.Rx(typeNamespace))
			{
				throw AWp.a("QueryItemImplException", "The data type {0} is not currently supported.", attrType);
			}

			return new string[] { name, valueType, typeNamespace, value };
		}

		/// <summary>
		/// Only lookup, owner and customer names change here, and their _id test ignores case,
		/// unlike the 2011 mapping. Values pass through unchanged.
		/// </summary>
		private string[] GetCrm4AttributeInfo(String attrName, String attrType, String attrValue)
		{
			String type = attrType.ToLower();
			String value = attrValue;
			String name = attrName;
			if (type.Equals("owner") || type.Equals("customer") || type.Equals("lookup"))
			{
				if (name.ToLower().EndsWith("_id"))
				{
					name = AUB.k(name, 0, name.Length - 3);
				}
				else
				{
					throw AWp.a("QueryItemImplException", "An Id field must be used to submit the Lookup, Customer, and Owner columns.");
				}
			}
			return new string[] { name, value };
		}

		/// <summary>
		/// Returns the string form of the value E of the parameter that TS.H finds, or null when
		/// the list, the parameter or its value is missing.
		/// </summary>
		private string ResolveParameterValue(AhV<Tx> parameters, string name)
		{
			if (parameters != null)
			{
				Tx parameter = TS.H(parameters, name);
				if (parameter != null && parameter.E != null)
				{
					return parameter.E.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// Recursively writes FetchXML filter and condition elements, adding two spaces of padding
		/// per level. An Sk becomes a filter of type and or or around its children. When its
		/// operator is neither and its right side is an Sn, the children are written without a
		/// wrapper. A condition for another table, or for a column missing from the metadata,
		/// writes nothing.
		/// </summary>
		private void GetFetchXmlFilter(SU filter, AUm queryXml, AhV<Tx> a, AhV<Ayy> resultColumnsMetadata, AhV<SD> selectedColumns, String padding, Boolean uniqueName, String entityName)
		{
			if (filter == null)
			{
				return;
			}
			else if (filter is Sk)
			{
				Sk filterCombine = (Sk)filter;
				String combineOperator = "";
				switch (filterCombine.X)
				{
					case SS.And:
						{
							combineOperator = "and";
							break;
						}
					case SS.Or:
						{
							combineOperator = "or";
							break;
						}
				}

				bool simpleFilter = true;
				if (filterCombine.Y is Sn && combineOperator.Equals(""))
				{
					simpleFilter = false;
				}
				if (simpleFilter)
				{
					queryXml.gE(padding + "<filter type=\"" + combineOperator + "\">\r\n");
				}

				if (filterCombine.beu != null)
				{
					GetFetchXmlFilter(filterCombine.beu, queryXml, a, resultColumnsMetadata, selectedColumns, padding + "  ", uniqueName, entityName);
				}
				if (filterCombine.Y != null)
				{
					GetFetchXmlFilter(filterCombine.Y, queryXml, a, resultColumnsMetadata, selectedColumns, padding + "  ", uniqueName, entityName);
				}

				if (simpleFilter)
				{
					queryXml.gE(padding + "</filter>\r\n");
				}
			}
			else
			{
				// SQL operators map to FetchXML operator names; CONTAINS and any unlisted operator
				// leave the name empty.
				Sn condition = (Sn)filter;
				string filterOp = condition.V.ToUpper();
				String filterOperator = "";
				if (filterOp.Equals("="))
				{
					filterOperator = "eq";
				}
				else if (filterOp.Equals(">="))
				{
					filterOperator = "ge";
				}
				else if (filterOp.Equals("<>") || filterOp.Equals("!="))
				{
					filterOperator = "ne";
				}
				else if (filterOp.Equals("<="))
				{
					filterOperator = "le";
				}
				else if (filterOp.Equals("<"))
				{
					filterOperator = "lt";
				}
				else if (filterOp.Equals(">"))
				{
					filterOperator = "gt";
				}
				else if (filterOp.Equals("LIKE"))
				{
					filterOperator = "like";
				}
				else if (filterOp.Equals("NOT LIKE"))
				{
					filterOperator = "not-like";
				}
				else if (filterOp.Equals("IN"))
				{
					filterOperator = "in";
				}
				else if (filterOp.Equals("NOT IN"))
				{
					filterOperator = "not-in";
				}
				else if (filterOp.Equals("BETWEEN"))
				{
					filterOperator = "between";
				}
				else if (filterOp.Equals("NOT BETWEEN"))
				{
					filterOperator = "not-between";
				}
				else if (filterOp.Equals("BEGINSWITH"))
				{
					filterOperator = "begins-with";
				}
				else if (filterOp.Equals("NOT BEGINSWITH"))
				{
					filterOperator = "not-begin-with";
				}
				else if (filterOp.Equals("ENDSWITH"))
				{
					filterOperator = "ends-with";
				}
				else if (filterOp.Equals("NOT ENDSWITH"))
				{
					filterOperator = "not-end-with";
				}
				else if (filterOp.Equals("IS"))
				{
					filterOperator = "null";
				}
				else if (filterOp.Equals("IS NOT"))
				{
					filterOperator = "not-null";
				}

				String attrName = condition.A.P;
				if (attrName.IndexOf(".") != -1)
				{
					String[] parts = Any.km(attrName, ".");
					if (parts.Length == 2 && AUB.m(entityName, parts[0]))
					{
						attrName = parts[1];
					}
					else
					{
						return;//not attribute for this table
					}
				}

				String attrDataType = "text";
				Boolean isFound = false;
				String attrValues = "";
				foreach (Ayy resultItem in resultColumnsMetadata)
				{
					if (resultItem.GetAttr("ColumnName") != null && AkF.HH(resultItem.GetAttr("ColumnName"), attrName))
					{
						isFound = true;

						String dataType = resultItem.GetAttr("datasourcedatatype");
						// Multi-part internal names support only null, not-null, ne and eq; any
						// other operator is forced to eq.
						if (resultItem.GetAttr("internalcolumnname").Contains(AWW.V))
						{
							if (!filterOperator.Equals("not-null") && !filterOperator.Equals("null") && !filterOperator.Equals("ne")
								&& !filterOperator.Equals("eq"))
							{
								filterOperator = "eq";
							}
						}
						attrName = ConvertAttributeName(resultItem.GetAttr("internalcolumnname"), dataType);
						attrValues = resultItem.GetAttr("values");
						if (dataType != null && dataType.Length > 0)
						{
							attrDataType = dataType.ToLower();
						}
						break;
					}
				}
				if (!isFound)
				{
					return;
				}
				// attrNames and attrTypes must yield equal counts, because attrTypes[i] is read
				// for every name below.
				String[] attrNames = AUB.I(attrName, AWW.V);
				String[] attrTypes = Any.km(attrDataType, AWW.V);
				String[] attrValuesSearch = new String[attrNames.Length];
				String condValue = condition.bew.c() ? ResolveParameterValue(a, condition.bew.P) : condition.bew.P;
				if (condValue != null)
				{
					condValue = condValue.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");//special characters need to be encoded.
				}
				// A missing value, or one that Any.kt matches against "NULL", turns eq into null
				// and ne into not-null.
				if (condValue == null || Any.kt("NULL", condValue))
				{
					if ("eq".Equals(filterOperator))
					{
						filterOperator = "null";
					}
					else if ("ne".Equals(filterOperator))
					{
						filterOperator = "not-null";
					}
				}
				if (condValue != null && attrNames.Length > 0)//auto generate trailing values if only one value is set
				{
					// When the value pieces by AWW.F match the name count, each name gets its own
					// piece; otherwise every name gets the whole value, so two names with value 5
					// give 5 and 5.
					if (Any.km(condValue, AWW.F).Length == attrNames.Length)
					{
						attrValuesSearch = Any.km(condValue, AWW.F);
					}
					else
					{
						for (int i = 0; i < attrValuesSearch.Length; i++)
						{
							attrValuesSearch[i] = condValue;
						}
					}
				}
				for (int i = 0; i < attrNames.Length; i++)
				{
					ProcessConditionItem(ConvertAttributeName(attrNames[i], attrTypes[i]), attrTypes[i],
						condition, false, padding, queryXml, filterOperator, filterOp, uniqueName, attrValues, a, attrValuesSearch[i]);
				}
			}
		}

		/// <summary>
		/// Writes one FetchXML condition. null and not-null write no value. in and not-in write one
		/// escaped value element per list item, and only when the right side is an xy list. Other
		/// operators reformat the value: datetime through AnB to text ending in Z, picklist through
		/// AWW.a when uniqueName is set, and boolean to 1 or 0 through Agm.m.
		/// </summary>
		private void ProcessConditionItem(String columnName, String columnType, Sn b, Boolean hasTimeStamp, String padding, AUm queryXml, String filterOperator, String filterOp, Boolean uniqueName, String attrValues, AhV<Tx> a, String resultedValue)
		{
			if (filterOperator.Equals("null") || filterOperator.Equals("not-null"))
			{
				queryXml.gE(padding + Any.ky("<condition attribute=\"{0}\" operator=\"{1}\"/>\r\n", columnName, filterOperator));
			}
			else if (filterOperator.Equals("in") || filterOperator.Equals("not-in"))
			{
				if (b != null && b.bew != null)
				{
					if (b.bew is xy)
					{
						xy valueList = (xy)b.bew;
						queryXml.gE(padding + Any.ky("<condition attribute=\"{0}\" operator=\"{1}\">\r\n", columnName, filterOperator));
						for (int z = 0; z < valueList.I(); z++)
						{
							xm valueItem = valueList.c(z);
							queryXml.gE(padding + Any.ky("<value>{0}</value>\r\n", System.Security.SecurityElement.Escape(valueItem.P)));
						}

						queryXml.gE(padding + "</condition>\r\n");
					}
				}
			}
			else
			{
				if (columnType.ToLower().Equals("datetime"))
				{
					string format = "yyyy-MM-dd'T'HH:mm:ss";
					AnB dateValue = AnB.a(resultedValue, false, true).t();
					resultedValue = dateValue.d(format) + "Z";
				}
				else if (columnType.ToLower().Equals("picklist") && uniqueName)
				{
					resultedValue = AWW.a(columnName, columnType, resultedValue, attrValues, (string)null);
				}

				// A single leading % gives ends-with and a single trailing % gives begins-with,
				// with the % removed. For example, 'abc%' becomes begins-with abc, while '%abc%'
				// stays like with both wildcards kept.
				if (filterOp.Equals("LIKE"))
				{
					if (resultedValue.StartsWith("%") && resultedValue.LastIndexOf("%") == 0)
					{
						filterOperator = "ends-with";
						resultedValue = resultedValue.Replace("%", "");
					}
					else if (resultedValue.EndsWith("%") && resultedValue.IndexOf("%") == resultedValue.Length - 1)
					{
						filterOperator = "begins-with";
						resultedValue = resultedValue.Replace("%", "");
					}
					else
					{
						filterOperator = "like";
					}
				}
				else if (filterOp.Equals("NOT LIKE"))
				{
					if (resultedValue.StartsWith("%") && resultedValue.LastIndexOf("%") == 0)
					{
						filterOperator = "not-end-with";
						resultedValue = resultedValue.Replace("%", "");
					}
					else if (resultedValue.EndsWith("%") && resultedValue.IndexOf("%") == resultedValue.Length - 1)
					{
						filterOperator = "not-begin-with";
						resultedValue = resultedValue.Replace("%", "");
					}
					else
					{
						filterOperator = "not-like";
					}
				}

				if (columnType.Equals("boolean"))
				{
					resultedValue = Agm.m(resultedValue) ? "1" : "0";
				}
				queryXml.gE(padding + Any.ky("<condition attribute=\"{0}\" operator=\"{1}\" value=\"{2}\"/>\r\n", columnName, filterOperator, resultedValue));
			}
		}

		/// <summary>
		/// Lowercases the name and the type. For owner, customer and lookup it shortens names
		/// ending _id, _name or _logicalname, and for partylist names ending _ids, _names or
		/// _logicalnames, passing AUB.k the length minus that suffix. Other types are only
		/// lowercased.
		/// </summary>
		private string ConvertAttributeName(String attrName, String attrType)
		{
			String newName = attrName.ToLower();
			attrType = attrType.ToLower();
			if (attrType.Equals("owner") || attrType.Equals("customer") || attrType.Equals("lookup"))
			{
				if (newName.EndsWith("_id"))
				{
					newName = AUB.k(newName, 0, newName.Length - 3);
				}
				else if (newName.EndsWith("_name"))
				{
					newName = AUB.k(newName, 0, newName.Length - 5);
				}
				else if (newName.EndsWith("_logicalname"))
				{
					newName = AUB.k(newName, 0, newName.Length - 12);
				}
			}
			if (attrType.Equals("partylist"))
			{
				if (newName.EndsWith("_ids"))
				{
					newName = AUB.k(newName, 0, newName.Length - 4);
				}
				else if (newName.EndsWith("_names"))
				{
					newName = AUB.k(newName, 0, newName.Length - 6);
				}
				else if (newName.EndsWith("_logicalnames"))
				{
					newName = AUB.k(newName, 0, newName.Length - 13);
				}
			}
			return newName;
		}

		/// <summary>
		/// Returns the filter without join equalities. Under And, both sides are resolved and a
		/// side that returns null is dropped; with both kept, a new And Sk joins them. An Or node
		/// is returned as filter.fJ() without looking at its children. A condition that
		/// CheckConditionOfLookup accepts returns null, and so is removed.
		/// </summary>
		private SU ResolveLookupName(SU filter, Aho<string, AhV<Ayy>> tableMetadata, AhV<SF> fromTables)
		{
			if (filter == null)
			{
				return null;
			}
			else if (filter is Sk)
			{
				Sk filterCombine = (Sk)filter;
				if (filterCombine.X == SS.And)
				{
					SU left = ResolveLookupName(filterCombine.beu, tableMetadata, fromTables);
					SU right = ResolveLookupName(filterCombine.Y, tableMetadata, fromTables);
					if (left == null)
					{
						return right;
					}
					else if (right == null)
					{
						return left;
					}
					else
					{
						return new Sk(SS.And, left, right);
					}
				}
				else
				{
					return filter.fJ();
				}
			}
			else
			{
				Sn condition = (Sn)filter;
				// d.n's table metadata becomes the metadataLookup parameter of
				// CheckConditionOfLookup, while this class's metadataLookup field becomes its
				// tableSchemaMapping, so the field must already be set.
				if (!CheckConditionOfLookup(condition, tableMetadata, metadataLookup, fromTables))
				{
					return condition.fJ();
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Accepts only = conditions whose right side is a dotted name and not a parameter. Both
		/// table parts must have metadata after mapping through ClearTableName. Every FROM entry
		/// whose e equals either table, by exact case-sensitive comparison, gets the condition
		/// stored in O, which the JOIN_CRITERIA branches later read.
		/// </summary>
		private static Boolean CheckConditionOfLookup(Sn condition, Aho<string, AhV<Ayy>> metadataLookup, Aho<string, string> tableSchemaMapping, AhV<SF> fromTables)
		{
			Boolean isAdded = false;
			string filterOp = condition.V.ToUpper();

			if (filterOp.Equals("="))
			{
				if (!condition.bew.c())
				{
					String rightAttr = condition.bew.P;
					int dotIndex = rightAttr.IndexOf(".");
					int dotLastIndex = rightAttr.LastIndexOf(".");
					// AUB.v is applied after the first dot until the first and last dot positions
					// coincide, leaving one dot in rightAttr.
					if ((dotIndex != -1) && (dotLastIndex != -1))
					{
						while (dotIndex != dotLastIndex)
						{
							rightAttr = AUB.v(rightAttr, dotIndex + 1);
							dotIndex = rightAttr.IndexOf(".");
							dotLastIndex = rightAttr.LastIndexOf(".");
						}
					}
					String leftAttr = condition.A.P;
					int dotIndexLeft = leftAttr.IndexOf(".");
					int dotIndexRight = rightAttr.IndexOf(".");

					if (dotIndexLeft > 0 && dotIndexRight > 0)
					{
						String leftAttrTable = AUB.k(leftAttr, 0, dotIndexLeft);
						String rightAttrTable = AUB.k(rightAttr, 0, dotIndexRight);

						String leftTable = ClearTableName(leftAttrTable, tableSchemaMapping);
						String rightTable = ClearTableName(rightAttrTable, tableSchemaMapping);

						AhV<Ayy> leftMetadata = metadataLookup.t(leftTable.ToLower());
						AhV<Ayy> rightMetadata = metadataLookup.t(rightTable.ToLower());

						if (leftMetadata != null && rightMetadata != null)
						{
							foreach (SF fromItem in fromTables)
							{
								if (leftTable.Equals(fromItem.e) || rightTable.Equals(fromItem.e))
								{
									fromItem.O = condition;
									isAdded = true;
								}
							}
						}
					}
				}
			}
			return isAdded;
		}

		/// <summary>
		/// Returns the key in tableSchema whose mapped value matches table under AUB.m, or table
		/// itself when none does; the first match in iteration order wins.
		/// </summary>
		private static String ClearTableName(String table, Aho<string, string> tableSchema)
		{
			String fixedTableName = table;
			AhU validTablesForRelationship = tableSchema.v();
			while (validTablesForRelationship.VE())
			{
				String tableWithSchema = (string)validTablesForRelationship.Nz();
				String value = tableSchema.t(tableWithSchema);
				if (AUB.m(value, table))
				{
					return tableWithSchema;
				}
			}
			return fixedTableName;
		}

		/// <summary>
		/// Piece names that GenerateQuery compares b with; only the three MSCRM names are also
		/// added to the list in wy.
		/// </summary>
		private static string MSCRMOrderBy = "MSCRMOrderBy";
		private static string MSCRMSelect = "MSCRMSelect";
		private static string MSCRMQuery = "MSCRMQuery";
		private static string FetchXML = "FetchXML";
		private static string JOIN_TYPE = "JoinType";
		private static string JOIN_CRITERIA_LEFT = "JOIN_CRITERIA_LEFT";
		private static string JOIN_CRITERIA_RIGHT = "JOIN_CRITERIA_RIGHT";
		private static string AGGREGATE = "AGGREGATE";
	}
}
