/*
 * Implements jfj by forwarding each override to the jXm held in stream. Tg reports true only when
 * i() is above zero, and fW hands C a fresh count-byte buffer whose contents are discarded.
 */
namespace esp220t
{
		internal class jXu : jfj
		{
			private jXm stream;

			public override void Tq()
			{
				this.stream.q();
			}

			public override void Ts()
			{
				this.stream.a();
			}

			public override void fI(int value)
			{
				this.stream.I(value);
			}

			public override int TA()
			{
				return this.stream.i();
			}

			public override bool Tg()
			{
				return this.stream.i() > 0;
			}

			public override void fW(int count)
			{
				byte[] buffer = new byte[count];
				this.stream.C(buffer, count);
			}

			public override int ky(byte[] buffer, int offset, int count)
			{
				return this.stream.g(buffer, offset, count);
			}
		}
}
