/*
 * Supports the query engine around a connection in five groups. DefaultCommandContext hands out a
 * command factory. ConnectionProperties and QueryItem answer string-keyed property lookups: the
 * first from connection settings, the second from the parsed statement of a CacheQuery rendered
 * through the dialect. ErrorMessages turns numeric codes into exceptions. The function classes
 * share name, type code and minimum/maximum argument fields and implement CASE, CAST,
 * SCOPE_IDENTITY and the aggregates, with argument-count checks and result-type inference. Two
 * ConditionRewriter subclasses change conditions: one reformats numeric string literals compared
 * with columns into the connection's culture, and one marks columns as pseudo columns.
 */
using System;
using System.Data;
using System.Web;
namespace QueryEngine {
  /// <summary>
  /// A ConnectionBase subclass whose only addition is the provider it creates; the name is passed
  /// straight to the base constructor.
  /// </summary>
  internal class DefaultCommandContext : ConnectionBase {
    public DefaultCommandContext(String nameConstant) : base(nameConstant) {
    }

    /// <summary>
    /// Each call builds a new CommandFactory; nothing is cached here, so two calls give two
    /// separate factories.
    /// </summary>
    public override IFilterFactory CreateProvider() {
      IFilterFactory val = new CommandFactory();
      return val;
    }
  }
  /// <summary>
  /// Exposes a connection's settings as string properties. Reads go to the connection with three
  /// special names, and writes are limited to names starting with an underscore.
  /// </summary>
  internal class ConnectionProperties : IStringCodec {
    internal ConnectionBase connection;
    public ConnectionProperties(ConnectionBase connection) {
      this.connection = connection;
    }

    /// <summary>Retrieves a value corresponding to the supplied method.</summary>
    /// <param name="method"></param>
    public String GetProperty(String method) {
      String result;
      String s;
      // Names are tried in a fixed order: "_hashcode" gives the instance id, the connectionobject
      // key gives the connection string, and "_defaultlocation" gives the Location setting or a
      // resolved fallback. Every other name is read as a setting of that exact name.
      bool flag = method.Equals("_hashcode");
      if (flag) {
        s = connection.GetInstanceId();
      }else{
      // Unlike the other two special names, this key is matched through StringUtil2.n rather than
      // Equals.
      flag = StringUtil2.n(method, "connectionobject");
      if (flag) {
        s = connection.GetConnectionString(false);
      }else{
      flag = method.Equals("_defaultlocation");
      if (flag) {
        s = connection.GetStringSetting("Location");
        // Only a null or empty Location setting leads to the LocationResolver fallback built from
        // the database name.
        flag = s != null && s.Length > 0;
        if (!flag) {
          // Any exception from the resolver is swallowed, so s keeps the null or empty value read
          // from the settings.
          try {
            s = new LocationResolver(connection.GetDatabaseName()).r();
          }catch (Exception){
          }
        }
      }else{
        // Unknown names are not rejected; the result is whatever GetStringSetting returns for that
        // name.
        s = connection.GetStringSetting(method);
      }}}
      result = s;
      return result;
    }
    /// <summary>Sets the specified cached value.</summary>
    /// <param name="method"></param>
    /// <param name="value"></param>
    public String SetProperty(String method, String value) {
      String result;
      // Only underscore-prefixed names other than "_hashcode" are stored, because "_hashcode" is
      // answered from the instance id and never from settings. For example, ("_foo", "x") stores
      // and returns "x", while ("Location", "x") stores nothing and returns null.
      bool flag = method.StartsWith("_") && !method.Equals("_hashcode");
      if (!flag) {
        result = null;
      }else{
        connection.SetSetting(method, value);
        result = value;
      }
      return result;
    }
    /// <summary>Retrieves the keys of the cached values.</summary>
    public String[] GetPropertyNames() {
      // The names are the connection's setting names with "connectionobject" appended, since
      // GetProperty answers that key specially rather than from settings.
      ResultList<String> list = connection.GetSettingNames();
      list.Add("connectionobject");
      String[] result = list.M(typeof(String));
      return result;
    }
    /// <summary>Gets the prefix all expressions must be escaped with.</summary>
    public String GetDefaultPropertyName() {
      // The same "_connection" name is returned whatever connection this wraps.
      String result = "_connection";
      return result;
    }
  }
  /// <summary>
  /// Maps numeric codes to fixed English messages and wraps them in plain System.Exception objects.
  /// </summary>
  internal sealed class ErrorMessages {
    internal static Exception CreateException(int code) {
      Exception result = new Exception(GetErrorMessage(code));
      return result;
    }
    internal static Exception CreateExceptionWithDetail(int code, String detail) {
      // The detail is appended after a colon with no space, so code 201 with detail "q" gives
      // "Cannot execute a command on a closed connection.:q".
      Exception result = new Exception(GetErrorMessage(code) + ":" + detail);
      return result;
    }
    /// <summary>
    /// Codes fall in groups (1xx timeout, 2xx connection, 3xx reader, 4xx command and schema). Any
    /// code not listed maps to an empty string, so CreateException then yields an exception with an
    /// empty message.
    /// </summary>
    internal static String GetErrorMessage(int code) {
      String result;
      switch (code) {
        case 200:
          result = "The connection is already open.";
          break;
        case 201:
          result = "Cannot execute a command on a closed connection.";
          break;
        case 300:
          result = "Cannot read a closed data reader.";
          break;
        case 301:
          result = "Cannot access values on result set without calling Read() at least once.";
          break;
        case 302:
          result = "Cannot read past the last record in the result set.";
          break;
        case 101:
          result = "The command could not be executed within the specified timeout.";
          break;
        case 240:
          result = "You must specify a connection object before executing the command.";
          break;
        case 450:
          result = "The specified command cannot be executed when offline.";
          break;
        case 401:
          result = "Unable to resolve the function name.";
          break;
        case 402:
          result = "Cannot execute the command. SQL join is not supported.";
          break;
        case 403:
          result = "SQL Server requires OrderBy clause to be set when Limit is used.";
          break;
        case 404:
          result = "The cache database selected does not support for renaming a table.";
          break;
        case 405:
          result = "The primary key must be specified to make changes.";
          break;
        case 406:
          result = "The auto-increment field must be a primary key.";
          break;
        case 407:
          result = "The table can only have one auto-increment field.";
          break;
        case 408:
          result = "The auto-increment field must be an integer.";
          break;
        case 409:
          result = "The table can only have one primary key when there is a auto-increment field.";
          break;
        default:
          result = "";
          break;
      }
      return result;
    }
    internal static Exception AsException(Exception p0) {
      // The argument is returned unchanged, with no wrapping.
      Exception result = p0;
      return result;
    }
  }
  /// <summary>
  /// Base for function objects that carry a name, a type code and an argument range. GetArity
  /// returns the minimum and GetFlags the maximum. Subclasses supply Invoke, and IsNullable
  /// defaults to false.
  /// </summary>
  internal abstract class SqlFunction2 : IInvoker {
    private readonly String name;
    private readonly int typeCode;
    private readonly int minArgs;
    private readonly int maxArgs;
    /// <summary>Computes the function using the given arguments and returns the result.</summary>
    /// <param name="args"></param>
    public abstract Object Invoke(Object[] args);
    public SqlFunction2(String name, int typeCode, int minArgs, int maxArgs) {
      this.name = name;
      this.typeCode = typeCode;
      this.minArgs = minArgs;
      this.maxArgs = maxArgs;
    }
    /// <summary>Gets the function name.</summary>
    public String GetName() {
      String result = name;
      return result;
    }
    /// <summary>
    /// Returns the type code given to the constructor unchanged; ScopeIdentityFunction passes 16.
    /// </summary>
    public int GetCode() {
      int result = typeCode;
      return result;
    }
    /// <summary>Gets the maximum number of parameters that can be used when calling this function.</summary>
    public int GetFlags() {
      int result = maxArgs;
      return result;
    }
    /// <summary>Gets the guaranteed number of parameters that must be used when calling this function.</summary>
    public int GetArity() {
      int result = minArgs;
      return result;
    }
    /// <summary>
    /// Virtual so that NullResultFunction can report true.
    /// </summary>
    public virtual bool IsNullable() {
      bool result = false;
      return result;
    }
  }
  /// <summary>
  /// Invoke ignores its arguments and returns null, and IsNullable is true to match. All four base
  /// values come from the caller, so one class can serve under several names.
  /// </summary>
  internal sealed class NullResultFunction : SqlFunction2 {
    public NullResultFunction(String name, int typeCode, int minArgs, int maxArgs) : base(name, typeCode, minArgs, maxArgs) {
    }

