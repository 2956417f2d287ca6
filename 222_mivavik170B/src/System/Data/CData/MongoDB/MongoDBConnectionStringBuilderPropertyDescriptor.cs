/*
 * Exposes one keyword of a MongoDBConnectionStringBuilder as a designer property. Reads, writes
 * and resets go to the bound builder's TryGetValue, indexer and Remove, and the component argument
 * is ignored. CanResetValue and ShouldSerializeValue both use the builder's ShouldSerialize.
 */
namespace System.Data.CData.MongoDB {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Resources;

  /// <summary>
  /// Displays connection string options by dynamically creating PropertyDescriptors at runtime.
  /// </summary>
  class MongoDBConnectionStringBuilderPropertyDescriptor : PropertyDescriptor {

    MongoDBConnectionStringBuilder _connectionStringBuilder;
    String _keyName;
    Type _keyType;

    public MongoDBConnectionStringBuilderPropertyDescriptor(MongoDBConnectionStringBuilder connectionStringBuilder, String keyName, Type keyType)
      : base(keyName, new Attribute[] { })
    {
      _connectionStringBuilder = connectionStringBuilder;
      _keyName = keyName;
      _keyType = keyType;
    }

    public override bool CanResetValue(object component) {
      return _connectionStringBuilder.ShouldSerialize(_keyName);
    }

    public override Type ComponentType { get { return typeof(MongoDBConnectionStringBuilder); } }

    public override bool IsReadOnly { get { return _connectionStringBuilder.IsReadOnly; } }

    public override Type PropertyType { get { return _keyType; } }

    public override object GetValue(object component) {
      object value = null;
      // TryGetValue strips whitespace and lowercases the key, so "Auth Database" matches
      // "authdatabase". An unknown key leaves the value null instead of throwing.
      _connectionStringBuilder.TryGetValue(_keyName, out value);

      return value;
    }

    public override void ResetValue(object component) {
      // Remove puts back the field's default, for example "Port" returns to "27017".
      _connectionStringBuilder.Remove(_keyName);
    }

    public override void SetValue(object component, object value) {
      // The indexer throws ArgumentException for an unsupported keyword. For Boolean keywords,
      // TrySetValue turns the string "True" back into a Boolean with Convert.ToBoolean.
      _connectionStringBuilder[_keyName] = (value == null) ? null : Convert.ToString(value);

    }

    public override bool ShouldSerializeValue(object component) {
      return _connectionStringBuilder.ShouldSerialize(_keyName);
    }

  }
}
