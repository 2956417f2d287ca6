/*
 * Runs a stored-procedure statement by resolving the procedure name once, loading and caching the
 * procedure's parameter metadata, and matching the statement's argument values to those
 * parameters. Execution then goes either through a ScriptStore file or through bzm and the
 * connection. Execute calls BindParameterValues first. The lazy getters fall back on
 * LoadParameters, which calls ValidateProcedureExists before it fills the parameter lists in one
 * pass. BindParameters may replace bzo with a rebuilt SqlParser before argument names are matched.
 * The static helpers turn named or positional argument lists into a ProcedureResult whose
 * arguments follow the procedure's own parameter order.
 */
using System;

namespace Ado.Email
{
   internal class ProcedureStatement : CommandBase
   {
      /// <summary>
      /// Parameters from the metadata lookup, after SelectOverload. When several overloads come
      /// back they are narrowed to one, without kinds 0, 5 and 6. Null until LoadParameters runs,
      /// and an empty ProcedureInfo in passthrough mode.
      /// </summary>
      protected internal ProcedureInfo AllParameters;
      /// <summary>
      /// AllParameters entries whose kind g() is 1, 2 or 4, in the same order; positional binding
      /// in LoadParameters indexes into this list.
      /// </summary>
      protected internal ProcedureInfo ExecutableParameters;
      /// <summary>
      /// Parallel to BoundValues: entry k here is the parameter that value k of BoundValues is
      /// bound to, and BindParameters and FindBoundParameter rely on that index pairing.
      /// </summary>
      protected internal ProcedureInfo BoundParameters;
      protected internal ResultList<ParameterValue> BoundValues;
      private TableRef procedureName = null;
      /// <summary>
      /// Set in a finally block, so the existence check runs at most once per statement, even when
      /// it throws.
      /// </summary>
      private bool validated = false;
      /// <summary>
      /// -1 means not yet computed; GetExecutionMode then stores 0 for names in SystemProcedures
      /// and 1 for any other name.
      /// </summary>
      private int executionMode = -1;

      public ProcedureStatement() { }

      /// <summary>
      /// Each of the four getters calls LoadParameters only when its own list is still null, then
      /// returns the cached list.
      /// </summary>
      public ProcedureInfo GetAllParameters()
      {
         if (AllParameters == null)
            LoadParameters();
         return AllParameters;
      }

      public ProcedureInfo GetExecutableParameters()
      {
         if (ExecutableParameters == null)
            LoadParameters();
         return ExecutableParameters;
      }

      public ProcedureInfo GetBoundParameters()
      {
         if (BoundParameters == null)
            LoadParameters();
         return BoundParameters;
      }

      public ResultList<ParameterValue> GetBoundValues()
      {
         if (BoundValues == null)
            LoadParameters();
         return BoundValues;
      }

      /// <summary>
      /// Chooses its path by GetExecutionMode. Mode 0 runs the ScriptStore procedure, and any other
      /// mode sends bzm through the connection. Either result then goes through the cache-reset
      /// check.
      /// </summary>
      protected internal override DataCursor Execute()
      {
         BindParameterValues();
         DataCursor obj;
         if (0 == GetExecutionMode())
         {
            obj = ExecuteScriptProcedure();
         }
         else
         {
            var connection = base.P();
            // bzm is built once and reused across executions; it is rebuilt only when bzm or r is
            // null.
            if (bzm == null || base.r == null)
            {
               var entry = new CommandRequest(bzo, t(), null, null);
               bzm = this.cQ(connection, entry);
               if (bzm is CommandInitializer)
                  ((CommandInitializer)bzm).w(this);
            }
            // Keeps an existing context store and puts an empty one in its place only when it is
            // missing, so the two writes below always have a target.
            var variables = bzm.GG().X();
            bzm.GG().w(variables == null ? new ContextVariableStore<string, object>() : variables);
            bzm.GG().X().S("SpName", GetProcedureName());
            bzm.GG().X().S("DataMetadata", L());
            obj = connection.kh(bzm, base.i, base.J());
            // A null result from the connection is reported as a missing procedure, using bzo's
            // text in the message.
            if (obj == null)
               throw ErrorFactory2.y("ExecuteException", "The \"{0}\" Stored Procedure is not found.", new object[1]
               {
            bzo.q()
               });
         }
         // Procedure names listed under connection option 48 trigger CQ after execution.
         if (IsCacheResetProcedure())
         {
            try
            {
               CQ();
            }
            catch (Exception ex)
            {
               // A failure of CQ is only logged at this point, so the procedure's result is still
               // returned.
               this.D.kG(3, LogLevel.DU, "Resetting cache in CREATE SCHEMA procedure is failed. Error: " + StringUtil2.UE(ex), new object[0]);
            }
         }
         return obj;
      }