    public override Object Invoke(Object[] param1) {
      Object result = null;
      return result;
    }
    public override bool IsNullable() {
      bool result = true;
      return result;
    }
  }
  /// <summary>
  /// Declared with zero to zero arguments, yet Invoke reads args[0] as the FunctionCall, so the
  /// caller passes the call node in args rather than SQL arguments.
  /// </summary>
  internal sealed class ScopeIdentityFunction : SqlFunction2 {
    public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0) {
    }

    public override Object Invoke(Object[] args) {
      FunctionCall call;
      ConnectionBase connection;
      ResultContext connProp;
      DescriptorCollection rColumn;
      int i;
      String idColumn;
      ResultList<IRequestParameters> autoKey;
      Object result;
      // Nothing is computed unless at least one argument is given; args[0] must be the calling
      // FunctionCall.
      bool flag = args == null || args.Length < 1;
      if (flag) {
      }else{
      call = (FunctionCall) args[0];
      flag = call == null;
      if (flag) {
      }else{
      // Each link (connection, then its lifecycle handler) must be non-null; a missing link ends
      // in the null result at the bottom.
      connection = call.GetContext();
      flag = connection == null;
      if (flag) {
      }else{
      connProp = connection.GetLifecycleHandler();
      flag = connProp == null;
      if (flag) {
      }else{
        try {
          // Pseudo columns are fetched for the table named by the ResultContext. Each column for
          // which IsKeyAt is true is tried in order, and the first one with a usable result list
          // and a non-null description returns its value.
          rColumn = connection.GetPseudoColumns(null, null, connProp.GetName());
          for (i = 0;i < rColumn.M(); i++) {
            flag = rColumn.IsKeyAt(i);
            if (flag) {
              idColumn = rColumn.GetDescriptionAt(i);
              autoKey = connProp.GetResults();
              // When the result list from GetResults is null or h() is not positive, this key
              // column is skipped and the loop moves on; with no further key columns the result is
              // null.
              flag = autoKey == null || autoKey.h() <= 0 || idColumn == null;
              if (flag) {
              }else{
                // The column description is lowercased before GetText, so the lookup relies on the
                // stored name matching in lowercase.
                result = autoKey.Ru(0).GetText(idColumn.ToLower());
                return result;
              }
            }
          }
        }catch (Exception){
        }
      }}}}
      result = null;
      return result;
    }
  }
  /// <summary>
  /// Same four stored values as SqlFunction2, plus argument-count checking and a static TypeCache
  /// shared by all subclasses. CaseFunction, CastFunction2 and the aggregates derive from it.
  /// </summary>
  internal abstract class FixedArityFunction : IInvoker {
    private readonly String name;
    private readonly int typeCode;
    private readonly int minArgs;
    private readonly int maxArgs;
    /// <summary>Computes the function using the given arguments and returns the result.</summary>
    /// <param name="args"></param>
    public abstract Object Invoke(Object[] args);
    public FixedArityFunction(String name, int typeCode, int minArgs, int maxArgs) {
      this.name = name;
      this.typeCode = typeCode;
      this.minArgs = minArgs;
      this.maxArgs = maxArgs;
    }
    /// <summary>Gets the function name.</summary>
    public String GetName() {
      String result = name;
      return result;
    }
    public int GetCode() {
      int result = typeCode;
      return result;
    }
    /// <summary>Gets the maximum number of parameters that can be used when calling this function.</summary>
    public int GetFlags() {
      int result = maxArgs;
      return result;
    }
    /// <summary>Gets the guaranteed number of parameters that must be used when calling this function.</summary>
    public int GetArity() {
      int result = minArgs;
      return result;
    }
    public virtual bool IsNullable() {
      bool result = false;
      return result;
    }
    /// <summary>Validate that the number of parameters are allowed.</summary>
    /// <param name="param"></param>
    protected void ValidateArguments(Object[] param) {
      // A null argument array counts as zero arguments.
      int length = param == null ? 0 : param.Length;
      // When minimum equals maximum an exact count is required, with a message worded per count.
      // Checks exist only for counts 0 to 5, 7 and 8; for any other equal pair this branch throws
      // nothing.
      bool flag = minArgs == maxArgs;
      if (flag) {
        flag = minArgs == 0 && length != 0;
        if (flag) {
          throw ErrorFactory3.w("Function", ErrorFactory3.a("No parameters are accepted."));
        }
        flag = minArgs == 1 && length != 1;
        if (flag) {
          throw ErrorFactory3.w("Function", ErrorFactory3.a("You must set one parameter."));
        }
        flag = minArgs == 2 && length != 2;
        if (flag) {
          throw ErrorFactory3.w("Function", ErrorFactory3.a("Two parameters are required."));
        }
        flag = minArgs == 3 && length != 3;
        if (flag) {
          throw ErrorFactory3.w("Function", ErrorFactory3.a("You must set three parameters."));
        }
        flag = minArgs == 4 && length != 4;
        if (flag) {
          throw ErrorFactory3.w("Function", ErrorFactory3.a("You must set four parameters."));
        }
        flag = minArgs == 5 && length != 5;
        if (flag) {
          throw ErrorFactory3.w("Function", ErrorFactory3.a("You must set five parameters."));
        }
        flag = minArgs == 7 && length != 7;
        if (flag) {
          throw ErrorFactory3.w("Function", ErrorFactory3.a("You must set seven parameters."));
        }
        flag = minArgs == 8 && length != 8;
        if (flag) {
          throw ErrorFactory3.w("Function", ErrorFactory3.a("Eight parameters are required."));
        }
      }else{
      // For a range, -1 on either bound turns that bound off. With CASE's 1 to 255, zero arguments
      // or 256 arguments both throw "You must set 1 to 255 parameters."
      flag = minArgs > -1 && length < minArgs;
      if (flag) {
        throw ErrorFactory3.w("Function", ErrorFactory3.a("You must set {0} to {1} parameters.", minArgs, maxArgs));
      }
      flag = maxArgs > -1 && length > maxArgs;
      if (flag) {
        throw ErrorFactory3.w("Function", ErrorFactory3.a("You must set {0} to {1} parameters.", minArgs, maxArgs));
      }}
    }

    /// <summary>
    /// A single static instance used by CastFunction2 for precision and scale and by
    /// AverageFunction for conversion.
    /// </summary>
    protected static TypeCache converter = new TypeCache();
  }
  internal sealed class CaseFunction : FixedArityFunction {
    public CaseFunction() : base("CASE", -1, 1, 255) {
    }

    /// <summary>
    /// param[0] is the CASE operand, or null for the searched form, followed by WHEN/THEN pairs and
    /// an optional trailing ELSE, which is present when the length is even. Example: [x, 1, "a", 2,
    /// "b", "z"] has length 6, so to is 4, x is compared with param[1] and param[3], and "z" is
    /// returned if neither matches. With [x, 1, "a", 2, "b"] the fallback is null.
    /// </summary>
    public override Object Invoke(Object[] param) {
      bool isValueComparison;
      int i;
      int to;
      Object result;
      // An empty array skips all matching and returns null.
      bool flag = param.Length > 0;
      if (flag) {
        isValueComparison = param.Length % 2 == 0;
        to = isValueComparison ? param.Length - 2 : param.Length - 1;
        // A null first entry selects the searched form, where the first WHEN entry that is a boxed
        // true picks its THEN. Non-bool WHEN values never match.
        flag = param[0] == null;
        if (flag) {
          for (i = 1; i <= to; i += 2) {
            flag = param[i] is bool && (bool) param[i];
            if (flag) {
              result = param[i + 1];
              return result;
            }
          }
        }else{
        Object value = param[0];
        for (i = 1; i <= to; i += 2) {
         // Value matching goes through functions.T with ToggleFlag.Equal, in argument order, and
         // the first match wins.
         flag = functions.T(value, param[i], ToggleFlag.Equal);
         if (flag) {
            result = param[i + 1];
            return result;
         }
        }}
        result = isValueComparison ? param[param.Length - 1] : null;
      }else{
      result = null;
      }
      return result;
    }
    public override bool IsNullable() {
      bool result = false;
      return result;
    }
    /// <summary>
    /// Infers the result type code of a CASE call. An existing binding with a table gives o() of
    /// that table. Other CASE calls are inferred from their THEN and ELSE arguments, and any other
    /// call gives 16.
    /// </summary>
    public static int ResolveType(FunctionCall2 call, TypedHashtable<string, DescriptorCollection> tables, DescriptorCollection defaultColumns) {
      ColumnBinding members = call.GetBinding();
      ExpressionList<SqlExpression> arguments;
      bool isValueComparison;
      int oX, to, cond;
      SqlExpression param;
      DataValue constant;
      CommandType obj;
      String name;
      DescriptorCollection rColumn;
      int result;
      bool flag = members != null && members.GetTable() != null;
      if (flag) {
        result = members.GetTable().o();
      }else{
      flag = MetadataHelper.HX("CASE", call.Name());
      if (flag) {
        arguments = call.GetArguments();
        isValueComparison = arguments.r() % 2 == 0;
        to = isValueComparison ? arguments.r() - 2 : arguments.r() - 1;
        oX = -1;
        // The step is normally 2, so each THEN at cond+1 is visited. When r() is even and the next
        // step would pass to, the step is 1 so the trailing ELSE is reached. With r() at 6, to is
        // 4, and the arguments read are E(2), E(4) and then E(5).
        for (cond = 1; cond <= to; cond = isValueComparison && cond + 2 > to ? cond + 1 : cond + 2) {
          param = arguments.E(cond + 1);
          // Only constants are combined through MergeTypeCodes. A column reference, BinaryOperands
          // (8), a nested call or anything else (16) overwrites oX, so the last non-constant
          // argument decides unless constants follow it.
          flag = param is ColumnDefinition2;
          if (flag) {
            constant = ((ColumnDefinition2) param).Evaluate();
            oX = MergeTypeCodes(oX, constant.GetTypeCode());
          }else{
          flag = param is CommandType;
          if (flag) {
            obj = (CommandType) param;
            name = obj.TableName() == null ? null : obj.TableName().D();
            // When MetadataHelper.Hs(name) is true the default column set is used; otherwise the
            // table is looked up by its lowercased name. An unknown table gives 16.
            rColumn = MetadataHelper.Hs(name) ? defaultColumns : tables.Get(name.ToLower());
            flag = rColumn != null;
            if (flag) {
              oX = rColumn.GetSizeByName(obj.Name());
            }else{
            oX = 16;
            }
          }else{
          flag = param is BinaryOperands;
          if (flag) {
            oX = 8;
          }else{
          flag = param is FunctionCall2;
          if (flag) {
            oX = ResolveType((FunctionCall2) param, tables, defaultColumns);
          }else{
            oX = 16;
          }}}}
        }
        result = oX;
      }else{
      result = 16;
      }}
      return result;
    }

    /// <summary>
    /// Combines type codes pairwise, where -1 (oX's start value) means nothing is combined yet. 12
    /// with 2, 10, 11 or 12 stays 12; 12 with 7, 8 or 15 becomes 8; 8 with any of 2, 7, 8, 10, 11,
    /// 12 or 15 stays 8; everything else is 16. The order matters: constants 12 then 7 give -1, 12,
    /// 8, but 7 then 12 give -1, 7, 16 because 7 is not handled as type1.
    /// </summary>
    private static int MergeTypeCodes(int type1, int type2) {
      int result;
      bool flag = type1 == -1;
      if (flag) {
        result = type2;
      }else{
      flag = type1 == 12;
      if (flag) {
        switch (type2) {
          case 2:
          case 10:
          case 11:
          case 12:
            result = 12;
            break;
          case 7:
          case 8:
          case 15:
            result = 8;
            break;
          default:
            result = 16;
            break;
        }
      }else{
      flag = type1 == 8;
      if (flag) {
        switch (type2) {
          case 2:
          case 7:
          case 8:
          case 10:
          case 11:
          case 12:
          case 15:
            result = 8;
            break;
          default:
            result = 16;
            break;
        }
      }else{
      result = 16;
      }}}
      return result;
    }

    /// <summary>
    /// A static registry shared by every CaseFunction instance, used only for the value comparisons
    /// in Invoke.
    /// </summary>
    private static FunctionRegistry functions = new FunctionRegistry();
  }
  /// <summary>
  /// CAST takes 3 to 255 arguments. Invoke returns its first argument unchanged. The target type,
  /// precision and scale are read separately by the static helpers from positions 1, 2 and 3 of the
  /// same array.
  /// </summary>
  internal sealed class CastFunction2 : FixedArityFunction {
    public CastFunction2() : base("CAST", -1, 3, 255) {
    }

    public override Object Invoke(Object[] param1) {
      Object result;
      bool flag = param1 != null && param1.Length > 0;
      if (flag) {
        result = param1[0];
      }else{
      result = null;
      }
      return result;
    }
    public override bool IsNullable() {
      bool result = false;
      return result;
    }
    public static int GetTargetType(Object[] p0) {
      // The type name is lowercased and matched by a mix of exact names and prefixes: "short",
      // "int" and "date" match as prefixes, so "integer" maps to int and "datetime" to datetime.
      // Any name not matched throws an unknown-datatype error before SchemaHelper is consulted.
      String isFull = ((String) p0[1]).ToLower();
      String typeShortName;
      int result;
      bool flag = isFull.Equals("varchar") || isFull.Equals("string");
      if (flag) {
        typeShortName = "string";
      }else{
      flag = isFull.StartsWith("short");
      if (flag) {
        typeShortName = "short";
      }else{
      flag = isFull.StartsWith("int");
      if (flag) {
        typeShortName = "int";
      }else{
      flag = isFull.Equals("long");
      if (flag) {
        typeShortName = "long";
      }else{
      flag = isFull.Equals("double");
      if (flag) {
        typeShortName = "double";
      }else{
      flag = isFull.Equals("decimal");
      if (flag) {
        typeShortName = "decimal";
      }else{
      flag = isFull.Equals("bool") || isFull.Equals("boolean");
      if (flag) {
        typeShortName = "boolean";
      }else{
      flag = isFull.StartsWith("date") || isFull.Equals("timestamp");
      if (flag) {
        typeShortName = "datetime";
      }else{
      flag = isFull.Equals("time");
      if (flag) {
        typeShortName = "time";
      }else{
        throw ErrorFactory.w("sql:function", "Unknown datatype: {0}.", isFull);
      }}}}}}}}}
      result = SchemaHelper.GetTypeCode(typeShortName);
      return result;
    }
    public static int GetPrecision(Object[] param) {
      int result;
      try {
        bool flag = param.Length >= 3;
        if (flag) {
          // param[2] is passed to converter.a with -1 as the default; with fewer than three
          // entries the result is -1.
          result = FixedArityFunction.converter.a(param[2], -1);
        }else{
        result = -1;
        }
      }catch (Exception val){
      // Any exception is replaced by a plain Exception whose message comes from ExceptionMapper.n,
      // so the original exception type is not kept.
      throw new Exception(ExceptionMapper.n(val));
      }
      return result;
    }
    public static int GetScale(Object[] param) {
      int result;
      try {
        bool flag = param.Length >= 4;
        if (flag) {
          // Same pattern as GetPrecision but at index 3, so four entries are needed; with fewer,
          // the result is -1.
          result = FixedArityFunction.converter.a(param[3], -1);
        }else{
        result = -1;
        }
      }catch (Exception val){
      throw new Exception(ExceptionMapper.n(val));
      }
      return result;
    }
  }
  /// <summary>Abstract class for creating aggregates.</summary>
  internal abstract class AggregateFunction : FixedArityFunction {
    /// <summary>Computes the function using the given arguments and returns the result.</summary>
    /// <param name="args"></param>
    public abstract override Object Invoke(Object[] args);
    /// <summary>
    /// Aggregates are fixed at exactly one argument, so ValidateArguments takes its equal-bounds
    /// branch and demands one.
    /// </summary>
    public AggregateFunction(String name, int typeCode) : base(name, typeCode, 1, 1) {
    }

  }
  /// <summary>Represents the COUNT aggregate.</summary>
  internal sealed class CountFunction : AggregateFunction {
    public CountFunction() : base("COUNT", 11) {
    }

    public override Object Invoke(Object[] param1) {
      // Each call yields the boxed int 1 whatever the argument, with type code 11 from the
      // constructor.
      Object result = 1;
      return result;
    }
    public override bool IsNullable() {
      bool result = false;
      return result;
    }
  }
  /// <summary>Represents the SUM aggregate.</summary>
  internal sealed class SumFunction : AggregateFunction {
    public SumFunction() : base("SUM", -1) {
    }

    public override Object Invoke(Object[] param1) {
      Object result;
      bool flag = param1 != null && param1.Length > 0;
      if (flag) {
        // SUM passes its single argument through unchanged and takes type code -1.
        result = param1[0];
      }else{
      result = null;
      }
      return result;
    }
    public override bool IsNullable() {
      bool result = false;
      return result;
    }
  }
  /// <summary>Represents the AVG aggregate.</summary>
  internal sealed class AverageFunction : AggregateFunction {
    public AverageFunction() : base("AVG", 8) {
    }

    public override Object Invoke(Object[] param1) {
      Object result;
      bool flag = param1 != null && param1.Length > 0;
      if (flag) {
        // The argument goes through converter.r with 0D as the default. With no argument the
        // fallback is the boxed int 0, not 0D.
        result = FixedArityFunction.converter.r(param1[0], 0D);
      }else{
      result = 0;
      }
      return result;
    }
    public override bool IsNullable() {
      bool result = false;
      return result;
    }
  }
  /// <summary>Represents the MIN aggregate.</summary>
  internal sealed class MinFunction : AggregateFunction {
    public MinFunction() : base("MIN", -1) {
    }

    public override Object Invoke(Object[] param1) {
      Object result;
      bool flag = param1 != null && param1.Length > 0;
      if (flag) {
        // MIN passes its argument through unchanged, and so does MAX below.
        result = param1[0];
      }else{
      result = null;
      }
      return result;
    }
    public override bool IsNullable() {
      bool result = false;
      return result;
    }
  }
  /// <summary>Represents the MAX aggregate.</summary>
  internal sealed class MaxFunction : AggregateFunction {
    public MaxFunction() : base("MAX", -1) {
    }

    public override Object Invoke(Object[] param1) {
      Object result;
      bool flag = param1 != null && param1.Length > 0;
      if (flag) {
        result = param1[0];
      }else{
      result = null;
      }
      return result;
    }
    public override bool IsNullable() {
      bool result = false;
      return result;
    }
  }
  /// <summary>
  /// Read-only view of a CacheQuery: fixed key names map to pieces of its parsed statement rendered
  /// by the dialect. The mode given at construction is used only by the Isschemaonly key.
  /// </summary>
  internal class QueryItem : IStringCodec {
    private CacheQuery query;
    private ResultList<QueryParameter> parameters;
    private int mode;
    public QueryItem(CacheQuery query, ResultList<QueryParameter> parameters, int mode) {
      this.query = query;
      this.parameters = parameters;
      this.mode = mode;
    }

    /// <summary>Retrieves a value corresponding to the supplied method.</summary>
    /// <param name="method"></param>
    public String GetProperty(String method) {
      String result;
      try {
        // Any failure while resolving is wrapped in a MetadataException tagged "ADOQueryItem",
        // with the message from ExceptionMapper.n.
        result = ResolveProperty(method);
      } catch (Exception ex) {
        throw new MetadataException("ADOQueryItem", ExceptionMapper.n(ex));
      }
      return result;
    }
    /// <summary>Sets the specified cached value.</summary>
    /// <param name="method"></param>
    /// <param name="value"></param>
    public String SetProperty(String method, String value) {
      // Writes are ignored: nothing is stored, and the result is always an empty string.
      String result = "";
      return result;
    }
    /// <summary>Retrieves the keys of the cached values.</summary>
    public String[] GetPropertyNames() {
      // Lists the same eighteen keys that ResolveProperty recognizes, in the order it tests them.
      String[] result = new String[]{queryKey, selectColumnsKey, tableKey, isJoinKey, joinTableKey, criteriaKey, orderByKey, groupByKey, limitKey, offsetKey, insertSelectKey, updateSelectKey, upsertSelectKey, deleteSelectKey, bulkOperationColumnsKey, tempTableColumnsKey, nullUpdatesKey, isSchemaOnlyKey};
      return result;
    }
    /// <summary>Gets the prefix all expressions must be escaped with.</summary>
    public String GetDefaultPropertyName() {
      String result = "_query";
      return result;
    }
    private String ResolveProperty(String method) {
      IDialect dialect = IDialect.r();
      ISqlExpression statement = query.T();
      TableReference2 table;
      String results;
      // Without a statement every key, including Query, resolves to an empty string.
      bool flag = statement == null;
      if (flag) {
        results = "";
      }else{
      // Keys are compared with MetadataHelper.HX in a fixed order; a name matching none of them
      // gives an empty string.
      flag = MetadataHelper.HX(queryKey, method);
      if (flag) {
        flag = query == null;
        if (flag) {
          results = "";
        }else{
          results = query.C();
        }
      }else{
      flag = MetadataHelper.HX(selectColumnsKey, method);
      if (flag) {
        results = dialect.Wi(statement.Qg());
      }else{
      flag = MetadataHelper.HX(tableKey, method);
      if (flag) {
        results = dialect.WK(statement.Qb());
      }else{
      flag = MetadataHelper.HX(isJoinKey, method);
      if (flag) {
        table = statement.Qb();
        // Boolean answers are the strings "True" and "False", not bool values.
        results = table.HasJoinClause() ? "True" : "False";
      }else{
      flag = MetadataHelper.HX(joinTableKey, method);
      if (flag) {
        table = statement.Qb();
        flag = table.HasJoinClause() && table.GetJoinClause() != null;
        if (flag) {
          results = dialect.WK(table.GetJoinClause().v());
        }else{
        results = "";
        }
      }else{
      flag = MetadataHelper.HX(criteriaKey, method);
      if (flag) {
        results = dialect.Wd(statement.QV());
      }else{
      flag = MetadataHelper.HX(orderByKey, method);
      if (flag) {
        // Only a SelectQuery has sort orders; any other statement kind gives an empty string.
        flag = statement is SelectQuery;
        if (flag) {
          results = dialect.WX(((SelectQuery) statement).GetSortOrders());
        }else{
        results = "";
        }
      }else{
      flag = MetadataHelper.HX(groupByKey, method);
      if (flag) {
        // As with the Orderby branch, only a SelectQuery has grouping; any other statement kind
        // resolves to an empty string.
        flag = statement is SelectQuery;
        if (flag) {
          results = dialect.Wu(((SelectQuery) statement).GetExpressions());
        }else{
        results = "";
        }
      }else{
      flag = MetadataHelper.HX(limitKey, method);
      if (flag) {
        // Limit and Offset apply only to IQueryTarget statements, and both are rendered through
        // dialect.WH.
        flag = statement is IQueryTarget;
        if (flag) {
          results = dialect.WH(((IQueryTarget) statement).w());
        }else{
        results = "";
        }
      }else{
      flag = MetadataHelper.HX(offsetKey, method);
      if (flag) {
        flag = statement is IQueryTarget;
        if (flag) {
          results = dialect.WH(((IQueryTarget) statement).q());
        }else{
        results = "";
        }
      }else{
      flag = MetadataHelper.HX(insertSelectKey, method);
      if (flag) {
        // Each of the four select keys needs its own statement kind with its source part set (M(),
        // GetSourceQuery() or GetWhere()); the whole statement is then rendered by dialect.Wy.
        flag = statement is InsertStatement && ((InsertStatement) statement).M() != null;
        if (flag) {
          results = dialect.Wy(statement);
        }else{
        results = "";
        }
      }else{
      flag = MetadataHelper.HX(updateSelectKey, method);
      if (flag) {
        flag = statement is UpdateStatement && ((UpdateStatement) statement).GetSourceQuery() != null;
        if (flag) {
          results = dialect.Wy(statement);
        }else{
        results = "";
        }
      }else{
      flag = MetadataHelper.HX(upsertSelectKey, method);
      if (flag) {
        flag = statement is UpsertStatement && ((UpsertStatement) statement).M() != null;
        if (flag) {
          results = dialect.Wy(statement);
        }else{
        results = "";
        }
      }else{
      flag = MetadataHelper.HX(deleteSelectKey, method);
      if (flag) {
        flag = statement is DeleteStatement && ((DeleteStatement) statement).GetWhere() != null;
        if (flag) {
          results = dialect.Wy(statement);
        }else{
        results = "";
        }
      }else{
      flag = MetadataHelper.HX(bulkOperationColumnsKey, method);
      if (flag) {
        // Checked in the order insert, update, upsert, delete. The first three render the
        // statement's own Qg() list, while a delete renders the list of its where part.
        flag = statement is InsertStatement && ((InsertStatement) statement).M() != null;
        if (flag) {
          results = dialect.Wi(statement.Qg());
        }else{
        flag = statement is UpdateStatement && ((UpdateStatement) statement).GetSourceQuery() != null;
        if (flag) {
          results = dialect.Wi(statement.Qg());
        }else{
        flag = statement is UpsertStatement && ((UpsertStatement) statement).M() != null;
        if (flag) {
          results = dialect.Wi(statement.Qg());
        }else{
        flag = statement is DeleteStatement && ((DeleteStatement) statement).GetWhere() != null;
        if (flag) {
          results = dialect.Wi(((DeleteStatement) statement).GetWhere().Qg());
        }else{
        results = "";
        }}}}
      }else{
      flag = MetadataHelper.HX(tempTableColumnsKey, method);
      if (flag) {
        // Unlike Bulkoperationcolumns, the columns come from the source part in every case,
        // checked in the order insert, delete, update, upsert.
        flag = statement is InsertStatement && ((InsertStatement) statement).M() != null;
        if (flag) {
          results = dialect.Wi(((InsertStatement) statement).M().Qg());
        }else{
        flag = statement is DeleteStatement && ((DeleteStatement) statement).GetWhere() != null;
        if (flag) {
          results = dialect.Wi(((DeleteStatement) statement).GetWhere().Qg());
        }else{
        flag = statement is UpdateStatement && ((UpdateStatement) statement).GetSourceQuery() != null;
        if (flag) {
          results = dialect.Wi(((UpdateStatement) statement).GetSourceQuery().Qg());
        }else{
        flag = statement is UpsertStatement && ((UpsertStatement) statement).M() != null;
        if (flag) {
          results = dialect.Wi(((UpsertStatement) statement).M().Qg());
        }else{
        results = "";
        }}}}
      }else{
      flag = MetadataHelper.HX(nullUpdatesKey, method);
      if (flag) {
        // A new ColumnListBuilder is created per request, so nothing is cached between calls.
        results = new ColumnListBuilder().BuildColumnList(statement);
      }else{
      flag = MetadataHelper.HX(isSchemaOnlyKey, method);
      if (flag) {
        // "True" only when mode is exactly 2.
        results = this.mode == 2 ? "True" : "False";
      }else{
        results = "";
      }
      }}}}}}}}}}}}}}}}}}
      return results;
    }

    /// <summary>
    /// Key names used both for matching and for GetPropertyNames; how case is handled depends on
    /// MetadataHelper.HX.
    /// </summary>
    private static String queryKey = "Query";
    private static String selectColumnsKey = "SelectColumns";
    private static String tableKey = "Table";
    private static String isJoinKey = "Isjoin";
    private static String joinTableKey = "Jointable";
    private static String criteriaKey = "Criteria";
    private static String orderByKey = "Orderby";
    private static String groupByKey = "Groupby";
    private static String limitKey = "Limit";
    private static String offsetKey = "Offset";
    private static String insertSelectKey = "Insertselect";
    private static String updateSelectKey = "Updateselect";
    private static String upsertSelectKey = "Upsertselect";
    private static String deleteSelectKey = "Deleteselect";
    private static String bulkOperationColumnsKey = "Bulkoperationcolumns";
    private static String tempTableColumnsKey = "Temptablecolumns";
    private static String nullUpdatesKey = "Nullupdates";
    private static String isSchemaOnlyKey = "Isschemaonly";
  }
  /// <summary>
  /// Rewrites conditions so that numeric string literals compared with a column, or feeding one,
  /// are reformatted in the culture of the connection's connection-string builder.
  /// </summary>
  internal class CultureAwareRewriter : ConditionRewriter {
    private ConnectionBase connection;
    public CultureAwareRewriter(ConnectionBase connection) {
      this.connection = connection;
    }

    protected override NamedExpression Rewrite(NamedExpression node) {
      CommandType bnB;
      NamedExpression result;
      // In the Columns phase, a column reference with a Source goes to RewriteColumn without a
      // literal, so its source literal is normalized and the column rebuilt. Everything else falls
      // through to the base rewrite.
      bool flag = (phase == ConditionRewriter.ParameterMode.Columns);
      if (flag) {
        flag = node is CommandType;
        if (flag) {
          bnB = (CommandType) node;
          flag = bnB.Source() != null;
          if (flag) {
            result = (NamedExpression) RewriteColumn(bnB, null);
            return result;
          }
        }
      }
      result = base.Rewrite(node);
      return result;
    }

    protected override Condition Rewrite(Condition node) {
      ComparisonCondition bgB;
      SqlExpression m, e;
      ColumnDefinition2 srB;
      DataValue iK;
      Object value;
      Condition result;
      bool flag = node is ComparisonCondition;
      if (flag) {
        bgB = (ComparisonCondition) node;
        m = bgB.Left();
        e = bgB.Right();
        // When ParameterKind.s accepts the left side, it is rebuilt as a typed literal from its
        // raw value: null gives Null, IntParser.f true gives Number, bool gives Bool, and anything
        // else gives String. The text always comes from GetText(null).
        flag = ParameterKind.s(m);
        if (flag) {
          srB = (ColumnDefinition2) m;
          flag = srB == null;
          if (flag) {
          }else{
          iK = srB.Evaluate();
          value = iK.GetRawValue();
          flag = value == null;
          if (flag) {
            m = new ColumnDefinition2(ParameterDirection2.Null, null);
          }else{
          flag = IntParser.f(value);
          if (flag) {
            m = new ColumnDefinition2(ParameterDirection2.Number, iK.GetText(null));
          }else{
          flag = value is bool;
          if (flag) {
            m = new ColumnDefinition2(ParameterDirection2.Bool, iK.GetText(null));
          }else{
            m = new ColumnDefinition2(ParameterDirection2.String, iK.GetText(null));
          }}}
          }
        }
        // Only a column compared with a literal, on either side, is normalized; the literal is
        // checked against that column's type.
        flag = m is CommandType && e is ColumnDefinition2;
        if (flag) {
          e = RewriteColumn((CommandType) m, (ColumnDefinition2) e);
        }else{
        flag = m is ColumnDefinition2 && e is CommandType;
        if (flag) {
          m = RewriteColumn((CommandType) e, (ColumnDefinition2) m);
        }}
        // A new condition is built only when either side changed by reference, keeping the
        // operator and custom operator. Non-comparison conditions are returned as they are,
        // without the base rewrite.
        flag = m != bgB.Left() || e != bgB.Right();
        if (flag) {
          result = new ComparisonCondition(m, bgB.GetOperator(), bgB.GetCustomOperator(), e);
          return result;
        }
      }
      result = node;
      return result;
    }

    /// <summary>
    /// Two modes. With a literal given, the result is a literal: new or the original. With none,
    /// the literal is taken from column.Source() and the result is a column: rebuilt or the
    /// original.
    /// </summary>
    private SqlExpression RewriteColumn(CommandType column, ColumnDefinition2 srB) {
      bool flag_isCreated = true;
      DataValue constant;
      Object value;
      System.Globalization.CultureInfo culture;
      TableReference2 full;
      DescriptorCollection rColumn;
      String str;
      SqlExpression result;
      bool flag = srB == null;
      if (flag) {
        flag = column.Source() is ColumnDefinition2;
        if (flag) {
          srB = (ColumnDefinition2) column.Source();
        }
        flag_isCreated = false;
      }
      // Normalization is skipped when there is no literal, srB.r() is true, the value is null or
      // of type Null, the value is not a string, NeedsCultureConversion is false, or the literal
      // already carries the connection culture.
      flag = srB == null || srB.r();
      if (!flag) {
      constant = srB == null ? null : srB.Evaluate();
      flag = constant == null || constant.GetDataType() == ParameterDirection2.Null;
      if (!flag) {
      value = constant.GetRawValue();
      culture = connection.GetConnectionStringBuilder().C();
      flag = !(value is String) || !NeedsCultureConversion(constant.GetDataType(), culture) || this.CulturesEqual(culture, constant.GetCulture());
      if (!flag) {
      // The column's table is found by name in the current node, and its descriptors are looked up
      // under the lowercased table name.
      full = currentNode.FindSourceByName(column.TableName() == null ? null : column.TableName().D());
      rColumn = connection.BuildTableMap(full, null, null).G(full.GetTableName().ToLower());
      str = NormalizeNumber(rColumn, column.Name(), (String) value, culture);
      // Reference equality: NormalizeNumber returns the very input string when it skips or fails
      // to parse, and this check detects that.
      flag = (Object) str == value;
      if (!flag) {
        // The new literal keeps the data type and records the connection culture, so a later pass
        // sees equal cultures and leaves it alone.
        srB = new ColumnDefinition2(null, new DataValue(constant.GetDataType(), str, culture));
        flag = flag_isCreated;
        if (flag) {
          result = srB;
          return result;
        }
        // A renamed column keeps its alias when rebuilt.
        flag = column.IsRenamed();
        if (flag) {
          result = new CommandType(column.TableName(), column.Name(), column.Alias(), srB);
          return result;
        }
        result = new CommandType(column.TableName(), column.Name(), srB);
        return result;
      }}}}
      flag = flag_isCreated;
      if (flag) {
        result = srB;
      }else{
      result = column;
      }
      return result;
    }

    /// <summary>
    /// Two nulls count as equal; a null first culture with a non-null second is unequal; otherwise
    /// CultureInfo.Equals decides.
    /// </summary>
    private bool CulturesEqual(System.Globalization.CultureInfo current, System.Globalization.CultureInfo invariant) {
      bool result;
      bool flag = current == null;
      if (flag) {
        result = invariant == null;
      }else{
      result = current.Equals(invariant);
      }
      return result;
    }
    private String NormalizeNumber(DescriptorCollection rColumn, String name, String value, System.Globalization.CultureInfo culture) {
      String buf;
      int type;
      double dBl;
      decimal localDecimal;
      String result;
      // Values are reformatted only when non-empty and when the descriptor set is non-null with
      // M() positive; otherwise the input is returned.
      bool flag = value != null && value.Length > 0 && rColumn != null && rColumn.M() > 0;
      if (flag) {
        buf = value;
        type = 16;
        // The type code stays 16, leaving the value untouched, unless rColumn.C(name) holds. A
        // failure reading the code returns the value unchanged.
        flag = rColumn.C(name);
        if (flag) {
          try {
            type = rColumn.GetSizeByName(name);
          }catch (Exception){
            result = buf;
            return result;
          }
        }
        flag = type == 8;
        if (flag) {
          try {
            // Double.Parse without a provider uses the current culture, and the result is then
            // written in the connection culture. For example, "1,5" under a comma-decimal current
            // culture becomes 1.5 and, for an invariant connection culture, "1.5". A failed parse
            // keeps the original text.
            dBl = Double.Parse(buf);
            buf = FormatDouble(dBl, culture);
          }catch (Exception){
          }
        }else{
        flag = type == 7;
        if (flag) {
          try {
            // Type code 7 is parsed as decimal with NumberStyles.Float in the current culture; a
            // failed parse likewise keeps the original text.
            localDecimal = Decimal.Parse(buf, System.Globalization.NumberStyles.Float);
            buf = FormatDecimal(localDecimal, culture);
          }catch (Exception){
          }
        }}
        result = buf;
      }else{
      result = value;
      }
      return result;
    }
    private static bool NeedsCultureConversion(ParameterDirection2 type, System.Globalization.CultureInfo culture) {
      bool result;
      bool flag = type == ParameterDirection2.Number;
      if (flag) {
        // Only Number literals qualify, and only when the thread's current culture differs from
        // the connection culture.
        result = !System.Globalization.CultureInfo.CurrentCulture.Equals(culture);
      }else{
      result = false;
      }
      return result;
    }
    /// <summary>Converts an object to its string representation.</summary>
    /// <param name="value">The double-precision floating point number to convert to a string.</param>
    /// <param name="culture">Culture information such as numbering conventions.</param>
    public static String FormatDouble(double value, System.Globalization.CultureInfo culture) {
      // A null format means the general format, with separators from the given culture.
      String text = value.ToString(null, culture);
      return text;
    }
    /// <summary>Converts an object to its string representation.</summary>
    /// <param name="value">The decimal number to convert to a string.</param>
    /// <param name="culture">Culture information such as numbering conventions.</param>
    public static String FormatDecimal(decimal value, System.Globalization.CultureInfo culture) {
      String text = value.ToString(null, culture);
      return text;
    }
  }
  /// <summary>
  /// Marks column references that appear in comparisons as pseudo columns. Names come from the
  /// PseudoColumns setting and from metadata of the ColumnInfo array given at construction.
  /// </summary>
  internal sealed class PseudoColumnRewriter : ConditionRewriter {
    private String[] pseudoColumnNames;
    private DescriptorCollection columns;
    public PseudoColumnRewriter(ColumnInfo[] p0) {
      // The setting is read once, when the rewriter is built.
      this.pseudoColumnNames = ConnectorRegistry.Settings.n(SettingKey.PseudoColumns, null);
      // A null or empty array leaves columns null, so only setting names can match.
      bool flag = p0 != null && p0.Length > 0;
      if (flag) {
        this.columns = new DescriptorCollection(p0);
      }else{
      this.columns = null;
      }
    }

    /// <summary>
    /// Both sides of a comparison are examined when they are column references, and the node is
    /// then always handed to the base rewrite.
    /// </summary>
    protected override Condition Rewrite(Condition node) {
      ComparisonCondition bhm;
      Condition result;
      bool flag = node is ComparisonCondition;
      if (flag) {
        bhm = (ComparisonCondition) node;
        flag = bhm.Left() is CommandType;
        if (flag) {
          this.MarkPseudoColumn((CommandType) bhm.Left());
        }
        flag = bhm.Right() is CommandType;
        if (flag) {
          this.MarkPseudoColumn((CommandType) bhm.Right());
        }
      }
      result = base.Rewrite(node);
      return result;
    }

    /// <summary>
    /// Ensures the column has a binding, creating and attaching one from its name and alias if
    /// needed. A table and options are then obtained, new ones if missing. Only for a pseudo column
    /// is the binding's table replaced by a ColumnInfo combining the old info with the options
    /// passed to info.r("IsPseudoColumn", "true").
    /// </summary>
    private void MarkPseudoColumn(CommandType column) {
      ColumnBinding function = column.GetBinding();
      ColumnInfo funcParam;
      ColumnOptions info;
      bool flag;
      bool flag_col = false;
      flag = function == null;
      if (flag) {
        function = new ColumnBinding(new ColumnInfo(column.Name(), column.Alias()));
        column.SetBinding(function);
      }
      funcParam = function.GetTable();
      flag = funcParam == null;
      if (flag) {
        funcParam = new ColumnInfo(column.Name(), column.Alias());
      }
      info = funcParam.Sj();
      flag = info == null;
      if (flag) {
        info = new ColumnOptions();
      }
      flag = IsPseudoColumn(column.Name());
      if (flag) {
        info.r("IsPseudoColumn", "true");
        flag_col = true;
      }
      flag = flag_col;
      if (flag) {
        function.SetTable(new ColumnInfo(funcParam, info));
      }

    }
    /// <summary>
    /// Setting names are matched first with MetadataHelper.HX. After that, a column known to the
    /// metadata counts when its IsPseudoColumn value passes MetadataHelper.B with default false. A
    /// MetadataException during that lookup yields false.
    /// </summary>
    private bool IsPseudoColumn(String name) {
      bool result;
      bool flag = pseudoColumnNames != null;
      if (flag) {
        foreach (String str in pseudoColumnNames) {
          flag = MetadataHelper.HX(str, name);
          if (flag) {
            result = true;
            return result;
          }
        }
      }
      flag = this.columns != null;
      if (flag) {
        try {
          flag = this.columns.C(name);
          if (flag) {
            flag = MetadataHelper.B(this.columns.GetColumnNameByName(name, "IsPseudoColumn"), false);
            if (flag) {
              result = true;
              return result;
            }
          }
        }catch (MetadataException){
        }
      }
      result = false;
      return result;
    }

  }
}
