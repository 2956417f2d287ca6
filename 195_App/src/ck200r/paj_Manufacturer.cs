/*
 * Builds the column descriptions for one table during schema discovery. IB loads connection names
 * and options into fields, then calls ReadFlavorSchema or ReadQuerySchema depending on r(). The
 * flavor path gets column descriptions from a pfJ reader, sorts them with KeyColumnsFirstComparer,
 * and either merges them across flavors or filters them to one flavor. The query path builds a
 * SELECT over the bucket, scope and collection, unnesting the child path for child tables, and
 * samples it through a pfu reader. Both paths pass names through MakeColumnNamesUnique. Each
 * description is a run of J.GX name/value calls ended by J.DT, and all of them depend on the
 * fields IB sets first.
 */
using System;
using System.Collections;

namespace ck200r
{
internal class paV : ppK, nf
{
	private string tableName;
	private string flavorSeparator;
	private string childSeparator;
	private string periodsSeparator;
	private string dataverseSeparator;
	/// <summary>
	/// False only when TypeDetectionScheme matches "none" through Vb.UN; the query path sends it to
	/// the reader as the typedetection option.
	/// </summary>
	private bool detectTypes;
	/// <summary>
	/// From ExposeTTL; when set, both paths add a TTL column beside the id column.
	/// </summary>
	private bool exposeTtl;
	/// <summary>
	/// Changes how child tables link to their parent. When set, the id column is a key and a
	/// read-only parent-id column references the parent. When unset, the id column is a non-key
	/// reference to the parent's id.
	/// </summary>
	private bool newChildJoinsMode;
	private string catalogName;
	private string schemaName;
	/// <summary>
	/// Passed with every data column name to pfC.x before the name is written.
	/// </summary>
	private int maxColumnNameSize;

	public string IY()
	{
		string result = "";
		return result;
	}

	private void AddBaseNames()
	{
		this.J.GX("BaseCatalogName", catalogName);
		this.J.GX("BaseSchemaName", schemaName);
	}

	/// <summary>
	/// Keeps, in input order, only the columns whose ppK.l value equals flavor under ordinary
	/// case-sensitive string equality, then de-duplicates their names.
	/// </summary>
	private RIJ[] FilterByFlavor(RIJ[] columns, string flavor)
	{
		hab<RIJ> matching = new hab<RIJ>();
		foreach (RIJ column in columns)
		{
			if (column.ET(ppK.l).Equals(flavor))
			{
				matching.Add(column);
			}
		}
		return MakeColumnNamesUnique(matching.V());
	}

	/// <summary>
	/// Collapses columns from different flavors that share the same prefix and path into one entry,
	/// kept at the position where the key was first seen.
	/// </summary>
	private RIJ[] MergeFlavorColumns(RIJ[] columns)
	{
		hab<RIJ> merged = new hab<RIJ>();
		RRC<string, int> positions = new RRC<string, int>();
		for (int index = 0; index < columns.Length; index++)
		{
			string path = columns[index].ET(ppK.S);
			if (Vb.hA(path))
			{
				path = columns[index].ET(ppK.dgd);
			}
			string prefix = columns[index].ET(ppK.dfw);
			// The key joins the ppK.dfw prefix and the path, which is ppK.S or, when Vb.hA holds
			// for it, ppK.dgd. A column with prefix "a" and path "x" gets the key "a|x".
			string key = prefix + "|" + path;
			if (positions.ContainsKey(key))
			{
				int position = positions.e(key);
				RIJ existing = merged.SN(position);
				string existingType = existing.ET("DataTypeName");
				string currentType = columns[index].ET("DataTypeName");
				// A duplicate key changes nothing when the kept type is "string" or matches the
				// new one. Example: a kept "integer" followed by "double" replaces that slot with
				// a copy typed "string". Any later duplicate of the key is then compatible.
				bool compatible = (Vb.UN(existingType, "string") || Vb.UN(existingType, currentType));
				if (! compatible)
				{
					RIJ widened = this.J.DD();
					widened.EK(true);
					widened.ER(existing);
					merged.i(position, widened);
					widened.SE("DataTypeName", "string");
				}
			}
			else
			{
				positions.L(key, merged.QX());
				merged.Add(columns[index]);
			}
		}
		return MakeColumnNamesUnique(merged.V());
	}

