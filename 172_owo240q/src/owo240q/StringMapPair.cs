/*
 * Holds two msi<string, string> maps, First and Second, which the constructor creates empty so
 * that neither starts null.
 */
using System.Runtime.CompilerServices;

namespace owo240q
{
    internal class StringMapPair
    {
        public msi<string, string> First;
        public msi<string, string> Second;

        public StringMapPair()
        {
            Second = new msi<string, string>();
            First = new msi<string, string>();
        }
    }
}
