/*
 * Turns a parsed query's selected columns, WHERE tree and GROUP BY list into the strings sent for
 * the IncludeAttributes, Where and GroupBy commands. KP tries commandSimpleStringClause first and
 * falls back to NE's handling whenever that returns null or empty. Each branch maps a query column
 * to a service field name through the metadata rows in metaData.L, using other:fieldName when
 * present and ColumnName otherwise. For Where, computeWhereClause walks the condition tree and
 * fills a field-to-value map, which is then joined into one string.
 */
using System;

namespace cpo160t {
/// <summary>
/// QueryItem which handles queries to PreEmptive Analytics Workbench Event Service.
/// </summary>
internal class INS : NE {
   /// <summary>
   /// Gb advertises these names and commandSimpleStringClause matches keys against them, so
   /// renaming one changes both.
   /// </summary>
   private static string IncludeAttributesCommand = "IncludeAttributes";
   private static string WhereCommand = "Where";
   private static string GroupByCommand = "GroupBy";


   /// <summary>
   /// Constructor
   /// </summary>
   public INS() {
   }

   /// <summary>
   /// Gets the commands supported by this query item: the base commands plus
   /// IncludeAttributes, Where and GroupBy.
   /// </summary>
   /// <returns>The list of command names.</returns>
   public override IGu<string> Gb() {
      IGu<string> lst = base.Gb();
      lst.Add(IncludeAttributesCommand);
      lst.Add(WhereCommand);
      lst.Add(GroupByCommand);
      return lst;
   }

  /// <summary>
  /// For example, IncludeAttributes with SELECT * yields "" here and is therefore handled by
  /// base.KP.
  /// </summary>
  public override string KP(string key, LP pCond) {
      string path = commandSimpleStringClause(key, pCond);
      if(!(path !=null && path.Length>0))
         path = base.KP(key, pCond);
      return path;
  }

