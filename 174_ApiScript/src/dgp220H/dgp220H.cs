using EvdeFen.Db.ADO.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Transactions;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Db.ADO.Util.WebResponse;

namespace dgp220H {
    abstract class lrZ {
	/**
	 * The database driver.
	 */
	protected internal readonly lmK dhz;

	/**
	 * The global connection properties.
	 */
	protected internal readonly lNO dia;

	/**
	 * The namespace to use, or {@code null} to specify all namespaces.
	 */
	protected internal readonly string dib;

	/// <summary>
	/// Array sampling settings built from the two connection properties in the constructor;
	/// consulted per array field name when deciding whether to expand elements.
	/// </summary>
	private readonly lNr arraySettings;

	/**
	 * The current shared schema sample.
	 */
	protected internal lmh dic;

	protected internal readonly lms c;

	// Fields

	/**
	 * Contains constants for special, reserved column names used by the SQL
	 * engine.
	 */
	protected internal static Xma<String> G = new Xma<String>();
	/// <summary>
	/// Reserved names are registered once per process, before any instance exists.
	/// </summary>
	static lrZ() {
	    G.Add("____INTERNAL_TYPE");
            G.Add("____SOURCE_VIEW");
	}

	/// <summary>
	/// Returns column definitions for the given table.
	/// </summary>
	protected internal abstract XFN[] Ar(string table, string column);

	/// <summary>
	/// Returns column definitions for the given table and query.
	/// </summary>
	protected internal abstract XFN[] At(string table, object query);

	// Constructors

	protected internal lrZ(lmK driver, string schema) {
	    dhz = driver;
	    dia = driver.j();
	    dib = schema;
	    arraySettings = new lNr(driver.j().dkf, driver.j().dkg);
	    c = new lms(dia.dke, dia.X, dia.dkz);
	}

	/// <summary>
	/// Returns associations for the given table. Associations are not
	/// supported, so the result is always empty.
	/// </summary>
	/// <param name="table">
	/// the table name </param>
	/// <returns> an empty result set </returns>
	protected internal virtual XcD[] WA (string table) {
	    XcD[] associations = new XcD[0];
	    return associations;
	}

	internal XcD[] B (string table) {
	    lvP handler = lvP.T(dia.dko);
	    handler.h(dib);
	    handler.n(table);
	    handler.G(dhz);

	    XcD[] rows = handler.cc();

	    return rows;
	}

	/// <summary>
	/// Returns databases on the server.
	/// </summary>
	/// <returns> an aggregated result set </returns>
	internal XcN[] U () {
	    lhw request = new lhw(lND.djz, lND.E, dia.dkd);
	    request.L = -1; // no limit

	    // A negative comparison means the server is older than the reference version, which
	    // selects the alternate request payload below.
	    bool olderVersion = dia.q.v(lbe.M) < 0;

	    if (!olderVersion) {
		request.e = lND.o(lND.djz);
	    } else {
		request.e = lND.I();
	    }

	    XgT statement = XgT.w("SELECT name FROM [$cmd.databases]");

	    lgj source = lgj.T(new XgD("$cmd.databases"));
	    lgw query = lgw.T(statement.I());

	    lhv plan = new lhb(dia, source.A, query.K, query.Y);

	    try {
		lhj reader = new lhj(dhz, request, plan);
		Xma<XcN> databases = new Xma<XcN>();

		// Empty or null database names are skipped, so the result holds only named databases.
		while (reader.cH()) {
		    string name = (string) reader.Wb(0);

		    if (null != name && name.Length > 0) {
			XcN database = new XcN(dib, name, null);
			databases.Add(database);
		    }
		}

                reader.ct();

		XcN[] result = databases.n(typeof(XcN));

		return result;
	    } catch (System.Exception ex) {
		// Failures are reported through the driver with code 0 and an empty array is returned
		// instead of throwing.
		dhz.Al(yh.FM(ex), 0);
	    }
	    return new XcN[0];
	}

	// Methods

	internal void o (lmh sample) {
	    dic = sample;
	}

