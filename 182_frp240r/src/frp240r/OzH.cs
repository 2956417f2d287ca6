/*
 * Describes table columns from a PostgreSQL catalog query. A static table maps native type names
 * to a type code and default size, precision and scale, and the constructor hands the base class
 * the query built by BuildQuery. The instance d() walks the result rows and reads each value by
 * its position in that query's select list. It passes those values to the static R, which derives
 * size, precision and scale from the catalog length and type modifier through E, V and x, maps the
 * name to a code with d, and builds a TTz. The static lookups are filled once, in the static
 * constructor.
 */
using frp240r;
using System;
using System.Collections.Generic;

namespace frp240r
{
	internal sealed class OzH : OzV
	{
		/// <summary>
		/// Names that ResolveColumnSize reports as 2147483647 whatever size was computed for them.
		/// </summary>
		private static HashSet<string> unboundedTypes;
		/// <summary>
		/// Names that ResolveColumnSize reports as 2147483647 only when their computed column size
		/// is negative.
		/// </summary>
		private static HashSet<string> unboundedWhenUnsizedTypes;
		/// <summary>
		/// Raw type rows: name, type code, then optional column size, precision and scale, in that
		/// order.
		/// </summary>
		public static object[] dtu;
		/// <summary>
		/// Per-name lookups filled from dtu's rows and keyed by the exact name as written in the
		/// row.
		/// </summary>
		private static TNV<string, int> sqlTypes;
		private static TNV<string, int> columnSizes;
		private static TNV<string, int> precisions;
		private static TNV<string, int> scales;
		/// <summary>
		/// Sizes that E uses for a type with a positive catalog length; only interval is entered,
		/// so E reports 70 for it instead of its catalog length.
		/// </summary>
		private static TNV<string, int> fixedColumnSizes;
		static OzH()
		{
			unboundedTypes = new HashSet<string>();
			unboundedWhenUnsizedTypes = new HashSet<string>();
			// Negative entries are markers, not values. In the size column, -1 means the modifier
			// minus 4, -2 means the high 16 bits of the modifier minus 4, and -3 means a positive
			// modifier as is. In the scale column, -1, -2 and -3 select the decoding done in x.
			object[] types = new object[]
			{
				new object[]
				{
					"text",
					16,
					-1
				},
				new object[]
				{
					"character varying",
					16,
					-1
				},
				new object[]
				{
					"varchar",
					16,
					-1
				},
				new object[]
				{
					"char",
					23,
					-1
				},
				new object[]
				{
					"character",
					23,
					-1
				},
				new object[]
				{
					"bpchar",
					23,
					-1
				},
				new object[]
				{
					"nvarchar",
					16,
					-1
				},
				new object[]
				{
					"json",
					16,
					-1
				},
				new object[]
				{
					"jsonb",
					16,
					-1
				},
				new object[]
				{
					"xml",
					16,
					-1
				},
				new object[]
				{
					"tsquery",
					16,
					-1
				},
				new object[]
				{
					"tsvector",
					16,
					-1
				},
				new object[]
				{
					"vector",
					16,
					-1
				},
				new object[]
				{
					"txid_snapshot",
					16,
					-1
				},
				new object[]
				{
					"geometry",
					16,
					-1
				},
				new object[]
				{
					"super",
					16,
					-1
				},
				new object[]
				{
					"point",
					16
				},
				new object[]
				{
					"line",
					16
				},
				new object[]
				{
					"lseg",
					16
				},
				new object[]
				{
					"box",
					16
				},
				new object[]
				{
					"path",
					16,
					-1
				},
				new object[]
				{
					"polygon",
					16,
					-1
				},
				new object[]
				{
					"circle",
					16
				},
				new object[]
				{
					"macaddr",
					16,
					17
				},
				new object[]
				{
					"refcursor",
					16,
					64
				},
				new object[]
				{
					"name",
					16,
					64
				},
				new object[]
				{
					"cidr",
					16,
					50
				},
				new object[]
				{
					"inet",
					16,
					50
				},
				new object[]
				{
					"bit",
					16,
					-3
				},
				new object[]
				{
					"bit varying",
					16,
					-3
				},
				new object[]
				{
					"varbit",
					16,
					-3
				},
				new object[]
				{
					"uuid",
					9
				},
				new object[]
				{
					"smallint",
					10,
					2,
					5
				},
				new object[]
				{
					"int2",
					10,
					2,
					5
				},
				new object[]
				{
					"smallserial",
					10,
					2,
					5
				},
				new object[]
				{
					"serial2",
					10,
					2,
					5
				},
				new object[]
				{
					"integer",
					11,
					4,
					10
				},
				new object[]
				{
					"int",
					11,
					4,
					10
				},
				new object[]
				{
					"int4",
					11,
					4,
					10
				},
				new object[]
				{
					"serial",
					11,
					4,
					10
				},
				new object[]
				{
					"serial4",
					11,
					4,
					10
				},
				new object[]
				{
					"bigint",
					12,
					8,
					19
				},
				new object[]
				{
					"int8",
					12,
					8,
					19
				},
				new object[]
				{
					"bigserial",
					12,
					8,
					19
				},
				new object[]
				{
					"serial8",
					12,
					8,
					19
				},
				new object[]
				{
					"bytea",
					1,
					-1
				},
				new object[]
				{
					"varbyte",
					1,
					-1
				},
				new object[]
				{
					"boolean",
					3,
					1
				},
				new object[]
				{
					"bool",
					3,
					1
				},
				new object[]
				{
					"interval",
					16,
					70
				},
				new object[]
				{
					"intervaly2m",
					16,
					70
				},
				new object[]
				{
					"intervald2s",
					16,
					70
				},
				new object[]
				{
					"time",
					17,
					0,
					0,
					-2
				},
				new object[]
				{
					"timetz",
					17,
					0,
					0,
					-2
				},
				new object[]
				{
					"timestamp",
					6,
					29,
					0,
					-2
				},
				new object[]
				{
					"timestamptz",
					6,
					35,
					0,
					-2
				},
				new object[]
				{
					"date",
					5,
					4
				},
				new object[]
				{
					"real",
					15,
					4,
					7
				},
				new object[]
				{
					"float4",
					15,
					4,
					7
				},
				new object[]
				{
					"double",
					8,
					8,
					15
				},
				new object[]
				{
					"double precision",
					8,
					8,
					15
				},
				new object[]
				{
					"float8",
					8,
					8,
					15
				},
				new object[]
				{
					"numeric",
					7,
					-2,
					-1,
					-1
				},
				new object[]
				{
					"decimal",
					7,
					-2,
					-1,
					-1
				},
				new object[]
				{
					"money",
					7,
					8,
					19,
					-3
				}
			};
			OzH.dtu = types;
			OzH.sqlTypes = new TNV<string, int>();
			OzH.columnSizes = new TNV<string, int>();
			OzH.precisions = new TNV<string, int>();
			OzH.scales = new TNV<string, int>();
			OzH.fixedColumnSizes = new TNV<string, int>();
			// Missing trailing entries become 0, so point, which has two entries, gets size,
			// precision and scale 0.
			foreach (object entry in OzH.dtu)
			{
				object[] row = (object[])entry;
				string typeName = (string)row[0];
				OzH.sqlTypes.u(typeName, (int)row[1]);
				OzH.columnSizes.u(typeName, row.Length > 2 ? (int)row[2] : 0);
				OzH.precisions.u(typeName, row.Length > 3 ? (int)row[3] : 0);
				OzH.scales.u(typeName, row.Length > 4 ? (int)row[4] : 0);
			}
			// Some of these names also carry a -1 size in dtu. Listing them here makes
			// ResolveColumnSize ignore whatever size was computed for them.
			unboundedTypes.Add("text");
			unboundedTypes.Add("bytea");
			unboundedTypes.Add("vector");
			unboundedTypes.Add("point");
			unboundedTypes.Add("line");
			unboundedTypes.Add("lseg");
			unboundedTypes.Add("box");
			unboundedTypes.Add("path");
			unboundedTypes.Add("polygon");
			unboundedTypes.Add("circle");
			unboundedWhenUnsizedTypes.Add("bpchar");
			// Copies interval's table size of 70 so that it takes precedence over the catalog
			// length in E.
			OzH.fixedColumnSizes.u("interval", OzH.columnSizes.t("interval"));
		}
		/// <summary>
		/// The 17 select-list positions are read by index in d(). Every UNION branch must keep the
		/// same count and order of positions.
		/// </summary>
		private static string BuildQuery(string schema, string table, string typeOid, string[] restrictions)
		{
			OKc query = new OKc();
			// Position 4 is YES only when neither the column nor its domain is NOT NULL, and
			// position 6 reports 63 for enum types. Position 14 is '1' when the default depends on
			// a sequence or its expression starts with "identity"(.
			query.NH("( SELECT a.attname,\nc.relname,\nn.nspname,\na.attnum,\ncase a.attnotnull OR (t.typtype = 'd' AND t.typnotnull) WHEN 'false' THEN 'YES' ELSE 'NO' END,\nt.typname,\nCASE WHEN t.typtype IN('e') THEN 63 ELSE t.typlen END,\na.atttypmod,\nNULL,\ncurrent_database(),\ndsc.description,\na.attrelid,\nCASE con.contype WHEN 'p' THEN 'YES' ELSE 'NO' END,\ncon.confrelid,\nCASE WHEN sqs.sqname IS NULL THEN CASE WHEN pg_get_expr(def.adbin, def.adrelid) like '\"identity\"(%' THEN '1' ELSE '0' END ELSE '1' END,\ncon.conname,\npg_get_expr(def.adbin, def.adrelid)\nFROM pg_catalog.pg_namespace n \n");
			// With a type OID, columns come from the relation behind that composite type, and the
			// table filter is not applied.
			if (typeOid != null)
			{
				query.NH(" JOIN (SELECT r.oid, r.relname, pt.typnamespace FROM pg_catalog.pg_class r, pg_catalog.pg_type pt WHERE r.oid = pt.typrelid AND pt.typtype='c' AND pt.oid =").NH(typeOid).NH(" ) c");
				query.NH(" ON (c.typnamespace = n.oid) \n");
			}
			else
			{
				// Otherwise the join covers every relation in the namespace, with a relname
				// condition added when cJ.vm(table) is false.
				query.NH("  JOIN pg_catalog.pg_class c ON (c.relnamespace = n.oid ");
				if (!cJ.vm(table))
				{
					OzV.q(query.NH("AND "), "relname", table, "c.");
				}
				query.NH(")\n");
			}
			query.NH("JOIN pg_catalog.pg_attribute a ON (a.attrelid=c.oid)\nJOIN pg_catalog.pg_type t ON (a.atttypid = t.oid)\nLEFT JOIN pg_catalog.pg_attrdef def ON (a.attrelid=def.adrelid AND a.attnum = def.adnum)\nLEFT JOIN pg_catalog.pg_description dsc ON (c.oid=dsc.objoid AND a.attnum = dsc.objsubid)\n");
			// The primary-key test pads the space-joined conkey list and attnum with a space on
			// each side. So conkey {1,11} becomes ' 1 11 ', which matches attnum 1 or 11 but not
			// 2. System and dropped columns are excluded by attnum > 0 and attisdropped.
			query.NH("LEFT JOIN pg_catalog.pg_constraint con ON (con.contype IN ('p') AND a.attrelid = con.conrelid \nAND strpos(rpad(lpad(array_to_String(con.conkey, ' '),length(array_to_String(con.conkey, ' '))+1),length(array_to_String(con.conkey, ' '))+2), rpad(lpad(a.attnum::text,length(a.attnum::text)+1),length(a.attnum::text)+2))>0)\nLEFT JOIN \n(SELECT sq.relname AS sqname, dps.objid as depobj  FROM pg_depend dps JOIN pg_catalog.pg_class sq on (dps.refobjid = sq.oid and sq.relkind = 'S')) AS sqs ON sqs.depobj = def.oid\nWHERE a.attnum > 0 AND NOT a.attisdropped ");
			// When no schema is given, the relation name is filtered by the restrictions passed in
			// instead.
			if (!cJ.vm(schema))
			{
				OzV.q(query.NH("AND "), "nspname", schema, "n.");
			}
			else
			{
				OzV.u(query.NH("AND "), "c.relname", restrictions);
			}
			query.NH(" AND attname LIKE '%' ORDER BY 3, 2, 4)");
			// When Olc.K is set, two more branches add columns from SVV_EXTERNAL_COLUMNS and
			// pg_get_late_binding_view_cols(). Positions they lack get fixed values: length -1,
			// modifier 0, no primary key and not auto-increment.
			if (Olc.K)
			{
				query.NH("\nUNION ALL ((\n");
				query.NH("SELECT columnname, tablename, schemaname, columnnum, ");
				// part_key 0 is reported as nullable YES, while late-binding view columns are
				// always NO.
				query.NH("CASE part_key WHEN 0 THEN 'YES' ELSE 'NO' END, ");
				query.NH("external_type, -1, 0, -1, ");
				query.NH("current_database(), NULL, NULL, 'NO', NULL, '0', '', NULL\n");
				query.NH("FROM SVV_EXTERNAL_COLUMNS WHERE 1=1\n");
				if (!cJ.vm(schema))
				{
					OzV.q(query.NH(" AND "), "schemaname", schema, "");
				}
				if (!cJ.vm(table))
				{
					OzV.q(query.NH(" AND "), "tablename", table, "");
				}
				query.NH(" ORDER BY 3, 2, 4)");
				query.NH("\nUNION ALL (\n");
				query.NH("SELECT col_name, view_name, view_schema, col_num, ");
				query.NH("'NO', ");
				query.NH("col_type, -1, 0, -1, ");
				query.NH("current_database(), NULL, NULL, 'NO', NULL, '0', '', NULL\n");
				query.NH("FROM pg_get_late_binding_view_cols() cols(view_schema name, view_name name, col_name name, col_type text, col_num int)\nWHERE 1=1\n");
				if (!cJ.vm(schema))
				{
					OzV.q(query.NH(" AND "), "view_schema", schema, "");
				}
				if (!cJ.vm(table))
				{
					OzV.q(query.NH(" AND "), "view_name", table, "");
				}
				query.NH(" ORDER BY 3, 2, 4))");
			}
			return query.ToString();
		}
		
