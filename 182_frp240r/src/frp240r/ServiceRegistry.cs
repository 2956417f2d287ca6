/*
 * Static registry that maps ServiceRegistry.ui kinds to service objects. The static constructor
 * creates Instance and registers an Md5PasswordHasher under PasswordHasher.
 */
namespace frp240r {
internal partial class ServiceRegistry {
static ServiceRegistry() {
Instance = new ServiceRegistry();
SyncRoot = new object();
Instance.Register(ServiceRegistry.ui.PasswordHasher, new Md5PasswordHasher());
}
public void Register(ServiceRegistry.ui kind, object service) {
// A null service is sent to services.q(kind) rather than stored. Get returns null for any kind not
// present.
if (service == null) {
services.q(kind);
} else {
services.u(kind, service);
}
}
public object Get(ServiceRegistry.ui kind) {
object service = services.ContainsKey(kind) ? services.t(kind) : null;
return service;
}
private TNV<ServiceRegistry.ui, object> services = new TNV<ServiceRegistry.ui, object>();
public static ServiceRegistry Instance;
public static object SyncRoot;
}
}
