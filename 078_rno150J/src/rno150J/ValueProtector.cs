/*
 * Encrypts and decrypts strings with Windows DPAPI and passes the ciphertext around as Base64
 * text. A value can be read back only under the same user, or on the same machine when
 * MachineScope is true, and only with the same Salt.
 */
using System;
using System.Text;
using System.Data;
using System.Security.Cryptography;

namespace rno150J
{
    class ValueProtector
    {
        public static string Encrypt(string Value, string Salt, bool MachineScope)
        {
            try
            {
                var plaintext = Encoding.UTF8.GetBytes(Value);
                var s = Encoding.UTF8.GetBytes(Salt);

                // Salt is passed as DPAPI's additional entropy, so Decrypt must receive the
                // identical string or Unprotect fails.
                var ciphertext = ProtectedData.Protect(plaintext, s, MachineScope ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);

                return Convert.ToBase64String(ciphertext);
            }
            catch (Exception err)
            {
                throw new Exception("Unable to encrypt value: " + err.Message);
            }
        }
        public static string Decrypt(string Ciphertext, string Salt, bool MachineScope)
        {
            try
            {
                var ciphertext = Convert.FromBase64String(Ciphertext);
                var s = Encoding.UTF8.GetBytes(Salt);
                
                var plaintext = ProtectedData.Unprotect(ciphertext, s, MachineScope ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);

                return Encoding.UTF8.GetString(plaintext);
            }
            catch (Exception err)
            {
                throw new Exception("Unable to encrypt value: " + err.Message);
            }
        }
    }
}
