/*
 * Reads and writes files that may begin with the fixed marker bmg, followed by data encrypted with
 * gsE and decrypted with gsq. Level 0 uses the settings' random value u as the key, level 1 uses
 * the key E, and level 2 means plain data with no marker. The openers c and R (for reading) and a
 * and n (for writing) settle the effective level, open the raw stream, and pass it to Q or S,
 * which skip or write the marker and wrap the stream. The remaining overloads chain an opener with
 * a helper that reads or writes the whole content and then closes the stream.
 */
using System;
using System.Data.Common;
using System.Text;
using System.IO;
using MelmeTro;



namespace dwo240f
{
   internal class gsA
   {
      /// <summary>
      /// Returns true only when the first bmg.Length bytes of the file equal bmg; any other content
      /// or a shorter file gives false. The file handle is released through Ts in the finally
      /// block, and errors from Ts are ignored.
      /// </summary>
      public static bool p(string path)
      {
         JDW file = null;
         try {
            file = new JqE(path);
            byte[] header = new byte[bmg.Length];
            int offset = 0;
            // Loops because one Q call may return fewer bytes than asked; for example, reads of 5
            // and then 3 bytes together fill the 8-byte header.
            while( offset < bmg.Length ) {
                int count;
                try {
                    count = file.Q(header, offset, bmg.Length - offset);
                } catch (System.Exception ex) {
                    throw new EM(ex);
                }
                if( count <= 0 ) {
                    /* File is too short so it must be unprotected */
                    return false;
                }
                offset = offset + count;
            }
            for( int i = 0; i < header.Length; i++ ) {
                if( bmg[i] != header[i] )
                    return false;
            }
            return true;
         } catch (System.Exception ex) {
            throw new EM(ex);
         } finally {
            if( file != null ) {
               try {
                  file.Ts();
               } catch (System.Exception) { }
            }
         }
      }

      /// <summary>
      /// For levels 0 and 1 this seeks to just past the marker, so the raw stream must support
      /// seeking; it then wraps the stream in a decrypting gsq keyed with u or E. Level 2 returns
      /// the stream untouched at its current position, and any other level throws EM.
      /// </summary>
      private static System.IO.Stream Q(System.IO.Stream stream, belmeVan settings, int level)
      {
         if (level != 2) {
             /* Seek past special header in file */
             try {
                 stream.Seek(bmg.Length, System.IO.SeekOrigin.Begin);
             } catch (System.Exception ex) {
                 throw new EM(ex);
             }
         }
         switch (level) {
             case 0:
                 gsq localStream = new gsq(stream, settings.u);
                 return localStream;
             case 1:
                 gsq keyedStream = new gsq(stream, settings.E);
                 return keyedStream;
             case 2:
                 return stream;
             default:
                 throw new EM("Invalid file protection level");
         }
      }

      /// <summary>
      /// Mirror of Q for writing: for levels 0 and 1 the marker is written at the current position
      /// before the encrypting gsE wrapper is created, so the stream must be positioned at the
      /// start of the file. Level 2 writes nothing extra.
      /// </summary>
      private static System.IO.Stream S(System.IO.Stream stream, belmeVan settings, int level)
      {
         if (level != 2) {
             try {
                 /* write the special header into the file */
                 stream.Write(bmg, 0, bmg.Length);
             } catch (System.Exception ex) {
                 throw new EM(ex);
             }
         }
         switch (level) {
             case 0:
                 gsE localStream = new gsE(stream, settings.u);
                 return localStream;
             case 1:
                 gsE keyedStream = new gsE(stream, settings.E);
                 return keyedStream;
             case 2:
                 return stream;
             default:
                 throw new EM("Invalid file protection level");
         }
      }

      /// <summary>
      /// Reads the whole stream as text. A null or empty encoding lets StreamReader use its default
      /// UTF-8 with byte-order-mark detection. Closing the reader also closes the underlying
      /// stream, including any gsq wrapper.
      /// </summary>
      public static string p(System.IO.Stream stream, string encoding)
      {
         System.IO.StreamReader reader = null;
         try {
            if (!string.IsNullOrEmpty(encoding)) {
                reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(encoding));
            } else {
                reader = new System.IO.StreamReader(stream);
            }
            string text = reader.ReadToEnd();
            return text;
         } catch (System.Exception ex) {
            throw new EM(ex);
         } finally {
            if (reader != null) {
                reader.Close();
            }
         }
      }

