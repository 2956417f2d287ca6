/*
 * Reset, a ConnectionInfo getter, and object state for each ConnectionOption.
 */
namespace Ado.Email {
    internal interface ISessionHolder {
        void Reset();
        ConnectionInfo GetSession();
        object GetState(ConnectionOption option);
    }
}
