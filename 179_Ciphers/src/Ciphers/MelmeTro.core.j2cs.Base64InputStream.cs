/*
 * Converts between bytes and text in a Base64-style encoding, reading from the instance's
 * InputStream and writing to its OutputStream. EncodeAll and EncodeChunked both run EncodeBlocks,
 * which turns 3-byte blocks into four symbols. EncodeWithPadding and EncodeNoPadding both run
 * EncodeStream, which maps characters back to 6-bit values and rebuilds bytes. EncodeTail packs
 * 5-byte blocks into eight 5-bit symbols. Every loop calls UpdateProgress after each read when it
 * is working on the instance's own streams.
 */
using MelmeTro.core.j2cs;
namespace Ciphers {
  internal sealed partial class Base64Encoder : QueryConfigurator {
    
    /// <summary>
    /// Despite the name, this is the line-wrap flag (EncodeBlocks' wrapLines), not padding. It is
    /// kept in the isDisposed field, so EncodeAll and EncodeChunked read the same value through it.
    /// </summary>
    public bool GetPadding() {
      return this.isDisposed;
    }
    
    public void SetPadding(bool value) {
      this.isDisposed = value;
    }
    
    /// <summary>
    /// The urlSafe argument is true here, so EncodeBlocks ignores both the wrap flag and padding:
    /// output uses '-' and '_', with no '=' and no line breaks.
    /// </summary>
    internal void EncodeAll() {
      this.EncodeBlocks(this.InputStream, this.OutputStream, this.isDisposed, false, true);
    }
    
    /// <summary>
    /// Uses the standard alphabet, pads short final blocks with '=', and wraps lines when the wrap
    /// flag is set.
    /// </summary>
    internal void EncodeChunked() {
      this.EncodeBlocks(this.InputStream, this.OutputStream, this.isDisposed, true, false);
    }
    
    /// <summary>
    /// In URL-safe mode only 62 and 63 are remapped; every other value, and both of these in
    /// standard mode, come from Base64Alphabet.
    /// </summary>
    private static char EncodeSymbol(int value, bool urlSafe) {
      if (urlSafe) {
        if (value == 62) {
          return '-';
        }
        if (value == 63) {
          return '_';
        }
      }
      return Base64Alphabet[value];
    }
    
    /// <summary>
    /// Each read fills up to 3 bytes. The 24 bits are split into four 6-bit indices, high bits
    /// first. A short read emits only the symbols its bits reach.
    /// </summary>
    private void EncodeBlocks(MelmeTro.core.j2cs.CoreStream input, MelmeTro.core.j2cs.CoreStream output, bool wrapLines, bool addPadding, bool urlSafe) {
      
      byte[] block = new byte[3];
      
      int lineLength = 0;
      
      while (true) {
        
        int count = input.Read(block);
        // Progress is reported only when the streams are the instance's own.
        if (input == this.InputStream && output == this.OutputStream) {
          this.UpdateProgress();
        }
        
        switch (count) {
          case -1:
            return;
          // One byte gives 8 bits: six in the first symbol and two shifted into the top of the
          // second, so two symbols, padded with '==' when padding is on.
          case 1:
            output.Write(EncodeSymbol(block[0] >> 2 & 63, urlSafe));
            output.Write(EncodeSymbol(block[0] << 4 & 48, urlSafe));
            if (addPadding && !urlSafe) {
              output.Write('=');
              output.Write('=');
            }
            break;
          case 2:
            output.Write(EncodeSymbol(block[0] >> 2 & 63, urlSafe));
            output.Write(EncodeSymbol((block[0] << 4 & 48) + (block[1] >> 4 & 15), urlSafe));
            output.Write(EncodeSymbol(block[1] << 2 & 60, urlSafe));
            if (addPadding && !urlSafe) {
              output.Write('=');
            }
            break;
          // Example: bytes 0x4D 0x61 0x6E give indices 19, 16+6=22, 4+1=5 and 46.
          case 3:
            output.Write(EncodeSymbol(block[0] >> 2 & 63, urlSafe));
            output.Write(EncodeSymbol((block[0] << 4 & 48) + (block[1] >> 4 & 15), urlSafe));
            output.Write(EncodeSymbol((block[1] << 2 & 60) + (block[2] >> 6 & 3), urlSafe));
            output.Write(EncodeSymbol(block[2] & 63, urlSafe));
            break;
        }
        
        // Each block counts as 4 symbols even when it was short. A CR LF goes out when the count
        // equals blockSize exactly, and the count then restarts: with blockSize 76, after every 19
        // blocks.
        if (wrapLines && !urlSafe) {
          lineLength += 4;
          if (lineLength == this.blockSize) {
            output.Write(SettingNode.CarriageReturn);
            output.Write(SettingNode.LineFeed);
            lineLength = 0;
          }
        }
      }
    }
    
    /// <summary>
    /// Despite the name, this runs EncodeStream with URL-safe decoding, which accepts '-' and '_'
    /// and flushes a partial final group.
    /// </summary>
    internal void EncodeWithPadding() {
      this.EncodeStream(this.InputStream, this.OutputStream, true);
    }
    
    /// <summary>
    /// Runs EncodeStream in standard mode, where a partial group left at end of input is dropped.
    /// </summary>
    internal void EncodeNoPadding() {
      this.EncodeStream(this.InputStream, this.OutputStream, false);
    }
    
