/*
 * A typed accessor over the base collection's m that casts each element to the global CoderInfo.
 */
using System.Runtime.Remoting;
namespace DataProvider {
internal sealed class RecordList: ObjectCollectionBase {
  public global::CoderInfo
  v(int index){global::CoderInfo item=(global::CoderInfo)m[index];return item;}
}
}
