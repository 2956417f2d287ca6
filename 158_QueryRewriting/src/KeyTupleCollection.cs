/*
 * Holds a set of distinct IDataValue keys, each stored with one shared placeholder value, and also
 * acts as an IDataValue itself, so a key set can be returned as a plan result. Keys are compared
 * with KeyTupleComparer. For value type 16, non-null keys are normalized to a ConstantCell of
 * their ed() text before lookup and before insertion, so differently typed keys with equal text
 * count as duplicates.
 */
namespace QueryRewriting
{
  using System;
  using System.Collections.Generic;
  using EvdeFen.Sql;
  internal class KeyTupleCollection : KeyMapBase<IDataValue, Object>, IDataValue
  {
    private int valueType;
    private IExecutionContext context = null;
    private static Object placeholder = new Object();
    public KeyTupleCollection(int valueType, IExecutionContext context): base(new KeyTupleComparer(context))
    {
      this.valueType = valueType;
      this.context = context;
    }
    public virtual bool ContainsNormalized(IDataValue key)
    {
      if (this.valueType == 16 && !key.HasOnlyNullKey())
        key = new ConstantCell((Object) context.GetCollection(false).ed(key.GetRawValue()));
      bool result = this.ContainsKey(key);
      return result;
    }
    public bool TryAddKey(IDataValue key)
    {
      // Returns false for a key that is already present after normalization, so callers can tell
      // first occurrences apart.
      if (this.ContainsNormalized(key))
      {
        return false;
      }
      if (this.valueType == 16 && !key.HasOnlyNullKey())
        key = new ConstantCell((Object) context.GetCollection(false).ed(key.GetRawValue()));
      this.N(key, KeyTupleCollection.placeholder);
      return true;
    }
    public Object GetRawValue()
    {
      Object value = null;
      return value;
    }
    public void SetState(Object state)
    {
    }
    public void ResetState(Object state)
    {
    }
    public bool HasOnlyNullKey()
    {
      // True only when P() is 1 and the first enumerated key is null-only; an empty collection
      // gives false.
      bool single = this.P() == 1;
      foreach (IDataValue key in this.Keys)
        return single && key.HasOnlyNullKey();
      return false;
    }
    public bool HasAnyNullKey()
    {
      // Reports only on the first enumerated key.
      foreach (IDataValue key in this.Keys)
        return key.HasOnlyNullKey();
      return false;
    }
    public int CompareKeys(IDataValue other, IExecutionContext executionContext)
    {
      int result = 0;
      return result;
    }
    public int GetMaxParameters()
    {
      int result = CellMath.dl.cty.j();
      return result;
    }
    public int GetUnsetIndex()
    {
      int result = -99;
      return result;
    }
    public sealed class KeyTupleComparer: IComparer<IDataValue>
    {
      private IExecutionContext context;
      public KeyTupleComparer(IExecutionContext context) { this.context = context; }
      /// <summary>
      /// Null-only keys compare equal to each other and before every other key; the rest use
      /// CompareKeys with the stored context.
      /// </summary>
      public int Compare(IDataValue a, IDataValue b) { return a.HasOnlyNullKey() ? (b.HasOnlyNullKey() ? 0 : -Int32.MaxValue) : (b.HasOnlyNullKey() ? Int32.MaxValue : a.CompareKeys(b, context)); }
    }
  }
}
