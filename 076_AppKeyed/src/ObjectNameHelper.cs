/*
 * Parses a dotted object name into a ConnectionContext, then filters or flattens such contexts.
 * Matches and NonNullParts read the same three accessors, g(), F() and l(), in that fixed order.
 */
namespace App.Keyed{
  internal class ObjectNameHelper{
    public static ConnectionContext ParseObjectName(string name){
      SqlParser parser=new SqlParser(name);
      string[] parts=ParserHelper.W(parser);
      ConnectionContext context=new ConnectionContext(parts[0]
      ,parts[1]
      ,parts[2]
      ,parts[2]);
      return(context);
    }

    /// <summary>
    /// A null argument matches anything. Each non-null argument must pass TextComparer.T against
    /// its accessor, so Matches(ctx, null, null, "Orders") tests only l().
    /// </summary>
    public static bool Matches(ConnectionContext context,string catalog,string schema,string table){
      if(catalog!=null&&!TextComparer.T(catalog,context.g())){
        return(false);
      }
      if(schema!=null&&!TextComparer.T(schema,context.F())){
        return(false);
      }
      if(table!=null&&!TextComparer.T(table,context.l())){
        return(false);
      }
      return(true);
    }

    /// <summary>
    /// Returns the longest trailing run that is fully non-null. With g() set but F() null, only l()
    /// comes back, and with l() null the result is empty.
    /// </summary>
    public static string[] NonNullParts(ConnectionContext context){
      if(context.g()!=null&&context.F()!=null&&context.l()!=null){
        return(new string[]{context.g(),context.F(),context.l()});
      }
      if(context.F()!=null&&context.l()!=null){
        return(new string[]{context.F(),context.l()});
      }
      if(context.l()!=null){
        return(new string[]{context.l()});
      }
      return(new string[0]);
    }
  }
}
