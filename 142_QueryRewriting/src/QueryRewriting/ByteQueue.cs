/*
 * Byte FIFO: Write keeps each incoming run as its own chunk and Read drains chunks front to back,
 * with a per-chunk offset marking partial consumption and available holding the unread total.
 */
namespace QueryRewriting {
	internal sealed class ByteQueue {
		private ChunkList chunks = new ChunkList();
		private int available = 0;
		
		private ByteAccumulator buffer = new ByteAccumulator();
		
		public int Available() {
			int count = available;
			return count;
		}
		public byte[] Read(int count) {
			int remaining = count;
			buffer.h();
			ChunkList.ChunkNode node = this.chunks.n();
			while (remaining > 0 && node != null) {
				ByteQueue.Chunk chunk = (ByteQueue.Chunk)node.g;
				// With chunks of 3 and 5 bytes, Read(4) takes 3, moves on, then takes 1 and stops
				// at offset 1.
				int taken = System.Math.Min(chunk.data.Length - chunk.offset, remaining);
				buffer.e(chunk.data, chunk.offset, chunk.offset + taken);
				chunk.offset += taken;
				remaining -= taken;
				if (chunk.offset != chunk.data.Length) {
					break;
				}
				ChunkList.ChunkNode finished = node;
				// The next link is taken before the finished node goes to chunks.c.
				node = node.E;
				this.chunks.c(finished);
			}
			available -= buffer.U();
			byte[] result;
			if (buffer.O().Length == count && buffer.U() == count) {
				result = buffer.O();
			}
			else {
				result = buffer.g();
			}
			return result;
		}
		public void Write(byte[] source, int offset, int count) {
			ByteQueue.Chunk chunk = new ByteQueue.Chunk();
			chunk.data = new byte[count];
			ArrayHelper.b(source, offset, chunk.data, 0, count);
			this.chunks.g(chunk);
			available += count;
		}
		
		internal sealed class Chunk {
			public byte[] data;
			
			public int offset;
		}
	}
}
