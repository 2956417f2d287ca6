/*
 * Writes byte blocks into numbered part files through a VRV writer and keeps a running byte total.
 * YY starts a new part whenever the incoming block would push the current part past maxPartSize.
 * EK calls AK on the writer. The other callbacks do nothing.
 */
using System.IO;

using owo220p;

namespace owo220a {
	class GjE : GjB {
		private int partIndex = 0;
		private string basePath = null;
		private int totalBytes = 0;

		private int currentPartSize = 0;
		private int maxPartSize = 0;

		private VRV writer = null;
		private XEA<string> partFiles = null;

		public void JX(int index, bool[] flags) {
		}

		public void EK(int index) {
			try {
				writer.AK();
			} catch (IOException) {
			}
		}

		public void Q(string name, int index, int size, string type, bool[] flags) {
		}

		public void Jf(string[] names, bool[] flags) {
		}

		public void YY(byte[] data, string name, long offset, int count) {
			string partPath = null;
			this.totalBytes += data.Length;

			// For example, with currentPartSize 900, maxPartSize 1000 and a 200-byte block: the
			// old writer gets AK, partIndex goes from 0 to 1, and the block goes to
			// basePath~1.part, which is recorded in partFiles.
			if ((this.currentPartSize + data.Length) > this.maxPartSize) {
				this.partIndex++;
				this.currentPartSize = 0;
				try {
					writer.AK();
					partPath = basePath + "~" + this.partIndex + ".part";
					writer = new VRV(partPath, false);

					this.partFiles.Add(partPath);
				} catch (IOException) { throw; }
			}
			try {
				writer.iS(data);
				this.currentPartSize += data.Length;
			} catch (IOException) { throw; }
		}
	}
}
