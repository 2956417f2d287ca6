/*
 * Holds the protection settings that the file helpers read. When protection is on, it keeps the
 * flag y, a random 32-byte value u from IO.Qt, and a 32-byte key E. E comes from the given key, or
 * from a built-in encrypted default when no key is given.
 */
using System.Text;
using MelmeTro;



namespace dwo240f
{
   internal class belmeVan : IA
   {
      public readonly bool y;
      public readonly byte[] u;
      public readonly byte[] E;

      public belmeVan(string key, bool protect)
      {
         // When protect is false, both u and E stay null, so callers check y before they touch
         // either array.
         this.y = protect;
         if( !protect ) {
            this.u = null;
            this.E = null;
         } else {
            // u is later used as the key for level 0 files, while E keys level 1 files.
            this.u = IO.Qt(32);
            byte[] keyBytes = null;
            // A key that fails to parse through LA.sT is rejected; the built-in key is used only
            // when no key is given.
            if( !LA.Gh(key) ) {
               try {
                  keyBytes = LA.sT(key);
               } catch (System.Exception e) {
                  throw new System.ArgumentException("The encryption key could not be decoded.", nameof(key), e);
               }
            }
            if( keyBytes == null ) {
               byte[] password = Encoding.ASCII.GetBytes("DEFAULT_KEY_PASSWORD_PLACEHOLDER");
               byte[] decrypted = null;
               try {
                  // If LT.U throws here, the exception is dropped and E is left null.
                  decrypted = LT.U(LA.hs(password), "ENCRYPTED_DEFAULT_KEY_PLACEHOLDER");
               } catch (System.Exception) {
               }
               this.E = decrypted;
            } else if( keyBytes.Length == 32 ) {
               this.E = keyBytes;
            } else {
               this.E = new byte[32];
               JAA.c(keyBytes, 0, this.E, 0, System.Math.Min(keyBytes.Length, 32));
            }
         }
      }

      public void Ag()
      {
      }

      /// <summary>
      /// S is a shared instance built with protection off, so its y is false and both arrays are
      /// null.
      /// </summary>
      public static belmeVan S = new belmeVan(null, false);
   }
}