      protected internal override void Validate()
      {
         base.Validate();
         // Rejects the EXECUTE form when bzx is true and D.qD(OptionKey.f) returns false.
         if (bzx && !this.D.qD(OptionKey.f))
            throw this.q("SpStatement", "EXECUTE");
      }

      /// <summary>
      /// Passthrough mode skips all rewriting and renaming. Otherwise two connection options,
      /// together with bzo's statement kind, may rebuild the statement as a kind-19 SqlParser
      /// around a ProcedureResult. Kind 31 builds it from the parameter cache, and kind 18 builds
      /// it from the EXEC arguments. After the existence check, each argument value found in
      /// BoundValues is renamed to its paired parameter.
      /// </summary>
      protected internal override void BindParameters()
      {
         if (IsQueryPassthrough())
            return;

         ProcedureResult call = null;
         if (this.D.Di((ConnectionOption)107, false) && bzo.C() == (StatementKind)31)
         {
            call = CreateNamedStatement(this.D.Si(), GetProcedureName(), GetAllParameters(), base.i);
         }
         else if (this.D.Di((ConnectionOption)108, false) && bzo.C() == (StatementKind)18)
         {
            call = CreateFromExecArguments(this.D.Si(), this.GetProcedureName(), this.GetAllParameters(), bzo.Pi());
         }
         if (call != null)
         {
            // bzm keeps a reference to the statement, so it is pointed at the rebuilt one;
            // otherwise it would still carry the old bzo.
            bzo = new SqlParser(bzo.q(), call, (StatementKind)19);
            if (bzm != null)
               bzm.GG().H(bzo);
         }
         ValidateProcedureExists();
         var metadata = bzo.b();
         if (metadata is ProcedureResult)
         {
            var boundParameters = GetBoundParameters();
            var boundValues = GetBoundValues();
            var values = bzo.b().g();
            for (int index = 0; index < values.v(); ++index)
            {
               var value = values.g(index);
               // Uses the index pairing between BoundValues and BoundParameters. Values that were
               // never bound give -1 and keep their names.
               var position = boundValues.IndexOf(value);
               if (position > -1)
               {
                  var name = boundParameters.H(position);
                  // Names always end up with one leading @. For example, parameter "id" at the
                  // value's position renames it to "@id", and "@id" is used unchanged.
                  if (name.StartsWith("@"))
                     values.P(index, value.q(name));
                  else
                     values.P(index, value.q("@" + name));
               }
            }
         }
      }

      public override int GetRowCount()
      {
         // Mode 0 returns the empty result built by ExecuteScriptProcedure, so no row count is
         // taken from the base.
         if (0 == GetExecutionMode())
         {
            return 0;
         }
         else
            return base.GetRowCount();
      }

      /// <summary>
      /// Checks existence only when option 185 is on and no parameters have been loaded yet. The
      /// option's default comes from the ValidateStoredProcedureParameters property. A ScriptStore
      /// file name.rsb counts when TimeConstants.L accepts the name; otherwise the D.o lookup must
      /// return at least one entry. An exception during either lookup leaves flag false, so the
      /// procedure is then reported as not existing.
      /// </summary>
      protected internal void ValidateProcedureExists()
      {
         if (validated)
         {
            return;
         }
         try
         {
            if (IsQueryPassthrough())
            {
               return;
            }
            if (this.D.Di((ConnectionOption)185, this.D.DD("ValidateStoredProcedureParameters", false)) && (AllParameters == null || AllParameters.I() <= 0))
            {
               var name = GetProcedureName();
               var flag = false;
               try
               {
                  if (TimeConstants.L(name.C()) && new ScriptStore(this.D, null).P(name.C() + ".rsb") != null)
                  { 
                     flag = true;
                  }
                  else
                  {
                     var procedures = this.D.o(name.y(), name.F(), name.C(), true);
                     flag = procedures != null && procedures.I() > 0;
                  }
               }
               catch (Exception ex)
               {
               }
               if (!flag)
                  throw ErrorFactory2.y("ExecuteException", "The procedure '{0}' does not exist.", new object[1]
                  {
                  name.C()
                  });
            }
         }
         finally
         {
            validated = true;
         }
      }

