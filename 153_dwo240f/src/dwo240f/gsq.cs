/*
 * The read-side counterpart of gsE. It reads the inner stream in 8 KB chunks and decrypts each
 * chunk with an OhI cipher set up the same way (CBC mode, PKCS7 padding, IV included). It then
 * serves the plain bytes through Read, keeping any leftover decrypted bytes for the next call. A
 * chunk counts as final only once the inner stream has reported end of data.
 */
using System.IO;
using MelmeTro;




namespace dwo240f
{
   internal sealed class gsq : AY
   {
      protected internal OhI X;
      private Stream inner;
      private bool endOfInput;
      private byte[] buffer;
      private byte[] decrypted;
      private int bufferLength;
      private int position;

      public gsq(Stream inner, byte[] key)
      {
         this.inner = inner;
         X = new OhI();
         X.a("CBC");
         X.H("PKCS7");
         X.x(key);
         X.b("IncludeIV=true");
         this.buffer = new byte[8192];
      }
      /// <summary>
      /// Keeps reading until the buffer is full or Read returns zero or less, so short reads from
      /// the inner stream do not end a chunk early. Hitting the end sets endOfInput.
      /// </summary>
      private void U()
      {
         bufferLength = 0;
         while (bufferLength < buffer.Length) {
             int read = inner.Read(buffer, bufferLength, buffer.Length - bufferLength);
             if (read <= 0) {
                 endOfInput = true;
                 break;
             }
             bufferLength += read;
         }
      }

      /// <summary>
      /// Decrypts only the bufferLength bytes actually read and passes endOfInput as the final
      /// flag, so padding is handled only on the last chunk.
      /// </summary>
      private void c()
      {
         if (bufferLength < buffer.Length) {
             byte[] partial = new byte[bufferLength];
             JAA.c(buffer, 0, partial, 0, bufferLength);
             decrypted = X.c(partial, endOfInput);
         } else {
             decrypted = X.c(buffer, endOfInput);
         }
         position = 0;
      }


      public override int Read(byte[] target, int offset, int count)
      {
         if (count == 0)
             return 0;
         // Once input has ended and all decrypted bytes have been handed out, Read returns 0.
         if (endOfInput == true && position == decrypted.Length)
             return 0;
         int total = 0;
         if (decrypted != null && position < decrypted.Length) {
             total = System.Math.Min(decrypted.Length - position, count - total);
             JAA.c(decrypted, position, target, offset, total);
             position += total;
         }
         // Each pass decrypts a new chunk and copies as much as still fits, leaving the rest for
         // the next Read. For example, with count 100 and a chunk that decrypts to 8192 bytes, 100
         // bytes are copied and position is left at 100.
         while (total < count && !endOfInput) {
             U();
             c();
             int chunk = System.Math.Min(decrypted.Length, count - total);
             JAA.c(decrypted, 0, target, offset + total, chunk);
             position = chunk;
             total += chunk;
         }
         return total;
      }
   }
}
