/*
 * Extends FileRecord with a byte array that only the byte-array constructor fills, passing the
 * name as both path and name; Clone uses MemberwiseClone, so a copy shares that same array.
 */
using System.Data.Common;
using System.Xml.Serialization;
using System.Timers;
using System.Transactions;

namespace DataProvider {
	internal sealed class EmbeddedImage : FileRecord {
		protected internal byte[] imageData;
		public EmbeddedImage() : this("", "", "") {
		}
		public EmbeddedImage(string path, string name, string contentType) : base(path, name, contentType) {
		}
		public EmbeddedImage(byte[] data, string name, string contentType) : base(name, name, contentType) {
			imageData = data;
		}
		public string GetImageName() {
			string result = GetName();
			return result;
		}
		public byte[] GetImageData() {
			byte[] result = imageData;
			return result;
		}
		public override object Clone() {
			object result = MemberwiseClone();
			return result;
		}
	}
}
