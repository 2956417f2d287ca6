/*
 * A typed accessor over the base collection's m that casts each element to MemoryOutStream.
 */
using System.Runtime.Remoting;
namespace DataProvider {
internal sealed class BufferList: ObjectCollectionBase {
  public MemoryOutStream
  B(int index){MemoryOutStream item=(MemoryOutStream)m[index];return item;}
}
}
