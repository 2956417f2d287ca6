/*
 * Contract for setting an integer value under a string name.
 */
using CodeMessages;
namespace CodeMessages
{
    internal interface IParameterSetter
    {
        void SetIntValue(string name, int value);
    }
}