	/// <summary>
	/// Returns performance statistics about the table and its indices.
	/// Statistics are not supported, so the result is always empty.
	/// </summary>
	/// <param name="table">
	/// the table name </param>
	/// <returns> an empty result set </returns>
	internal Xcq[] L (string table) {
	    Xcq[] statistics = new Xcq[0];
	    return statistics;
	}

	/// <summary>
	/// Returns a list of a given table's columns; this implementation
	/// always returns an empty list.
	/// </summary>
	/// <param name="table">
	/// the table name </param>
	/// <param name="column">
	/// the column name </param>
	/// <returns> an empty result set </returns>
	internal Xch[] Y (string table, string column) {
	    Xch[] columns = new Xch[0];
	    return columns;
	}

	/**
	 * Checks whether the value at the given index parses to 1.
	 */
	protected internal static bool K (lmX row, int index) {
	    // The value is concatenated with an empty string so a null cell becomes text and parses to
	    // the default 0, giving false.
	    int flag = yh.h (row.Wb(index) + "", 0, lqh.dlf);

	    if (1 == flag) {
		return true;
	    }
	    return false;
	}

	/// <summary>
	/// Returns <code>true</code> if the string starts with <code>bson:</code>, meaning a generic BSON type.
	/// </summary>
	public static bool R (string typeName) {
	    if (typeName != null && typeName.StartsWith ("bson:")) {
		return true;
	    }
	    return false;
	}

	/// <summary>
	/// Returns the type name associated with the specified BSON type code.
	/// </summary>
	protected internal static string K (int type) {
	    // Codes outside the table fall back to bson:Undefined; 65535 is treated like 2 and maps to
	    // string.
	    switch (type) {

	    case 1:
		return "double";

	    case 2:
	    case 65535:
		return "string";

	    case 3:
		return "bson:Document";

	    case 4:
		return "bson:Array";

	    case 5:
		return "VARBINARY";

	    case 6:
		return "bson:Undefined";

	    case 7:
		return "bson:ObjectId";

	    case 8:
		return "boolean";

	    case 9:
		return "datetime";

	    case 10:
		return "bson:Null";

	    case 11:
		return "bson:Regex";

	    case 12:
		return "bson:DbPointer";

	    case 13:
		return "bson:JSCode";

	    case 14:
		return "bson:Symbol";

	    case 15:
		return "bson:CodeWScope";

	    case 16:
		return "integer";

	    case 17:
		return "bson:Timestamp";

	    case 18:
		return "long";

	    case 127:
		return "bson:MaxKey";

	    case 255:
		return "bson:MinKey";

	    case 131:
		return "bson:LUUID";

	    case 132:
		return "UUID";

	    case 19:
		return "decimal";

	    default:
		return "bson:Undefined";
	    }
	}

	/// <summary>
	/// Maps a BSON type code to the driver's data type code.
	/// </summary>
	protected internal static int I (int type) {
	    // Most codes with no relational counterpart, and unknown codes, collapse to 16, the same
	    // code used when every column is forced to string.
	    switch (type) {

	    case 1:
		return 8;

	    case 2:
		return 16;

	    case 3:
	    case 4:
		return 16;

	    case 5:
		return 1;

	    case 6:
	    case 7:
	    case 10:
	    case 11:
	    case 12:
	    case 13:
	    case 14:
	    case 15:
	    case 65535:
	    case 255:
	    case 127:
		return 16;

	    case 8:
		return 3;

	    case 19:
		return 7;

	    case 9:
	    case 17:
		return 6;

	    case 16:
		return 11;

	    case 18:
		return 12;

	    case 132:
	    case 131:
		return 9;

	    default:
		return 16;
	    }
	}

	// Maps a type code to another type code.
	protected internal static int v (int type) {
	    switch (type) {

	    case 8:
	    case 15:
		return 1;

	    case 1:
		return 5;

	    case 3:
		return 8;
            case 7:
		return 19;

	    case 2:
	    case 10:
	    case 11:
		return 16;

	    case 5:
	    case 6:
	    case 17:
		return 9;

	    case 12:
		return 18;

	    case 16:
		return 2;

	    default:
		return 2;
	    }
	}

