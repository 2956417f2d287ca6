using System;

namespace rcp240Y
{
	/// <summary>
	/// A fixed-capacity byte array with a fill count, tied to the pool that created it.
	/// </summary>
	internal class CiN
	{
		/// <summary>byte[] BLOB</summary>
		private byte[] data;

		/// <summary>BLOB data count</summary>
		private int count = 0;

		/// <summary>Buffer owner object</summary>
		private Ciw owner;

		/// <summary>Constructor</summary>
		public CiN (int size, Ciw owner)
		{
			this.data = new byte[size];
			count = 0;
			this.owner = owner;
		}

		/// <summary>Get ByteData BLOB</summary>
		public byte[] d ()
		{
			byte[] result = this.data;

			return result;
		}

		/// <summary>Get ByteData Count</summary>
		public int L ()
		{
			int result = count;

			return result;
		}

		/// <summary>Get ByteData Max Count</summary>
		public int Y ()
		{
			int result = this.data.Length;

			return result;
		}

		/// <summary>Clears the data count and hands the buffer back to its owner</summary>
		public void R ()
		{
			count = 0;

			if (owner != null) {
				owner.b (this);
			}
		}

		/// <summary>Appends bytes to the buffer</summary>
		public void E (byte[] source, int offset, int length)
		{
			// Rejects any append that would go past capacity, so the array never grows.
			if (L () + length > Y ()) {
				throw new Exception ("Buffer size is not enough.");
			}

			Cas.V (source, offset, this.data, count, length);
			count += length;
		}
	}
}
