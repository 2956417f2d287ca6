/*
 * Declares part of a class with one static field shared by all instances and one field per
 * instance.
 */
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Management;
namespace calneRen
{
    internal partial class UO
    {
        private static TcL<string, TcL<string, string>> e;

        private TcL<string, string> E = new TcL<string, string>();

        /// <summary>
        /// Because this constructor is private, only code inside the class can create instances.
        /// </summary>
        private UO()
        {
        }
    }
}
