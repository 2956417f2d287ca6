/*
 * Stores byte arrays in a Hashtable keyed by string. Add throws on a duplicate key, and Get
 * returns null for a missing key.
 */
using System.Collections;
namespace ConnectionProperties {
internal sealed class ByteArrayMap{
    private Hashtable entries=new Hashtable();
    public void Add(string a,byte[] b)
    {
        entries.Add(a,b );
    }
    public byte[] Get(string a)
    {
        byte[] b;
        if(entries.ContainsKey(a)){
            b=(byte[])(entries[a]);
        }
        else{
            b=null;
        }
        return b;
    }
}
}
