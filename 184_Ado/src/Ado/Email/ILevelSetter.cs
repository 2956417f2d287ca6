/*
 * Contract accepting one integer level per call.
 */
namespace Ado.Email {
    internal interface ILevelSetter {
        void SetLevel(int level);
    }
}