      /// <summary>
      /// Result is cached in procedureName after the first call. When bzo.Px() is set, the name
      /// comes from bzo.b(); otherwise bzo's text is parsed through BlobChecker, and option 184
      /// selects which parsing path is used. If parsing throws, the whole text is handed to
      /// TableRef.o as a fallback.
      /// </summary>
      protected internal virtual TableRef GetProcedureName()
      {
         if (procedureName != null)
            return procedureName;
         TableRef name;
         if (bzo.Px() != null)
         {
            name = bzo.b().Wi();
         }
         else
         {
            var text = bzo.q();
            try
            {
               if (this.D.qg((ConnectionOption)184))
               {
                  var parts = BlobChecker.U(new NameRequest(text));
                  name = BlobChecker.b(parts);
               }
               else
               {
                  var parsed = BlobChecker.w(new NameRequest(text));
                  name = TableRef.t(parsed.y(), parsed.F(), parsed.C()).P();
               }
            }
            catch (Exception ex)
            {
               name = TableRef.o(text).P();
            }
         }
         return procedureName = name;
      }

      /// <summary>
      /// For each entry of i, a name starting with "?" is matched against BoundParameters, skipping
      /// the first character. Any other name is matched against BoundValues when bzo.b() exists. On
      /// a match, the entry is renamed to the parameter's metadata name. With
      /// ValidateStoredProcedureParameters on, the resulting name must also exist in AllParameters.
      /// </summary>
      protected internal virtual void BindParameterValues()
      {
         if (IsQueryPassthrough())
         {
            return;
         }

         var metadata = bzo.b();
         if (base.i != null)
         {
            var flag = this.D.DD("ValidateStoredProcedureParameters", false);
            for (var index = 0; index < base.i.v(); ++index)
            {
               var parameter = base.i.g(index);
               // A null entry stops binding with its zero-based index in the message.
               if (parameter == null)
                  throw ErrorFactory2.y("ExecuteException",
                                             "Unable to bind the parameter: {0}.", new object[1]
                                             {
                     index
                                             });
               var name = parameter.P();
               ParameterInfo info;
               if (name != null && name.StartsWith("?"))
               {
                  info = FindOutputParameter(name, 1);
               }
               else if (metadata != null)
               {
                  info = FindBoundParameter(name, 0);
               }
               else
               {
                  info = null;
               }
               if (info != null)
                  parameter.P(info.K());
               if (flag)
               {
                  name = parameter.P();
                  if (name != null )
                  {
                     // Text from the first "#" on is dropped before the lookup. For example,
                     // "@id#2" becomes "@id", and startIdx 1 is then passed so the lookup is
                     // offset past the @.
                     var num = name.IndexOf("#");
                     if (num > -1)
                        name = name.Substring(0, num);
                     var startIdx = 0;
                     if (name.StartsWith("@"))
                        startIdx = 1;

                     if (FindParameter(name, startIdx) == null)
                        throw ErrorFactory2.y("ExecuteException",
                                                   "The parameter '{0}' does not exist.", new object[1]
                                                   {
                        name
                                                   });
                  }
               }
            }
            // y runs only after every entry has been checked and renamed.
            if (bzo.b() != null)
               y(bzo, base.i, this.D.cV());
         }
      }

      /// <summary>
      /// Linear scan of AllParameters that returns the first match under StringUtil2.a, using
      /// offset 0 on the metadata name and start on the given name, or null when nothing matches.
      /// </summary>
      protected internal ParameterInfo FindParameter(string name, int start)
      {
         var parameters = this.GetAllParameters();
         for (int index = 0; index < parameters.I(); ++index)
         {
            var parameter = ((IIndexedCollection<ParameterInfo>)parameters).A(index);
            if (StringUtil2.a(parameter.K(), 0, name, start))
            {
               return parameter;
            }
         }
         return null;
      }

