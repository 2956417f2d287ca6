/*
 * Reads a feed file through the context's "file.service" and hands the whole text to an LDi
 * reader. If the reader reports an error code, that becomes a CodedException. The file path is the
 * constructor's location plus the suffix set by Hq. HC always throws, because file sources give no
 * info.
 */
namespace dxo150O {
 using System;
 using SoftwareCarpentry.MIME;
 using MelmeTro.library.XML;
 using MelmeTro.library.util;
 using MelmeTro.library.RSBScript;
 using MelmeTro.library.RSBScript.Utilities;

 internal sealed class LfE : LxT
 {
  private String suffix = "";
  private LDi reader = null;
  private string location = "";

  public LfE(string path)
  {
   location = path;
  }

  /// <summary>
  /// The bool argument is ignored, so this acts the same as the one-argument constructor.
  /// </summary>
  public LfE(string path, bool dummy)
  {
   location = path;
  }

  public void Hq(string value)
  {
   suffix = value;
  }

  public void vm(LOW context, bool flag)
  {
   string fullPath = location + suffix;

   LxZ file = null;
   try
   {
    byte[] buffer = new byte[2048];
    int byteRead = 0;
    string path = fullPath;
    LDA fileService = (LDA) context.E("file.service");
    file = (LxZ) fileService.pH(path, "r", false);

    reader = new LDi(context);
    // The bytes are collected first and decoded together so no multi-byte character is split.
    System.IO.MemoryStream collected = new System.IO.MemoryStream();
    // Hy returns -1 at the end of the data.
    while ((byteRead = file.Hy(buffer)) != -1)
    {
     collected.Write(buffer, 0, byteRead);
    }
    byte[] all = collected.ToArray();
    string bodystr = LkD.c(all, 0, all.Length);
    reader.R(bodystr);

    // A non-null reader.h() counts as an error code, with reader.b() as its message.
    if (reader.h() != null)
    {
     throw new CodedException(reader.h(), reader.b());
    }
   }
   catch (System.IO.IOException e)
   {
    // Only IOException is wrapped here. Any other exception passes up unchanged.
    throw new CodedException("rsb:call", "The feed file " + fullPath + "" +
      " could not be read because of the following error. " +
      LkV.U(e));
   }
   finally
   {
    // Errors while closing are swallowed so they cannot hide the result or exception of the read.
    try
    {
     if (file != null) file.Hp();
    }
    catch (System.IO.IOException)
    {
    }
   }
  }

  public LOC HC(LOW x)
  {
   throw new CodedException("info_not_available", "Info is not available for file calls.");
  }
 }
}