	/// <summary>
	/// Keeps the first spelling of each case-insensitive name and suffixes the later ones with
	/// their prior count. Example: "Name", "name", "NAME" become "Name", "name_1", "NAME_2". Array
	/// order and length are kept.
	/// </summary>
	private RIJ[] MakeColumnNamesUnique(RIJ[] columns)
	{
		RIJ[] result = new RIJ[columns.Length];
		RRC<string, int> counts = new RRC<string, int>();
		for (int index = 0; index < columns.Length; index++)
		{
			string name = columns[index].ET("ColumnName");
			string lowerName = name.ToLower();
			if (counts.ContainsKey(lowerName))
			{
				int count = counts.e(lowerName);
				counts.L(lowerName, count + 1);
				// The renamed entry goes into result at the same index, and the input array is
				// left holding the original.
				RIJ renamed = this.J.DD();
				renamed.EK(true);
				Vb.hN(columns[index], renamed, false);
				renamed.SE("ColumnName", System.String.Concat(name, "_", count));
				result[index] = renamed;
			}
			else
			{
				counts.L(lowerName, 1);
				result[index] = columns[index];
			}
		}
		return result;
	}

	/// <summary>
	/// Handles top-level tables only; a non-empty child path hands both arguments unchanged to
	/// ReadQuerySchema.
	/// </summary>
	private void ReadFlavorSchema(hnX tableInfo, ppQ names)
	{
		string bucket = names.z(tableName);
		string scope = names.De(tableName);
		string collection = names.DP(tableName);
		string flavor = names.Dx(tableName);
		string childPath = names.DW(tableName);
		string idColumn = ppK.f(periodsSeparator);
		string ttlColumn = ppK.c(periodsSeparator);
		bool isTopLevel = childPath.Equals("");
		if (! isTopLevel)
		{
			ReadQuerySchema(tableInfo, names);
		}
		else
		{
			string flavorValue = pfC.n(flavor);
			K.SE("bucket", bucket);
			K.SE("scope", scope);
			K.SE("collection", collection);
			K.SE("mode", "schema");
			bool allFlavors = Vb.hA(flavor);
			if (allFlavors)
			{
				K.SE("allflavors", "true");
			}
			pfJ schemaReader = new pfJ();
			RIJ[] columns = this.J.GK(schemaReader, K);
			// The parent id is null because a top-level table has no parent column.
			Vb.oS(columns, new KeyColumnsFirstComparer(idColumn, null, ttlColumn));
			bool mergeFlavors = Vb.hA(flavor);
			if (mergeFlavors)
			{
				columns = this.MergeFlavorColumns(columns);
			}
			else
			{
				columns = FilterByFlavor(columns, flavorValue);
			}
			// The id column is always written first as a string key with ppK.C set, whether or not
			// the reader returned it. The optional TTL row and then the data columns follow.
			this.J.GX("TableName", tableName);
			this.J.GX("ColumnName", idColumn);
			this.J.GX("DataTypeName", "string");
			this.J.GX("IsKey", "true");
			this.J.GX(ppK.C, "true");
			AddBaseNames();
			this.J.DT();
			bool addTtl = exposeTtl;
			if (addTtl)
			{
				this.J.GX("TableName", tableName);
				this.J.GX("ColumnName", ttlColumn);
				this.J.GX("DataTypeName", "integer");
				this.J.GX(ppK.dfy, "true");
				AddBaseNames();
				this.J.DT();
			}
			// Data columns are never keys; their path and prefix are copied from the reader's
			// description.
			foreach (RIJ column in columns)
			{
				this.J.GX("TableName", tableName);
				this.J.GX("ColumnName", pfC.x(column.ET("ColumnName"), this.maxColumnNameSize));
				this.J.GX("DataTypeName", column.ET("DataTypeName"));
				this.J.GX("IsKey", "false");
				this.J.GX(ppK.C, "false");
				this.J.GX(ppK.S, column.ET(ppK.S));
				this.J.GX(ppK.dfw, column.ET(ppK.dfw));
				AddBaseNames();
				this.J.DT();
			}
		}
	}

