/*
 * Encrypts or decrypts a data packet body with a CFB cipher that is rebuilt once, just after a
 * blockSize+2 check prefix. Decrypt or Encrypt must run first, since they set blockSize,
 * isDecrypting and cipher for everything else. ProcessInput stages input in pendingInput and puts
 * cipher output into l at offset i. FlushBlocks then hands whole blocks to x, and FlushFinal hands
 * over the tail.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting{
/*
 Symmetrically Encrypted Data Packet (Tag 9)

 The data is encrypted in CFB mode, but a slight variation is
 employed. An initialization vector (IV) of all zeros is used, and it
 is encrypted independently of the message. This is the encrypted IV
 at the start of the cipher stream.

 The directly following two octets are also encrypted with this
 initialization vector, and these octets are a repeat of the last two
 octets of the IV. This is used to check if the correct session key
 is used, since this repetition fails if an incorrect key is used.

 Following that, the actual plaintext data is encrypted as one long
 CFB cipher stream.
*/

internal sealed class EncryptedDataPacket:global::EncryptedDataPacket
{
  /// <summary>
  /// Block length in bytes, CryptoUtil.G(...)/8: for example 128 gives 16, which means an 18-byte
  /// prefix and staging cut to multiples of 16.
  /// </summary>
  private int blockSize=0;
  /// <summary>
  /// True selects cipher.G and false selects cipher.t in ProcessInput, FlushBlocks and FlushFinal.
  /// </summary>
  private bool isDecrypting=false;
  private AeadCipher2 cipher=null;
  private TextBuffer prefixData = new TextBuffer();
  /// <summary>
  /// Input not yet through the cipher; a partial block stays here between ProcessInput calls.
  /// </summary>
  private TextBuffer pendingInput = new TextBuffer();
  private TextBuffer encryptedData = new TextBuffer();
  
  public EncryptedDataPacket(){
    k(9);
  }
  
  public override int GetAvailableBytes(){
    return 0;
  }
  
  /// <summary>
  /// With blockSize 16 this gathers up to 32 bytes, through j when W() holds or else from r(). It
  /// needs at least 18 of them, decrypts them, and compares JN at 15 with 17 and at 14 with 16. Its
  /// own PgpExceptions are caught below, so callers see them wrapped in code 130.
  /// </summary>
  public void Decrypt(byte[] buffer, int buffer_size, int A_Symmetric_Cipher)
  {
    try{
      isDecrypting=true;
      blockSize=CryptoUtil.G(A_Symmetric_Cipher)/8;
      cipher = CryptoUtil.N(A_Symmetric_Cipher,buffer,new byte[blockSize],true,CipherMode.CFB,PaddingMode.None);
      
      int wrong_prefix_len = blockSize+2;
      int buf_size_without_ed_data = blockSize*2;
      byte[] wrong_prefix_buf = new byte[buf_size_without_ed_data];
      if (W())
      {
        int read_bytes = 0;
        read_bytes = this.j(wrong_prefix_buf, buf_size_without_ed_data);
        // A short read is continued until two blocks are gathered or the stream ends.
        if (read_bytes < buf_size_without_ed_data && j())
        {
          int total = read_bytes;
          byte[] more = new byte[buf_size_without_ed_data];
          // Each further read asks only for the missing count, for example 12 after a first read
          // of 20.
          while (total < buf_size_without_ed_data && j() && read_bytes > 0 &&
            (read_bytes = this.j(more, buf_size_without_ed_data - total)) > 0)
          {
            CryptoUtil.t(more, 0, wrong_prefix_buf, total, read_bytes);
            total += read_bytes;
          }
          read_bytes = total;
        }
        // The count is cut down to what was actually read, so a stream that ends early leaves
        // less than two blocks.
        buf_size_without_ed_data = CryptoUtil.ij(buf_size_without_ed_data, read_bytes);
      }
      else
      {
        buf_size_without_ed_data= CryptoUtil.ij(buf_size_without_ed_data, u() );
        CryptoUtil.t(r(), 0, wrong_prefix_buf, 0, buf_size_without_ed_data);
      }

      if (buf_size_without_ed_data < wrong_prefix_len)
        throw new PgpException(130, "Not enough data.");

      TextBuffer wrong_prefix_data = new TextBuffer();
      byte[] wrong_prefix_buf_dec = cipher.G(wrong_prefix_buf, 0, buf_size_without_ed_data, false);
      wrong_prefix_data.E(wrong_prefix_buf_dec);

      if (wrong_prefix_data.JN(wrong_prefix_len - 3) != wrong_prefix_data.JN(wrong_prefix_len - 1)
          || wrong_prefix_data.JN(wrong_prefix_len - 4) != wrong_prefix_data.JN(wrong_prefix_len - 2))
        throw new PgpException(130, "The key is invalid.");
        
      // The new IV comes from the still-encrypted buffer at 2 and blockSize. Encrypt rebuilds from
      // the same offsets, so both sides continue in step past the prefix.
      cipher= CryptoUtil.N(A_Symmetric_Cipher,buffer,ByteUtils.L(wrong_prefix_buf,2,blockSize),true,CipherMode.CFB,PaddingMode.None);
      prefixData.k(wrong_prefix_buf,buf_size_without_ed_data);prefixData.Jx(wrong_prefix_len);
      // When W() holds, the bytes past the prefix were already read through j, so they go into
      // pendingInput ahead of later input.
      if (W())
      {
          pendingInput.IE(prefixData);
          prefixData.v();
      }
    }catch(Exception e){
      throw new PgpException(e,130,CryptoUtil.iK(130));
    }
  }
  
