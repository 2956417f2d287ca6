/*
 * When encoding, replaces each byte with its difference from the byte distance positions earlier;
 * when decoding, adds that byte back, in place. history keeps the last distance bytes between
 * calls, so a stream split over several bL calls gives the same result as one call, and qUU clears
 * it. The property byte stores distance - 1, so distance runs from 1 to 256.
 */
namespace Compression
{
	/// <summary>
	/// Delta filter.
	/// </summary>
	internal sealed class DeltaFilter : FilterBase
	{
		internal int distance = 1;

		internal byte[] history = new byte[256];

		private void ClearHistory()
		{
			for (int i = 0; i < 256; i++)
			{
				this.history[i] = 0;
			}
		}

		public void qUU()
		{
			this.ClearHistory();
		}

		public int bL(byte[] buffer, int size, bool encode)
		{
			if (encode)
			{
				DeltaFilter.Encode(this.history, this.distance, buffer, size);
			}
			else
			{
				DeltaFilter.Decode(this.history, this.distance, buffer, size);
			}
			int result = size;
			return result;
		}

		public byte[] qUp()
		{
			byte[] array = new byte[1];
			array[0] = (byte)(this.distance - 1);
			byte[] result = array;
			return result;
		}

		public void qUH(byte[] properties)
		{
			if (properties != null && properties.Length > 0)
			{
				this.distance = 1 + (int)properties[0];
			}
		}

		private static void Encode(byte[] history, int distance, byte[] data, int size)
		{
			byte[] array = new byte[256];
			DeltaFilter.CopyBytes(array, 0, history, 0, distance);
			int i = 0;
			int num = 0;
			// With distance 1 and an empty history, bytes 10, 12, 15 become 10, 2, 3; Decode turns
			// them back by running sums.
			while (num < size)
			{
				i = 0;
				while (i < distance && num < size)
				{
					byte b = data[num];
					data[num] = (byte)(b - array[i]);
					array[i] = b;
					num++;
					i++;
				}
			}
			// Rotates the slots so the next call's first byte pairs with slot i. For example,
			// distance 4 and 6 bytes end at i = 2, saving slots 2, 3, 0, 1 in that order.
			if (i == distance)
			{
				i = 0;
			}
			DeltaFilter.CopyBytes(history, 0, array, i, distance - i);
			DeltaFilter.CopyBytes(history, distance - i, array, 0, i);
		}

		private static void CopyBytes(byte[] dest, int destIndex, byte[] source, int sourceIndex, int count)
		{
			for (int j = 0; j < count; j++)
			{
				dest[destIndex + j] = source[sourceIndex + j];
			}
		}

		private static void Decode(byte[] history, int distance, byte[] data, int size)
		{
			byte[] array = new byte[256];
			int i = 0;
			DeltaFilter.CopyBytes(array, 0, history, 0, distance);
			int num = 0;
			while (num < size)
			{
				i = 0;
				while (i < distance && num < size)
				{
					byte b = (byte)(array[i] + data[num] & 255);
					array[i] = b;
					data[num] = b;
					num++;
					i++;
				}
			}
			if (i == distance)
			{
				i = 0;
			}
			DeltaFilter.CopyBytes(history, 0, array, i, distance - i);
			DeltaFilter.CopyBytes(history, distance - i, array, 0, i);
		}
	}
}
