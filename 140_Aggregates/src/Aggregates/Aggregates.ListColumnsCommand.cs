/*
 * Answers a list-columns request by turning a type schema tree into rows of column metadata.
 * Execute resolves the requested table and, for a table with no parent, gathers the criteria
 * fields of its Get...List request. CollectColumns then walks the schema type, and AddNode and
 * AddChildren recurse through nested nodes. AddColumn builds each ColumnInfo2, renames it, and
 * matches it against the shared criteria list, removing each entry it uses. Rows go out first for
 * the collected and extra columns, then for the paging pseudo-columns.
 */
#pragma warning disable
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Security.Cryptography;
using dpp2478p5f5;
using dpp23Q8Y;
using dppu23W;
using dppf24dF;
using dppg24Ug;
using dppk24kV;
using dppx24F9;
using pfv096W;
using pfvr96e;
using pfvw96f;
using pfvy958;
using pq11Kbw;
using pq11Kbv;
using pq11KZ4;
using pq11K1J;
using pq11K1P;
using pq11K03;
using pq11KyN;
using pq11KxQ;
using pq11Kti;
using pq11Ktj;
using pq11Kul;
using pq11KM3;
using pq11KPT;
using pq11KNW;
using pq11Kmo;
using pq11Kno;
using pq11Kjk;
using pq11Fqw;
using pq11KnK;
using pq11Kn4;
using pq11KnL;
using pq11KkD;
using pq11Kl6;
using pq11KlG;
using pq11KKD;
using pq11KLW;
using pq11Kw7;
using pq11Kwg;
using pq10KFV;
using pq10KE3;
using pq10KKz;
using pq10KGD;
using pq10KH4;
using pq10Kx6;
using pq10Kxq;
using pq10Kyf;
using pq10Kyl;
using pq10Kzd;
using pq10Kzo;
using pq10Kuv;
using pq10Jzg;
using pq10Jzu;

namespace Aggregates {
	internal class ListColumnsCommand : IRequestHandler {
		// HashSet of column names to ignore.
		private static ColumnList<string> ignoredColumns;

		// Table names mapped to the column that acts as their key.
		private static KeyedCollection<string, string> keyColumns = new KeyedCollection<string, string>();

		// Column definitions for selecting a few entities.
		private static KeyedCollection<string, ColumnInfo2[]> extraColumns = new KeyedCollection<string, ColumnInfo2[]>();

		// Temporary schema and catalog name
		private string schemaName;
		/// <summary>
		/// Both names are cached on the instance by Execute and copied into every row it emits.
		/// </summary>
		private string catalogName;

		/// <summary>
		/// AddNode drops every name in ignoredColumns together with everything under it. A
		/// keyColumns entry marks one child as the key of the named parent type, for example
		/// VendorKey under PurchaseOrder. extraColumns rows are appended after collection.
		/// </summary>
		static ListColumnsCommand() {
			ignoredColumns = new ColumnList<string>();
			ignoredColumns.Add("CompanyKey");
			ignoredColumns.Add("DecimalDigits");

			keyColumns.V("ApplicantInterviewItem", "SequenceKey");
			keyColumns.V("BusinessObjectSummary", "BusinessObjectKey");
			keyColumns.V("BusinessObjectUserAssignment", "User");
			keyColumns.V("HRRequisition", "RequisitionNumber");
			keyColumns.V("ManufacturingOrderPickListItem", "Sequence");
			keyColumns.V("ManufacturingOrderRouteStep", "RouteSequenceNum");
			keyColumns.V("PlannedOrderItem", "SequenceNumber");
			keyColumns.V("UserAssignableBusinessObject", "BusinessObjectTypeId");

			keyColumns.V("PurchaseOrder", "VendorKey");

			extraColumns.V("Policy", (new ColumnInfo2[] {new ColumnInfo2("RoleKey", "string", "false", true, "", "", true) }));
		}