		/// <summary>
		/// Empty names get code 16, and so do uuid or time/timetz when the matching flag asks for
		/// text output. Otherwise an exact table match is used, then the first piece OMY.V makes of
		/// the lowercased name with a space separator, and failing both, 16.
		/// </summary>
		public static int d(string typeName, bool uuidAsString, bool timeAsString)
		{
			int sqlType;
			if (cJ.vm(typeName))
			{
				sqlType = 16;
			}
			else if (uuidAsString && cJ.DE(typeName, "uuid"))
			{
				sqlType = 16;
			}
			else if (timeAsString && (cJ.DE(typeName, "time") || cJ.DE(typeName, "timetz")))
			{
				sqlType = 16;
			}
			else if (OzH.sqlTypes.ContainsKey(typeName))
			{
				sqlType = OzH.sqlTypes.t(typeName);
			}
			else
			{
				string[] parts = OMY.V(typeName.ToLower(), " ");
				if (OzH.sqlTypes.ContainsKey(parts[0]))
				{
					sqlType = OzH.sqlTypes.t(parts[0]);
				}
				else
				{
					sqlType = 16;
				}
			}
			return sqlType;
		}
		/// <summary>
		/// Only uuid, time and timetz are changed, and only when their flag is set. time with scale
		/// 3 gives 8 + 1 + 3 = 12, and timetz with scale 0 gives 14.
		/// </summary>
		public static int R(bool uuidAsString, bool timeAsString, string typeName, int columnSize, int scale)
		{
			if (uuidAsString && cJ.DE(typeName, "uuid"))
			{
				return 32;
			}
			if (timeAsString)
			{
				if (cJ.DE(typeName, "time"))
				{
					return 8 + ((scale > 0) ? 1 : 0) + scale;
				}
				if (cJ.DE(typeName, "timetz"))
				{
					return 14 + ((scale > 0) ? 1 : 0) + scale;
				}
			}
			return columnSize;
		}
		public static int E(string typeName, string elementType, int typeLength, int typeModifier)
		{
			// A positive catalog length is returned as is, except for names in fixedColumnSizes.
			if (typeLength > 0)
			{
				return OzH.fixedColumnSizes.ContainsKey(typeName) ? OzH.fixedColumnSizes.t(typeName) : typeLength;
			}
			int size = typeModifier;
			if (OzH.columnSizes.ContainsKey(typeName))
			{
				int known = OzH.columnSizes.t(typeName);
				if (known >= 0)
				{
					size = known;
				}
				else if (known == -1)
				{
					size = typeModifier - 4;
				}
				else if (known == -2)
				{
					size = typeModifier - 4 >> 16;
				}
				else if (known == -3 && typeModifier > 0)
				{
					return typeModifier;
				}
			}
			// Arrays, meaning elementType is set, always come back as -1, as does any negative
			// size, such as an unknown name with modifier -1.
			return (size < 0 || elementType != null) ? -1 : size;
		}
		/// <summary>
		/// Applies only to names whose scale marker is -1. A low 16-bit field between 1025 and 2047
		/// is taken as a negative scale: 2046 becomes -2, and precision 5 becomes 5 - (-2) = 7.
		/// </summary>
		private static int AdjustPrecision(string typeName, int precision, int typeModifier)
		{
			if (OzH.scales.ContainsKey(typeName) && OzH.scales.t(typeName) == -1 && typeModifier != -1)
			{
				int scale = typeModifier - 4 & 65535;
				if (scale > 1024 && scale < 2048)
				{
					scale -= 2048;
					precision -= scale;
				}
			}
			return precision;
		}
		/// <summary>
		/// Unknown names give 0 and fixed entries give their table value. Marker names give -1 for
		/// an unset modifier, else the high 16 bits of the modifier minus 4, passed through
		/// AdjustPrecision; numeric(10,2) gives 10.
		/// </summary>
		public static int V(string typeName, string elementType, int typeModifier)
		{
			if (!OzH.precisions.ContainsKey(typeName))
			{
				return 0;
			}
			int known = OzH.precisions.t(typeName);
			if (known >= 0)
			{
				return known;
			}
			return (typeModifier == -1) ? -1 : OzH.AdjustPrecision(typeName, typeModifier - 4 >> 16 & 65535, typeModifier);
		}
		/// <summary>
		/// Fields above 1024, which AdjustPrecision treats as negative scales when below 2048, are
		/// reported as scale 0.
		/// </summary>
		private static int ClampScale(int scale)
		{
			return (scale > 1024) ? 0 : scale;
		}
		/// <summary>
		/// With marker -1, numeric(10,2) gives 2, and an unset modifier gives -1. With -2, the time
		/// and timestamp types use the modifier's low three bits, defaulting to 6. money's -3 masks
		/// the modifier minus 4 to three bits, defaulting to 2. All other names give 0.
		/// </summary>
		public static int x(string typeName, string elementType, int typeModifier)
		{
			if (OzH.scales.ContainsKey(typeName))
			{
				int known = OzH.scales.t(typeName);
				if (known == -1)
				{
					return (typeModifier == -1) ? -1 : OzH.ClampScale(typeModifier - 4 & 65535);
				}
				if (known == -2)
				{
					return (typeModifier == -1) ? 6 : (typeModifier & 7);
				}
				if (known == -3 && typeName != null && typeName.Equals("money"))
				{
					return (typeModifier == -1) ? 2 : (typeModifier - 4 & 7);
				}
			}
			return 0;
		}
		/// <summary>
		/// The query is fixed at construction, and connection.eS() supplies the restrictions
		/// BuildQuery uses when the schema is empty.
		/// </summary>
		public OzH(string schema, string table, string typeOid, OGV connection) : base(OzH.BuildQuery(schema, table, typeOid, connection.eS()), connection)
		{
		}
		/// <summary>
		/// Each remaining row becomes one column description through the static R. The indexes read
		/// here must match BuildQuery's select list.
		/// </summary>
		public TJz[] d()
		{
			this.FJ(-1);
			JMJ<TJz> columns = new JMJ<TJz>();
			while (this.Jv())
			{
				string columnName = (string)this.d(0);
				string catalog = (string)this.d(9);
				string schema = (string)this.d(2);
				string table = (string)this.d(1);
				// attnum is one-based; subtracting 1 below makes attnum 1 the ordinal 0.
				string ordinal = Convert.ToString(this.d(3));
				string primaryKeyFlag = Convert.ToString(this.d(12));
				bool isPrimaryKey = OzV.a(primaryKeyFlag, false);
				// The constraint name is kept only for primary-key columns; others get an empty
				// name.
				string primaryKeyName = isPrimaryKey ? ((string)this.d(15)) : "";
				string nullable = Convert.ToString(this.d(4));
				string remarks = Convert.ToString(this.d(10));
				string typeName = Convert.ToString(this.d(5));
				string typeLength = Convert.ToString(this.d(6));
				string typeModifier = Convert.ToString(this.d(7));
				bool isAutoIncrement = OzV.a(Convert.ToString(this.d(14)), false);
				string defaultValue = Convert.ToString(this.d(16));
				// The -1 fallback here is the same unset-modifier value that E, V and x test for.
				int modifier = OzV.I(typeModifier, -1);
				int length = OzV.I(typeLength, -1);
				// The auto-increment flag is passed twice, once as auto-increment and once as
				// generated.
				TJz column = OzH.R(this.V(), catalog, schema, table, columnName, OzV.I(ordinal, 0) - 1, (remarks != null && OKV.B(remarks, "null")) ? null : remarks, typeName, length, modifier, isPrimaryKey, primaryKeyName, OzV.a(nullable, false), isAutoIncrement, isAutoIncrement, defaultValue);
				columns.Add(column);
			}
			return columns.W();
		}
		/// <summary>
		/// Lowercases the name and separates a parenthesised argument list from it. array&lt; and
		/// struct&lt; names, and names with no '(' after the first character, stay whole. Otherwise
		/// up to two arguments follow the base name, the second being everything after the first
		/// comma, so numeric(18,4) yields three parts.
		/// </summary>
		private static string[] SplitTypeName(string typeName)
		{
			typeName = typeName.ToLower();
			if (typeName.StartsWith("array<") || typeName.StartsWith("struct<"))
			{
				return new string[] { typeName };
			}
			int open = typeName.IndexOf("(");
			if (open <= 0)
			{
				return new string[] { typeName };
			}
			string baseName = OKV.Y(typeName, 0, open);
			string arguments = OKV.u(typeName, open);
			if (arguments.StartsWith("("))
			{
				arguments = OKV.u(arguments, 1);
			}
			if (arguments.EndsWith(")"))
			{
				arguments = OKV.Y(arguments, 0, arguments.Length - 1);
			}
			int comma = arguments.IndexOf(",");
			if (comma == -1)
			{
				return new string[] { baseName, arguments.Trim() };
			}
			return new string[]
			{
				baseName,
				OKV.Y(arguments, 0, comma).Trim(),
				OKV.Y(arguments, comma + 1, arguments.Length).Trim()
			};
		}
		protected internal static TTz R(OGV connection, string catalog, string schema, string table, string columnName, int ordinal, string remarks, string typeName, int typeLength, int typeModifier, bool isPrimaryKey, string primaryKeyName, bool nullable, bool isAutoIncrement, bool isGenerated, string defaultValue)
		{
			bool searchable = true;
			bool caseSensitive = false;
			string columnSizeText = null;
			string precisionText = null;
			string scaleText = null;
			// When Olc.K is set, the type name may carry arguments. decimal and numeric take the
			// first as precision, with column size fixed at 38, and the second as scale; other
			// types take the first as column size.
			if (Olc.K)
			{
				string[] parts = OzH.SplitTypeName(typeName);
				typeName = parts[0];
				bool isDecimal = cJ.DE(typeName, "decimal") || cJ.DE(typeName, "numeric");
				if (parts.Length > 1)
				{
					if (isDecimal)
					{
						precisionText = parts[1];
						columnSizeText = "38";
					}
					else
					{
						columnSizeText = parts[1];
					}
				}
				if (parts.Length > 2 && isDecimal)
				{
					scaleText = parts[2];
				}
			}
			// A leading underscore marks an array type whose element name is the rest, for which E
			// reports size -1.
			string elementType = (typeName != null && typeName.StartsWith("_")) ? OKV.u(typeName, 1) : null;
			int columnSize = (columnSizeText == null) ? OzH.E(typeName, elementType, typeLength, typeModifier) : OzV.I(columnSizeText, -1);
			int precision = (precisionText == null) ? OzH.V(typeName, elementType, typeModifier) : OzV.I(precisionText, -1);
			// Scale must be known before the next call, because the text size for time types
			// depends on it.
			int scale = (scaleText == null) ? OzH.x(typeName, elementType, typeModifier) : OzV.I(scaleText, -1);
			columnSize = OzH.R(connection.pX(), connection.pT(), typeName, columnSize, scale);
			int sqlType = OzH.d(typeName, connection.pX(), connection.pT());
			JbX typeInfo = connection.AT().n(sqlType, columnSize, precision, scale);
			// connection.pr() chooses between ResolveColumnSize and the size held in typeInfo.
			int size = connection.pr() ? OzH.ResolveColumnSize(typeName, elementType, columnSize, typeInfo.m, sqlType) : typeInfo.m;
			int reportedPrecision = typeInfo.f;
			int reportedScale = typeInfo.D;
			// Properties are stored as alternating name and value entries.
			JMJ<string> properties = new JMJ<string>();
			properties.Add("native type");
			properties.Add(typeName);
			if (isPrimaryKey && !cJ.vm(primaryKeyName))
			{
				properties.Add("PrimaryKeyName");
				properties.Add(primaryKeyName);
			}
			// A negative scale comes, for example, from numeric or decimal with an unset modifier.
			if (scale < 0)
			{
				properties.Add("native scale");
				properties.Add("unlimited");
			}
			if (defaultValue != null)
			{
				properties.Add("DefaultValue");
				properties.Add(defaultValue);
			}
			return new TTz(ordinal, catalog, schema, table, table, columnName, columnName, sqlType, 0, size, reportedPrecision, reportedScale, isGenerated, searchable, caseSensitive, nullable, isAutoIncrement, isPrimaryKey, isAutoIncrement, remarks, null, properties);
		}
		/// <summary>
		/// Arrays are judged by their element name. A negative size becomes 2147483647 for code 16
		/// or for bpchar, and names in unboundedTypes always get it. For example, varchar with no
		/// length gets -1 from E and code 16, so it reports 2147483647.
		/// </summary>
		private static int ResolveColumnSize(string typeName, string elementType, int columnSize, int defaultSize, int sqlType)
		{
			if (elementType != null)
			{
				typeName = elementType;
			}
			if (columnSize < 0)
			{
				if (sqlType == 16)
				{
					return 2147483647;
				}
				if (typeName != null && OzH.unboundedWhenUnsizedTypes.Contains(typeName.ToLower()))
				{
					return 2147483647;
				}
			}
			if (typeName != null && OzH.unboundedTypes.Contains(typeName.ToLower()))
			{
				return 2147483647;
			}
			return defaultSize;
		}
	}
}
