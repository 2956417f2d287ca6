/*
 * Contract taking one Command per call, with no result.
 */
namespace Ado.Email {
    internal interface IHandler {
        void Handle(Command command);
    }
}