  /// <summary>
  /// After Decrypt, the body in r() is decrypted past the prefix in one final call: blockSize 16
  /// and u() of 100 give 82 bytes from offset 18.
  /// </summary>
  public void DecryptToSink(byte[] buffer, int buffer_size, int A_Symmetric_Cipher, ByteBuffer2 decrypted)
  {
    try{
      Decrypt(buffer,buffer_size,A_Symmetric_Cipher);
      decrypted.i(cipher.G(r(),blockSize+2,u()-blockSize-2,true));
    }catch(Exception e){
      throw new PgpException(e,130,CryptoUtil.iK(130));
    }
  }

  
  /// <summary>
  /// With blockSize 16 the prefix's last two entries copy the two before them (index 17 from 15, 16
  /// from 14), the pattern Decrypt checks. The prefix is then encrypted into encryptedData before
  /// the cipher is rebuilt.
  /// </summary>
  public void Encrypt(byte[] buffer, int buffer_size, int A_Symmetric_Cipher)
  {
    try{
      isDecrypting=false;
      
      blockSize=CryptoUtil.G(A_Symmetric_Cipher) / 8;
      
      TextBuffer wrong_prefix_data = new TextBuffer();
      CryptoUtil.A(wrong_prefix_data, blockSize + 2);
      wrong_prefix_data.L(wrong_prefix_data.q() - 1, wrong_prefix_data.JN(wrong_prefix_data.q() - 3));
      wrong_prefix_data.L(wrong_prefix_data.q() - 2, wrong_prefix_data.JN(wrong_prefix_data.q() - 4));
      prefixData.IE(wrong_prefix_data);
        
      cipher= CryptoUtil.N(A_Symmetric_Cipher,buffer,new byte[blockSize],false,CipherMode.CFB,PaddingMode.None);
      encryptedData.E(cipher.t(prefixData.M(), 0, prefixData.q(), true));
        
      cipher= CryptoUtil.N(A_Symmetric_Cipher,buffer,ByteUtils.L(encryptedData.M(),2,blockSize),false,CipherMode.CFB,PaddingMode.None);
    }catch(Exception e){
      throw new PgpException(e,130,CryptoUtil.iK(130));
    }
  }
  
  /// <summary>
  /// Encrypt runs first, so the encrypted prefix leads encryptedData and the message follows it.
  /// </summary>
  public void EncryptInto(byte[] buffer, int buffer_size, int A_Symmetric_Cipher, byte[] encrypted, int encrypted_len)
  {
    try{
      this.Encrypt(buffer,buffer_size,A_Symmetric_Cipher);
      encryptedData.A(cipher.t(encrypted,0,encrypted_len,true));
    }catch(Exception e){
      throw new PgpException(e,130,CryptoUtil.iK(130));
    }
  }