	/// <summary>
	/// Returns the corresponding byte value of the given type name.
	/// </summary>
	protected internal static int C (string typeName) {

	    // Name matching goes through yh.oC; several aliases share one code, and any unmatched name
	    // falls back to 2 (string).
	    if (yh.oC ("double", typeName) || yh.oC ("float", typeName) || yh.oC ("real", typeName)) {
		return 1;
	    } else if (yh.oC ("decimal", typeName)) {
		return 19;
	    } else if (yh.oC ("string", typeName)) {
		return 2;
	    } else if (yh.oC ("bson:Document", typeName)) {
		return 3;
	    } else if (yh.oC ("bson:Array", typeName)) {
		return 4;
	    } else if (yh.oC ("VARBINARY", typeName)) {
		return 5;
	    } else if (yh.oC ("bson:ObjectId", typeName)) {
		return 7;
	    } else if (yh.oC ("boolean", typeName) || yh.oC ("BIT", typeName)) {
		return 8;
	    } else if (yh.oC ("datetime", typeName)) {
		return 9;
	    } else if (yh.oC ("TIMESTAMP", typeName)) {
		return 9;
	    } else if (yh.oC ("bson:Null", typeName)) {
		return 10;
	    } else if (yh.oC ("bson:Regex", typeName)) {
		return 11;
	    } else if (yh.oC ("bson:DbPointer", typeName)) {
		return 12;
	    } else if (yh.oC ("bson:JSCode", typeName)) {
		return 13;
	    } else if (yh.oC ("bson:Symbol", typeName)) {
		return 14;
	    } else if (yh.oC ("bson:CodeWScope", typeName)) {
		return 15;
	    } else if (yh.oC ("int", typeName) || yh.oC ("integer", typeName)) {
		return 16;
	    } else if (yh.oC ("bson:Timestamp", typeName)) {
		return 17;
	    } else if (yh.oC ("long", typeName) || yh.oC ("bigint", typeName) || yh.oC ("int64", typeName)) {
		return 18;
	    } else if (yh.oC ("bson:MinKey", typeName)) {
		return 255;
	    } else if (yh.oC ("bson:MaxKey", typeName)) {
		return 127;
	    } else if (yh.oC ("bson:Undefined", typeName)) {
		return 6;
	    } else if (yh.oC ("UUID", typeName)) {
		return 132;
	    } else if (yh.oC ("bson:LUUID", typeName)) {
		return 131;
	    } else {
		return 2;
	    }
	}

	/// <returns>
	/// <code>true</code> if the item is a binary array with type.
	/// </returns>
	protected internal bool Q (lrw item) {
	    // A document whose first two elements are $binary and $type, both string-typed, is treated
	    // as a binary value rather than a nested document.
	    if (item.w() >= 2 && item.R(0).h.Equals("$binary") && item.R(0).E == 2 && item.R(1).h.Equals("$type") && item.R(1).E == 2) {
		return true;
	    }
	    return false;
	}

	/// <summary>
	/// Records the implied type of the given BSON element in the sample.
	/// </summary>
	protected internal void D (lNb sample, lrw item, bool expandDocuments) {
	    // Nested documents are expanded into their own columns only when expansion is on and they
	    // are not binary wrappers; otherwise they fall through and are counted as a single column.
	    if (3 == item.E) {
		if (!Q(item) && expandDocuments) {
		    string path = n(item, dia.x);
		    var column = sample.v(path);

		    if (null == column) {
			column = new BsonTypeStatistics(path, false);
			sample.I.Add(column);
		    }

		    // The document itself is counted under code 3 before its children are recorded, so a
		    // parent path carries its own count.
		    column.O[3]++;

		    for (int i = 0; i < item.w(); i++) {
			D(sample, item.R(i), expandDocuments);
		    }
		    return;
		}
	    }
	    else if (4 == item.E) {
		T(sample, item);
		return;
	    }

	    {
		string path = n(item, dia.x);
		var column = sample.v(path);

		if (null == column)
		{
		    // Only a field named _id is created as a primary column; this flag is fixed when the
		    // column is first seen.
		    column = new BsonTypeStatistics(path, "_id".Equals(item.h));
		    sample.I.Add(column);
		}

		// Binary subtypes 4 and 3 are counted under the synthetic codes 132 and 131 instead of 5,
		// so they map to UUID and LUUID.
		if (item.E == 5 && (item.F == 4 || item.F == 3))
		{
		    if (item.F == 4)
		    {
			column.O[132]++;
		    }
		    else
		    {
			column.O[131]++;
		    }
		}
		else if (Q(item))
		{
		    // Binary wrappers are tallied in N, not O; column building reads N[5] to switch the
		    // column to binary.
		    column.N[5]++;
		}
		else
		{
		    // Masking with 255 keeps the index in 0-255, so 255 (MinKey) and 127 (MaxKey) stay in
		    // range.
		    column.O[item.E & 255]++;
		}

		if (dia.m)
		{
		    c.WJ(item);
		    string text = (string)c.Hq();
		    // The longest rendered text seen so far is kept; it later becomes the length of string
		    // columns.
		    column.s = Math.Max(column.s, text.Length);
		}
	    }
	}

