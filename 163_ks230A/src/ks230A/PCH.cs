namespace ks230A {
  internal sealed class PCH {

    public PFz a(bC b) {
      PFz cache;

      // Metadata caching defaults to off, which gives the in-memory Pil cache.
      if (SH.EG(b.xr("cachemetadata"), false)) {
        // persistent cache when metadata caching is on
        string prefix = b.xr("SchemaCachePrefix");

        cache = new PCk(new PPF(b, prefix), b);
      } else {
        cache = new Pil(b);
      }
      return cache;
    }
  }
}
