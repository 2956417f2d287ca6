/*
 * Provides stream and text helpers. UrY builds a string from an owner's hash code plus other
 * values, and appends a host part to an address that has no '@'. Url wraps a Stream, converts
 * implicitly to and from it, and signals end of data with -1. UrI reads through another Url using
 * a 64 KiB buffer. UrK and Urn are holders for values and flags, and Urn's clone is shallow.
 */
using System;
using System.IO;
namespace dpp230u {
	internal sealed class UrY {
		public static string m(BOO owner, int size) {
			// The hash of a newly created object is added, so repeated calls for the same owner
			// usually feed different input to Wma.TU.
			long seed = Wms.O() + owner.GetHashCode() + new object().GetHashCode();
			byte[] bytes = Wma.TU(owner.GetHashCode() + "" + seed);
			string result = Wma.TD(Wma.d(8, Wma.d(size, bytes)));
			return result;
		}

		public static string c(string address, string host) {
			if (host.IndexOf("<", StringComparison.Ordinal) > 0) {
				int start = host.IndexOf("<", StringComparison.Ordinal) + 1;
				if (start > 0) {
					int end = host.IndexOf(">", start, StringComparison.Ordinal);
					if (end > start) {
						host = Wma.ud(host, start, end);
					} else {
						host = Wma.hL(host, start);
					}
				}
			}

			// Only an address without '@' has a host part added to it.
			if (address.IndexOf("@", StringComparison.Ordinal) < 0) {
				int at = host.IndexOf("@", StringComparison.Ordinal);
				if (at > 0) {
					host = Wma.hL(host, at);
				} else {
					host = "@" + host;
				}

				// This skips appending when the address already contains the host text, so the
				// host is not duplicated.
				if (address.IndexOf(host, StringComparison.Ordinal) < 0) {
					address += host;
				}
			}

			return address;
		}
	}

	internal sealed class UrK {
		internal int x;
		internal bool m = false;

		internal UrK(int value) {
			x = value;
		}

		public int i() {
			int value = x;
			return value;
		}

		public bool k() {
			bool flag = m;
			return flag;
		}

		public void c(bool flag) {
			m = flag;
		}
	}

	internal class Url {
		protected internal Stream b;

		internal Url(Stream stream) {
			b = stream;
		}

		internal Url() : this(new MemoryStream()) {
		}

		/// <summary>
		/// Both conversions map null to null rather than throwing.
		/// </summary>
		public static implicit operator Stream(Url wrapper) {
			return wrapper?.b;
		}

		public static implicit operator Url(Stream stream) {
			return stream == null ? null : new Url(stream);
		}

		public virtual bool xN() {
			return b.CanSeek;
		}

		public virtual int xM() {
			// The subtraction binds before the mask, and the mask keeps the result non-negative.
			// Example: Length 10 and Position 4 give 6.
			return (int) (b.Length - b.Position & 0x7fffffff);
		}

		public virtual long hQ(long offset) {
			long start = b.Position;
			long moved = b.Seek(offset, SeekOrigin.Current) - start;

			return moved;
		}

		public virtual int xS() {
			return b.ReadByte();
		}

		public virtual int hK(byte[] buffer) {
			return CD(buffer, 0, buffer.Length);
		}

		public virtual int CD(byte[] buffer, int offset, int count) {
			int read = b.Read(buffer, offset, count);
			// A zero-byte read means end of stream and becomes -1. UrI relies on this through its
			// chunkLength <= 0 checks.
			return read == 0 ? -1 : read;
		}

		public virtual long V() {
			return b.Position;
		}

		public virtual void V(long offset) {
			b.Position = offset;
		}

		public virtual long c() {
			return b.Length;
		}

		public virtual void he(string value) {
			he(Wma.TQ(value));
		}

		public virtual void he(int value) {
			// Only the low 8 bits are written, and the long and char overloads do the same.
			b.WriteByte((byte) value);
		}

		public virtual void he(long value) {
			b.WriteByte((byte) value);
		}