      /// <summary>
      /// Matches against the names of BoundValues at offset 1 and returns the BoundParameters entry
      /// at the same index. A match whose index lies beyond BoundParameters is passed over and the
      /// scan continues.
      /// </summary>
      protected internal ParameterInfo FindBoundParameter(string name, int start)
      {
         var values = GetBoundValues();
         for (int index = 0; index < values.hG(); ++index)
         {
            var value = values.VB(index);
            if (StringUtil2.a(value.E(), 1, name, start))
            {
               var boundParameters = this.GetBoundParameters();
               if (index < boundParameters.I())
               {
                  var parameter = ((IIndexedCollection<ParameterInfo>)boundParameters).A(index);
                  return parameter;
               }
            }
         }
         return null;
      }

      /// <summary>
      /// Same scan as FindParameter, but over BoundParameters; BindParameterValues uses it for
      /// names starting with "?".
      /// </summary>
      protected internal ParameterInfo FindOutputParameter(string name, int start)
      {
         var boundParameters = this.GetBoundParameters();
         for (int index = 0; index < boundParameters.I(); ++index)
         {
            var parameter = ((IIndexedCollection<ParameterInfo>)boundParameters).A(index);
            if (StringUtil2.a(parameter.K(), 0, name, start))
            {
               return parameter;
            }
         }
         return null;
      }

      private bool IsCacheResetProcedure()
      {
         // The option value is cast to a string array. A null array or a name without C() gives
         // false.
         var procedures = (string[])((ConnectionInfo)W).ci((ConnectionOption)48);
         if (procedures != null)
         {
            TableRef name = GetProcedureName();
            if (name != null && name.C() != null)
            {
               for (int index = 0; index < procedures.Length; ++index)
               {
                  // Entries are compared after StripScriptExtension, so "reset.rsb" in the list
                  // matches a procedure named "reset".
                  if (StringUtil2.Dy(name.C(), StripScriptExtension(procedures[index])))
                  {
                     return true;
                  }
               }
            }
         }
         return false;
      }

      private int GetExecutionMode()
      {
         // Computed on the first call only. A null procedure name keeps mode 1.
         if (-1 == executionMode)
         {
            executionMode = 1;
            var name = GetProcedureName();
            if (name != null)
            {
               foreach (var s in SystemProcedures)
               {
                  if (StringUtil2.Dy(s, name.C()))
                  {
                     executionMode = 0;
                     break;
                  }
               }
            }
         }
         return executionMode;
      }

