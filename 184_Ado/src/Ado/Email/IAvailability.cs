/*
 * Declares one parameterless check that implementers answer with true or false.
 */
namespace Ado.Email {
    internal interface IAvailability {
        bool IsAvailable();
    }
}