	/// <summary>
	/// Builds a sampling query for the table and describes the columns the reader finds in its
	/// results.
	/// </summary>
	private void ReadQuerySchema(hnX tableInfo, ppQ names)
	{
		string bucket = names.z(tableName);
		string scope = names.De(tableName);
		string collection = names.DP(tableName);
		string filter = names.Dx(tableName);
		string childPath = names.DW(tableName);
		string idColumn = ppK.f(periodsSeparator);
		string parentIdColumn = ppK.n(periodsSeparator);
		string ttlColumn = ppK.c(periodsSeparator);
		// The table's ppK.j setting hides the id; the default is false.
		bool hideId = Vb.UM(tableInfo.QH(ppK.j), false);
		bool isChild = (! Vb.hA(childPath));
		// The collection is the qualifier for META and the select list unless Vb.hA holds for it,
		// in which case the bucket is used.
		string source = (Vb.hA(collection)) ? (bucket) : (collection);
		RJI query = new RJI();
		query.DA("SELECT ");
		bool condition = hideId;
		if (! condition)
		{
			// Example for a top-level table with no TTL: SELECT META(src).id AS id, src.* FROM
			// bucket.scope.collection LIMIT n, with each name passed through ppK.W.
			query.DA("META(").DA(ppK.W(source)).DA(").id AS ").DA(ppK.W(idColumn)).DA(", ");
		}
		condition = ! exposeTtl;
		if (! condition)
		{
			query.DA("META(").DA(ppK.W(source)).DA(").expiration AS ").DA(ppK.W(ttlColumn)).DA(", ");
		}
		condition = isChild;
		if (! condition)
		{
			query.DA(ppK.W(source)).DA(".* FROM ").DA(ppK.W(bucket));
			condition = (! Vb.hA(scope));
			if (condition)
			{
				query.DA(".").DA(ppK.W(scope));
			}
			condition = (! Vb.hA(collection));
			if (condition)
			{
				query.DA(".").DA(ppK.W(collection));
			}
		}
		else
		{
			// A scalar-array child is aliased `value`; an object child is expanded with .*.
			string childOptions = names.Df(tableName);
			bool isScalarArray = names.Dc(tableName);
			query.DA(ppK.W(childPath));
			condition = (! isScalarArray);
			if (! condition)
			{
				query.DA(" AS `value`");
			}
			else
			{
				query.DA(".*");
			}
			condition = ! newChildJoinsMode;
			if (! condition)
			{
				// The constant 'x' makes the reader report a parent-id column so it can be flagged
				// below.
				query.DA(", 'x' AS `").DA(parentIdColumn).DA("` ");
			}
			query.DA(" FROM ").DA(ppK.W(bucket));
			condition = (! Vb.hA(scope));
			if (condition)
			{
				query.DA(".").DA(ppK.W(scope));
			}
			condition = (! Vb.hA(collection));
			if (condition)
			{
				query.DA(".").DA(ppK.W(collection));
			}
			string unnestSource = (Vb.hA(collection)) ? (bucket) : (collection);
			// The FROM target is followed by ppK.k's text, built from the source, child path,
			// separator and options, and then aliased as the child path, which the select list
			// already names.
			query.DA(ppK.k(ppK.W(unnestSource), childPath, childSeparator, childOptions));
			query.DA(" AS ").DA(ppK.W(childPath));
		}
		condition = Vb.hA(filter);
		if (! condition)
		{
			// The filter text is appended as given, after the source qualifier.
			query.DA(" WHERE ").DA(ppK.W(source)).DA(".").DA(filter);
		}
		// RowScanDepth caps how many rows are sampled.
		query.DA(" LIMIT ").DA(K.ET("RowScanDepth"));
		K.SE("mode", "schema,pathspecs");
		K.SE("query", query.ToString());
		K.SE("typedetection", (detectTypes) ? ("true") : ("false"));
		pfu queryReader = new pfu();
		RIJ[] columns = J.GK(queryReader, K);
		Vb.oS(columns, new KeyColumnsFirstComparer(idColumn, parentIdColumn, ttlColumn));
		columns = MakeColumnNamesUnique(columns);
		foreach (RIJ column in columns)
		{
			string name = column.ET("ColumnName");
			// Each role applies only when its option allows it. A hidden id never matches, the
			// parent id needs newChildJoinsMode, and the TTL needs exposeTtl.
			bool isId = !hideId && RJX.s(name, idColumn);
			bool isParentId = !hideId && RJX.s(name, parentIdColumn) && newChildJoinsMode;
			bool isTtl = RJX.s(name, ttlColumn) && exposeTtl;
			J.GX("TableName", tableName);
			J.GX("ColumnName", pfC.x(name, maxColumnNameSize));
			// Id and parent-id columns are forced to string and the TTL column to long; other
			// columns keep the reader's type.
			condition = !(isId || isParentId);
			if (! condition)
			{
				J.GX("DataTypeName", "string");
			}
			else
			{
				condition = !isTtl;
				if (! condition)
				{
					J.GX("DataTypeName", "long");
				}
				else
				{
					J.GX("DataTypeName", column.ET("DataTypeName"));
				}
			}
			// An id in a top-level table is a key. In a child table it is a key only under
			// newChildJoinsMode; otherwise it references the parent table's id column.
			condition = !isId;
			if (! condition)
			{
				condition = isChild;
				if (! condition)
				{
					J.GX("IsKey", Vb.hR(isId));
				}
				else
				{
					condition = !newChildJoinsMode;
					if (! condition)
					{
						J.GX("IsKey", "true");
						J.GX(ppK.dfz, "true");
					}
					else
					{
						J.GX("IsKey", "false");
						J.GX("References", System.String.Concat("[", names.L(tableName), "].[", idColumn, "]"));
					}
				}
			}
			else
			{
				J.GX("IsKey", "false");
			}
			// The parent id references names.V(tableName)'s id column and is read-only.
			condition = !isParentId;
			if (! condition)
			{
				J.GX(ppK.O, "true");
				J.GX("References", System.String.Concat("[", names.V(tableName), "].[", idColumn, "]"));
				J.GX("IsReadOnly", "true");
				J.GX(ppK.dfz, "true");
			}
			condition = !isTtl;
			if (! condition)
			{
				J.GX(ppK.dfy, "true");
				// TTL is read-only only in child tables.
				condition = !isChild;
				if (! condition)
				{
					J.GX("IsReadOnly", "true");
				}
			}
			J.GX(ppK.C, Vb.hR(isId));
			J.GX(ppK.S, column.ET(ppK.S));
			J.GX(ppK.dfw, column.ET(ppK.dfw));
			condition = isId;
			if (! condition)
			{
				J.GX(ppK.S, column.ET(ppK.S));
			}
			AddBaseNames();
			J.DT();
		}
		// When sampling finds no columns, id, parent-id and TTL rows are written anyway, each
		// under the same conditions as above. The table therefore still has its key and link
		// columns.
		condition = !(columns.Length == 0);
		if (! condition)
		{
			condition = hideId;
			if (! condition)
			{
				this.J.GX("TableName", this.tableName);
				this.J.GX("ColumnName", idColumn.ToLower());
				this.J.GX("DataTypeName", "string");
				condition = isChild;
				if (! condition)
				{
					this.J.GX("IsKey", "true");
				}
				else
				{
					condition = (! this.newChildJoinsMode);
					if (! condition)
					{
						this.J.GX("IsKey", "true");
						this.J.GX(ppK.dfz, "true");
					}
					else
					{
						this.J.GX("IsKey", "false");
						this.J.GX("References", "[" + names.L(this.tableName) + "].[" + ppK.f(this.periodsSeparator) + "]");
					}
				}
				this.J.GX(ppK.C, "true");
				this.J.GX(ppK.S, ppK.f(this.periodsSeparator));
				this.J.GX(ppK.dfw, "");
				AddBaseNames();
				this.J.DT();
			}
			condition = (! this.newChildJoinsMode || ! isChild);
			if (! condition)
			{
				this.J.GX("TableName", this.tableName);
				this.J.GX("ColumnName", parentIdColumn.ToLower());
				this.J.GX("DataTypeName", "string");
				this.J.GX(ppK.O, "true");
				this.J.GX("IsReadOnly", "true");
				this.J.GX("References", "[" + names.V(this.tableName) + "].[" + ppK.f(this.periodsSeparator) + "]");
				this.J.GX(ppK.dfz, "true");
				this.J.GX(ppK.S, parentIdColumn);
				this.J.GX(ppK.dfw, "");
				AddBaseNames();
				this.J.DT();
			}
			condition = (! this.exposeTtl);
			if (! condition)
			{
				this.J.GX("TableName", this.tableName);
				this.J.GX("ColumnName", ttlColumn.ToLower());
				this.J.GX("DataTypeName", "string");
				this.J.GX(ppK.dfy, "true");
				condition = (! isChild);
				if (! condition)
				{
					this.J.GX("IsReadOnly", "true");
				}
				this.J.GX(ppK.S, ppK.c(this.periodsSeparator));
				this.J.GX(ppK.dfw, "");
				AddBaseNames();
				this.J.DT();
			}
		}
	}

