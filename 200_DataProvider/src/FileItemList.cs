/*
 * A typed accessor over the base collection's m that casts each element to CoderFactory.
 */
using System.Runtime.Remoting;
namespace DataProvider {
internal sealed class FileItemList: ObjectCollectionBase {
  public CoderFactory q(int index)
  {CoderFactory
  item=(CoderFactory)this.m[index];return item;}
}
}