      /// <summary>
      /// The stream is closed in every case, and for a gsE wrapper it is this close that encrypts
      /// and writes the final padded block.
      /// </summary>
      public static void p(System.IO.Stream stream, byte[] data, int offset, int count)
      {
         try {
            stream.Write(data, offset, count);
         } catch (System.Exception ex) {
            throw new EM(ex);
         } finally {
            try {
               stream.Close();
            } catch (System.Exception) { }
         }
      }

      /// <summary>
      /// Closing the writer in finally closes the wrapped stream too, which is what completes a
      /// gsE-encrypted file.
      /// </summary>
      public static void a(System.IO.Stream stream, string text, string encoding)
      {
         System.IO.StreamWriter writer = null;
         try {
            if (!string.IsNullOrEmpty(encoding)) {
                System.Text.Encoding textEncoding = System.Text.Encoding.GetEncoding(encoding);
                if (textEncoding is System.Text.UTF8Encoding) {
                    /* Get around BOM output nonsense in .NET */
                    textEncoding = new System.Text.UTF8Encoding(false);
                }
                writer = new System.IO.StreamWriter(stream, textEncoding);
            } else {
                writer = new System.IO.StreamWriter(stream);
            }
            writer.Write(text);
         } catch (System.Exception ex) {
            throw new EM(ex);
         } finally {
            if (writer != null) {
                writer.Close();
            }
         }
      }

      /// <summary>
      /// Settles the read level. With protection off, the level is forced to 2, so a file that
      /// carries the marker is rejected. A file without the marker is always read as plain,
      /// whatever level was asked. For example, with protection on and level 1, a marked file is
      /// decrypted with E, while an unmarked one is returned raw.
      /// </summary>
      public static System.IO.Stream c(RSBContext context, string path, int level)
      {
         try {
            belmeVan settings = IO.QJ(context);
            if (!settings.y) {
                level = 2;
            }
            if (p(path)) {
                if (level == 2) {
                    throw new EM("Cannot read protected file in public mode");
                }
            } else {
                level = 2;
            }
            RSBFileService fileService = LA.hR(context);
            System.IO.Stream fileStream = fileService.Open(path, "r", false);
            System.IO.Stream result = Q(fileStream, settings, level);
            return result;
         } catch (RSBException) {
            throw;
         } catch (System.Exception ex) {
            throw new EM(ex);
         }
      }

      /// <summary>
      /// Uses the same level rules as c, but takes the settings directly, resolves the path through
      /// LA.G, and opens it with File.Open for reading with read sharing.
      /// </summary>
      public static System.IO.Stream R(belmeVan settings, string path, int level)
      {
         try {
            if (!settings.y) {
                level = 2;
            }
            if (p(path)) {
                if (level == 2) {
                    throw new EM("Cannot read protected file in public mode");
                }
            } else {
                level = 2;
            }
            path = LA.G(path);
            System.IO.Stream fileStream;
            try {
                fileStream = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            } catch (System.Exception ex) {
                throw new EM("Unable to open file for read: " + LA.hx(ex));
            }
            return Q(fileStream, settings, level);
         } catch (RSBException) {
            throw;
         } catch (System.Exception ex) {
            throw new EM(ex);
         }
      }

      /// <summary>
      /// The append check runs before the protection flag is read. A request with append set and
      /// level 0 therefore throws even when protection is off, although that level would have
      /// become 2.
      /// </summary>
      public static System.IO.Stream a(RSBContext context, string path, int level, bool append)
      {
         try {
            if (append && level != 2) {
                throw new EM("Cannot append to protected files");
            }
            belmeVan settings = IO.QJ(context);
            if (!settings.y) {
                level = 2;
            }
            RSBFileService fileService = LA.hR(context);
            System.IO.Stream fileStream = fileService.OpenWrite(path, append ? "fw+" : "fw", !append);
            System.IO.Stream result = S(fileStream, settings, level);
            return result;
         } catch (RSBException) {
            throw;
         } catch (System.Exception ex) {
            throw new EM(ex);
         }
      }