    private string commandSimpleStringClause(string key, LP metaData) {
      IGu<IkE> info = metaData.L;
      if (IGE.s(key, IncludeAttributesCommand)) {
          if (metaData.k != null && metaData.k.E() != null && metaData.k.E().awj != null) {
              IGh sb = new IGh();
              IGu<hm> fCols = metaData.k.E().awj;

              if (fCols.Y() == 1 && fCols.w(0).P.Equals("*")) {
                  return "";
              }

              // The first metadata row whose ColumnName matches the selected column decides its
              // field name; a selected column with no matching row adds nothing.
              for (int i = 0; i < fCols.Y(); ++i) {
                  string fName = "";
                  IGk<IkE> cIt = info.v();
                    try {
                  while (cIt.MoveNext()) {
                     IkE col = cIt.get_Current();
                     string cname = col.GetAttr("ColumnName");
                     if (IGE.s(cname, fCols.w(i).P)) {
                        string candidateFName = ITa.i(col.GetAttr("other:fieldName"), "");
                        if (candidateFName.Length > 0) {
                           // Surrounding both strings with commas matches whole names only: with
                           // sb holding "a,bc", candidate "b" searches ",a,bc," for ",b," and is
                           // added. A name already listed leaves fName empty, so the column is
                           // skipped; names taken from ColumnName are not checked.
                           if (("," + sb.ToString() + ",").IndexOf("," + candidateFName + ",", StringComparison.Ordinal) < 0) {
                              fName = candidateFName;
                           }
                        } else {
                           fName = cname;
                        }
                           break;
                     }
                  }
                  }
                  finally {
                      // Disposing in finally releases the enumerator even after the break or an
                      // exception.
                      if (cIt != null)
                         ((System.IDisposable)cIt).Dispose();
                  }
                      if (fName.Length > 0) {
                       if (sb.T() > 0) {
                          sb.cb(",");
                       }
                       sb.cb(fName);
                  }
              }
              return sb.ToString();
          }
      } else if (IGE.s(key, WhereCommand)) {
          IcP map = new IcP();//Create a Map for the fName:value pairs.

          // Without a condition tree the map stays empty and this branch falls through to return
          // "".
          if (metaData.k != null && metaData.k.E() != null && ((hk) metaData.k.E()).e != null) {
              computeWhereClause(((hk)metaData.k.E()).e, map, metaData.T, info);
          }

          // Pairs come out as field=value joined by |, e.g. Time=min:100;max:200|Platform=x, in
          // the order the map's iterator yields them.
          IGh fNames = new IGh();
          Ich cIt_1 = map.i();
          while (cIt_1.LH()) {
              string fName = (string)cIt_1.LW();
              if (fNames.T() > 0) {
                  fNames.cb("|");
              }
              fNames.cb(fName).cb("=").cb((string)map.U(fName));
          }
          if (fNames.T() > 0) {
              return fNames.ToString();
          }
      } else if (IGE.s(key, GroupByCommand)) {
          if (metaData.k != null && metaData.k.E() != null && metaData.k.E().awj != null) {
              IGu<XG> gbCols = metaData.k.E().M;
              IGh sb = new IGh();
              for (int i = 0; i < gbCols.Y(); ++i) {
                  string name = gbCols.w(i).Q;
                  // A colon past position 0 marks a suffix: for Time:hour sdIndex is 4, IGE.O
                  // shortens the name for the lookup, and Substring(4) later appends :hour. No
                  // colon, or one at position 0, keeps the whole name.
                  int sdIndex = name.IndexOf(':');
                  if (sdIndex > 0) {
                      name = IGE.O(name, 0, sdIndex);
                  }
                  string fName = "";
                  IGk<IkE> cIt = info.v();
                    try {
                  while (cIt.MoveNext()) {
                     IkE col = cIt.get_Current();
                     string cname = col.GetAttr("ColumnName");
                     if (IGE.s(cname, name)) {
                        string candidateFName = ITa.i(col.GetAttr("other:fieldName"), "");
                        if (candidateFName.Length > 0) {
                              // Unlike IncludeAttributes, there is no duplicate check here.
                              fName = candidateFName;
                        } else {
                           fName = cname;
                        }
                           break;
                     }
                  }
                  }
                  finally {
                      if (cIt != null)
                         ((System.IDisposable)cIt).Dispose();
                  }
                  if (fName.Length > 0) {
                       if (sb.T() > 0) {
                          sb.cb(",");
                       }
                       sb.cb(fName);
                       // Only the Time field gets a granularity, its own suffix or else :day, so
                       // grouping by plain Time sends Time:day.
                       if (IGE.s(fName, "Time")) {
                           if (sdIndex > 0) {
                              sb.cb(gbCols.w(i).Q.Substring(sdIndex));
                          } else {
                              sb.cb(":day");// Default for time.
                          }
                       }
                  }
              }
              return sb.ToString();
          }
      }

      return "";
  }


