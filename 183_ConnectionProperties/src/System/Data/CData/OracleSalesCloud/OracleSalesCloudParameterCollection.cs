/*
 * Stores provider parameters in an ordered KeyedCollection keyed by ParameterName, giving both
 * index access and name lookup. The Add overloads build a parameter with the matching constructor
 * and route it through Add(object), which casts and appends. Contains and GetParameter look names
 * up by key, while IndexOf runs a linear ordinal scan. The by-name setter and RemoveAt(string) are
 * built on that scan.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
namespace System.Data.CData.OracleSalesCloud {
  public class OracleSalesCloudParameterCollection : ConnectionProperties.ParameterCollectionBase {
    public OracleSalesCloudParameterCollection(){
    }
    public override int Count {
      get {
        return _parameters.Count;
      }
    }
    public override bool IsFixedSize {
      get {
        return false;
      }
    }
    public override bool IsReadOnly {
      get {
        return false;
      }
    }
    public override bool IsSynchronized {
      get {
        return false;
      }
    }
    public override object SyncRoot {
      get {
        return null;
      }
    }
    public OracleSalesCloudParameter this[string name] {
      get {
        return (OracleSalesCloudParameter) GetParameter(name);
      }
      set {
        SetParameter(name, value);
      }
    }
    public OracleSalesCloudParameter this[int index] {
      get {
        return (OracleSalesCloudParameter) GetParameter(index);
      }
      set {
        SetParameter(index, value);
      }
    }
    /// <summary>
    /// Non-parameter objects fail the cast with InvalidCastException, and a second parameter with
    /// an already-used name makes the keyed collection throw ArgumentException. The returned index
    /// is always the last one.
    /// </summary>
    public override int Add(object oraclesalescloudParameter){
      OracleSalesCloudParameter oraclesalescloudparameter = (OracleSalesCloudParameter) oraclesalescloudParameter;
      _parameters.Add(oraclesalescloudparameter);
      return (this.Count - 1);
    }
    
    public OracleSalesCloudParameter Add(string name){
      OracleSalesCloudParameter p = new OracleSalesCloudParameter(name, null);
      Add(p);
      return p;
    }
    
    /// <summary>
    /// The type is made explicit Object here, so values assigned later are not used to infer a
    /// type.
    /// </summary>
    public OracleSalesCloudParameter Add(string name, string sourceColumn){
      OracleSalesCloudParameter p = new OracleSalesCloudParameter(name, DbType.Object, sourceColumn);
      Add(p);
      return p;
    }
    
    public OracleSalesCloudParameter Add(string name, object value){
      OracleSalesCloudParameter p = new OracleSalesCloudParameter(name, value);
      Add(p);
      return p;
    }
    
    public OracleSalesCloudParameter AddWithValue(string name, object value){
      OracleSalesCloudParameter p = new OracleSalesCloudParameter(name, value);
      Add(p);
      return p;
    }
    
    public OracleSalesCloudParameter Add(string name, DbType dbType) {
      OracleSalesCloudParameter p = new OracleSalesCloudParameter(name, dbType);
      Add(p);
      return p;
    }
    
    public OracleSalesCloudParameter Add(string name, DbType dbType, int size){
      OracleSalesCloudParameter p = new OracleSalesCloudParameter(name, dbType, size);
      Add(p);
      return p;
    }
    
    public OracleSalesCloudParameter Add(string name, DbType dbType, int size, string sourceColumn){
      OracleSalesCloudParameter p = new OracleSalesCloudParameter(name, dbType, size, sourceColumn);
      Add(p);
      return p;
    }
    
    public override void AddRange(Array values){
      // Each element is cast during iteration, so a wrong element throws after the earlier ones
      // were already added.
      foreach (OracleSalesCloudParameter parameter in values) {
        _parameters.Add(parameter);
      }
    }
    
    public override void Clear(){
      _parameters.Clear();
    }
    
    public override bool Contains(string value){
      return _parameters.Contains(value);
    }
    
    public override bool Contains(object value){
      foreach (OracleSalesCloudParameter parameter in _parameters) {
        // Compares references, so an equal but distinct parameter object is not found.
        if (value == parameter) { return true; }
      }
      return false;
    }
    
    public override void CopyTo(Array array, int index){
      for (int i = 0 ; ((i < this.Count) && (i < (index + array.Length))) ; i++) {
        array.SetValue(this[i], (i + index));
      }
    }
    
    public override System.Collections.IEnumerator GetEnumerator(){
      return _parameters.GetEnumerator();
    }
    
    protected override DbParameter GetParameter(string parameterName){
      // A missing name makes the keyed indexer throw KeyNotFoundException rather than return null.
      return _parameters[parameterName];
    }
    
    protected override DbParameter GetParameter(int index){
      return _parameters[index];
    }
    
    public override int IndexOf(string parameterName){
      for (int i = 0; i < this.Count; i++) {
        // Ordinal, case-sensitive match; a null name never matches and gives -1.
        if ((null != parameterName) && parameterName.Equals(_parameters[i].ParameterName)) {
          return i;
        }
      }
      return -1;
    }
    
    public override int IndexOf(object value){
      return _parameters.IndexOf((OracleSalesCloudParameter) value);
    }
    
    public override void Insert(int index, object value){
      _parameters.Insert(index, (OracleSalesCloudParameter) value);
    }
    
    public override void Remove(object value){
      _parameters.Remove((OracleSalesCloudParameter) value);
    }
    
    public override void RemoveAt(string parameterName){
      // A name not present gives -1, which RemoveAt rejects with ArgumentOutOfRangeException.
      RemoveAt(IndexOf(parameterName));
    }
    
    public override void RemoveAt(int index){
      _parameters.RemoveAt(index);
    }
    
    protected override void SetParameter(string parameterName, DbParameter value){
      // Removing first lets a replacement with the same name pass the keyed collection's duplicate
      // check. For example, with a, b, c, setting "b" removes index 1 and inserts the new
      // parameter at 1, while an unknown name appends at the end.
      int index = IndexOf(parameterName);
      if (0 <= index) {
        _parameters.RemoveAt(index);
      }
      Insert(index < 0 ? Count : index, value);
    }
    
    protected override void SetParameter(int index, DbParameter value){
      _parameters[index] = (OracleSalesCloudParameter) value;
    }
    
    private KeyedCollection<string, OracleSalesCloudParameter> _parameters = new MyCollection();
    private sealed class MyCollection : KeyedCollection<string, OracleSalesCloudParameter> {
      /// <summary>
      /// Keys are taken when an item is added or replaced, so renaming a parameter afterwards
      /// leaves it filed under its old name.
      /// </summary>
      protected override string GetKeyForItem(OracleSalesCloudParameter item) {
        return item.ParameterName;
      }
    }
  }
}
