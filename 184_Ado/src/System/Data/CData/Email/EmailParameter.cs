/*
 * Provides the concrete Email parameter. Every public constructor chains to a private one that
 * sets the defaults: input direction, nullable, Current row version, untyped Object, and a
 * declared size of -1. Overloads that take a DbType write it straight into the field and mark it
 * explicit before any Value or Size is applied. The properties forward to ParameterBase's
 * accessors, so sizing and type inference live there.
 */
using System;
using System.Data;
using System.Data.Common;

using Ado.Email;

namespace System.Data.CData.Email {
  #pragma warning disable 1591

  public class EmailParameter : ParameterBase, ICloneable {

    public EmailParameter()
    : this((string)null) {
    }

    public EmailParameter(string name, DbType dbType)
    : this(name) {
      this.dbType = dbType;
      dbTypeExplicit = true;
    }

    public EmailParameter(string name, object value)
    : this(name) {
      Value = value;
    }

    public EmailParameter(string name, int value)
    : this(name) {
      Value = value;
    }

    /// <summary>
    /// The type and flag are set before Value, so AssignValue honours them. Given a byte array and
    /// Binary, the bytes are wrapped in a StreamValue. Given a byte array and String, the bytes are
    /// stored as is.
    /// </summary>
    public EmailParameter(string name, object value, DbType dbType)
    : this(name) {
      this.dbType = dbType;
      dbTypeExplicit = true;
      Value = value;
    }

    public EmailParameter(string name, DbType dbType, int size)
    : this(name) {
      this.dbType = dbType;
      dbTypeExplicit = true;
      Size = size;
    }

    public EmailParameter(string name, DbType dbType, int size, string sourceColumn)
    : this(name) {
      this.dbType = dbType;
      dbTypeExplicit = true;
      Size = size;
      SourceColumn = sourceColumn;
    }

    public EmailParameter(string name, DbType dbType, string sourceColumn)
    : this(name) {
      this.dbType = dbType;
      dbTypeExplicit = true;
      SourceColumn = sourceColumn;
    }

    private EmailParameter(string name) {
      parameterName = name;
      rawValue = null;
      sourceColumn = null;
      isNullable = true;
      sourceVersion = DataRowVersion.Current;
      direction = ParameterDirection.Input;
      dbType = System.Data.DbType.Object;
      dbTypeExplicit = false;
      declaredSize = -1;
    }

    /// <summary>
    /// Throws ArgumentNullException for a null or empty name instead of returning false.
    /// </summary>
    public static bool IsParam(string name) {
      return HasAtPrefix(name);
    }

    /// <summary>
    /// The clone shares the stored value object rather than copying it, so a wrapped stream is used
    /// by both parameters. Its cached size starts at -1.
    /// </summary>
    public virtual EmailParameter Clone() {
      EmailParameter clone = new EmailParameter(parameterName);
      clone.rawValue = rawValue;
      clone.sourceColumn = sourceColumn;
      clone.isNullable = isNullable;
      clone.sourceVersion = sourceVersion;
      clone.direction = this.direction;
      clone.dbType = dbType;
      clone.dbTypeExplicit = dbTypeExplicit;
      clone.declaredSize = declaredSize;
      return clone;
    }
    object ICloneable.Clone() {
      return Clone();
    }

    public override DbType DbType {
      get { return GetDbType(); }
      set { SetDbType(value); }
    }

    public override ParameterDirection Direction {
      get { return GetDirection(); }
      set { SetDirection(value); }
    }

    public override bool IsNullable {
      get { return GetIsNullable(); }
      set { SetIsNullable(value); }
    }

    public override string ParameterName {
      get { return GetParameterName(); }
      set { SetParameterName(value); }
    }

    /// <summary>
    /// The getter may derive the size from the value, while the setter only records the declared
    /// size. Byte arrays are trimmed to it when Value is assigned, so Size must be set before Value
    /// to take effect.
    /// </summary>
    public override int Size {
      get { return GetSize(); }
      set { SetSize(value); }
    }

    public override string SourceColumn {
      get { return GetSourceColumn(); }
      set { SetSourceColumn(value); }
    }

    public override bool SourceColumnNullMapping {
      get { return GetSourceColumnNullMapping(); }
      set { SetSourceColumnNullMapping(value); }
    }

    public override DataRowVersion SourceVersion {
      get { return GetSourceVersion(); }
      set { SetSourceVersion(value); }
    }

    public override object Value {
      get { return GetValue(); }
      // Each assignment re-infers DbType unless a type was set explicitly.
      set { AssignValue(value); }
    }
  }
}
