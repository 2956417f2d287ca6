/*
 * Contract exposing a single parameterless integer query.
 */
namespace Ado.Email {
    internal interface ICounter {
        int GetCount();
    }
}