	/// <summary>
	/// Reads the settings before any reading starts, because both schema methods use these fields
	/// and K.
	/// </summary>
	public void IB(ROO context)
	{
		this.e(context);
		this.catalogName = ((II)context.EQ("connection")).JS();
		this.schemaName = ((II)context.EQ("connection")).JA();
		this.tableName = context.EJ("tablename");
		this.flavorSeparator = this.K.ET("FlavorSeparator");
		this.childSeparator = this.K.ET("ChildSeparator");
		this.periodsSeparator = this.K.ET("PeriodsSeparator");
		this.dataverseSeparator = this.K.ET("DataverseSeparator");
		string[] dataverses = ppK.Dx(this.K.ET("Dataverse"));
		this.detectTypes = (! Vb.UN(this.K.ET("TypeDetectionScheme"), "none"));
		this.exposeTtl = Vb.UM(this.K.ET("ExposeTTL"), false);
		this.maxColumnNameSize = Vb.UH(this.K.ET("MaxColumnNameSize"), -1);
		this.newChildJoinsMode = Vb.UM(this.K.ET("NewChildJoinsMode"), false);
		ppQ names = new ppQ(dfu, dft);
		names.e(this.flavorSeparator);
		names.P(this.childSeparator);
		names.x(this.dataverseSeparator);
		names.W(! (dataverses == null));
		names.f(dataverses);
		names.P(context, this.tableName);
		hnX tableInfo = uQ.h(context, names.L(this.tableName), true);
		// A true r() takes the flavor path; child tables still end up in ReadQuerySchema through
		// it.
		bool useQuery = ! r();
		if (! useQuery)
		{
			ReadFlavorSchema(tableInfo, names);
		}
		else
		{
			ReadQuerySchema(tableInfo, names);
		}
	}

}


/// <summary>
/// Sorts column descriptions by ppK.S path in tiers: id first, then parent id, then TTL, then Vb.oo
/// on the paths. Example: paths "b", ttl, id sort to id, ttl, b.
/// </summary>
internal sealed class KeyColumnsFirstComparer : System.Collections.IComparer
{
	private string idColumn;
	private string parentIdColumn;
	private string ttlColumn;

