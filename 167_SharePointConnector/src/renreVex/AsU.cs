/*
 * AsC subclass whose qw returns a new AsV on each call; the array constructors first run the
 * parameterless constructor, then pass their range to T.
 */
namespace renreVex
{
	internal sealed class AsU : AsC
	{
		internal AsU()
		{
		}

		internal AsU(byte[] data, int offset, int length) : this()
		{
			this.T(data, offset, length);
		}

		internal AsU(byte[] data) : this(data, 0, data.Length)
		{
		}

		protected internal override IntegerByteConverter qw()
		{
			IntegerByteConverter converter = new AsV();
			return converter;
		}
	}
}
