/*
 * Implements the tt members Eu and qY by forwarding each call to a private nEU instance; qY hands
 * its key and argument to that instance's k and returns the string it gives back.
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal class MDK : tt
    {
#region Fields
        nEU inner = new nEU();
#endregion

#region Public Methods
        public override MwE<String> Eu()
        {
            MwE<string> result = this.inner.Eu();
            return result;
        }

        public override String qY(String key, rK argument)
        {
            string result = this.inner.k(key, argument);
            return result;
        }
#endregion
    }
}
