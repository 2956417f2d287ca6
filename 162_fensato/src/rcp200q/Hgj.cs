/*
 * Wraps a cipher with 16-byte parameters in the HcD base. The constructor has HgB.R expand the key
 * once into two tables, and each later dw call passes dcy and both tables to one of HgB's block
 * routines.
 */
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Management;
using System.Transactions;
namespace rcp200q
{
    internal sealed class Hgj : HcD
    {
        private uint[] roundKeys = new uint[40];

        private uint[] sBoxes = new uint[1024];

        internal Hgj(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode cipherMode, System.Security.Cryptography.PaddingMode paddingMode, int feedbackSize) : base(iv, 16, 16, cipherMode, paddingMode, feedbackSize)
        {
            // Fills both arrays before any dw call can read them.
            HgB.R(key, this.roundKeys, this.sBoxes);
            this.dct = true;
            this.dcu = true;
        }
        protected override void dw()
        {
            // CFB and OFB go to HgB.x, and every other mode (for example CBC or ECB) goes to
            // HgB.h.
            bool flag = this.dda != CipherMode.CFB && this.dda != CipherMode.OFB;
            if (!flag)
            {
                HgB.x(this.dcy, this.roundKeys, this.sBoxes);
            }
            else
            {
                HgB.h(this.dcy, this.roundKeys, this.sBoxes);
            }
        }
    }
}
