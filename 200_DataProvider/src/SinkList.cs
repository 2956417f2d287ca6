/*
 * A typed accessor over the base collection's m that casts each element to IDataSink2.
 */
using System.Runtime.Remoting;
namespace DataProvider {
internal sealed class SinkList: ObjectCollectionBase {
  public IDataSink2 A(int
  index){ IDataSink2 item=(IDataSink2)m[index];
  return item;}
}
}
