/*
 * Isd specializes the incremental parser for fixed-length tags. Once the buffer holds tagLength
 * characters, a segment is started with no separator. When summary info supplies a positive
 * length, a segment ends as soon as the buffer reaches that length. Separator characters never
 * start a new segment.
 */
namespace fi240Q
{
	sealed class Isd : Ist
	{
		public Isd(Iex envelopeInfo)
		{
			envelope = envelopeInfo;
			tagLength = envelope.MPl();
			segmentLength = -1;
		}

		public override void MPY(ILF info)
		{
			base.MPY(info);
			if (info != null)
			{
				segmentLength = info.x();
			}
		}

		public override void MPU()
		{
			if ((this.x() == 1) && (this.D() > 0))
			{
				MPR('\n');
			}
			base.MPU();
		}

		protected internal override bool MPV(char ch)
		{
			if (segmentLength > 0)
			{
				return (this.D() == segmentLength);
			}
			return base.MPV(ch);
		}

		protected internal override bool MPS(char ch)
		{
			return false;
		}

		protected internal override void Vi(IsC source, char ch)
		{
			base.Vi(source, ch);
			// Start a segment once the tag is complete.
			if (this.D() == tagLength)
			{
				this.VN(source, false);
			}
		}

		protected internal override void VN(IsC source, bool separated)
		{
			segmentLength = -1;
			base.VN(source, separated);
		}

		protected internal override void MPR(char ch)
		{
			base.MPR(ch);
			// Detect envelopes.
			if ((envelope != null) && (n() == null) && (this.D() == 2))
			{
				envelope.MlZ(this.s());
				this.F(envelope);
			}
		}

		private int tagLength;
		// Segment tag length.
		private int segmentLength;
		// Segment length.
		private Iex envelope;
	}
}
