/*
 * Contract mapping one string to another string.
 */
namespace Ado.Email {
    internal interface ITextResolver {
        string ResolveText(string text);
    }
}
