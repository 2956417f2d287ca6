/*
 * Contract taking an ExecutionContext and a HeaderCollection in one void call.
 */
namespace Ado.Email {
    internal interface IBinder {
        void Bind(ExecutionContext context, HeaderCollection headers);
    }
}
