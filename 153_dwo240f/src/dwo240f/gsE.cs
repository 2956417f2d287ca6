/*
 * A write-only stream that collects plain bytes in an 8 KB buffer and encrypts each full buffer
 * with an OhI cipher set to CBC mode, PKCS7 padding and an included IV. It then writes the
 * ciphertext to the inner stream. Close encrypts the remaining bytes as the final block and closes
 * the inner stream. Length, Position, Seek, SetLength and Read throw NotSupportedException.
 */
using System;
using System.Data.Common;
using System.IO;
using MelmeTro;




namespace dwo240f
{
   internal sealed class gsE : System.IO.Stream
   {
      private OhI cipher;
      private System.IO.Stream inner;
      private byte[] buffer;
      private int count;
      private bool closed;

      public gsE(System.IO.Stream stream, byte[] key)
      {
         inner = stream;
         cipher = new OhI();
         cipher.a("CBC");
         cipher.H("PKCS7");
         cipher.x(key);
         cipher.b("IncludeIV=true");
         buffer = new byte[8192];
         count = 0;
      }

      /// <summary>
      /// Encrypts only the count buffered bytes, copying them out when the buffer is not full. The
      /// final flag goes to the cipher so that padding can be applied at the end. Resetting count
      /// lets the buffer be reused.
      /// </summary>
      private void v(bool final)
      {
         byte[] encrypted;
         if (count < buffer.Length) {
             byte[] partial = new byte[count];
             JAA.c(buffer, 0, partial, 0, count);
             encrypted = cipher.H(partial, final);
         } else {
             encrypted = cipher.H(buffer, final);
         }
         inner.Write(encrypted, 0, encrypted.Length);
         count = 0;
      }


      public override void Write(System.Byte[] source, int offset, int length)
      {
         int written = 0;
         // The buffer is flushed only when it is full and more data remains, so a full buffer at
         // the end of a call waits for the next Write or for Close. For example, 10000 bytes into
         // an empty buffer flushes the first 8192 and leaves 1808 buffered.
         while (written < length) {
             if (count == buffer.Length) {
                 v(false);
             }
             int chunk = System.Math.Min(buffer.Length - count, length - written);
             JAA.c(source, offset + written, buffer, count, chunk);
             count += chunk;
             written += chunk;
         }
      }
      public override void Flush()
      {
         // Encrypts the current buffer with final set to false, even when it is only partly
         // filled.
         v(false);
         inner.Flush();
      }
      public override void Close()
      {
         // The closed flag makes later Close calls no-ops, so the final block is encrypted and
         // written only once.
         if (closed) {
             return;
         }
         closed = true;
         v(true);
         inner.Close();
         base.Close();
      }



      public override bool CanRead
      {
         get
         {
            return false;
         }
      }

      public override bool CanSeek
      {
         get
         {
            return false;
         }
      }

      public override bool CanWrite
      {
         get
         {
            return true;
         }
      }

      public override long Length
      {
         get
         {
            throw new System.NotSupportedException();
         }
      }

      public override long Position
      {
         get
         {
            throw new System.NotSupportedException();
         }
         set
         {
            throw new System.NotSupportedException();
         }
      }


      public override long Seek(long offset, System.IO.SeekOrigin origin)
      {
         throw new System.NotSupportedException();
      }

      public override void SetLength(long newLength)
      {
         throw new System.NotSupportedException();
      }

      public override int Read(byte[] target, int offset, int length)
      {
         throw new System.NotSupportedException();
      }
   }
}
