/*
 * Abstract hook called by PersistKey; what an implementation leaves in userId[0] becomes the
 * password.
 */
namespace DataProvider {
internal abstract class PgpKeyStoreCallback : ByteConstants {

  public abstract void UpdateKeyEntry(string keyInfo, string keyData, string[] userId);

  public PgpKeyStoreCallback(object owner)
    : base(owner) {
  }
}
}
