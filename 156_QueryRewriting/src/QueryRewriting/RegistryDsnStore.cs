/*
 * Keeps the OAuth token for a DSN in the "_persist_" value through Gzv, and supports only names
 * that uQ matches with "oauth". The key and access mode are loaded once in the constructor, and
 * writes are serialized by a lock shared by every instance.
 */
using System.Security.Principal;
namespace QueryRewriting {
internal sealed class RegistryDsnStore : QKS
{
private string dsnName;

private GzS registryKey;

private int accessMode;

private RegistryDsnStore(string dsnName, string storeName) : base(storeName)
{
this.dsnName = dsnName;
// With a current SynchronizationContext, the load runs through Send, which waits for the callback,
// so both fields are set before the constructor returns.
bool hasContext = System.Threading.SynchronizationContext.Current != null;
if (hasContext)
{
System.Threading.SynchronizationContext synchronizationContext = System.Threading.SynchronizationContext.Current;
System.Threading.SendOrPostCallback callback = new System.Threading.SendOrPostCallback(this.LoadRegistryKey);
synchronizationContext.Send(callback, null);
}
else
{
this.registryKey = Gzv.b();
this.accessMode = Gzv.c();
}
}

public static RegistryDsnStore Create(IConnectionHost host, string location)
{
// A "%DSN%" placeholder is replaced by the connection's dsn setting, and an empty result throws
// InvalidArgument.
string dsn = location.Substring("registry://".Length);
if (StringUtil2.uQ(dsn, "%DSN%"))
{
dsn = host.rx("dsn");
}
if (StringUtil2.CZ(dsn))
{
throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Please provide a name for the DSN.");
}
string prefix = StringUtil2.vx(dsn);
string key = prefix + dsn.GetHashCode();
string root = StringUtil2.S();
string storeName = StringUtil2.X(root, key);
RegistryDsnStore store = new RegistryDsnStore(dsn, storeName);
return store;
}

public override bool IsSupported(string name)
{
bool result;
if (StringUtil2.uQ(name, "oauth"))
{
result = true;
}
else
{
result = false;
}
return result;
}

public override string Read(string name)
{
string result;
if (StringUtil2.uQ(name, "oauth"))
{
string text = Gzv.J(this.registryKey, this.dsnName, "_persist_");
// A value that UU and UB match against "encrypted-dp{" and "}" is returned as null.
bool isProtected = StringUtil2.UU(text, "encrypted-dp{", false) && StringUtil2.UB(text, "}", false);
if (isProtected)
{
text = null;
}
result = text;
}
else
{
result = null;
}
return result;
}

public override void Write(string name, string value)
{
if (StringUtil2.uQ(name, "oauth"))
{
bool lockTaken = false;
object lockObject = RegistryDsnStore.syncRoot;
try
{
System.Threading.Monitor.Enter(lockObject, ref lockTaken);
// Access mode 0 passes false as the last argument to Gzv.A, and any other mode passes true.
if (this.accessMode == 0)
{
Gzv.A(this.registryKey, this.dsnName, "_persist_", value, false);
}
else
{
Gzv.A(this.registryKey, this.dsnName, "_persist_", value, true);
}
}
finally
{
if (lockTaken)
{
System.Threading.Monitor.Exit(lockObject);
}
}
}
}

private void LoadRegistryKey(object state)
{
this.registryKey = Gzv.b();
this.accessMode = Gzv.c();
}

private static readonly object syncRoot = new object();

}}