    /// <summary>
    /// Bytes come through a 64 KiB buffer that is refilled whenever position reaches count.
    /// Characters are gathered into groups of four 6-bit values, and each group becomes up to three
    /// output bytes.
    /// </summary>
    private void EncodeStream(MelmeTro.core.j2cs.CoreStream input, MelmeTro.core.j2cs.CoreStream output, bool urlSafe) {
      
      sbyte[] quad = new sbyte[4];
      
      byte[] buffer = new byte[65536];
      
      int position = 0;
      
      int count = 0;
      
      while (true) {
        
        int filled = 0;
        
        while (filled < 4) {
          
          if (position >= count) {
            position = 0;
            count = input.Read(buffer);
          }
          
          if (input == this.InputStream && output == this.OutputStream) {
            this.UpdateProgress();
          }
          
          // A read of 0 or -1 ends the input. Only in URL-safe mode is a partial group kept: its
          // empty slots are filled with the 99 marker so the length check below stops early.
          if (count <= 0) {
            if (!urlSafe || filled <= 0) {
              return;
            }
            while (filled < 4) {
              quad[filled++] = 99;
            }
            break;
          }
          
          int ch = buffer[position++];
          // The range check keeps the lookup inside the table. Characters with no value are
          // skipped silently unless GetFlagD() is set.
          if (ch < AsciiTableLength && AsciiDecodeTable[ch] >= 0) {
            quad[filled++] = AsciiDecodeTable[ch];
          } else if (urlSafe && ch == 45) {
            quad[filled++] = 62;
          } else if (urlSafe && ch == 95) {
            quad[filled++] = 63;
          } else if (this.GetFlagD() && ch != 13 && ch != 10 && ch != 32 && ch != 9) {
            throw new TextCodecException(26, StringTable2.DecodeString(1617504298, typeof(MelmeTro.core.j2cs.OutputStreamWriter), 7));
          }
        }
        
        int length;
        // 99 marks an empty slot. Two real values give 1 byte, three give 2 and four give 3.
        if (quad[3] != 99) {
          length = 3;
        } else if (quad[2] != 99) {
          length = 2;
        } else {
          length = 1;
        }
        
        // Example: 19, 22, 5, 46 give (76|1)=0x4D, (352|1)&255=0x61 and (320|46)&255=0x6E.
        output.Write((quad[0] << 2 | quad[1] >> 4) & 255);
        if (length >= 2) {
          output.Write((quad[1] << 4 | quad[2] >> 2) & 255);
        }
        if (length == 3) {
          output.Write((quad[2] << 6 | (byte)quad[3]) & 255);
        }
        
        // After the flushed final group count is negative, so decoding stops here.
        if (count < 0) {
          return;
        }
      }
    }
    
    /// <summary>
    /// Reads up to 5 bytes at a time and splits their 40 bits into eight 5-bit indices,
    /// Base32-style. Short blocks are padded with '=' to eight characters: 1, 2, 3 and 4 bytes get
    /// 6, 4, 3 and 1 '=' respectively.
    /// </summary>
    internal void EncodeTail() {
      
      byte[] block = new byte[5];
      
      // With GetFlagB set, every index is shifted by 32 into the upper half of Base64UrlAlphabet.
      int offset = this.GetFlagB() ? 32 : 0;
      
      while (true) {
        
        int count = this.InputStream.Read(block);
        this.UpdateProgress();
        
        switch (count) {
          case -1:
            return;
          // Example: byte 0xFF gives indices 31 and 28, each plus offset, then six '='.
          case 1:
            this.OutputStream.Write(Base64UrlAlphabet[(block[0] >> 3 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[0] << 2 & 28) + offset]);
            for (int n = 0; n < 6; n++) {
              this.OutputStream.Write('=');
            }
            break;
          case 2:
            this.OutputStream.Write(Base64UrlAlphabet[(block[0] >> 3 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[0] << 2 & 28) + (block[1] >> 6 & 3) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[1] >> 1 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[1] << 4 & 16) + offset]);
            for (int n = 0; n < 4; n++) {
              this.OutputStream.Write('=');
            }
            break;
          case 3:
            this.OutputStream.Write(Base64UrlAlphabet[(block[0] >> 3 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[0] << 2 & 28) + (block[1] >> 6 & 3) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[1] >> 1 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[1] << 4 & 16) + (block[2] >> 4 & 15) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[2] << 1 & 30) + offset]);
            for (int n = 0; n < 3; n++) {
              this.OutputStream.Write('=');
            }
            break;
          case 4:
            this.OutputStream.Write(Base64UrlAlphabet[(block[0] >> 3 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[0] << 2 & 28) + (block[1] >> 6 & 3) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[1] >> 1 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[1] << 4 & 16) + (block[2] >> 4 & 15) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[2] << 1 & 30) + (block[3] >> 7 & 1) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[3] >> 2 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[3] << 3 & 24) + offset]);
            this.OutputStream.Write('=');
            break;
          // A full block uses all 40 bits in exactly eight symbols, so no padding is written.
          case 5:
            this.OutputStream.Write(Base64UrlAlphabet[(block[0] >> 3 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[0] << 2 & 28) + (block[1] >> 6 & 3) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[1] >> 1 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[1] << 4 & 16) + (block[2] >> 4 & 15) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[2] << 1 & 30) + (block[3] >> 7 & 1) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[3] >> 2 & 31) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[3] << 3 & 24) + (block[4] >> 5 & 7) + offset]);
            this.OutputStream.Write(Base64UrlAlphabet[(block[4] & 31) + offset]);
            break;
        }
      }
    }
  }
}
