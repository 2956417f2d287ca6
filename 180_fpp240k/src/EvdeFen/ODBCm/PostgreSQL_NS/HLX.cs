using System;
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Represents a stored procedure or function call, or a direct reference to a table source (a table or a view, in case of PostgreSQL).
  /// </summary>
  internal abstract class HLX
  {
    /// <summary>
    /// isCall is false only for direct table sources; IsDirectSource and IsTableSource both return
    /// its negation.
    /// </summary>
    private bool isCall;
    private bool returnsCursors;
    private eKJ preparedState;
    private string objFnName;
    private NBq conn;
    /// <summary>
    /// One entry per output parameter in position order; a nonzero entry marks a column whose value
    /// names a cursor to fetch.
    /// </summary>
    private int[] resultFlags;
    private LpZ<eHp> objParams;

    /// <summary>
    /// Protected constructor.
    /// </summary>
    protected internal HLX(NBq conn, string objFnName, bool isCall, bool returnsCursors, int[] resultFlags, LpZ<eHp> objParams)
    {
      this.conn = conn;
      this.objFnName = objFnName;
      this.isCall = isCall;
      this.returnsCursors = returnsCursors;
      this.resultFlags = resultFlags;
      this.objParams = objParams;
    }

    /// <summary>
    /// Checks whether the prepared statement for this procedure/function has been prepared and acquires it if necessary.
    /// </summary>
    private void EnsurePrepared()
    {
      // Prepared lazily on first request and kept for the life of this object.
      if (preparedState != null)
        return;
      preparedState = eKJ.g(objFnName, new HKX());
    }

    /// <summary>
    /// Converts a command parameter value into the value passed to the procedure/function call.
    /// </summary>
    private static object ToCallValue(eLJ value)
    {
      // A missing parameter or a missing underlying value both become a SQL NULL argument.
      if (value == null || value.m() == null)
        return null;
      eLp kind = value.T();
      if (kind == eLp.Boolean)
        return value.R(false);
      // A DateTime raw value is wrapped directly; any other stored form of a date goes through the
      // conversion call.
      if (kind == eLp.Date)
      {
        object raw = value.m();
        if (raw is DateTime)
          return new JA((DateTime)raw);
        return value.d(null);
      }
      if (kind == eLp.Number)
        return value.I((object)0d);
      if (kind == eLp.Null)
        return null;
      if (kind == eLp.String)
        return value.K((string)null);
      return value.m();
    }

    /// <summary>
    /// Flags the cursor parameters among the output parameters, ordered by parameter position.
    /// </summary>
    private static int[] CursorFlags(LpZ<eHp> outputParams)
    {
      // The array length equals the output parameter count, so a flag index lines up with the
      // sorted output position, not the full signature position.
      int[] flags = new int[outputParams.Pc()];
      eHp[] sorted = outputParams.K(typeof(eHp));
      // Sorting by position makes the flags follow declaration order, whatever order the signature
      // list holds.
      Array.Sort<eHp>(sorted, new PositionComparer());
      int index = 0;
      foreach (eHp param in sorted)
      {
        // Example: three output parameters where only the second is a cursor give flags {0, 1, 0}.
        if (param.NN("iscursor") != null)
          flags[index] = 1;
        index++;
      }
      return flags;
    }
    
    /// <summary>
    /// Returns the underlying procedure/function signature.
    /// </summary>
    internal LpZ<eHp> Signature()
    {
      return objParams;
    }
    
    /// <summary>
    /// Tells whether an underlying procedure/function signature has been defined (i.e. identified).
    /// </summary>
    internal bool HasSignature()
    {
      return objParams != null;
    }
    
    /// <summary>
    /// Returns an instance of the appropriate <see cref="HLX"/> procedure/function object based on the database connection, the <see cref="LZK"/> command, and the stored function/procedure call descriptor.
    /// </summary>
    public static HLX FromCommand(
        NBq conn
      , LZK comm
      , eHH callDescr
      , GJ diagnos
      )
    {
      string prcName = comm.p();
      string schName = comm.kk().y();
      // Without a call descriptor the name is used as is, with no signature lookup and no cursor
      // handling.
      if (callDescr == null)
        return new HLu(conn, QualifiedName(schName, prcName), false, null, null);
      
      ese<eHf, eHp[]> funcMap = FunctionMap(schName, prcName, conn, diagnos);

      LGe<LAT> commParams = comm.kw();
      eHf funcDef = null;
      LpZ<eHp> funcDefParams = null;
      LGe<LAT> matchedParams = null;
      bool hasCursorOutput = false;
      int[] callPrep = null;
      
      // Overloads are tried in map order and the first one whose matched count equals the
      // command's parameter count wins.
      foreach (eHf funcDefKey in funcMap.K())
      {
        eHp[] funcSig = funcMap.I(funcDefKey);

        matchedParams = new LGe<LAT>();
        HashSet<LAT> positional = new HashSet<LAT>();
        LpZ<eHp> dcls_funcSig = new LpZ<eHp>();
        bool only_i_cu = false;
        
        bool retType = funcDefKey.NN("isrecord") != null;
        // Reorder the command parameters by the function parameter order:
        foreach (eHp param in funcSig)
        {
          int eft = param.J();
          // Parameter modes are compared as numbers: 1 is IN, 2 is INOUT, 4 is OUT; other modes
          // are skipped below but still flag cursors.
          if (eft == 2 || eft == 4) // INOUT or OUT
            dcls_funcSig.Add(param);
          if (param.NN("iscursor") != null)
            only_i_cu = true;
            
          if (eft != 1 // IN
            && eft != 2 // INOUT
            && eft != 4 // OUT
            )
            continue;
          string pName = param.S();
          // A parameter whose name starts with "return " describes the return value and is never
          // matched to a command parameter.
          if (vG.Yr(pName, "return ", false))
            continue;
          // Names are compared without a leading "$" on the declared side and without "@" or "$"
          // on the command side.
          if (pName.StartsWith("$"))
            pName = Npe.L(pName, 1);
          
          // Lookup Mode = by Parameter Name
          foreach (LAT commParam in commParams)
          {
            string cName = commParam.L();
            // A nameless command parameter that passes the kD check is taken for the current
            // declared parameter, so it matches by position.
            if (cName == null && commParam.kF() != null && commParam.kF().kD() && positional.Add(commParam))
            {
              matchedParams.Add(commParam);
              break;
            }
            if (cName == null)
              continue;
            if (cName.StartsWith("@") || cName.StartsWith("$"))
              cName = Npe.L(cName, 1);
            if (vG.Yo(cName, pName))
            {
              matchedParams.Add(commParam);
              break;
            }
          }
        }
        
        // Only the count is compared; a nameless command parameter is taken at most once, so the
        // count is reached only when every command parameter found a declared one.
        if (matchedParams.L() == commParams.L())
        {
          funcDef = funcDefKey;
          funcDefParams = dcls_funcSig;
          hasCursorOutput = only_i_cu;
          if (retType && only_i_cu && dcls_funcSig.Pc() > 0)
            callPrep = CursorFlags(dcls_funcSig);
          break;
        }
      }
      
      if (funcDef == null)
        throw new System.Exception("Unknown stored function/procedure signature: " + prcName);
      // A cursor result without output parameters to flag is fetched through its first column
      // alone.
      if (callPrep == null && hasCursorOutput)
        callPrep = new int[] {1};
      
      bool procedure = vG.Yo(funcDef.J(), "PROCEDURE");
      string nsr_oid = funcDef.NN("nsOid");
      // The schema qualifier comes from the connection's lookup of the namespace, falling back to
      // the parsed schema name.
      string[] sch_ids = SchemaNames(nsr_oid, schName, conn);
      
      NpD npd = new NpD(procedure ? "CALL " : "SELECT * FROM ");
      if (sch_ids != null)
      {
        foreach (string sch_id in sch_ids)
          npd.bY("\"").bY(EscapeIdentifier(sch_id)).bY("\".");
      }
      npd.bY("\"").bY(EscapeIdentifier(prcName)).bY("\"(");
      
      LpZ<object> callParams = new LpZ<object>();
      object objValue = null;
      foreach (LAT commParam in matchedParams)
      {
        objValue = null;
        if (commParam == null)
          throw new System.Exception("Unknown stored function/procedure signature: " + prcName);
        // For this kind of parameter the value is taken from the call descriptor entry with the
        // same name, ignoring a leading "@".
        if (commParam.kr())
        {
          // Extracts the actual value:
          eLf p = (eLf)commParam.kF();
          string pName = p.L();
          if (pName != null && pName.StartsWith("@"))
            pName = Npe.L(pName, 1);
          
          foreach (eHN callParam in callDescr)
          {
            string cName = callParam.K();
            if (cName != null && cName.StartsWith("@"))
              cName = Npe.L(cName, 1);
            if (vG.Yo(cName, pName))
            {
              // objValue is reset per parameter, so an unmatched name passes NULL.
              objValue = callParam.u();
              break;
            }
          }
        }
        else
        {
          eLJ p = commParam.kF() == null ? null : commParam.kF().kb();
          objValue = ToCallValue(p);
        }
        callParams.Add(objValue);
      }

      // The argument list is written into the statement here, before the closing parenthesis is
      // added.
      NqM.m(null, conn, npd, callParams);
      npd.bY(")");
      
      return new HLw(conn, npd.ToString(), hasCursorOutput, callPrep, funcDefParams);
    }
    
    /// <summary>
    /// Builds the procedure/function object for a <b>direct stored procedure/function</b> statement.
    /// </summary>
    /// <returns>A <c>CALL</c> command for a procedure, a <c>SELECT</c> command otherwise.</returns>
    public static HLX FromStoredCall(
        NBq conn
      , LGK comm
      , eHH callDescr
      , GJ diagnos
      )
    {
      eKB rf = comm.kk();
      
      if (callDescr == null)
        return new HLu(conn, QualifiedName(rf.y(), rf.I()), false, null, null);
      
      LGe<eLf> retInfo = comm.d();
      // When the command carries its own return information, it replaces the passed call
      // descriptor.
      if (retInfo != null)
      {
        eHH _cd = new eHH();
        foreach (eLf retParam in retInfo)
        {
          if (!retParam.kD())
            continue;
          eLJ val = retParam.kb();
          // Parameters without a usable name get an empty name, which the resolver then matches by
          // position.
          string rn = retParam.B() && retParam.L() != null ? retParam.L() : "";
          _cd.Add(new eHN(rn, val.S(), val.m()));
        }
        callDescr = _cd;
      }
      
      return Resolve(rf.y(), rf.I(), callDescr, conn, diagnos);
    }
    
    /// <summary>
    /// Creates a stored function/procedure object from a partial qualified name and standard stored call descriptor.
    /// </summary>
    /// <param name="conn">The underlying database connection.</param>
    /// <param name="fromTd">A potential procedure/function signature.</param>
    /// <param name="callDescr">The stored function/procedure call descriptor.</param>
    /// <param name="diagnos">Diagnostics for the signature retrieval (if needed).</param>
    /// <returns>An instance of the proper <see cref="HLX"/> object.</returns>
    public static HLX FromSource(
        NBq conn
      , string fromTd
      , eHH callDescr
      , GJ diagnos
      )
    {
      fromTd = fromTd.Trim();
      // Text that does not end with ")" or has its "(" at index 0 or 1 is treated as a plain table
      // source; the caller gets null.
      if (!LooksLikeCall(fromTd))
        return null;
      
      if (callDescr == null)
        return new HLu(conn, fromTd, false, null, null);
      
      // The source is parsed as a SELECT so its schema and object name can be split out; a parse
      // error rejects it.
      eKJ td = eKJ.E("SELECT * FROM " + fromTd);
      if (td.cae != null)
        throw new System.Exception("Unknown stored function/procedure " + fromTd);

      eKB objName = td.q().kk();
      return Resolve(objName.y(), objName.I(), callDescr, conn, diagnos);
    }
    
    /// <summary>
    /// Helper method to detect potential stored function/procedure signature.
    /// </summary>
    private static bool LooksLikeCall(string fn)
    {
      // Example: "f(1)" has "(" at index 1 and is rejected, while "fn(1)" passes.
      return fn.EndsWith(")") && fn.IndexOf("(") > 1;
    }
    
    /// <summary>
    /// Returns a procedure/function qualified name.
    /// </summary>
    private static string QualifiedName(string schName, string objFnName)
    {
      string objFnSrc = "\"" + EscapeIdentifier(objFnName) + "\"";
      // An empty schema gives only the quoted name, so the server's search path resolves it.
      return vG.nv(schName) ? objFnSrc : ("\"" + EscapeIdentifier(schName) + "\"." + objFnSrc);
    }

    /// <summary>
    /// Doubles the double quotes of a name written between double quotes.
    /// </summary>
    private static string EscapeIdentifier(string name)
    {
      return name == null ? null : name.Replace("\"", "\"\"");
    }

    private static void AddCallParameter(bool isProcedure, eHH funcDefCallParams, eHN callParam, eHp param)
    {
      // OUT parameters are left out of the argument list unless the target is a procedure and the
      // NBf.dhe setting is off.
      if ((isProcedure && !NBf.dhe) || param.J() != 4) // OUT
        funcDefCallParams.Add(callParam);
    }

    /// <summary>
    /// Tries to map declared procedures/functions with actual call parameters in order to find the best match for the procedure/function implementation to call.
    /// </summary>
    /// <param name="schName">The parsed schema name, if any parsed.</param>
    /// <param name="objFnName">The parsed procedure/function name.</param>
    /// <param name="callDescr">The procedure/function call descriptor.</param>
    /// <param name="conn">The underlying database connection.</param>
    /// <param name="diagnos">Diagnostics (if needed) for potential extended stored procedure signature retrieval.</param>
    /// <returns>An instance of the adequate <see cref="HLX"/> object (<b>procedure</b> or <b>function</b> call).</returns>
    private static HLX Resolve(
        string schName
      , string objFnName
      , eHH callDescr
      , NBq conn
      , GJ diagnos
      )
    {
      ese<eHf, eHp[]> funcMap = FunctionMap(schName, objFnName, conn, diagnos);
      
      eHH prep = new eHH();

      eHf funcDef = null;
      LpZ<eHp> funcDefParams = null;
      bool hasCursorOutput = false;
      int[] callPrep = null;
      
      foreach (eHf funcDefKey in funcMap.K())
      {
        eHp[] funcSig = funcMap.I(funcDefKey);

        int pcx = 0;
        LpZ<eHp> dcls_funcSig = new LpZ<eHp>();
        bool only_i_cu = false;

        bool retType = funcDefKey.NN("isrecord") != null;
        bool r_prc = vG.Yo(funcDefKey.J(), "PROCEDURE");

        int _ipx = 0;
        foreach (eHp param in funcSig)
        {
          int eft = param.J();
          if (eft == 2 || eft == 4) // INOUT or OUT
            dcls_funcSig.Add(param);
          if (param.NN("iscursor") != null)
            only_i_cu = true;
          
          if (eft != 1 // IN
            && eft != 2 // INOUT
            && eft != 4 // OUT
            )
            continue;
          string pName = param.S();
          if (vG.Yr(pName, "return ", false))
            continue;
          if (pName.StartsWith("$"))
            pName = Npe.L(pName, 1);
          
          // Named lookup is tried first; the positional pass runs only when no descriptor entry
          // carries the parameter's name.
          bool match = false;
          // Lookup Mode = By parameter name
          for (int ix = 0; ix < callDescr.L(); ix++)
          {
            eHN callParam = callDescr.B(ix);
            string cName = callParam.K();
            if (cName == null)
              continue;
            if (cName.StartsWith("@") || cName.StartsWith("$"))
              cName = Npe.L(cName, 1);
            if (vG.Yo(cName, pName))
            {
              AddCallParameter(r_prc, prep, callParam, param);
              pcx++;
              match = true;
              break;
            }
          }
          // Lookup Mode = By Parameter Position
          if (!match)
          {
            bool current_match = false;
            // _ipx moves past each consumed nameless entry, so positional arguments are used at
            // most once and in order.
            for (int ix = _ipx; ix < callDescr.L(); ix++)
            {
              eHN callParam = callDescr.B(ix);
              string cName = callParam.K();
              if (vG.nv(cName))
              {
                AddCallParameter(r_prc, prep, callParam, param);
                _ipx = ix + 1;
                pcx++;
                current_match = true;
                break;
              }
            }
            // An unfilled OUT parameter still gets a NULL placeholder so the argument positions
            // stay aligned, but it does not count as a match.
            if (!current_match && eft == 4)
              AddCallParameter(r_prc, prep, placeholderParam, param);
          }
        }
        
        // The overload is accepted only when every descriptor entry was consumed; otherwise the
        // prepared arguments are discarded before the next try.
        if (pcx == callDescr.L())
        {
          funcDef = funcDefKey;
          funcDefParams = dcls_funcSig;
          hasCursorOutput = only_i_cu;
          if (retType && only_i_cu && dcls_funcSig.Pc() > 0)
            callPrep = CursorFlags(dcls_funcSig);
          break;
        }
        else
        {
          // Try again
          prep.Clear();
        }
      }

      if (funcDef == null)
        throw new System.Exception("Unknown stored function/procedure signature: " + QualifiedName(schName, objFnName));
      if (callPrep == null && hasCursorOutput)
        callPrep = new int[] {1};

      bool procedure = vG.Yo(funcDef.J(), "PROCEDURE");
      string nsr_oid = funcDef.NN("nsOid");
      string[] sch_ids = SchemaNames(nsr_oid, schName, conn);
      
      NpD npd = new NpD(procedure ? "CALL " : "SELECT * FROM ");
      if (sch_ids != null)
      {
        foreach (string sch_id in sch_ids)
          npd.bY("\"").bY(EscapeIdentifier(sch_id)).bY("\".");
      }
      npd.bY("\"").bY(EscapeIdentifier(objFnName)).bY("\"(");
      
      LpZ<object> callParams = new LpZ<object>();
      foreach (eHN callParam in prep)
      {
        if (callParam == null)
          throw new System.Exception("Unknown stored function/procedure signature: " + QualifiedName(schName, objFnName));
        object objValue = callParam.u();
        callParams.Add(objValue);
      }

      NqM.m(null, conn, npd, callParams);
      npd.bY(")");
      
      return new HLu(conn, npd.ToString(), hasCursorOutput, callPrep, funcDefParams);
    }
    
    /// <summary>
    /// Resolves the schema names used to qualify the procedure or function.
    /// </summary>
    private static string[] SchemaNames(string nsrOid, string schName, NBq conn)
    {
      // Without a parsed schema the call stays unqualified, regardless of the namespace
      // identifier.
      if (vG.nv(schName))
        return null;
      string[] us_name = conn.TY(nsrOid);
      if (us_name != null)
        return us_name;
      
      return new string[] {schName};
    }
    
    /// <summary>
    /// Retrieves the declared procedure/function signatures, one entry per overload.
    /// </summary>
    private static ese<eHf, eHp[]> FunctionMap(
        string schName
      , string objFnName
      , NBq conn
      , GJ diagnos
      )
    {
      // Go for xsessionProcedures:
      ese<string, LpZ<eHp>> xsessionProcedures = null;
      
      // Signatures supplied by the diagnostics take precedence; the connection catalogue is
      // queried only when none carry a procedure id.
      if (diagnos != null)
      {
        eHp[] casts = diagnos.sZ(null, schName, objFnName);
        if (casts != null)
        {
          foreach (eHp param in casts)
          {
            string fnProcId = param.NN("sp::procId");
            if (vG.nv(fnProcId))
              continue;
            if (xsessionProcedures == null)
              xsessionProcedures = new ese<string, LpZ<eHp>>();
            
            // Parameter descriptors are grouped by procedure id, so each group becomes one
            // overload entry.
            if (xsessionProcedures.ContainsKey(fnProcId))
              xsessionProcedures.I(fnProcId).Add(param);
            else
            {
              LpZ<eHp> l_params = new LpZ<eHp>();
              l_params.Add(param);
              xsessionProcedures.n(fnProcId, l_params);
            }
          }
        }
      }
      
      ese<eHf, eHp[]> funcMap = null;

      if (xsessionProcedures != null)
      {
        foreach (LpZ<eHp> sessProcDef in xsessionProcedures.Values)
        {
          if (sessProcDef.Pc() == 0)
            continue;
          eHp funcDescribed = sessProcDef.ck(0);
          string objFnType = funcDescribed.NN("sp::procType");
          string objFnSrc = funcDescribed.NN("sp::procSource");
          
          LpZ<string> funcTags = null;
          
          // Gets the tags:
          string[] proc_tags = funcDescribed.wc();
          // Tags starting with "sp::" are stored as name/value pairs with the prefix removed.
          if (proc_tags.Length > 0)
          {
            funcTags = new LpZ<string>();
            foreach (string tag_name in proc_tags)
            {
              if (tag_name.StartsWith("sp::"))
              {
                funcTags.Add(Npe.L(tag_name, "sp::".Length));
                funcTags.Add(funcDescribed.NN(tag_name));
              }
            }
          }
          
          eHf procDesc = new eHf(funcDescribed.d(), funcDescribed.C(), funcDescribed.I(), objFnType, objFnSrc, funcTags);
          
          if (funcMap == null)
            funcMap = new ese<eHf, eHp[]>();
          funcMap.n(procDesc, sessProcDef.K(typeof(eHp)));
        }
      }
      
      // Otherwise populate the overall function map using the actual connection:
      if (funcMap == null)
      {
        funcMap = new ese<eHf, eHp[]>();
        // The connection fills funcMap itself; an empty result means no overload exists under that
        // name.
        eHf[] check_proc_def = conn.p(schName, objFnName, funcMap, true, true);
        if (check_proc_def == null || check_proc_def.Length == 0)
          throw new System.Exception("Unknown stored function/procedure " + objFnName);
      }
      return funcMap;
    }
    
    /// <summary>
    /// Returns the underlying procedure/function prepared calling statement.
    /// </summary>
    public eKJ PreparedStatement()
    {
      if (preparedState == null)
        EnsurePrepared();
      return preparedState;
    }
    
    /// <summary>
    /// Returns <b>true</b> if this object references a table source directly instead of calling a procedure/function; <b>false</b> otherwise.
    /// </summary>
    public bool IsDirectSource()
    {
      return !isCall;
    }
    
    /// <summary>
    /// Returns <b>true</b> if this object references a table source directly; <b>false</b> otherwise.
    /// </summary>
    public bool IsTableSource()
    {
      return IsDirectSource();
    }
    
    /// <summary>
    /// Tells whether this procedure/function call returns cursors.
    /// </summary>
    public bool ReturnsCursors()
    {
      return returnsCursors;
    }

    /// <summary>
    /// Reports the cursor output for this procedure/function call, using the specified ODBC statement and the specified direction.
    /// </summary>
    public Xc FetchResults(NGy hdlStm, int resultDirection)
    {
      // The fetch clause depends on the requested direction: one row forward, zero rows, or
      // everything.
      string fetchDir = (qG.f(resultDirection) ? "FORWARD 1" : (qG.K(resultDirection) ? "FORWARD 0" : "ALL"));

      try
      {
        // Any pending state on the connection is settled before the nominal call runs.
        if (conn.Ov() != default(NGO))
        {
          conn.Ok();
        }
        
        // Fetches the nominal cursor:
        NAe nominalHdlStm = (NAe)conn.bC(objFnName);
        nominalHdlStm.C(Signature(), null);

        eeA[] results_types = nominalHdlStm.va();
        NpD fetch_stm = new NpD();
        while (nominalHdlStm.vr())
        {
          for (int _iCol = 0; _iCol < results_types.Length; _iCol++)
          {
            // Columns beyond the flag array or with a zero flag are never fetched as cursors.
            if (_iCol < 0 || _iCol >= resultFlags.Length || resultFlags[_iCol] == 0)
              continue;
            
            object main_value = nominalHdlStm.MM(_iCol);
            if (main_value is string)
            {
              // Every row and flagged column adds one FETCH, so several cursors produce one
              // combined statement.
              fetch_stm.bY("FETCH ").bY(fetchDir).bY(" IN \"").bY(EscapeIdentifier((string)main_value)).bY("\";\n");
            }
          }
        }
        
        bool hasFetches = fetch_stm.E() > 0;
        if (!hasFetches)
        { // No point in doing these client-side fetches:
          // When no cursor name came back, the nominal result is returned unchanged.
          return nominalHdlStm;
        }
        
        // Creates a plain SQL statement that returns the direct procedure results, fetched from the temporary cursor.
        NAe result = (NAe)conn.b(conn, hdlStm, hasFetches ? fetch_stm.ToString() : objFnName, null, 0, true);
        // The fetched result keeps the signature and takes metadata from the nominal statement.
        result.C(Signature(), nominalHdlStm.QM());

        return result;
      }
      catch (System.Exception )
      {
        // On any failure the connection is reset before the exception propagates unchanged.
        conn.Ob();
        throw;
      }
    }
    
    /// <summary>
    /// Shared NULL argument used for OUT parameters that have no matching call entry.
    /// </summary>
    private static eHN placeholderParam = new eHN("dummy", (object)null);
    
    public sealed class PositionComparer : IComparer<eHp>
    {

      public int Compare(eHp left, eHp right)
      {
        // Orders by parameter position; the subtraction assumes positions too small to overflow.
        int diff = left.f() - right.f();
        return diff;
      }
    }
  }
}
