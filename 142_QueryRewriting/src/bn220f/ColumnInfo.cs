/*
 * Holds one column's metadata in public fields that callers read and change directly. The first
 * constructor leaves m, c and v null, and the second also sets them from label, comments and
 * projection. d() copies every field through the second constructor, so the copy's fields can
 * change without touching the original.
 */
namespace bn220f
{
  class ColumnInfo
  {
    /// <summary>
    /// Set from the name argument; ColumnComparer sorts on it.
    /// </summary>
    public string N;
    public string daq;
    public string B;
    public string j;
    /// <summary>
    /// Set from isKey; ColumnComparer compares any column with this set as the name "a".
    /// </summary>
    public bool M = false;
    public string E;
    public string S;
    public bool dar = false;
    public bool V;
    public string m;
    public string c;
    public string v;
    public bool L = false;

    public ColumnInfo(
      string name,
      string dataType,
      string tableName,
      bool isKey,
      string internalType,
      string references,
      bool isPseudoColumn,
      bool isDomainId,
      string size,
      bool isResourceId)
    {
      this.N = name;
      this.daq = dataType;
      this.B = tableName;
      this.j = internalType;
      this.M = isKey;
      this.E = references;
      this.S = size;
      this.dar = isPseudoColumn;
      this.V = isDomainId;
      this.L = isResourceId;
    }

    public ColumnInfo(
      string name,
      string dataType,
      string tableName,
      bool isKey,
      string internalType,
      string references,
      bool isPseudoColumn,
      bool isDomainId,
      string size,
      string label,
      string comments,
      string projection,
      bool isResourceId)
    {
      this.N = name;
      this.daq = dataType;
      this.B = tableName;
      this.j = internalType;
      this.M = isKey;
      this.E = references;
      this.S = size;
      this.dar = isPseudoColumn;
      this.V = isDomainId;
      this.m = label;
      this.c = comments;
      this.v = projection;
      this.L = isResourceId;
    }

    public ColumnInfo d()
    {
      // Arguments follow the second constructor's order, in which isKey comes before internalType.
      var copy = new ColumnInfo(
        N,
        daq,
        B,
        M,
        j,
        E,
        dar,
        V,
        S,
        m,
        c,
        v,
        L);

      return copy;
    }
  }
}