	/// <summary>
	/// Checks the type of the array.
	/// </summary>
	protected internal void T (lNb sample, lrw array) {
	    if (4 != array.E) {
		return;
	    }

	    FlattenArraysEntry settings = arraySettings.o(array.h);

	    // With no settings, a limit of 0, or an unlimited setting (-1) on an empty array, the
	    // array is recorded as one column of code 4 instead of being expanded.
	    if (null == settings || settings.D == 0 || (settings.D == -1 && 0 == array.w())) {
		string path = n(array, dia.x);
		var column = sample.v(path);

		if (null == column) {
		    column = new BsonTypeStatistics(path, false);
		    sample.I.Add(column);
		}

		column.O[array.E & 255]++;

		if (dia.m) {
		    c.WJ(array);
		    string text = (string)c.Hq();
		    column.s = Math.Max(column.s, text.Length);
		}
	    }
            else {
	        for (int i = 0; i < array.w(); i++) {
		    if (settings.D != -1) {
		        // A positive limit caps how many elements are sampled; for example a limit of 3 on
		        // a 10-element array samples elements 0 to 2.
		        if (i >= settings.D) {
		            break;
		        }
		    }
		    var element = array.R(i);
		    if (3 == element.E) {
		        D(sample, element, dia.dkf);
		    }
		    else {
		        string path = n(element, dia.x);
		        var column = sample.v(path);

		        if (null == column) {
			    column = new BsonTypeStatistics(path, false);
			    sample.I.Add(column);
		        }

		        column.O[element.E & 255]++;

		        if (dia.m) {
			    c.WJ(element);
			    string text = (string)c.Hq();
			    column.s = Math.Max(column.s, text.Length);
		        }
		    }
	        }
	    }
	}

	/// <summary>
	/// Returns the field path using all the given parent nodes, joined by
	/// the given separator and escaped as needed.
	/// </summary>
	protected internal static string n (lrw item, string separator) {
	    aKj builder = new aKj();

	    Xma<string> segments = new Xma<String>();

	    // Collect the named segments from the item up to its parents.

	    lrw node = item;

	    // Walking stops at the first unnamed node, so an unnamed ancestor ends the path there.
	    while (null != node && null != node.h) {
		segments.Add(node.h);

		node = node.D;
	    }

	    // Write them in reverse order, from the top down.

	    for (int i = segments.bc() - 1; i >= 0; i--) {
		if (builder.Wt() > 0) {
		    builder.ys(separator);
		}

		string segment = X(segments.Ay(i), separator);
		builder.ys(segment);
	    }

	    string path = builder.ToString();

	    return path;
	}

        // Escapes backslashes and separator characters in a path segment.
	public static string X(string segment, string separator) {
	    if (yh.bD(segment)) {
		return segment;
	    }

	    // Only the first character of the separator is escaped; a multi-character separator is
	    // still written whole between segments.
	    char separatorChar = separator[0];
	    aKj builder = new aKj();

	    for (int i = 0; i < segment.Length; i++) {
		char ch = segment[i];

		// Backslashes are doubled first so an escaped separator cannot be confused with a literal
		// backslash; for example a.b with "." becomes a\.b.
		if (ch == '\\') {
		    builder.ys('\\');
		}
		else if (ch == separatorChar) {
		    builder.ys('\\');
		}

		builder.ys(ch);
	    }

	    string escaped = builder.ToString();

	    return escaped;
	}