  /// <summary>
  /// Reads up to 131072 bytes per call. ReadStatic holds when j() is false or o() is 0; then, if
  /// the data fits, all of it, partial block included, goes through with the final flag. Otherwise
  /// only whole blocks do: 40 pending bytes with blockSize 16 process 32 and keep 8. i is reset
  /// first, so the fit test weighs bytes_for_decr alone.
  /// </summary>
  protected internal override void ProcessInput()
  {
    this.e = 0;
    this.i = 0;

    byte[] buffer = new byte[131072];
    bool ReadStatic = !this.j();

    int inBytes = 0;
    inBytes = this.j(buffer, 131072);

    if (!ReadStatic && this.o() == 0)
      ReadStatic = true;

    if (inBytes > 0)
      pendingInput.F(buffer, inBytes);

    if (pendingInput.q() > 0)
    {
      try
      {
        int bytes_for_decr = pendingInput.q() / blockSize * blockSize;
        TextBuffer decr_data= new TextBuffer();
        if (ReadStatic && (bytes_for_decr + this.i < 131072))
        {
          if (isDecrypting)
            decr_data.E(cipher.G(pendingInput.M(), 0, pendingInput.q(), true));
          else
            decr_data.E(cipher.t(pendingInput.M(), 0, pendingInput.q(), true));
          
          pendingInput.v();

          CryptoUtil.t(decr_data.M(), 0, this.l, this.i, decr_data.q());

          this.i += decr_data.q();
        }
        else
        {
          if (isDecrypting)
            decr_data.E(cipher.G(pendingInput.M(), 0, bytes_for_decr, false));
          else
            decr_data.E(cipher.t(pendingInput.M(), 0, bytes_for_decr, false));

          pendingInput.Jx(bytes_for_decr);

          CryptoUtil.t(decr_data.M(), 0, this.l, this.i, decr_data.q());

          this.i += bytes_for_decr;
        }
      }
      catch (System.Exception exc)
      {
        throw new PgpException(exc, 130, CryptoUtil.iK(130));
      }
    }
  }
  
  /// <summary>
  /// With i of 40 and blockSize 16, 32 bytes of l go through the cipher to x, i becomes 8, and
  /// those 8 bytes move to offset 0. Errors here use code 123.
  /// </summary>
  protected internal override void FlushBlocks()
  {
    if (prefixData.q() > 0)
      prefixData.v();

    int bytes_for_decr = this.i / blockSize * blockSize;

    if (bytes_for_decr > 0)
    {
      byte[] decr_data=null;
      try
      {
        if (isDecrypting)
          decr_data = cipher.G(this.l, 0, bytes_for_decr, false);
        else
          decr_data = cipher.t(this.l, 0, bytes_for_decr, false);
      }
      catch (System.Exception exc)
      {
        throw new PgpException(exc, 123, CryptoUtil.iK(123));
      }

      x(decr_data, bytes_for_decr);
    }
    this.i -= bytes_for_decr;

    CryptoUtil.t(this.l, bytes_for_decr, this.l, 0, this.i);
  }

  /// <summary>
  /// Sends the remaining i bytes of l, possibly none, through the cipher with the final flag and on
  /// to x.
  /// </summary>
  protected internal override void FlushFinal()
  {
    TextBuffer restOfDecr = new TextBuffer();
    try
    {
      TextBuffer rest = new TextBuffer();

      if (this.i > 0)
        rest.F(this.l, this.i);
      
      if (isDecrypting)
        restOfDecr.E(cipher.G(rest.M(), 0, rest.q(), true));
      else
        restOfDecr.E(cipher.t(rest.M(), 0, rest.q(), true));
    }
    catch (System.Exception exc)
    {
      throw new PgpException(exc, 123, CryptoUtil.iK(123));
    }

    x(restOfDecr.M(), restOfDecr.q());
  }
  
  /// <summary>
  /// Code 113 is thrown only when v() is false and encryptedData is empty.
  /// </summary>
  protected internal override void Encode(TextBuffer buffer)
  {
    if(!this.v() && (encryptedData.q()<=0) ) throw new PgpException(113,CryptoUtil.iK(113));
    buffer.F(encryptedData.M(), encryptedData.q());
  }

  protected internal override void Decode()
  {
    encryptedData.v();
    this.s(encryptedData, -1);
  }
  
  /// <summary>
  /// Raw bytes are dumped only when neither W() nor v() holds; when W() holds, o() is also added as
  /// len.
  /// </summary>
  public override string ToString()
  {
    base.ToString();
    M.B("\r\n\tEncrypted Data: ");
    if (W() || this.v())
    {
      M.B("[Dynamic Data]");
      if (W())
      {
        M.B(", len = ");
        M.x(o());
      }
    }
    else
    {
      CryptoUtil.iS(r(), u(), M);
    }

    return M.L();
  }
}

}
