/*
 * Casts the entry at an index of the inherited m to Coder.
 */
namespace DataProvider {
internal sealed class CoderCollection:ObjectCollectionBase{
public Coder GetCoder(int index){
Coder coder=(Coder)this.m[index];
return coder;
}
}
}
