/*
 * Maps string keys to byte arrays in a Hashtable; Hashtable.Add throws on a duplicate key, and
 * GetEntry returns null for a missing key.
 */
using System.Collections;
using System.Runtime.Remoting;
namespace DataProvider {
internal sealed class ByteArrayTable {
  public void AddEntry(string key,byte[]value){entries.Add(key,value);}public byte[]
  GetEntry(string
  key){byte[]value;if(entries.ContainsKey(key)){value=(byte[])entries[key];}else{value=null;}return
  value;}private System.Collections.Hashtable entries=new System.Collections.Hashtable();
}
}
