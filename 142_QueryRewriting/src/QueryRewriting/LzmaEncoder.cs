/*
 * Compresses its input with an LZMA encoder stream and, once all data is written, records a
 * one-byte dictionary property. SetLevel must be called before Run to take effect. SetInput and
 * SetOutput keep stream views of the connected source and sink. GetProperties returns an empty
 * array until Run has completed.
 */
using System;
namespace QueryRewriting
{
internal sealed class LzmaEncoder : CoderBase
{
#region Fields
private OutputStream inputStream;
private OutputStream outputStream;
private byte[] encodedProperties = null;
/// <summary>
/// The default level 1 selects a 256 KiB dictionary.
/// </summary>
private int level = 1;
#endregion
#region Methods

public LzmaEncoder()
	: base(33L)
{
}

public override byte[] GetProperties()
{
// Return the properties
byte[] result;
if (this.encodedProperties != null)
result = this.encodedProperties;
else
result = new byte[0];
return result;
}

public void SetLevel(int value)
{
level = value;
}

public override void SetInput(int index, IByteSource source)
{
base.SetInput(index, source);
this.inputStream = source.AsStream();
}

public override void SetOutput(int index, IByteSink sink)
{
base.SetOutput(index, sink);
this.outputStream = sink.AsStream();
}

/// <exception cref="System.IO.IOException"/>
public override void Run()
{
try
{
EncoderSettings settings = new EncoderSettings();
ConfigureDictionary(settings);
LzmaEncoderStream encoder = new LzmaEncoderStream((System.IO.Stream)this.outputStream, settings);
int size = 1 << 20;
byte[] buffer = new byte[size];
while (true)
{
// Feeds the encoder 1 MiB chunks until the read call returns zero or less.
int read = this.inputStream.oE(buffer, 0, size);
if (read <= 0)
{
break;
}

encoder.Write(buffer, 0, read);
}

encoder.Ho();
// The property is built only after all data has passed through, so it reflects the settings
// actually used.
this.encodedProperties = new byte[1];
if (settings.y() == 0)
{
this.encodedProperties[0] = 0;
}
else
{
// The stored byte is computed from a dictionary size of at least 4096.
int dictionarySize = System.Math.Max(settings.D(), 4096);
this.encodedProperties[0] = (byte)(MathUtil.b(dictionarySize - 1) - 23);
}
}
catch (System.IO.IOException ex)
{
throw new InteropException(ex);
}
}

private void ConfigureDictionary(EncoderSettings settings)
{
// Levels map to dictionary sizes: 1 or below gives 256 KiB, 2 gives 1 MiB, 3 gives 16 MiB, 4 gives
// 32 MiB, and anything higher gives 64 MiB. The initial 128 KiB is always replaced.
int dictionarySize = 1 << 17;
if (level <= 1)
{
dictionarySize = 1 << 18;
}
else if (level == 2)
{
dictionarySize = 1 << 20;
}
else if (level == 3)
{
dictionarySize = 1 << 24;
}
else if (level == 4)
{
dictionarySize = 1 << 25;
}
else
{
dictionarySize = 1 << 26;
}

// An LzmaException from this call is caught, and Run continues with whatever settings then holds.
try
{
settings.j(dictionarySize);
}
catch (LzmaException)
{
}
}

#endregion
}
}
