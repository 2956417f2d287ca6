/*
 * Decodes an LZMA2 stream from its input to its output, using a one-byte property that sets the
 * dictionary size. SetInput and SetOutput keep stream views of the connected source and sink.
 * SetProperties must supply the property byte before Run.
 */
namespace QueryRewriting
{
internal sealed class LzmaDecoder : CoderBase
{
#region Fields
private OutputStream inputStream;
private OutputStream outputStream;
private byte[] encodedProperties;
#endregion
#region Methods


public LzmaDecoder()
	: base(33L)
{
	
}

/// <exception cref="System.IO.IOException"/>
public override void Run()
{
try
{
// Accepts only a single property byte with a value from 0 to 37.
if (encodedProperties.Length != 1 || ((encodedProperties[0] & 0xff) > 37))
{
throw new LzmaException("Unsupported LZMA2 properties");
}

// Decode the dictionary size.
int dictionarySize = 2 | (encodedProperties[0] & 1);
// Bit 0 picks 2 or 3 and the remaining bits pick the shift. Byte 0 gives 2 << 11 = 4 KiB, byte 1
// gives 3 << 11 = 6 KiB, and byte 18 gives 2 << 20 = 2 MiB.
dictionarySize <<= (encodedProperties[0] >> 1) + 11;
LzmaDecoderStream decoder = new LzmaDecoderStream(inputStream, dictionarySize);
int size = 1 << 20;
byte[] buffer = new byte[size];
while (true)
{
// Copies in 1 MiB chunks until the call returns zero or less.
int read = decoder.j(buffer, 0, size);
if (read <= 0)
{
break;
}

outputStream.oq(buffer, 0, read);
}

outputStream.EuG();
}
catch (System.IO.IOException ex)
{
throw new InteropException(ex);
}
}

public override void SetProperties(byte[] value)
{
encodedProperties = value;
}

public override void SetInput(int index, IByteSource source)
{
base.SetInput(index, source);
inputStream = source.AsStream();
}

public override void SetOutput(int index, IByteSink sink)
{
base.SetOutput(index, sink);
outputStream = sink.AsStream();
}

#endregion
}
}