      /// <summary>
      /// Looks up name.rsb in a ScriptStore and throws when the handle is null. Each entry of i is
      /// added as an input under its lowercased name before the runner is created and passed to
      /// store.U with the handle. The returned result never has columns or rows.
      /// </summary>
      private DataCursor ExecuteScriptProcedure()
      {
         var name = GetProcedureName();
         var store = new ScriptStore(this.D, null);
         var handle = store.t(name.C() + ".rsb", ScriptStore.q);
         if (handle == null)
            throw ErrorFactory2.y("ExecuteException", "The procedure '{0}' does not exist.", new object[1]
            {
            name.C()
            });
         var inputs = new UserInputStore();
         if (base.i != null)
         {
            for (int index = 0; index < base.i.v(); ++index)
            {
               var parameter = base.i.g(index);
               inputs.w(parameter.P().ToLower(), parameter.X());
            }
         }
         var options = new QueryOptions();

         var runner = store.P(global::Ado.Email.CQ.q(name.C(), inputs), options);
         store.U(runner, handle);
         return new ExecutionResult(this.D, null).b(new ColumnInfo[0], new ResultSetList<RowValues>()).m();
      }
      /// <summary>
      /// Does nothing once AllParameters is set. Passthrough mode numbers one BoundParameters entry
      /// per column of U().y(), starting at 1, and leaves the other lists empty. Otherwise
      /// parameters come from L().lT on the three name parts and go through SelectOverload.
      /// Argument values are then bound either by position or by name.
      /// </summary>
      protected internal virtual void LoadParameters()
      {
         ValidateProcedureExists();
         int index = 1;
         if (AllParameters == null)
         {
            if (IsQueryPassthrough())
            {
               BoundParameters = new ProcedureInfo();
               var columns = U().y();
               foreach (var column in columns)
               {
                  var parameter = new ParameterInfo(index++, column.R, "", "", "", column.R, column.x, column.S, column.i, column.O, column.G, column.P, false, null, null, null);
                  BoundParameters.C(parameter);
               }

               AllParameters = new ProcedureInfo();
               ExecutableParameters = new ProcedureInfo();
               BoundValues = new ResultList<ParameterValue>();
            }
            else
            {
               try
               {
                  TableRef name = GetProcedureName();
                  var y = name.y();
                  var F = name.F();
                  var C = name.C();
                  AllParameters = new ProcedureInfo(L().lT(y, F, C));
                  AllParameters = SelectOverload(AllParameters);
                  ExecutableParameters = new ProcedureInfo();
                  if (AllParameters != null )
                  {
                     foreach (ParameterInfo parameter in AllParameters.y())
                     {
                        if (parameter.g() == 1 || parameter.g() == 4 || parameter.g() == 2)
                           ExecutableParameters.C(parameter);
                     }
                  }
               }
               catch (Exception ex)
               {
                  // Any lookup or overload error, including the mismatch thrown by SelectOverload,
                  // is rethrown as a StoredProcedureStatement CompilerException with the original
                  // as inner exception.
                  throw new CompilerException("StoredProcedureStatement", ErrorFormatter.P(ex), ex);
               }
               // Kind 18 statements, the ones CreateFromExecArguments handles, and statements
               // without bzo.b() bind every executable parameter with no values.
               if (bzo != null && bzo.b() != null && bzo.C() != (StatementKind)18)
               {
                  int count = ExecutableParameters.I();
                  ColumnCollection<ParameterValue> values = bzo.b().g();
                  BoundParameters = new ProcedureInfo();
                  BoundValues = new ResultList<ParameterValue>(count);
                  bool flag = false;
                  // Positional binding is chosen when there are no values or when any value's n()
                  // is true; otherwise every value is bound by name.
                  if (values.Count == 0)
                  {
                     flag = true;
                  }
                  else
                  {
                     for (int index1 = 0; index1 < values.Count; ++index1)
                     {
                        ParameterValue value = values.g(index1);
                        if (value.n())
                        {
                           flag = true;
                           break;
                        }
                     }
                  }

                  if (flag)
                  {
                     // Pairs executable parameter k with value k. For example, parameters (a, b,
                     // c) and values (v1, v2) bind a to v1 and b to v2 when their y() is true. c
                     // then fails if F() is true and it has no "default" attribute. Values beyond
                     // the executable parameters' count are not read.
                     for (index = 0; index < count; ++index)
                     {
                        if (index < values.v())
                        {
                           var value = values.g(index);
                           if (value != null && value.y())
                           {
                              ParameterInfo parameter = ((IIndexedCollection<ParameterInfo>)ExecutableParameters).A(index);
                              BoundParameters.C(parameter);
                              BoundValues.Add(value);
                           }
                        }
                        else
                        {
                           var parameter = ((IIndexedCollection<ParameterInfo>)ExecutableParameters).A(index);
                           if (parameter.F() && parameter.xV("default") == null)
                              throw ErrorFactory2.y("ExecuteException", "The number of parameters specified does not match the number of required parameters to execute this procedure.", new object[0]);
                        }
                     }
                  }

                  else
                  {
                     for (index = 0; index < values.Count; ++index)
                     {
                        var value = values.g(index);
                        if (value != null && value.y())
                        {
                           // Named binding looks each value's E() up in AllParameters at offset 1.
                           // An unknown name throws, and only kinds 1, 2 and 4 are bound, in value
                           // order.
                           var parameter = FindParameter(value.E(), 1);
                           if (parameter == null)
                           {
                              throw ErrorFactory2.y("ExecuteException", "Unable to bind the parameter: {0}.", new object[1]
                              {
                                 value.E()
                              });
                           }

                           switch (parameter.g())
                           {
                              case 1:
                              case 2:
                              case 4:
                                 BoundParameters.C(parameter);
                                 BoundValues.Add(value);
                                 break;
                           }
                        }
                     }
                  }
               }
               else
               {
                  BoundParameters = ExecutableParameters;
                  BoundValues = new ResultList<ParameterValue>();
               }
            }
         }
      }
      private bool IsQueryPassthrough()
      {
         // Both connection option 12 and the QueryPassthrough property must be true.
         return this.D.Di((ConnectionOption)12, false) && this.D.DD("QueryPassthrough", false);
      }