		public void Execute(RequestContext2 context) {
			ConnectionContext connection = (ConnectionContext)context.sE("connection");
			schemaName = connection.Al();
			catalogName = connection.mZ();

			ResultCollection<CriteriaNode> criteria = new ResultCollection<CriteriaNode>() ;
			string tableName = context.sq("tablename");

			// tablename is read twice because tableName is replaced by the resolved name below,
			// while requestedTable keeps the value as requested and is passed to CollectColumns.
			string requestedTable = context.sq("tablename");
			string typeNamespace = "";
			string childPath = "";

			Npx table = ServiceUtil.y(context, tableName, true);
			tableName = table.F();
			// Here the columns come from the type named by OTHER:NAMESPACE and tableName. Only the
			// first child named "criteria" is searched, since the loop breaks after it whether or
			// not FindCriteria finds a group.
			if (StringUtil.xD(table.Xp("OTHER:PARENT"))) {
				typeNamespace = table.Xp("OTHER:NAMESPACE");

				KeyedCollection<string, CriteriaNode> resources = MetadataProvider.GetResourceMap();
				CriteriaNode listRequest = resources.H(string.Concat("http://schemas.microsoft.com/dynamics/gp/2010/01:Get", tableName, "List"));
				if (listRequest is CriteriaGroup) {
					System.Collections.IEnumerator children = ((CriteriaGroup)listRequest).U.GetEnumerator();
					try {
						while (children.MoveNext()) {
							CriteriaNode child = (CriteriaNode)children.Current;
							if (child.j.Equals("criteria")) {
						 		CriteriaGroup group = FindCriteria(child);
								if (group != null) {
									criteria.D(group.U);
								}
								break ;
							}
						}
					} finally {
						System.IDisposable disposable = children as System.IDisposable;
						if (disposable != null) {
							disposable.Dispose();
						}
					}
				}
			} else {
				// Otherwise the parent's type is used, and childPath is what follows the parent
				// name in the resolved name: resolved "OrderLines" with parent "Order" gives
				// "Lines". The criteria list stays empty in this case.
				tableName = table.Xp("OTHER:PARENT");
				typeNamespace = StringUtil.CQ(table.Xp("OTHER:PARENTNAMESPACE"), "");
				childPath = table.F().Substring(tableName.Length);
			}

			ParameterSet parameters = context.CA();
			LoginContextBuilder.PopulateConnectionParams(connection, parameters);

			MetadataProvider provider = new MetadataProvider(connection);
			provider.Initialize(context, parameters);

			// Find it in the type schema list

			KeyedCollection<string, CriteriaNode> types = MetadataProvider.GetResourceMap();
			CriteriaNode tableType = types.H(typeNamespace + ":" + tableName);

			ColumnList<ColumnInfo2> columns = new ColumnList<ColumnInfo2>();
			CollectColumns(tableType, childPath, "", "", columns, requestedTable, criteria);
			// The check runs before extra columns are added, so a table that yields only extras
			// still fails.
			if (columns.op() == 0) {
				throw new RequestException("0 columns: " + context.sq("tablename"));
			}

			if (extraColumns.ContainsKey(tableName)) {
				ColumnInfo2[] extra = extraColumns.H(tableName);
				for (int index = 0; index < extra.Length; index++) {
					ColumnInfo2 extraColumn = extra[index];
					columns.Add(extraColumn);
				}
			}

			pcs<ColumnInfo2> iterator = columns.c();
			try {
				while (iterator.MoveNext()) {
					ColumnInfo2 column = iterator.get_Current();
					context.fg("ColumnName", column.ColumnName);
					context.fg("DataTypeName", column.DataTypeName);
					context.fg("IsKey", column.IsKey + "");
					context.fg("BaseSchemaName", schemaName);
					context.fg("BaseCatalogName", catalogName);
					context.fg("OTHER:ISAGGREGATE", column.IsAggregate);
					context.fg("OTHER:INTERNALPATH", column.InternalPath);
					context.fg("OTHER:INTERNALXMLPATH", column.InternalXmlPath);
					context.fg("CRITERIANAME", column.CriteriaName);
					if (column.MirrorToOutput) {
						context.fg("OTHER:MIRRORTOOUTPUT", "true");
					}
					context.Cp();
				}
			} finally {
				if (iterator != null) {
					((System.IDisposable)iterator).Dispose();
				}
			}

			// After the real columns, each entry of ServiceRequestBase.PagingColumns is emitted as
			// a string pseudo-column flagged IsPseudoColumn, with no IsKey, internal XML path or
			// mirror field.
			string[] pagingColumns = ServiceRequestBase.PagingColumns;
			for (int index = 0; index < pagingColumns.Length; index++) {
				string pagingColumn = pagingColumns[index];
				context.fg("ColumnName", pagingColumn);
				context.fg("DataTypeName", "string");
				context.fg("IsPseudoColumn", "true");
				context.fg("BaseSchemaName", schemaName);
				context.fg("BaseCatalogName", catalogName);
				context.fg("OTHER:ISAGGREGATE", "");
				context.fg("OTHER:INTERNALPATH", "");
				context.fg("CRITERIANAME", "");
				context.Cp();
			}
		}