		public virtual void he(char value) {
			b.WriteByte((byte) value);
		}

		public virtual void Co(byte[] buffer, int offset, int count) {
			b.Write(buffer, offset, count);
		}

		public virtual void he(byte[] buffer) {
			Co(buffer, 0, buffer.Length);
		}

		public virtual byte[] g() {
			// Non-memory streams yield null here, unlike q.
			byte[] bytes = b is MemoryStream stream ? stream.ToArray() : null;
			return bytes;
		}

		public virtual void xa() {
			if (b != null) {
				b.Close();
			}
		}

		public virtual void xI() {
			b.Flush();
		}

		/// <summary>
		/// For a MemoryStream, ToArray returns the whole contents whatever the Position. Other
		/// streams are read only from the current position to the end.
		/// </summary>
		public virtual byte[] q() {
			if (b is MemoryStream stream) {
				return stream.ToArray();
			}

			MemoryStream memoryStream = new MemoryStream();

			try {
				byte[] buffer = new byte[16384];
				int num;
				while ((num = b.Read(buffer, 0, buffer.Length)) > 0) {
					memoryStream.Write(buffer, 0, num);
				}

				return memoryStream.ToArray();
			} finally {
				memoryStream?.Dispose();
			}
		}
	}

	internal sealed class UrI : Url {
		private Url inner = null;
		private byte[] chunk = new byte[0x10000];
		private int chunkLength = 0;
		/// <summary>
		/// The unread bytes are chunk[chunkPosition..chunkLength). chunkLength can be -1 after the
		/// source ends.
		/// </summary>
		private int chunkPosition = 0;

		public UrI(Url source) {
			inner = source;
		}

		public bool l() {
			if (chunkPosition >= chunkLength) {
				chunkLength = inner.hK(chunk);
				chunkPosition = 0;
			}

			return chunkPosition < chunkLength;
		}

		public override int xM() {
			// Math.Max keeps a -1 chunkLength at end of data from lowering the count.
			return inner.xM() + Math.Max(0, chunkLength - chunkPosition);
		}

		public override int xS() {
			if (chunkPosition >= chunkLength) {
				chunkLength = inner.hK(chunk);
				chunkPosition = 0;
			}

			// At end of data this returns chunkLength itself, normally -1. Each later call retries
			// the source.
			return chunkLength <= 0 ? chunkLength : chunk[chunkPosition++];
		}

		public override int hK(byte[] buffer) {
			return CD(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Fills across refills until count is reached. Example: with count 10, if 4 bytes are
		/// buffered and the source then ends, 4 is returned. -1 comes back only when nothing was
		/// copied.
		/// </summary>
		public override int CD(byte[] buffer, int offset, int count) {
			int total = 0;

			while (total < count) {
				if (chunkPosition >= chunkLength) {
					chunkLength = inner.hK(chunk);
					chunkPosition = 0;
				}

				if (chunkLength <= 0) {
					return total == 0 ? -1 : total;
				}

				int n = Math.Min(chunkLength - chunkPosition, count - total);
				Wms.J(chunk, chunkPosition, buffer, offset, n);

				chunkPosition += n;
				offset += n;
				total += n;
			}

			return total;
		}

		public override void xa() {
			inner.xa();
		}
	}

	internal sealed class Urn : BhY {
		private string name = "";
		private byte[] data = new byte[0];
		private bool flag = false;

		public Urn() {
		}

		public Urn(string name, byte[] data, bool flag) {
			this.name = name;
			this.data = data;
			this.flag = flag;
		}

		public string H() {
			return name;
		}

		public byte[] O() {
			return data;
		}

		public bool E() {
			return flag;
		}

		public void c(byte[] value) {
			data = Wma.E(value);
		}

		public void J(bool value) {
			flag = value;
		}

		public void F(string value) {
			name = value;
		}

		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares the same data array as the original.
		/// </summary>
		public override object Clone() {
			return MemberwiseClone();
		}
	}
}
