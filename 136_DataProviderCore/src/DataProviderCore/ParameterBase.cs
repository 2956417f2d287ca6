/*
 * Stores the state behind a provider parameter's public properties in internal fields, and gives
 * derived parameter classes get/set helpers to route their property overrides through. Most
 * helpers read or write a single field, but size and value are linked. SetValue may trim a byte
 * array, infer a DbType when none was set explicitly, and wrap binary input in a StreamValue.
 * GetSize prefers a length cached during that wrapping over the explicit size and the stored
 * value's own length. ValueSetFlag records whether the type was set explicitly, and it decides
 * which of the two SetValue paths runs.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace DataProviderCore {

  /// <summary>
  /// Holds the state shared by the provider's parameters and the accessors used by their properties.
  /// </summary>
  public abstract class ParameterBase : System.Data.Common.DbParameter
  {
    internal DbType ParamDbType;
    internal ParameterDirection ParamDirection;
    internal bool NullableFlag;
    internal string ParamName;
    internal int ExplicitSize;
    /// <summary>
    /// Length of the last byte array that SetValue wrapped, or -1 when there is none. It is needed
    /// because, once wrapped, the stored value is no longer a byte[] whose length GetSize could
    /// read.
    /// </summary>
    internal int CachedSize;
    internal string SourceColumnName;
    internal bool SourceNullMapping;
    internal DataRowVersion RowVersion;
    internal object StoredValue;
    /// <summary>
    /// True when the type was set explicitly through SetDbType; while it is false, SetValue infers
    /// ParamDbType from each value it receives.
    /// </summary>
    internal bool ValueSetFlag;

    public ParameterBase()
    {
      ValueSetFlag = false;
      CachedSize = -1;
    }

    internal DbType GetDbType()
    {
      return ParamDbType;
    }

    internal void SetDbType(DbType dbType)
    {
      ApplyDbType(dbType, true);
    }

    internal void ApplyDbType(DbType dbType, bool explicitType)
    {
      ParamDbType = dbType;
      ValueSetFlag = explicitType;
    }

    internal ParameterDirection GetDirection()
    {
      return ParamDirection;
    }

    internal void SetDirection(ParameterDirection direction)
    {
      ParamDirection = direction;
    }

    internal bool GetNullable()
    {
      return NullableFlag;
    }

    internal void SetNullable(bool nullable)
    {
      NullableFlag = nullable;
    }

    internal string GetParamName()
    {
      return ParamName;
    }

    internal void SetParamName(string name)
    {
      ParamName = name;
    }

    // Uses the size computed for a byte array value, then the explicit size, then the length of the value.
    internal int GetSize()
    {
      if (CachedSize > -1)
      {
        return CachedSize;
      }
      if (ExplicitSize != -1)
      {
        return ExplicitSize;
      }
      if (StoredValue is string)
      {
        return ((string) StoredValue).Length;
      }
      if (StoredValue is byte[])
      {
        return ((byte[]) StoredValue).Length;
      }
      // Streams longer than int.MaxValue fall through and report 0, as do values of any other
      // type. A raw stream is stored only when an explicit type other than Binary was set, because
      // SetValue otherwise wraps streams.
      if (StoredValue is Stream && ((Stream) StoredValue).Length <= int.MaxValue)
      {
        return (int) ((Stream) StoredValue).Length;
      }
      return 0;
    }

    internal void SetSize(int size)
    {
      ExplicitSize = size;
    }

    internal string GetSourceColumn()
    {
      return SourceColumnName;
    }

    internal void SetSourceColumn(string sourceColumn)
    {
      SourceColumnName = sourceColumn;
    }

    internal bool GetSourceNullMapping()
    {
      return SourceNullMapping;
    }

    internal void SetSourceNullMapping(bool mapping)
    {
      SourceNullMapping = mapping;
    }

    internal DataRowVersion GetRowVersion()
    {
      return RowVersion;
    }

    internal void SetRowVersion(DataRowVersion version)
    {
      RowVersion = version;
    }

    internal object GetValue()
    {
      return StoredValue;
    }

    internal bool GetValueSetFlag()
    {
      return ValueSetFlag;
    }

    public override void ResetDbType()
    {
      // The explicit size is not cleared here; the explicit-type flag is, so SetValue infers the
      // type again.
      ParamDbType = DbType.Object;
      ValueSetFlag = false;
    }

    internal static bool HasAtPrefix(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentNullException("name");
      }
      return name.StartsWith("@");
    }

    internal string GetUnprefixedName()
    {
      if (string.IsNullOrEmpty(ParameterName))
      {
        return ParameterName;
      }
      // Only one leading '@' is stripped, so "@@x" gives "@x", while null or empty names come back
      // unchanged.
      if (ParameterName[0] == '@')
      {
        return ParameterName.Substring(1);
      }
      return ParameterName;
    }

    // Byte arrays are cut to the explicit size; binary values are kept as streams.
    internal void SetValue(object value)
    {
      // Cleared first so that a size cached from an earlier byte array does not outlive the value
      // it measured.
      CachedSize = -1;
      if (ExplicitSize != -1 && value is byte[])
      {
        byte[] bytes = (byte[]) value;
        if (bytes.Length != ExplicitSize)
        {
          // Trims to the explicit size but never pads: with ExplicitSize 4, a 10-byte array
          // becomes its first 4 bytes, while a 2-byte array keeps length 2. Array.Resize replaces
          // only the local reference, so the caller's array is left as it was.
          Array.Resize<byte>(ref bytes, ExplicitSize < bytes.Length ? ExplicitSize : bytes.Length);
          value = bytes;
        }
      }
      StoredValue = value;
      if (!ValueSetFlag)
      {
        if (value == null)
        {
          ParamDbType = DbType.Object;
        }
        else if (value is Stream)
        {
          ParamDbType = DbType.Binary;
          StoredValue = new StreamValue((Stream) value);
        }
        else if (value is byte[])
        {
          ParamDbType = DbType.Binary;
          StoredValue = new StreamValue(new MemoryStream((byte[]) value));
          // Cached before the array is hidden inside a MemoryStream, so GetSize reports 10 for a
          // 10-byte value even with no explicit size.
          CachedSize = ((byte[]) value).Length;
        }
        else
        {
          ParamDbType = DbTypeConverter.m(value.GetType());
        }
      }
      else if (ParamDbType == DbType.Binary)
      {
        if (value is byte[])
        {
          StoredValue = new StreamValue(new MemoryStream((byte[]) value));
          CachedSize = ((byte[]) value).Length;
        }
        else if (value is Stream)
        {
          StoredValue = new StreamValue((Stream) value);
        }
      }
    }
  }
}
