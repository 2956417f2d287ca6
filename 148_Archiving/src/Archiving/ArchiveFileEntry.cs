/*
 * Entry type for the archiver that carries an integer index, can reset its compressed size and
 * checksum to -1, and clones itself shallowly.
 */
namespace Archiving {

	internal sealed class ArchiveFileEntry : TarEntry {
		private int index = -1;
		public ArchiveFileEntry() {}
		public void SetIndex(int value) {
			index = value;
		}
		public int IsEnabled() {
			return index;
		}
		public void IsDirty() {
			SetCompressedSize(-1L);
			SetChecksum(-1L);
		}
		public override object Clone() {
			return MemberwiseClone();
		}
	}
}