    /// <summary>
    /// Combination nodes (hS) visit the left side g, require AND, then visit X; every other node is
    /// cast to a comparison (hq) and adds or extends one entry of fnvp. An unknown column or
    /// unsupported operator aborts the query with IuE.
    /// </summary>
    private void computeWhereClause(hD a, IcP fnvp, IGu<Ew> b, IGu<IkE> metaData) {
      if (a == null) {
          return;
      } else if (a is hS) {
          hS bc = (hS) a;
          computeWhereClause(bc.g, fnvp, b, metaData);
          Xw log = bc.K;// Get the logical operator.
          if (log != Xw.AND) {
              throw new IuE("EvbeNiaQueryItemImpl", "Invalid logical operator.  Only the AND operator is supported.");
          }
          computeWhereClause(bc.X, fnvp, b, metaData);
      } else {
          hq pcf = (hq) a; // Cast to a comparison operator.
          string fName = pcf.W.Q; // Get the left part of the comparison (should be the column name).
          string filterOp = "";
          string fullColName = "";
          string dataType = "";
          IGk<IkE> cIt = metaData.v();
          try {
             while (cIt.MoveNext()) {
                 IkE col = cIt.get_Current();
                 fullColName = col.GetAttr("ColumnName");
                 if (IGE.s(fullColName, fName)) {
                     string candidateFName = ITa.i(col.GetAttr("other:fieldName"), "");
                     if (candidateFName.Length > 0) {
                         fName = candidateFName;
                     } else {
                         fName = fullColName;
                     }
                     filterOp = ITa.i(col.GetAttr("other:filterType"), "").ToLower();
                     dataType = ITa.i(col.GetAttr("DataType"), "").ToLower();
                    break;
                }
            }
          } finally {
             if (cIt != null)
                ((System.IDisposable)cIt).Dispose();
          }
          // A column whose other:filterType ITa.uo rejects cannot be filtered, so the query fails
          // here.
          if (ITa.uo(filterOp)) {
              throw new IuE("EvbeNiaQueryItemImpl", "Invalid filter column: " + fullColName);
          }
          string pcLogOp = pcf.c; // Get the comparison operator.
          string fValue = null;
          // Range columns take only <, <=, > and >=: the first two become a max: bound and the
          // others a min: bound, followed by the converted value, so < and <= send the same bound.
          if (dataType.Equals("datetime")) {
              if (pcLogOp.Equals("<") || pcLogOp.Equals("<=")) {
                  fValue = "max:";
              } else if (pcLogOp.Equals(">") || pcLogOp.Equals(">=")) {
                  fValue = "min:";
              } else {
                  throw new IuE("EvbeNiaQueryItemImpl", "Invalid operator (" + pcLogOp + ") for: " + fullColName);
              }
              fValue = fValue + datetime(pcf, b);
          } else if (dataType.Equals("time")) {
              if (pcLogOp.Equals("<") || pcLogOp.Equals("<=")) {
                  fValue = "max:";
              } else if (pcLogOp.Equals(">") || pcLogOp.Equals(">=")) {
                  fValue = "min:";
              } else {
                  throw new IuE("EvbeNiaQueryItemImpl", "Invalid operator (" + pcLogOp + ") for: " + fullColName);
              }
              fValue = fValue + time(pcf, b);
          } else {
             //For the other column only the = operator makes sense:
             if (pcLogOp.Equals("=")) {
                  fValue = FF.D(pcf, b);
             } else {
                  throw new IuE("EvbeNiaQueryItemImpl", "Invalid operator (" + pcLogOp + ") for: " + fullColName);
             }
          }

          //Combine the multiple min/max if specified.
          if (fnvp.ContainsKey(fName)) {
              // For time-typed fields a repeated bound kind is dropped, so the first min: or max:
              // wins while the other kind is appended: Time > a then Time < b stores min:A;max:B,
              // and a later Time >= c returns early. Other fields accumulate values separated by
              // ;.
              if (dataType.Contains("time")){
                  if (((String)fnvp.U(fName)).Contains(IGE.O(fValue,0,fValue.IndexOf(':')+1))){
                      return;
                  }
              }
              fValue = (String)fnvp.U(fName) + ";" + fValue;
              fnvp.s(fName); //Remove old name value pair.
              fnvp.T(fName, fValue); //Add the new fValue.
          } else {
              fnvp.T(fName, fValue); //First time add.
          }
      }
  }

  /// <summary>
  /// Only an IuE from ITL.w is rewrapped with the offending text; other exceptions pass through
  /// unchanged.
  /// </summary>
  private static string datetime(hq pcf, IGu<Ew> b) {
      string date = FF.D(pcf, b);
      ITL temp = null;
      try {
          temp = ITL.w(date);
      } catch (IuE) {
          throw new IuE("EvbeNiaQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + date + ")");
      }

      string millis = ITa.uv(temp.g());
      return millis;
  }

  /// <summary>
  /// The text handed to ITL.q is the MM/dd/yyyy rendering of an ITL built from 0L, a space and the
  /// given time, so every time value is anchored to that one date before conversion.
  /// </summary>
  private static string time(hq pcf, IGu<Ew> b) {
      string time = FF.D(pcf, b);
      ITL temp = null;
      try {
          temp = new ITL(0L, false, true);
          temp = ITL.q(temp.p("MM/dd/yyyy") + " " + time, false);
      } catch (IuE) {
          throw new IuE("EvbeNiaQueryItemImpl", "Invalid Time format specified in WHERE clause (" + time + ")");
      }

      string millis = ITa.uv(temp.g());
      return millis;
  }
}
}
