/*
 * Extends the callback with host events. PgpKeyStore calls OnKeyAdded from AddKeyById instead of
 * doing its own lookup. It also passes the host to each key store it creates, and reports deferred
 * secret key load failures through h with code 117.
 */
namespace DataProvider {
internal abstract class PgpKeyStoreHost : PgpKeyStoreCallback {

  public abstract void OnKeyAdded(string keyId);

  public abstract void OnKeyData(string text1, string text2, string text3, int number1, string text4, int number2, string text5, string text6, string text7, bool flag);

  public abstract PgpKeyStore FindKeyById(string keyId);

  public abstract void OnKeyFound(string text1, string text2, string text3, string text4, string text5, string text6, string text7, int number1, int number2);

  public abstract void OnKeyRemoved(string keyId);

  public abstract void OnWarning(string message);

  public abstract void OnError(string message);

  public abstract void WriteDetails(ItemList items);

  public abstract void WriteDetailsBlock(PacketBase packet);

  public abstract void OnKeyChanged(PgpKeyStore key, bool hasSecret, bool hasPublic);

  public abstract bool HasStatus(int status);

  public PgpKeyStoreHost(object owner)
    : base(owner) {
  }
}
}
