/*
 * Holds one in/out index pair, read for a folder by ReadFolder.
 */
namespace DataProvider {
internal sealed class BindPair{
internal int InIndex=0;
internal int OutIndex=0;
public BindPair(){
}
}
}
