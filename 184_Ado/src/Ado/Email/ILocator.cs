/*
 * Contract producing a Resolution for a given TableRef.
 */
namespace Ado.Email {
    internal interface ILocator {
        Resolution Resolve(TableRef table);
    }
}