      /// <summary>
      /// Groups consecutive parameters that share the same J() value under Dy, starting a new group
      /// whenever J() changes. Kinds 0, 5 and 6 are left out of every group. With one group the
      /// input is returned unchanged, excluded kinds included.
      /// </summary>
      private ProcedureInfo SelectOverload(ProcedureInfo a)
      {
         var parameters = a.S();
         var overloads = new ResultList<ResultList<ParameterInfo>>();
         ResultList<ParameterInfo> current = null;
         string text = null;
         for (int i = 0; i < parameters.hG(); i++)
         {
            var parameter = parameters.VB(i);
            bool skip = parameter.g() == 0 || parameter.g() == 5 || parameter.g() == 6;
            // The i > 0 test makes the first parameter always open a group, since current is still
            // null there.
            if (i > 0 && StringUtil2.Dy(text, parameter.J()))
            {
               if (!skip)
                  current.Add(parameter);
            }
            else
            {
               text = parameter.J();
               current = new ResultList<ParameterInfo>(parameters.hG());
               if (!skip)
                  current.Add(parameter);
               overloads.Add(current);
            }
         }
         if (overloads.hG() > 1)
         {
            var metadata = bzo != null ? bzo.b() : null;
            // With no bzo or no bzo.b(), the argument count is 0, so only an empty group can be
            // chosen.
            int count = metadata == null ? 0 : metadata.g().v();
            for (int i = 0; i < overloads.hG(); i++)
            {
               var overload = overloads.VB(i);
               // The first group whose size equals the argument count wins. For example, groups of
               // 2 and 3 parameters with 3 arguments select the second group; with 4 arguments the
               // mismatch error is thrown.
               if (count == overload.hG())
               {
                  return new ProcedureInfo(overload.K());
               }
            }
            throw ErrorFactory2.y("StoredProcedureStatement", "The number of parameters specified does not match the number of required parameters to execute this procedure.", new object[0]);
         }
         return a;
      }

      private static string StripScriptExtension(string a)
      {
         if (StringUtil2.DU(a, ".rsb", true))
         {
            // Drops the four characters of ".rsb"; for example, "reset.rsb" becomes "reset".
            return a.Substring(0, a.Length - 4);
         }
         return a;
      }

      /// <summary>
      /// Keys each non-null entry of bound by its lowercased P() name, with a ParameterValue built
      /// from the original name. BuildNamedStatement then places these values in the procedure's
      /// parameter order.
      /// </summary>
      public static ProcedureResult CreateNamedStatement(CommandOptions options, TableRef name, ProcedureInfo parameters, ParameterCache bound)
      {
         var values = new ContextVariableStore<string, ParameterValue>();
         using (RowEnumerator<Parameter> enumerator = bound.A())
         {
            while (enumerator.MoveNext())
            {
               Parameter current = enumerator.Current;
               if (current != null)
               {
                  string text = current.P();
                  values.S(text.ToLower(), new ParameterValue(text));
               }
            }
         }
         return BuildNamedStatement(options, name, parameters, values);
      }

      public static ProcedureResult CreateFromExecArguments(CommandOptions options, TableRef name, ProcedureInfo parameters, ExecArguments arguments)
      {
         // The EXEC list is treated as positional when it is empty or its first item's q()
         // satisfies StringUtil2.DZ. In named form every item must fail DZ, otherwise the mix
         // error is thrown.
         ColumnCollection<ColumnDefinition> items = arguments.Wp();
         bool flag = false;
         if (items.v() == 0)
         {
            flag = true;
         }
         else if (StringUtil2.DZ(((ColumnValue)items.g(0)).q()))
         {
            flag = true;
         }
         if (flag)
         {
            return BuildPositionalStatement(options, name, parameters, items);
         }
         var dictionary = new ContextVariableStore<string, ParameterValue>();

         using (RowEnumerator<ColumnDefinition> enumerator = items.A())
         {
            while (enumerator.MoveNext())
            {
               ColumnDefinition current = enumerator.Current;
               if (StringUtil2.DZ(current.q()))
               {
                  throw ErrorFactory2.y("", "Error converting EXEC query to CALL syntax: {0}", new object[1]
                  {
                     "Cannot mix named and positional EXEC parameters"
                  });
               }
               string text = current.q().ToLower();
               // Keys are lowercased and lose one leading @, so "@Id" and "id" land on the same
               // key that BuildNamedStatement looks up.
               if (text.StartsWith("@"))
                  text = TextUtil.g(text, 1);
               ParameterValue obj = (ParameterValue)current.We();
               dictionary.S(text, obj);
            }
         }
         return BuildNamedStatement(options, name, parameters, dictionary);
      }

