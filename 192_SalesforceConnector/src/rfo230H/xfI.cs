/*
 * A grouping group: key o and its values, ordered leaf to root.
 */
namespace rfo230H {

sealed class xfI {

  public string o;

  public xxI<xfA> H = new xxI<xfA>();

}

}
