/*
 * Rebuilds a contiguous prefix from positioned writes: bytes below size are dropped, writes
 * starting past size are held as Segment entries in segments, and a write landing at size absorbs
 * the segments it reaches, with the new bytes exposed through ToArray.
 */
namespace QueryRewriting {
	internal sealed class SparseWriteBuffer {
		private long size = 0L;
		
		private SegmentList segments = new SegmentList();
		
		private byte[] result = null;
		
		public long Size() {
			long value = size;
			return value;
		}
		public byte[] ToArray() {
			byte[] value = this.result;
			return value;
		}
		public int WriteAt(long position, byte[] data) {
			this.result = null;
			long start = position;
			long length = data.Length;
			// Result -1: all bytes already covered; 1: parked; 0: prefix grew.
			if (start + length <= size) {
				return -1;
			}
			if (start < size) {
				// With size 10, WriteAt(8, five bytes) trims 2 and continues as a 3-byte write at
				// 10.
				int overlap = (int)(size - start);
				length -= overlap;
				data = StringHelper2.c(data, overlap, (int)length);
				start = size;
			}
			if (start != size) {
				SparseWriteBuffer.Segment pending = new SparseWriteBuffer.Segment(start, data);
				segments.L(start, pending);
				return 1;
			}
			if (segments.m() || ((SparseWriteBuffer.Segment)segments.L().g).start > start + length) {
				size += length;
				this.result = data;
				return 0;
			}
			ByteAccumulator merged = new ByteAccumulator();
			merged.X(data);
			long end = start + length;
			ChunkList.ChunkNode node = segments.L();
			while (node != null) {
				SparseWriteBuffer.Segment segment = (SparseWriteBuffer.Segment)node.g;
				if (end < segment.start) {
					break;
				}
				// A segment ending by end is already covered; otherwise its tail is appended, e.g.
				// size 10, segment at 14 with 4 bytes, 6-byte write at 10: skip 2, end 18.
				if (end < segment.End()) {
					int skip = (int)(end - segment.start);
					merged.e(segment.data, skip, segment.data.Length);
					end = segment.End();
				}
				node = node.E;
			}
			if (node != null) {
				segments.m(node);
			}
			else {
				segments.i();
			}
			size = end;
			this.result = merged.g();
			return 0;
		}
		
		public void Reset() {
			size = 0L;
			segments.i();
			this.result = null;
		}
		
		private sealed class Segment {
			public long start = 0L;
			
			public byte[] data = null;
			
			public Segment(long start, byte[] data) {
				this.start = start;
				this.data = data;
			}
			public long End() {
				long end = start + (data == null ? 0 : data.Length);
				return end;
			}
		}
	}
}
