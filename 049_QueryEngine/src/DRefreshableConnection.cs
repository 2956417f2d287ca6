using System;

namespace QueryEngine {
  /// <summary>
  /// Holds named values for expression evaluation. Setting null removes a name; reading a name that
  /// is absent gives null.
  /// </summary>
  internal abstract class EvaluationContext {
    protected bool acceptDateTimeStrings;
    protected SynchronizedTable<string, object> constantValues;
    protected SynchronizedTable<string, object> defaultValues;

    public abstract AdapterOptions GetHost();
    public abstract ValueConverterBase GetPrimaryConverter();
    public abstract ValueConverterBase GetSecondaryConverter();
    public abstract IValueComparer GetExpressionBuilder();
    public abstract ColumnMetadata FindFunction(ColumnBase column);
    public abstract FunctionDefinition CreateTranslator(RoutineReference routine);
    public abstract bool IsAcceptDateTimeStrings();
    public abstract SynchronizedTable<string, object> GetDefaultValues();

    public virtual object GetValue(string name) {
      if (constantValues == null) {
        return null;
      }
      return constantValues.GetItem(name);
    }

    public virtual void SetValue(string name, object value) {
      if (constantValues == null) {
        constantValues = new SynchronizedTable<string, object>();
      }
      // A null value for a name that is not present falls through to Swap, so null can still be
      // stored.
      if (value == null && constantValues.ContainsKey((object)name)) {
        constantValues.RemoveItem(name);
      } else {
        constantValues.Swap(name, value);
      }
    }

    public virtual void ClearValues() {
      if (constantValues != null) {
        constantValues.Clear();
      }
    }

    protected EvaluationContext() {
    }
  }

  internal class DefaultEvaluationContext : EvaluationContext {
    private IConnectionSettings settings;
    private IQueryNode queryNode;
    private ColumnMetadata[] functions;
    private ComparisonEvaluator comparer;
    private ValueConverter3 secondaryConverter;
    private ValueConverter3 primaryConverter;
    private string translatorName;
    private IHasCount scope;

    public DefaultEvaluationContext(IConnectionSettings settings, IQueryNode queryNode, ColumnMetadata[] functions) {
      this.settings = settings;
      this.queryNode = queryNode;
      this.functions = functions;
      comparer = new ComparisonEvaluator(settings.Ky());
      primaryConverter = new ValueConverter3(settings.Ky());
      secondaryConverter = new ValueConverter3(settings.KT());
      acceptDateTimeStrings = this.settings.Vz("AcceptDateTimeStringFromSource", false);
    }

    public void ApplySetting(SettingKey key, object value) {
      if (key == SettingKey.FunctionTranslator) {
        translatorName = (string)value;
      }
    }

    public int GetScopeDepth() {
      return scope == null ? -1 : scope.GetCount();
    }

    /// <summary>
    /// Calls oc() on each cached CacheEntry2 before clearing, ignoring errors so one bad entry does
    /// not block the rest.
    /// </summary>
    public override void ClearValues() {
      if (constantValues != null) {
        foreach (object value in constantValues.Values) {
          if (value is CacheEntry2) {
            try {
              ((CacheEntry2)value).oc();
            } catch (Exception) {
            }
          }
        }
      }
      base.ClearValues();
    }

    public override AdapterOptions GetHost() {
      return settings;
    }

    public override ValueConverterBase GetPrimaryConverter() {
      return primaryConverter;
    }

    public override ValueConverterBase GetSecondaryConverter() {
      return secondaryConverter;
    }

    /// <summary>
    /// Returns the first function whose table name matches the column name under StringUtil.Qn;
    /// null when none match.
    /// </summary>
    public override ColumnMetadata FindFunction(ColumnBase column) {
      if (functions != null) {
        string name = column.n();
        foreach (ColumnMetadata function in functions) {
          if (StringUtil.Qn(name, function.GetTableName())) {
            return function;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// A translator name set through ApplySetting replaces the default translator taken from
    /// HQ(queryNode).
    /// </summary>
    public override FunctionDefinition CreateTranslator(RoutineReference routine) {
      if (translatorName != null) {
        return Fcw.t((Fcw)(object)settings.HQ(null), settings.KV(), queryNode, routine, translatorName);
      }
      return settings.HQ(queryNode).oD(routine);
    }

    public override bool IsAcceptDateTimeStrings() {
      return acceptDateTimeStrings;
    }

    public override SynchronizedTable<string, object> GetDefaultValues() {
      EnsureDefaultValues();
      return defaultValues;
    }

    public override IValueComparer GetExpressionBuilder() {
      return comparer;
    }

    /// <summary>
    /// Date and time values are worked out once and kept, so every later read sees the same moment.
    /// On failure the table may be missing or partly filled, and it is not retried once created.
    /// </summary>
    private void EnsureDefaultValues() {
      if (defaultValues != null) {
        return;
      }
      try {
        EvaluationContextBase context = new EvaluationContext2(settings, null);
        defaultValues = new SynchronizedTable<string, object>();
        defaultValues.Swap("CURRENT_TIMESTAMP", new CurrentTimestampFunction().Go(context, null));
        defaultValues.Swap("CURRENT_DATE", new CurrentDateFunction().Go(context, null));
        defaultValues.Swap("CURRENT_TIME", new CurrentTimeFunction().Go(context, null));
        defaultValues.Swap("SYSDATETIME", new SysDateTimeFunction().Go(context, null));
        defaultValues.Swap("SYSUTCDATETIME", new SysUtcDateTimeFunction().Go(context, null));
        defaultValues.Swap("GETDATE", new GetDateFunction().Go(context, null));
        defaultValues.Swap("GETUTCDATE", new GetUtcDateFunction().Go(context, null));
      } catch (Exception) {
      }
    }

    internal void SetScope(IHasCount scope) {
      this.scope = scope;
    }
  }
}
