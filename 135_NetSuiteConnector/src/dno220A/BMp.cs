/*
 * Pairs a mutable string with the UHE item it was created from; RJ reads the string and vm
 * replaces it, while t stays as given.
 */
using System.Security;
using gcl;
using System.Data.Common;
using System.CodeDom;

namespace dno220A {
    internal sealed class BMp : BMW
    {
        private string value = "";
        public UHE t = null;

        public BMp(string text, UHE item)
        {
            this.value = text;
            this.t = item;
        }

        public string RJ() {
            string text = this.value;
            return text;
        }

        public void vm(string text)
        {
            this.value = text;
        }
    }
}
