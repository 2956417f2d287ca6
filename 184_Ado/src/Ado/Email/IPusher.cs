/*
 * Contract taking a string value and an integer count.
 */
namespace Ado.Email {
    internal interface IPusher {
        void Push(string value, int count);
    }
}
