/*
 * Holds one grouping value as written to output: raw value e, label i, key Q, column name M and
 * type j.
 */
namespace rfo230H {

sealed class xfA {

  public string e;

  public string i;

  public string Q;

  public string M;

  public int j;

}

}
