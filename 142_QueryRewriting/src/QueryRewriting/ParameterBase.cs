/*
 * Holds a database parameter's state in internal fields behind internal get and set pairs, which
 * derived parameter classes connect to their DbParameter properties. SetValue trims byte arrays to
 * a fixed size, infers the DbType unless one was set explicitly, and wraps binary values in a
 * BinaryStreamWrapper. It records the array length in CachedSize for GetSize.
 */
namespace QueryRewriting {

  public abstract class ParameterBase : System.Data.Common.DbParameter {
    internal System.Data.DbType ParamDbType;
    internal System.Data.ParameterDirection ParamDirection;
    internal bool IsNullableValue;
    internal string ParamName;
    internal int SizeValue;
    internal int CachedSize;
    internal string SourceColumnName;
    internal bool SourceColumnNullMappingFlag;
    internal System.Data.DataRowVersion RowVersion;
    internal object ValueObject;
    internal bool DbTypeExplicit;

    /// <summary>
    /// A CachedSize of -1 means no size has been recorded from a value, so GetSize falls through to
    /// SizeValue or to the value itself.
    /// </summary>
    public ParameterBase() {
      DbTypeExplicit = false;
      CachedSize = -1;
    }
    internal System.Data.DbType GetDbType(){
      return ParamDbType;
    }
    internal void SetDbType(System.Data.DbType value){
      SetDbType(value, true);
    }
    internal void SetDbType(System.Data.DbType value, bool hasDbType){
      ParamDbType = value;
      DbTypeExplicit = hasDbType;
    }
    internal System.Data.ParameterDirection GetDirection(){
      return ParamDirection;
    }
    internal void SetDirection(System.Data.ParameterDirection value){
      ParamDirection = value;
    }
    internal bool GetIsNullable(){
      return IsNullableValue;
    }
    internal void SetIsNullable(bool value){
      IsNullableValue = value;
    }
    internal string GetParamName(){
      return ParamName;
    }
    internal void SetParamName(string value){
      ParamName = value;
    }
    /// <summary>
    /// A recorded CachedSize is returned first, then any SizeValue other than -1. Only when
    /// SizeValue is -1 is the size measured from the value: string characters, array bytes, or
    /// stream length if it fits an int; any other value, or null, gives 0. For example, SizeValue
    /// -1 with "abcd" gives 4.
    /// </summary>
    internal int GetSize(){
      if (CachedSize > -1) {
        return CachedSize;
      } else if (this.SizeValue == -1) {
        if (ValueObject is string){
          return ((string)ValueObject).Length;
        } else if (ValueObject is byte[]) {
          return ((byte[])ValueObject).Length;
        } else if (ValueObject is System.IO.Stream) {
          if (((System.IO.Stream)ValueObject).Length <= int.MaxValue) {
            return (int)((System.IO.Stream)ValueObject).Length;
          } else {
            return 0;
          }
        }
      } else {
          return this.SizeValue;
      }
      return 0;
    }
    internal void SetSize(int value){
      SizeValue = value;
    }
    internal string GetSourceColumn(){
      return SourceColumnName;
    }
    internal void SetSourceColumn(string value){
      SourceColumnName = value;
    }
    internal bool GetSourceColumnNullMapping(){
      return SourceColumnNullMappingFlag;
    }
    internal void SetSourceColumnNullMapping(bool value){
      SourceColumnNullMappingFlag = value;
    }
    internal System.Data.DataRowVersion GetSourceVersion(){
      return RowVersion;
    }
    internal void SetSourceVersion(System.Data.DataRowVersion value){
      RowVersion = value;
    }
    internal object GetValue(){
      return ValueObject;
    }
    internal bool IsDbTypeExplicit(){
      return DbTypeExplicit;
    }
    public override void ResetDbType() {
      // Resets the type and DbTypeExplicit only. SizeValue is left as it is.
      ParamDbType = System.Data.DbType.Object;
      DbTypeExplicit = false;
    }
    
    // Tests whether the supplied name starts with the parameter prefix character.
    // The name must not be null or empty.
    internal static bool HasParamPrefix(string paramName){
      // Both null and the empty string raise ArgumentNullException, reported under the parameter
      // name "name".
      if (string.IsNullOrEmpty(paramName)) {
        throw new System.ArgumentNullException("name");
      }
      return paramName.StartsWith("@");
    }
    internal string GetBareParamName() {
      if (string.IsNullOrEmpty(this.ParameterName)) {
        return this.ParameterName;
      } else if (this.ParameterName[0] == '@'){
          return this.ParameterName.Substring(1);
      } else {
        return this.ParameterName;
      }
    }
    internal void SetValue(object value){
      CachedSize = -1;
      
      byte[] bytes;
      // When a fixed size is set, a byte array of another length is cut to that size. Array.Resize
      // copies into a new array, so the caller's array is untouched. With SizeValue 4, a 6-byte
      // array keeps its first 4 bytes and a 2-byte array keeps both.
      if (SizeValue != -1) {
        if ((value!=null) && (value is byte[])) {
          bytes= (byte[]) value;
          if (bytes.Length != SizeValue) {
            int numBytesToCopy;
            numBytesToCopy = (SizeValue<bytes.Length)? SizeValue : bytes.Length;
            System.Array.Resize<byte>(ref bytes, numBytesToCopy);
            value = bytes;
          }
        }
      }
      
      ValueObject = value;
      // When no type was set explicitly, the value decides it, and DbTypeExplicit stays false, so
      // each later value is inferred again.
      if (!DbTypeExplicit) {
        if (value == null) {
          ParamDbType = System.Data.DbType.Object;
        } else if (value is System.IO.Stream){
        ParamDbType = System.Data.DbType.Binary;
        ValueObject = new BinaryStreamWrapper((System.IO.Stream)value);
        } else if (value is byte[]){
          ParamDbType = System.Data.DbType.Binary;
          ValueObject = new BinaryStreamWrapper(new System.IO.MemoryStream((byte[]) value));
          // The array has just been wrapped, so GetSize can no longer measure it; its length is
          // recorded here instead.
          this.CachedSize = ((byte[])value).Length;
        } else {
          ParamDbType = DbTypeConverter.L(value.GetType());
        }
      } else if (ParamDbType == System.Data.DbType.Binary) {
        if (value is byte[]) {
          ValueObject = new BinaryStreamWrapper(new System.IO.MemoryStream((byte[])value));
          this.CachedSize = ((byte[])value).Length;
        } else if (value is System.IO.Stream) {
          ValueObject = new BinaryStreamWrapper((System.IO.Stream) value);
        }
      }
    }
  }
}
