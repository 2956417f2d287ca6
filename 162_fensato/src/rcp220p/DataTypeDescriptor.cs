/*
 * Describes a column type as a name plus parallel arrays of child type codes, child descriptors
 * and optional field names, all indexed alike. Fgy reads code and descriptor pairs from it to
 * decode collection elements, map keys and values, and the members of type codes 48 and 49.
 */
namespace rcp220p {
  // collection of column metadata, consists of a collection of child type info
  internal class DataTypeDescriptor {
    private readonly string keyspace; // column keyspace
    private readonly string typeName; // type name
    private readonly int childCount; // total child number
    private readonly int[] childTypes; // child type codes
    private readonly string[] fieldNames;
    private readonly DataTypeDescriptor[] children; // list of sub type info
    /// <summary>
    /// A leaf type: no children and no field names, so T() and P() both return 0.
    /// </summary>
    public DataTypeDescriptor ( string typeName )
      : this ( null, typeName, new int[0], new DataTypeDescriptor[0], null ) {
    }
    /// <summary>
    /// Copies types.Length entries from each array, so subTypes, and names when given, need at
    /// least that many entries; extra entries are ignored.
    /// </summary>
    public DataTypeDescriptor ( string keyspace, string typeName, int[] types, DataTypeDescriptor[] subTypes, string[] names ) {
      this . keyspace = keyspace;
      this . typeName = typeName;
      childCount = types . Length;
      this . childTypes = new int[childCount];
      children = new DataTypeDescriptor[childCount];
      bool noNames = names == null;
      if ( !noNames ) {
        fieldNames = new string[childCount];
      }
      else {
        fieldNames = null;
      }

      for ( int index = 0; index < childCount; index++ ) {
        this . childTypes [ index ] = types [ index ];
        children [ index ] = subTypes [ index ];
        noNames = names == null;
        if ( !noNames ) {
          fieldNames [ index ] = names [ index ];
        }
      }
    }
    public string y ( ) {
      return typeName;
    }
    public int T ( ) {
      return childCount;
    }

    // child type code
    public int A ( int index ) {
      return this . childTypes [ index ];
    }

    // sub type info
    public DataTypeDescriptor k ( int index ) {
      return children [ index ];
    }
    public string W ( int index ) {
      return fieldNames [ index ];
    }
    /// <summary>
    /// Returns 0 for a descriptor built without names, instead of failing on the null array.
    /// </summary>
    public int P ( ) {
      int count;
      bool hasNames = !( fieldNames == null );
      if ( !hasNames ) {
        count = 0;
      }
      else {
        count = fieldNames . Length;
      }

      return count;
    }

  }
}
