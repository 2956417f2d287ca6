/*
 * Caches lists of fingerprints by string key, each stamped with an ExpiryParser value at store
 * time. Get returns a list only while that stamp is zero or unchanged. All access locks the shared
 * entries list.
 */
namespace QueryRewriting
{

  internal sealed class CacheEntry
  {

    public System.Collections.Generic.List<CertificateFingerprint> Payload = null;

    public long Expires = 0L;

    public string Key = "";

  }

  internal sealed class CacheStore
  {

    public void Store(string a, System.Collections.Generic.List<CertificateFingerprint> b)
    {
      lock (this.entries)
      {
        // Expires stays 0 when G() is false, so Get then returns the entry with no further check.
        long l = (new ExpiryParser(a).G() ? new ExpiryParser(a).L() : 0L);
        CacheEntry val = this.Find(a);
        if (val == null) {
          val = new CacheEntry();
          this.entries.Add(val);
        }
        val.Key = a;
        val.Expires = l;
        val.Payload = b;
      }
    }

    public System.Collections.Generic.List<CertificateFingerprint> Get(string a)
    {
      lock (this.entries)
      {
        CacheEntry val = this.Find(a);
        // A nonzero stamp must equal a fresh L() for the same key; a changed value makes Get
        // return null but leaves the entry stored.
        if (val != null && (val.Expires == 0L || val.Expires == new ExpiryParser(a).L())) {
          return val.Payload;
        }
        return null;
      }
    }

    public void RemoveMatching(string[] a)
    {
      lock (this.entries)
      {
        // Keeps only entries whose key appears in a and removes every other one; walking backward
        // stops RemoveAt from shifting entries not yet visited.
        for (int i = this.entries.Count - 1; i >= 0; i--)
        {
          bool flag = true;
          for (int i2 = 0; i2 < a.Length; i2++)
          {
            if (a[i2].Equals(this.entries[i].Key))
            {
              flag = false;
              break;
            }
          }
          if (flag)
          {
            this.entries.RemoveAt(i);
          }
        }
      }
    }

    private CacheEntry Find(string a)
    {
      for (var i = 0; i < this.entries.Count; i++)
      {
        // Linear scan; the first entry that St accepts is returned.
        if (StringHelper.St(this.entries[i].Key, a))
        {
          return this.entries[i];
        }
      }
      return null;
    }

    private System.Collections.Generic.List<CacheEntry> entries = new System.Collections.Generic.List<CacheEntry>();

  }

}
