/*
 * Maps names to byte arrays in a Hashtable. AddBlob throws on a duplicate name, and GetBlob
 * returns null for an unknown one.
 */
namespace Compression {
  using System.Collections;

  internal sealed class NamedBlobStore {
    public void AddBlob(string name, byte[] data) {
      blobs.Add(name, data);
    }

    public byte[] GetBlob(string name) {
      byte[] data;
      if((blobs.ContainsKey(name))) {
        data = ((byte[])(blobs[name]));
      }else {
        data = (null);
      }
      return data;
    }

    // Contents keyed by name
    private Hashtable blobs = new Hashtable();
  }
}
