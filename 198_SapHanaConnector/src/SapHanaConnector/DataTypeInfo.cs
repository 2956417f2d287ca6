namespace SapHanaConnector {
   ///  <summary>
   /// A class used to represent a data type that can be mapped to a HANA type.
   ///  </summary>
internal sealed class DataTypeInfo {
   ///  <summary>
   /// Name of the type.
   ///  </summary>
public string TypeName;
   ///  <summary>
   /// The name of the destination type.
   ///  </summary>
public string SqlName;
   ///  <summary>
   /// The code of the type.
   ///  </summary>
public int Code;
   ///  <summary>
   /// The code of the destination type.
   ///  </summary>
public int Size;
   ///  <summary>
   /// If the type supports length.
   ///  </summary>
public bool IsSigned;
   ///  <summary>
   /// If the type supports scale.
   ///  </summary>
public bool IsNullable;
   public DataTypeInfo(string typeName, int code, string sqlName, int size, bool isSigned, bool isNullable) {
      this.TypeName = typeName;
      this.Code = code;
      this.SqlName = sqlName;
      Size = size;
      this.IsSigned = isSigned;
      this.IsNullable = isNullable;
   }
}
}