      /// <summary>
      /// Walks the procedure's parameters in order and emits one argument per kind 1, 2 or 4
      /// parameter, using a lowercased name lookup. Missing names get a ParameterValue of
      /// DataTypeInfo.m(), and values whose names match no parameter are dropped. For example,
      /// inputs (Id, Name) with values {"name": v} give [DataTypeInfo.m() value, v].
      /// </summary>
      private static ProcedureResult BuildNamedStatement(CommandOptions options, TableRef name, ProcedureInfo parameters, ContextVariableStore<string, ParameterValue> values)
      {
         ProcedureResult call = new ProcedureResult(options);
         call.xl(name);
         call.X(name.C());
         ColumnCollection<ParameterValue> arguments = new ColumnCollection<ParameterValue>();
         for (int i = 0; i < parameters.I(); i++)
         {
            if (IsInputParameter(parameters.S(i)))
            {
               string text = parameters.H(i);
               string text2 = text.ToLower();
               if (values.ContainsKey(text2))
               {
                  arguments.Add(values.y(text2));
               }
               else
               {
                  arguments.Add(new ParameterValue(DataTypeInfo.m()));
               }
            }
         }
         call.I(arguments);
         return call;
      }

      /// <summary>
      /// Counts the procedure's kind 1, 2 and 4 parameters and takes that many leading items, each
      /// of which must satisfy DZ. Items beyond the count are ignored, and missing ones are filled
      /// with DataTypeInfo.m() values. For example, 3 inputs and 1 item give [item,
      /// DataTypeInfo.m() value, DataTypeInfo.m() value].
      /// </summary>
      private static ProcedureResult BuildPositionalStatement(CommandOptions options, TableRef name, ProcedureInfo parameters, ColumnCollection<ColumnDefinition> items)
      {
         ProcedureResult call = new ProcedureResult(options);
         call.xl(name);
         call.X(name.C());
         int num = 0;
         for (int i = 0; i < parameters.I(); i++)
         {
            if (IsInputParameter(parameters.S(i)))
            {
               num++;
            }
         }
         ColumnCollection<ParameterValue> arguments = new ColumnCollection<ParameterValue>();
         using (RowEnumerator<ColumnDefinition> enumerator = items.A())
         {
            while (enumerator.MoveNext())
            {
               ColumnDefinition current = enumerator.Current;
               if (num != 0)
               {
                  num--;
                  if (!StringUtil2.DZ(current.q()))
                  {
                     throw ErrorFactory2.y("", "Error converting EXEC query to CALL syntax: {0}", new object[1]
                     {
                        "Cannot mix named and positional EXEC parameters"
                     });
                  }
                  ParameterValue obj = (ParameterValue)current.We();
                  arguments.Add(obj);
               }
            }
         }
         while (num > 0)
         {
            arguments.Add(new ParameterValue(DataTypeInfo.m()));
            num--;
         }
         call.I(arguments);
         return call;
      }

      private static bool IsInputParameter(ParameterInfo a)
      {
         // Same kind set as the ExecutableParameters filter and the named-binding switch in
         // LoadParameters.
         return a.g() == 1 || a.g() == 4 || a.g() == 2;
      }
      /// <summary>
      /// Names compared with Dy in GetExecutionMode; a match selects mode 0, which runs through
      /// ExecuteScriptProcedure.
      /// </summary>
      private static string[] SystemProcedures = { "sys_installtriallicense", "sys_activatelicense" };
   }
}
