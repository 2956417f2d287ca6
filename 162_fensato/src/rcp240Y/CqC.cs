/*
 * Turns type text into type objects that nest as far as the text nests. ParseType picks a parser
 * from the leading keyword (tuple, list, set, map, frozen) and recurses into the arguments. Any
 * other name has to be one of the native types, which are shared static instances. User types go
 * into a per-instance dictionary through XX, and only ParseFrozen looks them up. So every user
 * type has to be registered before any text that names it is parsed, and the name has to appear as
 * frozen<name>; a bare user type name reaches ParseNative and throws.
 */
using System;

namespace rcp240Y {
internal sealed class CqC {
  /// <summary>
  /// FindNative hands back these same shared objects, so every parse of a native name yields one
  /// instance per name; composite types are built fresh on each parse.
  /// </summary>
  private static CyF AsciiType = new CyF("ascii"); 
  private static CyF BigintType = new CyF("bigint"); 
  private static CyF BlobType = new CyF("blob"); 
  private static CyF BooleanType = new CyF("boolean"); 
  private static CyF CounterType = new CyF("counter"); 
  private static CyF DateType = new CyF("date"); 
  private static CyF DecimalType = new CyF("decimal"); 
  private static CyF DoubleType = new CyF("double"); 
  private static CyF FloatType = new CyF("float"); 
  private static CyF InetType = new CyF("inet"); 
  private static CyF IntType = new CyF("int"); 
  private static CyF SmallintType = new CyF("smallint"); 
  private static CyF TextType = new CyF("text"); 
  private static CyF TimeType = new CyF("time"); 
  private static CyF TimestampType = new CyF("timestamp"); 
  private static CyF TimeuuidType = new CyF("timeuuid"); 
  private static CyF TinyintType = new CyF("tinyint"); 
  private static CyF UuidType = new CyF("uuid"); 
  private static CyF VarcharType = new CyF("varchar"); 
  private static CyF VarintType = new CyF("varint"); 
  private static CyF EmptyType = new CyF("empty");
  private static CyF DurationType = new CyF("duration");
  /// <summary>
  /// Filled only by Register and read only inside frozen&lt;...&gt;; the keys are the user type
  /// names.
  /// </summary>
  private Gtt<string, CyF> userTypes = new Gtt<string, CyF>();
  /// <summary>
  /// Passed to each composite type built here; the shared native instances are built without it.
  /// </summary>
  private string source;
  public CqC(string source) { this.source = source; }
  
  public CyF X(string typeName) {
    // Parses one type from the whole text. A name that is neither a keyword nor native throws,
    // even if it was registered as a user type, unless it is written inside frozen<...>.
    CyF result = ParseType(new GlF(typeName));
    return result;
  }

  /// <summary>
  /// Fields are parsed in order by this same parser. A field that refers to another user type needs
  /// that type registered earlier and written as frozen&lt;name&gt;. O must hold at least as many
  /// entries as R, and both must hold strings, or the indexing or cast throws.
  /// </summary>
  private void Register(UserType userType) {
    int[] codes = new int[userType.R.Length];
    CyF[] fieldTypes = new CyF[userType.R.Length];
    string[] fieldNames = new string[userType.R.Length];
    for (int index = 0; index < userType.R.Length; index++) {
        CyF fieldType = ParseType(new GlF((string) userType.O[index]));
        fieldTypes[index] = fieldType; 
        codes[index] = Xm(fieldType.X());
        fieldNames[index] = (string) userType.R[index];
    }

    userTypes.n(userType.E, new CyF(source, userType.E, codes, fieldTypes, fieldNames));
  }