		/// <summary>
		/// Follows the r chain from node and returns the first CriteriaGroup whose name is not
		/// "Criteria" and whose U.a() is positive. It returns null when the chain ends first. The
		/// name tests here and in Execute are case-sensitive.
		/// </summary>
		private CriteriaGroup FindCriteria(CriteriaNode node) {
			CriteriaGroup result = null;
			if (node.j.Equals("Criteria") || !(node is CriteriaGroup) || ((CriteriaGroup)node).U.a() <= 0) {
				if (node.r != null) {
					result = FindCriteria(node.r);
				}
			} else {
				result = (CriteriaGroup)node;
			}
			return result;
		}

		/// <summary>
		/// Only a CriteriaGroup node produces columns. node.r is handled first, so its columns come
		/// before this node's own children. A base whose h is "BusinessObject" gets an empty
		/// tableName, so the ends-in-Key table rule cannot mark its columns.
		/// </summary>
		private static void CollectColumns(CriteriaNode node, string expandName, string namePrefix, string pathPrefix, ColumnList<ColumnInfo2> columns, string tableName, ResultCollection<CriteriaNode> criteria) {
			if (node is CriteriaGroup) {
				CriteriaGroup group = (CriteriaGroup)node;
				if (node.r != null) {
					if (node.h.Equals("BusinessObject")) {
						CollectColumns(node.r, expandName, namePrefix, pathPrefix, columns, "", criteria);
					} else {
						CollectColumns(node.r, expandName, namePrefix, pathPrefix, columns, tableName, criteria);
					}
				}
				System.Collections.IEnumerator children = group.U.GetEnumerator();
				try {
					while (children.MoveNext()) {
						CriteriaNode child = (CriteriaNode)children.Current;
						// A child named expandName is flattened: the first entry of child.r's U is
						// walked with name prefix child_item_ and with the qualified XML path
						// prefix child/item. child.r must be a CriteriaGroup, or the cast throws.
						if (child.j.Equals(expandName)) {
							CriteriaNode item = ((CriteriaGroup)child.r).U.y(0).r;
							CollectColumns(item, "", child.j + "_" + item.j + "_", QualifyName(child) + "/" + QualifyName(item), columns, tableName, criteria);
						} else {
							// Key rules apply only when nothing is being expanded. A child is a
							// key if it is named Key or <parent>Key (for example CustomerKey under
							// Customer), if the requested table name ends in Key (which marks
							// every child), or if keyColumns lists it for this parent.
							if (expandName.Equals("") && (child.j.Equals("Key") || child.j.Equals(node.j + "Key") || tableName.EndsWith("Key") || (keyColumns.ContainsKey(node.j) && keyColumns.H(node.j).Equals(child.j)))) {
								AddNode(pathPrefix, new XmlStringBuilder(), new XmlStringBuilder(), namePrefix, child, columns, true, true, criteria);
							} else {
								AddNode(pathPrefix, new XmlStringBuilder(), new XmlStringBuilder(), namePrefix, child, columns, true, false, criteria);
							}
						}
					}
				} finally {
					System.IDisposable disposable = children as System.IDisposable;
					if (disposable != null) {
						disposable.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Prefixes the name with "b:" for the GP data-contract namespace or "c:" for the Common
		/// one, and leaves other names bare; the result forms the InternalXmlPath segments.
		/// </summary>
		private static string QualifyName(CriteriaNode node) {
			string result;
			if (StringUtil.CD(node.w, "http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP")) {
				result = "b:" + node.j;
			} else if (StringUtil.CD(node.w, "http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common")) {
				result = "c:" + node.j;
			} else {
				result = node.j;
			}
			return result;
		}

		/// <summary>
		/// Appends the node to the running name (joined by "_") and XML path (joined by "/"). A
		/// collection stops the descent and becomes one string column whose name ends in Aggregate.
		/// Other complex nodes add no column of their own, only their descendants' columns. Each
		/// child starts from fresh copies of the builders, so siblings never see each other's
		/// segments.
		/// </summary>
		private static void AddNode(string pathPrefix, XmlStringBuilder path, XmlStringBuilder name, string namePrefix, CriteriaNode node, ColumnList<ColumnInfo2> columns, bool includeAggregates, bool isKey, ResultCollection<CriteriaNode> criteria) {
			bool isAggregate = false;
			if (!ignoredColumns.Contains(node.j)) {
				name.dv((name.V() > 0 ? "_" : "") + node.j);
				path.dv((path.V() > 0 ? "/" : "") + QualifyName(node));
				if (IsCollection(node)) {
					isAggregate = true;
				}
				if (!isAggregate && node.r != null) {
					AddChildren(pathPrefix, path, name, namePrefix, node.r, columns, includeAggregates, isKey, criteria);
				}
				if (!isAggregate && node is CriteriaGroup) {
					CriteriaGroup group = (CriteriaGroup)node;
					System.Collections.IEnumerator children = group.U.GetEnumerator();
					try {
						while (children.MoveNext()) {
							CriteriaNode child = (CriteriaNode)children.Current;
							AddNode(pathPrefix, new XmlStringBuilder(path.ToString()), new XmlStringBuilder(name.ToString()), namePrefix, child, columns, includeAggregates, isKey, criteria);
						}
					} finally {
						System.IDisposable disposable = children as System.IDisposable;
						if (disposable != null) {
							disposable.Dispose();
						}
					}
				}
				string columnName = name.ToString();
				if (!IsComplex(node)) {
					AddColumn(pathPrefix, path.ToString(), columnName, namePrefix, node, columns, node.x, isAggregate, isKey, criteria);
				} else {
					if (isAggregate && includeAggregates) {
						AddColumn(pathPrefix, path.ToString(), columnName, namePrefix, node, columns, "string", isAggregate, isKey, criteria);
					}
				}
			}
		}

		/// <summary>
		/// Adds the children of node and of every node down its r chain, deepest first, each from
		/// copies of path and name. The builders passed in are left unchanged.
		/// </summary>
		private static void AddChildren(string pathPrefix, XmlStringBuilder path, XmlStringBuilder name, string namePrefix, CriteriaNode node, ColumnList<ColumnInfo2> columns, bool includeAggregates, bool isKey, ResultCollection<CriteriaNode> criteria) {
			if (node.r != null) {
				AddChildren(pathPrefix, path, name, namePrefix, node.r, columns, includeAggregates, isKey, criteria);
			}
			if (node is CriteriaGroup) {
				CriteriaGroup group = (CriteriaGroup)node;
				System.Collections.IEnumerator children = group.U.GetEnumerator();
				try {
					while (children.MoveNext()) {
						CriteriaNode child = (CriteriaNode)children.Current;
						AddNode(pathPrefix, new XmlStringBuilder(path.ToString()), new XmlStringBuilder(name.ToString()), namePrefix, child, columns, includeAggregates, isKey, criteria);
					}
				} finally {
					System.IDisposable disposable = children as System.IDisposable;
					if (disposable != null) {
						disposable.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// A node counts as a collection if its egn is "unbounded", if any node on its r chain is,
		/// or if its x passes StringUtil.lc with "ArrayOf".
		/// </summary>
		private static bool IsCollection(CriteriaNode node) {
			bool collection = node.egn.Equals("unbounded");
			if (!collection && node.r != null) 
				if (IsCollection(node.r))
					collection = true;
			if (StringUtil.lc(node.x, "ArrayOf", true)) {
				collection = true;
			}
			return collection;
		}

		/// <summary>
		/// True for a CriteriaGroup, or when any node down the r chain is one.
		/// </summary>
		private static bool IsComplex(CriteriaNode node) {
			bool complex = false;
			if (node is CriteriaGroup) {
				complex = true;
			} else  {
				if (node.r != null) {
					complex = IsComplex(node.r);
				}
			}
			return complex;
		}

		private static void AssignCriteriaName(ColumnInfo2 column, ResultCollection<CriteriaNode> criteria, string columnName) {
			if (column != null && criteria.a() > 0 && !StringUtil.xD(columnName) ) {
				// When matching runs, an unmatched column ends with "" rather than null. When the
				// guard fails, the name stays null.
				column.CriteriaName = "";
				
				System.Collections.IEnumerator items = criteria.GetEnumerator();
				try {
					while (items.MoveNext()) {
						CriteriaNode item = (CriteriaNode)items.Current;
						string itemName = item.j;
						int keyIdCount = 0;
						// A trailing KeyId is set aside for the comparison and put back on the
						// stored criteria name.
						if (itemName.EndsWith("KeyId")) {
							itemName = StringSlicer.D(itemName, 0, itemName.Length - 5);
							keyIdCount++;
						}
						bool matches = false;
						if (StringUtil.CD(itemName, StringSlicer.D(columnName, 0, columnName.Length - 2)) || StringUtil.CD(itemName, columnName)) {
							matches = true;
						}
						if ((columnName.StartsWith("Key") && StringUtil.CD(itemName, StringSlicer.D(columnName, 3, columnName.Length))) || matches) {
							column.CriteriaName = keyIdCount > 0 ? itemName + "KeyId" : itemName;
							// Removing the entry lets each criteria field name at most one column,
							// the first one built. Breaking right away keeps the enumerator from
							// moving on after the collection changed.
							criteria.Remove(item);
							break ;
						}
					}
				} finally {
					System.IDisposable disposable = items as System.IDisposable;
					if (disposable != null) {
						disposable.Dispose();
					}
				}
			}
		}

		private static void AddColumn(string pathPrefix, string path, string name, string namePrefix, CriteriaNode node, ColumnList<ColumnInfo2> columns, string dataType, bool isAggregate, bool isKey, ResultCollection<CriteriaNode> criteria) {
			ColumnInfo2 column = new ColumnInfo2();
			// InternalPath keeps the raw underscore-joined name with its prefix, taken before the
			// renames below.
			column.InternalPath = namePrefix + name;
			// With a prefix, the literal "[{0}]/" sits between it and the path: "b:Lines/b:Line"
			// and "b:Amount" give "b:Lines/b:Line[{0}]/b:Amount". Without a prefix the path stands
			// alone.
			column.InternalXmlPath = pathPrefix + (pathPrefix.Length == 0 ? "" : "[{0}]/") + path;

			if (isAggregate) {
				name = name + "Aggregate";
			}
			if (namePrefix.Length > 0) {
				name = StringSlicer.D(namePrefix, 0, namePrefix.IndexOf("_") + 1) + name;
			}
			// Suffix rules run while underscores still mark segment breaks; the underscores are
			// removed only afterwards, so "Customer_Name" becomes "CustomerName".
			if (node.j.Equals("Value") && name.EndsWith("_Value")) {
				name = StringSlicer.D(name, 0, name.Length - 6);
			}
			if (name.EndsWith("Key_Id")) {
				name = StringSlicer.D(name, 0, name.Length - 6) + "Id";
			}

			name = name.Replace("_", "");

			if (StringUtil.CD(name, "BatchID")) {
				isKey = true;
			}

			AssignCriteriaName(column, criteria, name);

			column.ColumnName = name;
			column.DataTypeName = dataType;
			column.IsAggregate = isAggregate + "";
			column.IsKey = isKey;

			columns.Add(column);
		}

		public string GetDescription() {
			string description = "";
			return description;
		}
	}
}