	/**
	 * Converts a list of selected fields into a list of relational columns,
	 * using the implied types of the sample.
	 */
	protected internal static Xma<XFN> k (string schema, string table, Xqe<Xqj> fields, XgD source, lNb sample, lmK driver) {
	    Xma<XFN> columns = new Xma<XFN>();
	    int i = 0;

	    while (i < fields.X()) {
		Xqj field = fields.K(i);
		string path = field.B();
		BsonTypeStatistics info;

		// Reference fields are looked up by their full path, other fields by their name.
		if (field is XqZ) {
		    info = sample.v(path);
		}
		else {
		    info = sample.v(field.K());
		}

		// Fields absent from the sample get a column counted once as string so they still produce
		// a definition.
		if (null == info) {
		    info = new BsonTypeStatistics(field.K(), false);
		    info.O[2]++;
		}

		columns.Add(Mw.y(
		    i,
		    schema,
		    table,
		    field,
		    source,
		    info,
		    driver));

		i++;
	    }
	    Xma<XFN> result = columns;
	    return result;
	}

	protected internal static Xma<XFN> Y (lNb sample, string schema, string table, lmK driver) {
	    Xma<XFN> columns = new Xma<XFN>();
	    int i = 0;

	    while (i < sample.I.bc()) {
		BsonTypeStatistics info = sample.I.Ay(i);

		columns.Add(Mw.Y(
		    i,
		    schema,
		    table,
		    sample.A,
		    info,
		    driver));

		i++;
	    }
	    Xma<XFN> result = columns;

	    return result;
	}

	/**
	 * Column creation.
	 */
	internal static class Mw { // Columns
	    /**
	     * Creates a column from an implied column of the sample.
	     */
	    public static XFN Y (
		int ordinal,
		string schema,
		string table,
		string columnName,
		BsonTypeStatistics info,
		lmK driver) {

		// When the all-string option is on, every column is reported as type 16 whatever the
		// sampled type.
		int type = driver.j().B.e() ? 16 : lrZ.I(info.v());

		hZ types = null;

		if (driver.B() is gZ) {
		    types = ((gZ)driver.B()).Ex();
		}
		else {
		    types = new ge(null);
		}

		Xbh typeInfo = null;

		try {
                    typeInfo = types.D(type, -1, -1, -1);
		} catch (System.Exception ex) {
		    throw new System.SystemException(yh.FM(ex), ex);
		}

		int length = typeInfo.g;

		// Only string columns take the sampled maximum length, and only when lengths were measured
		// during sampling.
		if (type == 16 && driver.j().m) {
		    length = info.s;
		}

		int scale = typeInfo.s;
		int radix = typeInfo.R;

		bool primary = info.djr;
		bool writable = !primary;
		bool autoIncrement = false;

		aPi attributes = new aPi();
		int bsonType = info.v();

                if (driver.j().B.e()) {
	            attributes.Q("SystemDataType", lrZ.K(2));
	        }
	        else {
	            attributes.Q("SystemDataType", lrZ.K(bsonType));
	        }

		attributes.Q("__SOURCE_BSON_TYPE_NAME", lrZ.K(bsonType));

		// When the array is bound, the element type might not
		// be binary with type, in which case it just gets treated
		// as a regular binary.

		if (info.N[5] > 0) {
		    type = lrZ.I(5);

	            if (driver.j().B.e()) {
	                attributes.Q("SystemDataType", lrZ.K(2));
	            }
	            else {
	                attributes.Q("SystemDataType", lrZ.K(5));
	            }

		    attributes.Q("__SOURCE_BSON_TYPE_NAME", lrZ.K(5));
		    attributes.Q("other:bsonpath", info.a + ".$binary");
		}

		// Sampled documents become read-only columns when document expansion is on, since their
		// fields appear as separate columns.
		bool readOnly = info.v() == 3 && driver.j().dkf;

		XFN column = new XFN(
		    ordinal,		// ordinal
		    schema,		// schema
		    table,		// table
		    columnName,		// column
		    info.a,		// source
		    type,		// type
		    length,		// length
		    scale,		// scale
		    radix,		// radix

		    false,		// nullable
		    false,		// searchable
                    readOnly,           // readonly
		    writable,		// writable
		    autoIncrement,	// auto-incr
		    primary,		// primary
		    false,		// multi-key

		    (string) null,		// default

		    (string) null,		// tag

		    attributes		// Annotations
		    );
		XFN result = column;
		return result;
	    }