	public KeyColumnsFirstComparer(string idColumn, string parentIdColumn, string ttlColumn)
	{
		this.idColumn = idColumn;
		this.parentIdColumn = parentIdColumn;
		this.ttlColumn = ttlColumn;
	}

	public int Compare(object b, object c)
	{
		RIJ first = (RIJ) b;
		RIJ second = (RIJ) c;
		try
		{
			string firstPath = first.ET(ppK.S);
			string secondPath = second.ET(ppK.S);
			bool firstIsId = Vb.UN(firstPath, idColumn);
			bool secondIsId = Vb.UN(secondPath, idColumn);
			bool decided = (firstIsId && secondIsId);
			if (decided)
			{
				return 0;
			}
			decided = firstIsId;
			if (decided)
			{
				return -1;
			}
			decided = secondIsId;
			if (decided)
			{
				return 1;
			}
			bool firstIsParentId = Vb.UN(firstPath, parentIdColumn);
			bool secondIsParentId = Vb.UN(secondPath, parentIdColumn);
			decided = (firstIsParentId && secondIsParentId);
			if (decided)
			{
				return 0;
			}
			decided = firstIsParentId;
			if (decided)
			{
				return -1;
			}
			decided = secondIsParentId;
			if (decided)
			{
				return 1;
			}
			bool firstIsTtl = Vb.UN(firstPath, ttlColumn);
			bool secondIsTtl = Vb.UN(secondPath, ttlColumn);
			decided = (firstIsTtl && secondIsTtl);
			if (decided)
			{
				return 0;
			}
			decided = firstIsTtl;
			if (decided)
			{
				return -1;
			}
			decided = secondIsTtl;
			if (decided)
			{
				return 1;
			}
			return Vb.oo(firstPath, secondPath);
		}
		catch (fD)
		{
			return 0;
		}
	}

}


}
