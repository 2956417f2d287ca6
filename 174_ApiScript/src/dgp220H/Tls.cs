namespace dgp220H {  internal sealed class Tls {
  // Record type name, number of fields and field names.
  public string B = "";
  public int A = 0;
  public string[] Y = new string[] {};

  // Describe a record type by its name and the names of its fields.
  internal Tls(string name, string[] fields) {
    B = name;
    A = fields.Length;
    Y = fields;
  }
}}
