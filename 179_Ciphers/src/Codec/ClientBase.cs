using System;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;


#nullable disable
namespace Codec
{
  /// <summary>
  /// Base for the three providers chosen by name; subclasses supply the reader and writer for an
  /// action.
  /// </summary>
  internal abstract class ClientBase
  {
    public abstract IDecoder CreateReader(ActionBase action);

    public abstract IMacCalculator CreateWriter(ActionBase action);

    protected string Endpoint = null;

    protected ClientBase(string endpoint)
    {
      this.Endpoint = endpoint;
    }

    /// <summary>
    /// Opens a provider with a null endpoint.
    /// </summary>
    public static ClientBase Open(string name) => ResolveProvider(name, null);

    /// <summary>
    /// Provider names are compared in order and the first match wins; an unmatched name throws,
    /// with the name and endpoint in the message.
    /// </summary>
    public static ClientBase ResolveProvider(string name, string endpoint)
    {
      if (EqualityChecker.Ⴀ<string, string>(name, AssemblyLoader.DecodeString(127051341, 5, null), 199, 191))
        return new StringResolver(endpoint);
      if (EqualityChecker.Ⴀ<string, string>(name, StringResolver.Decode(0, typeof(StringResolver.CompositeKey), 2007794777, name), 145, 233))
        return new EntryFactory(endpoint);
      if (EqualityChecker.Ⴀ<string, string>(name, CollectionVisitor.DecodeString(1539191162, 1, 7, '¬'), 163, 219))
        return new AccessRuleProvider(endpoint);
      throw new Exception(StringResolver.Decode(7, typeof(BlockEncoder), 2007800571, name) + endpoint);
    }

    static ClientBase() => PacketCodec.RegisterResourceResolver();

    internal static ServiceControllerStatus GetServiceStatus<T0>(T0 service, short key1, char key2) where T0 : ServiceController
    {
      // Only when key1 XOR key2 equals 59 is the live status read; any other pair yields the
      // default enum value without touching the service.
      return (key1 ^ key2) == 59 ? service.Status : default(ServiceControllerStatus);
    }

    internal static void StartService<T0>(T0 service, int key1, short key2) where T0 : ServiceController
    {
      // The service starts only when key2 XOR key1 equals 105; otherwise the call does nothing.
      if ((key2 ^ key1) == 105)
        service.Start();
    }

    internal static string GetIdentityValue<T0>(T0 identity, int key1, int key2) where T0 : IdentityReference
    {
      return (key1 ^ key2) == 44 ? identity.Value : null;
    }

    internal static byte[] EncodeString<T0, T1>(T1 encoding, T0 value, char key1, int key2)
      where T0 : class
      where T1 : Encoding
    {
      // The value must be a string; any other class type reaches GetBytes as null.
      return (key2 ^ key1) == 34 ? encoding.GetBytes(value as string) : null;
    }
  }
}
