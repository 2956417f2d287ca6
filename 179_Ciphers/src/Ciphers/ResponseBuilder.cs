/*
 * Encodes and decodes a record of six parts in a fixed order: Tables, Serializer, Encoder, an
 * optional Cipher, an optional Decoder, then Hasher. On write, each optional part is emitted only
 * while it is active, under tag 160 or 161. On read, the next byte is peeked once for each
 * optional part, and a flag records that the check was made. A match with the tag activates that
 * part. Each mandatory part must report Completed before reading moves on, and the whole record is
 * wrapped under Channel.
 */
#nullable disable
namespace Ciphers
{
  internal sealed class ResponseBuilder : FrameReader
  {
    internal LookupTable Tables;
    internal SettingsForm Serializer;
    internal Compressor Encoder;
    internal EntryProcessor Cipher;
    internal StreamFrameReader Decoder;
    internal DecoderFactory Hasher;
    /// <summary>
    /// Set once the byte where Decoder could start has been inspected, so a later ReadChunk call
    /// does not test the tag again.
    /// </summary>
    private bool decoderChecked;
    private TokenEnumerator.FlagState cipherChecked;
    
    public ResponseBuilder()
    {
      this.cipherChecked = new TokenEnumerator.FlagState();
      this.Tables = new LookupTable();
      this.Serializer = new SettingsForm();
      this.Encoder = new Compressor();
      this.Cipher = new EntryProcessor();
      this.Decoder = new StreamFrameReader();
      this.Hasher = new DecoderFactory();
      this.cipherChecked.IsSet = false;
      this.decoderChecked = false;
      this.Channel = 48;
      this.Tables.Value = 1;
      this.Cipher.Channel = 160;
      // Decoder starts inactive, so Serialize leaves it out until a read or a caller activates it.
      this.Decoder.SetActive(false);
    }
    
    public ResponseBuilder(IBlockWriter writer)
    {
      this.cipherChecked = new TokenEnumerator.FlagState();
      this.Tables = new LookupTable();
      this.Serializer = new SettingsForm();
      this.Encoder = new Compressor();
      this.Cipher = new EntryProcessor();
      this.Decoder = new StreamFrameReader();
      this.Hasher = new DecoderFactory();
      this.cipherChecked.IsSet = false;
      this.decoderChecked = false;
      // Replaces the default Encoder built above with one bound to the supplied writer; everything
      // else matches the parameterless constructor.
      this.Encoder = new Compressor(writer);
      this.Channel = 48;
      this.Tables.Value = 1;
      this.Cipher.Channel = 160;
      this.Decoder.SetActive(false);
    }
    
    public override void Serialize(BerStream output)
    {
      BerStream stream = new BerStream();
      // Tables is written as read or set; new instances start at value 1.
      this.Tables.Serialize(stream);
      this.Serializer.Serialize(stream);
      this.Encoder.Serialize(stream);
      if (this.Cipher.IsActive())
      {
        // The tag is reset right before writing, so it is always 160, the value CheckCipherTag
        // looks for on read.
        this.Cipher.SetChannel(160);
        this.Cipher.Serialize(stream);
      }
      if (this.Decoder.IsActive())
      {
        this.Decoder.SetChannel(161);
        this.Decoder.Serialize(stream);
      }
      this.Hasher.Serialize(stream);
      stream.SetStateLength(this.Channel);
      output.WriteSegment(stream.EncodeToSegment());
    }
    
    protected internal override int ReadChunk(byte[] data, int offset)
    {
      offset = this.Tables.ReadFrame(data, offset);
      if (!this.Tables.Completed)
        return offset;
      offset = this.Serializer.ReadFrame(data, offset);
      if (!this.Serializer.Completed)
        return offset;
      offset = this.Encoder.ReadFrame(data, offset);
      if (!this.Encoder.Completed)
        return offset;
      // When no bytes remain, the check is put off and the flag stays unset, so a later call with
      // more data can still detect Cipher.
      if (!this.cipherChecked.IsSet && offset < data.Length)
        this.CheckCipherTag(data, offset);
      if (this.Cipher.IsActive())
        offset = this.Cipher.ReadFrame(data, offset);
      if (!this.decoderChecked && offset < data.Length)
        this.CheckDecoderTag(data, offset);
      if (this.Decoder.IsActive())
        offset = this.Decoder.ReadFrame(data, offset);
      offset = this.Hasher.ReadFrame(data, offset);
      if (!this.Hasher.Completed)
        return offset;
      return this.SkipBytes(data, offset);
    }
    
    private void CheckCipherTag(byte[] data, int offset)
    {
      // For example, a byte 160 at offset activates Cipher. A byte 161 leaves Cipher inactive, the
      // offset does not move, and the same byte is then tested by CheckDecoderTag.
      if (this.ReadByte(data, offset) == 160)
        this.Cipher.SetActive(true);
      else
        this.Cipher.SetActive(false);
      this.cipherChecked.IsSet = true;
    }
    
    private void CheckDecoderTag(byte[] data, int offset)
    {
      if (this.ReadByte(data, offset) == 161)
        this.Decoder.SetActive(true);
      else
        this.Decoder.SetActive(false);
      this.decoderChecked = true;
    }
  }
}