	    /**
	     * Creates a column for a scalar value.
	     */
	    public static XFN y (
		int ordinal,
		string schema,
		string table,
		Xqj field,
		XgD source,
		BsonTypeStatistics info,
		lmK driver) {

		int bsonType = info.v();
		int type = driver.j().B.e() ? 16 : lrZ.I(bsonType);
		string size = field.n() != null && field.n().n() != null ? "" + field.n().n().f() : null;

		hZ types = null;

		if (driver.B() is gZ) {
		    types = ((gZ)driver.B()).Ex();
		}
		else {
		    types = new ge(null);
		}

		Xbh typeInfo = null;

		try {
                    typeInfo = types.a(type, size, -1, -1);
		} catch (System.Exception ex) {
		    throw new System.SystemException(yh.FM(ex), ex);
		}

		int length = typeInfo.g;
		int scale = typeInfo.s;
		int radix = typeInfo.R;

		bool primary = info.djr;
		bool writable = !primary;
		bool autoIncrement = false;

		XgD name = field.kM();
		aPi attributes = new aPi();

                if (driver.j().B.e()) {
	            attributes.Q("SystemDataType", lrZ.K(2));
	        }
	        else {
	            attributes.Q("SystemDataType", lrZ.K(info.v()));
	        }

		attributes.Q("__SOURCE_BSON_TYPE_NAME", lrZ.K(info.v()));

		// Unnamed fields, such as expressions, are labelled with the statement source.
		if (null == name) {
		    name = source;
		}

		// Numeric BSON types are marked as signed.
		if (bsonType == 18 || bsonType == 16 ||
		    bsonType == 1 || bsonType == 19) {
		    attributes.Q("IsUnsigned", "false");
		}

		Xca column = new Xca(
		    ordinal,
		    schema,
		    table,
		    name.Y(),
		    name.C(),
		    info.a,
		    field.B(),
		    type,
		    0,
		    length,
		    scale,
		    radix,

		    false,
		    false,
		    false,
		    writable,
		    autoIncrement,
		    primary,
		    false,

		    (string) null,

		    (string) null,
		    XFK.D((IList<string>)null, (Hashtable)attributes)		// columnAttributes
		    );
		XFN result = column;
		return result;
	    }

	    /**
	     * Creates a column from an existing column definition.
	     */
	    public static XFN L (
		int ordinal,
		string schema,
		string table,
		Xqj field,
		XgD source,
		XFN template) {

		XgD name = field.kM();

		if (null == name) {
		    name = source;
		}

		Xca column = new Xca(
		    ordinal,
		    schema,
		    table,
		    name.Y(),
		    name.C(),
		    field.K(),
		    field.B(),
		    template.S(),
		    0,
		    template.f(),
		    template.m(),
		    template.v(),
		    template.KY(),
		    template.KK(),
		    template.KT(),
		    template.KP(),
		    template.KA(),
		    template.Kb(),
		    template.Kn(),
		    template.Kr(),
		    template.Kd(),
		    null);

		XFN result = column;

		return result;
	    }

	    /**
	     * Creates a column for a reference value.
	     */
	    public static XFN Q (int ordinal, XqZ reference, ba database) {
		hZ types = null;
		if (database is gZ) {
		    types = ((gZ)database).Ex();
		}
		else {
		    types = new ge(null);
		}
		Xbh typeInfo = types.D(16, -1, -1, -1);
		Xca column = new Xca(ordinal, null, null, null, null, reference.K(), reference.B(), 16, 0, typeInfo.g, typeInfo.s,
		    typeInfo.R, false, false, false, true, false, false, false, (string) null, (string) null, null);
		XFN result = column;
		return result;
	    }
	}
    }
}
