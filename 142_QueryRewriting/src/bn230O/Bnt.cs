using System;
using System.Net.Security;

namespace bn230O
{
	/// <summary>
	/// implements the stream for the socket output stream.
	/// </summary>
	internal sealed class Bnt : mXl
		{
		/// <summary>
		/// data can go to this object.
		/// </summary>
		private BVQ socket;

		/// <summary>
		/// true if the socket is released when the stream is finished.
		/// </summary>
		private bool releaseOnFinish = false;

		/// <summary>
		/// make a new socket output stream.
		/// </summary>
		/// <param name="socket">where data goes.</param>
		/// <param name="finishFlush">true if the socket is released when the stream is finished.</param>
		public Bnt(BVQ socket, bool finishFlush)
			{
			this.socket = socket;
			this.releaseOnFinish = finishFlush;
			}

		/// <summary>
		/// send a byte.
		/// </summary>
		/// <param name="b">byte to send.</param>
		public override void Yd(int b)
			{
			// The cast keeps only the low eight bits of b.
			this.BV(new byte[1]{(byte)b}, 0, 1);
			}

		/// <summary>
		/// send an array of bytes.
		/// </summary>
		/// <param name="bb">bytes to send.</param>
		/// <param name="ii">start at this offset.</param>
		/// <param name="jj">end at this offset.</param>
		public override void BV(byte[] bb, int ii, int jj)
			{
			this.socket.p(bb, ii, jj, false);
			}

		/// <summary>
		/// finish the stream by sending a final empty block marked as the end.
		/// </summary>
		public override void Zt()
			{
			try
				{
				// The true flag marks this empty block as the end of the stream, unlike the false
				// flag used for ordinary writes.
				this.socket.p(hUf.emy, 0, 0, true);
				}
			catch (Exception ex)

				{
				// Any send failure reaches callers as BCD, with the original exception kept inside
				// it.
				throw new BCD(ex);
				}
			finally
				{
				if (this.releaseOnFinish)
					{
					// This runs in the finally block, so the socket is released even when sending
					// the final block throws.
					this.socket.er();
					}
				}
			}
		}
	}