      /// <summary>
      /// Same rules as a, but opens the resolved path directly: Append mode when appending,
      /// otherwise Create, which replaces any existing content. No sharing is allowed.
      /// </summary>
      public static System.IO.Stream n(belmeVan settings, string path, int level, bool append)
      {
         try {
            if (append && level != 2) {
                throw new EM("Cannot append to protected files");
            }
            if (!settings.y) {
                level = 2;
            }
            path = LA.G(path);
            System.IO.Stream fileStream = System.IO.File.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            System.IO.Stream result = S(fileStream, settings, level);
            return result;
         } catch (RSBException) {
            throw;
         } catch (System.Exception ex) {
            throw new EM(ex);
         }
      }

      /// <summary>
      /// Returns the fully decoded content as bytes. The stream from c is cast to JDW before LA.l
      /// reads it.
      /// </summary>
      public static byte[] y(RSBContext context, string path, int level)
      {
         byte[] data = LA.l((JDW)c(context, path, level));
         return data;
      }

      public static string F(belmeVan settings, string path, int level, string encoding)
      {
         string text = p(R(settings, path, level), encoding);
         return text;
      }

      public static void p(RSBContext context, byte[] data, string path, int level, bool append, int offset, int count)
      {
         p(a(context, path, level, append), data, offset, count);
      }

      /// <summary>
      /// The newline is added only when appending. For example, appending "abc" writes "abc"
      /// followed by Environment.NewLine, while an overwrite writes "abc" alone.
      /// </summary>
      public static void W(RSBContext context, string text, string path, int level, bool append, string encoding, bool newLine)
      {
         if (newLine && append) {
             text += System.Environment.NewLine;
         }
         a(a(context, path, level, append), text, encoding);
      }

      public static void T(belmeVan settings, string text, string path, int level, bool append, string encoding, bool newLine)
      {
         if (newLine && append) {
             text += System.Environment.NewLine;
         }
         a(n(settings, path, level, append), text, encoding);
      }

      public static System.IO.Stream w(RSBContext context, string path, int level)
      {
         System.IO.Stream stream = a(context, path, level, false);
         return stream;
      }

      /// <summary>
      /// Passes a null encoding, so StreamReader's default detection decides how the bytes are
      /// decoded.
      /// </summary>
      public static string o(belmeVan settings, string path, int level)
      {
         string text = F(settings, path, level, null);
         return text;
      }

      /// <summary>
      /// Writes the whole array and replaces the file, because append is false and the range covers
      /// every byte.
      /// </summary>
      public static void x(RSBContext context, byte[] data, string path, int level)
      {
         p(context, data, path, level, false, 0, data.Length);
      }

      /// <summary>
      /// This overload and the ones after it fix the encoding to UTF-8 (unless one is passed) and
      /// request a trailing newline, which W and T add only when appending.
      /// </summary>
      public static void Q(RSBContext context, string text, string path, int level, bool append)
      {
         W(context, text, path, level, append, "utf-8", true);
      }

      public static void X(belmeVan settings, string text, string path, int level, bool append)
      {
         T(settings, text, path, level, append, "utf-8", true);
      }

      public static void Q(belmeVan settings, string text, string path, int level, bool append, string encoding)
      {
         T(settings, text, path, level, append, encoding, true);
      }

      public static void T(belmeVan settings, string text, string path, int level, bool append)
      {
         Q(settings, text, path, level, append, "utf-8");
      }

      /// <summary>
      /// The marker that p compares against, Q seeks past, and S writes at the start of each file
      /// written at level 0 or 1.
      /// </summary>
      public static byte[] bmg = new byte[] { (byte)0, (byte)82, (byte)83, (byte)66, (byte)69, (byte)78, (byte)67, (byte)0};
      private static object syncRoot = new object();
   }
}