  /// <summary>
  ///  Interpret the data type text and return the type metadata for it.
  /// </summary>
  private CyF ParseType(GlF tokens) {
    GlC token = tokens.q();
    // For each keyword the keyword token is taken first, so the chosen parser starts at its
    // argument list.
    if ("tuple".Equals(token.x)) {
      tokens.n();
      return ParseTuple(tokens);
    }
    if ("list".Equals(token.x)) {
      tokens.n();
      return ParseList(tokens);
    }
    if ("set".Equals(token.x)) {
      tokens.n();
      return ParseSet(tokens);
    }
    if ("map".Equals(token.x)) {
      tokens.n();
      return ParseMap(tokens);
    }
    if ("frozen".Equals(token.x)) {
      tokens.n();
      return ParseFrozen(tokens);
    }
    return ParseNative(tokens);
  }
  private CyF ParseNative(GlF tokens) {
    GlC token = tokens.n();
    // FindNative never consults the user types, so a user type name reaching here fails with this
    // exception.
    CyF type = FindNative(token.x);
    if (type == null) {
      throw new Exception(token + " is not native type.");
    }
    return type;
  }
  private CyF ParseFrozen(GlF tokens) {
    tokens.P("<");
    GlC token = tokens.q();
    // A user type name is recognised only as the direct argument of frozen, and the registered
    // object itself is returned. For example, frozen<address> gives the same instance each time.
    if (userTypes.ContainsKey(token.x)) {
      tokens.n();
      tokens.P(">");
      return userTypes.F(token.x);
    }
    // Otherwise frozen adds nothing: frozen<list<int>> returns exactly what list<int> would, and
    // no frozen mark is kept on the result.
    CyF type = ParseType(tokens);
    tokens.P(">");
    return type;
  }
  private CyF FindNative(string name) {
    if (AsciiType.X().Equals(name)) {
      return AsciiType;
    }
    if (BigintType.X().Equals(name)) {
      return BigintType;
    }
    if (BlobType.X().Equals(name)) {
      return BlobType;
    }
    if (BooleanType.X().Equals(name)) {
      return BooleanType;
    }
    if (CounterType.X().Equals(name)) {
      return CounterType;
    }
    if (DateType.X().Equals(name)) {
      return DateType;
    }
    if (DecimalType.X().Equals(name)) {
      return DecimalType;
    }
    if (DoubleType.X().Equals(name)) {
      return DoubleType;
    }
    if (FloatType.X().Equals(name)) {
      return FloatType;
    }
    if (InetType.X().Equals(name)) {
      return InetType;
    }
    if (IntType.X().Equals(name)) {
      return IntType;
    }
    if (SmallintType.X().Equals(name)) {
      return SmallintType;
    }
    if (TextType.X().Equals(name)) {
      return TextType;
    }
    if (TimeType.X().Equals(name)) {
      return TimeType;
    }
    if (TimestampType.X().Equals(name)) {
      return TimestampType;
    }
    if (TimeuuidType.X().Equals(name)) {
      return TimeuuidType;
    }
    if (TinyintType.X().Equals(name)) {
      return TinyintType;
    }
    if (UuidType.X().Equals(name)) {
      return UuidType;
    }
    if (VarcharType.X().Equals(name)) {
      return VarcharType;
    }
    if (VarintType.X().Equals(name)) {
      return VarintType;
    }
    if (EmptyType.X().Equals(name)) {
      return EmptyType;
    }
    if (DurationType.X().Equals(name)) {
      return DurationType;
    }
    return null;
  }
  private CyF ParseTuple(GlF tokens) {
    tokens.P("<");
    KJV<CyF> elements = new KJV<CyF>();
    // Elements are read until the token after one is not a comma. For example, tuple<int, text>
    // reads int, sees the comma, reads text, then breaks and expects the closing bracket.
    while (true) {
      CyF element = ParseType(tokens);
      elements.Add(element);
      GlC token = tokens.q();
      if (token.L(",")) {
        tokens.n();
      } else {
        break;
      }
    }
    tokens.P(">");
    int[] codes = new int[elements.mB()];
    CyF[] types = new CyF[elements.mB()];
    string[] names = new string[elements.mB()];
    for (int index = 0; index < elements.mB(); index++) {
      CyF element = elements.fQ(index);
      types[index] = element;
      codes[index] = Xm(element.X());
      // Tuple elements have no field names, so the element's X() string serves as the name, and
      // repeats are possible, as in tuple<int, int>.
      names[index] = element.X();
    }
    return new CyF(source, "tuple", codes, types, names);
  }
  private CyF ParseList(GlF tokens) {
    tokens.P("<");
    CyF element = ParseType(tokens);
    tokens.P(">");
    // A list holds one child and no names; ParseSet builds the same shape under "set".
    return new CyF(source, "list", new int[1] {Xm(element.X())}, new CyF[1] {element}, null);
  }
  private CyF ParseSet(GlF tokens) {
    tokens.P("<");
    CyF element = ParseType(tokens);
    tokens.P(">");
    return new CyF(source, "set", new int[1] {Xm(element.X())}, new CyF[1] {element}, null);
  }
  private CyF ParseMap(GlF tokens) {
    tokens.P("<");
    // The key goes through ParseNative, so a collection, tuple or frozen key throws; the value may
    // be any type.
    CyF key = ParseNative(tokens);
    tokens.P(",");
    CyF value = ParseType(tokens);
    tokens.P(">");
    return new CyF(source, "map", new int[2] {Xm(key.X()), Xm(value.X())}, new CyF[2] {key, value}, null);
  }
  /// <param name="typeName">column type.</param>
  /// <returns>Type code of the Cassandra data type, 0 when it is not known.</returns>
  public static int Xm(string typeName) {
    // Both "text" and "varchar" give 13. The composite names give 32 (list), 34 (set), 33 (map)
    // and 49 (tuple), values that CqG and CqK compare against. Names FindNative accepts but this
    // list lacks, "empty" and "duration", give 0, as does any user type name.
    if ("ascii".Equals(typeName)) {
      return 1;
    }
    if ("bigint".Equals(typeName)) {
      return 2;
    }
    if ("blob".Equals(typeName)) {
      return 3;
    }
    if ("boolean".Equals(typeName)) {
      return 4;
    }
    if ("counter".Equals(typeName)) {
      return 5;
    }
    if ("date".Equals(typeName)) {
      return 17;
    }
    if ("decimal".Equals(typeName)) {
      return 6;
    }
    if ("double".Equals(typeName)) {
      return 7;
    }
    if ("float".Equals(typeName)) {
      return 8;
    }
    if ("inet".Equals(typeName)) {
      return 16;
    }
    if ("int".Equals(typeName)) {
      return 9;
    }
    if ("smallint".Equals(typeName)) {
      return 19;
    }
    if ("text".Equals(typeName)) {
      return 13;
    }
    if ("time".Equals(typeName)) {
      return 18;
    }
    if ("timestamp".Equals(typeName)) {
      return 11;
    }
    if ("timeuuid".Equals(typeName)) {
      return 15;
    }
    if ("tinyint".Equals(typeName)) {
      return 20;
    }
    if ("uuid".Equals(typeName)) {
      return 12;
    }
    if ("varchar".Equals(typeName)) {
      return 13;
    }
    if ("varint".Equals(typeName)) {
      return 14;
    }
    if ("list".Equals(typeName)) {
      return 32;
    }
    if ("set".Equals(typeName)) {
      return 34;
    }
    if ("map".Equals(typeName)) {
      return 33;
    }
    if ("tuple".Equals(typeName)) {
      return 49;
    }
    return 0;
  }

  /// <summary>
  /// Must be called for every user type, in dependency order, before X parses text that names them.
  /// </summary>
  public void XX(UserType userType) {
    Register(userType); 
  }
}

}
