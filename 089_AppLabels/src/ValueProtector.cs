/*
 * Turns a string into Base64 text protected with Windows DPAPI (ProtectedData) and back again. The
 * caller chooses the entropy and either current-user or machine-wide scope. Decryption needs the
 * same entropy and scope that were used to encrypt. Both methods rethrow any failure as a plain
 * Exception that carries only the original message.
 */
using System;

namespace App.Labels {
  class ValueProtector {
    public static String EncryptValue(String value, String entropy, bool machineScope) {
      String rtn;

      try {
        byte[] valueBytes = System.Text.Encoding.UTF8.GetBytes(value);
        byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(entropy);
        // LocalMachine lets any account on the same machine unprotect the data; CurrentUser limits
        // it to the account that protected it.
        byte[] encryptedBytes =
            System.Security.Cryptography.ProtectedData.Protect(valueBytes, entropyBytes,
                machineScope ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
        rtn = Convert.ToBase64String(encryptedBytes);
      } catch (Exception ex) {
        throw new Exception("Unable to encrypt value: " + ex.Message);
      }

      return rtn;
    }

    public static String DecryptValue(String value, String entropy, bool machineScope) {
      string rtn;

      try {
        // Base64 decoding reverses the encoding done in EncryptValue. A malformed string throws
        // FormatException, which the catch rewraps like any other error.
        byte[] valueBytes = Convert.FromBase64String(value);
        byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(entropy);
        byte[] decryptedBytes =
            System.Security.Cryptography.ProtectedData.Unprotect(valueBytes, entropyBytes,
                machineScope ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
        rtn = System.Text.Encoding.UTF8.GetString(decryptedBytes);
      } catch (Exception ex) {
        throw new Exception("Unable to encrypt value: " + ex.Message);
      }

      return rtn;
    }
  }
}
