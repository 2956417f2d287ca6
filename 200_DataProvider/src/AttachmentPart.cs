using System.IO;

namespace DataProvider {
	/// <summary>
	/// Represents a single attachment part within a MIME Message.
	/// </summary>
	internal sealed class AttachmentPart : MimePart {
		private string contentType = "";
		private string contentLocation = "";
		private string directory = "";

		/// <summary>
		/// Constructs an empty part instance.
		/// </summary>
		public AttachmentPart(bool flag, MimeDocument document) : base(flag, document) {
		} //AttachmentPart

		/// <summary>
		/// Constructs an empty part instance.
		/// </summary>
		public AttachmentPart() : this(EnvironmentInfo.v, "", "", "", "") {
		} //AttachmentPart

		/// <summary>
		/// Constructs an attachment instance with the given content, file name, location, content type and description.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		public AttachmentPart(byte[] data, string fileName, string location, string type, string description) {
			SetData(data);
			SetFileName(fileName);
			SetDisposition(description);
			SetContentType(type);
			SetContentLocation(location);
			// The file name is set again last, so it is applied after the part settings above.
			z(2);
			j("attachment");
			SetFileName(fileName);
		} //AttachmentPart

		/// <summary>
		/// The attachment content.
		/// </summary>
		public void SetData(byte[] data) {
			Om(data);
		} //SetData

		/// <summary>
		/// The attachment content type.
		/// </summary>
		public void SetContentType(string value) {
			contentType = value;
		} //SetContentType

		/// <summary>
		/// The attachment content type.
		/// </summary>
		public string GetContentType() {
			string value = contentType;
			return value;
		} //GetContentType

		/// <summary>
		/// Sets the file name of the attachment.
		/// </summary>
		public override void SetFileName(string value) {
			base.SetFileName(value);
			bub(value);
		} //SetFileName

		/// <summary>
		/// The file name of the attachment.
		/// </summary>
		public string GetFileName() {
			// This resolves through the base class, not through the override below.
			string value = base.ResolvePath();
			return value;
		} //GetFileName

		/// <summary>
		/// The file name of the attachment, placed in the directory if one is set.
		/// </summary>
		public override string ResolvePath() {
			string current = "";
			if (!fwz) {
				current = this.x();
				// The first resolved name is remembered and later used as the file name inside the
				// directory.
				if (fwt.Length == 0) {
					fwt = current;
				}
				// When a directory is set, the result is the remembered file name inside that
				// directory, for example "dir\name.txt".
				if (this.directory.Length > 0) {
					FileHandle source = new FileHandle(current);
					FileHandle target = new FileHandle(Path.Combine(this.directory, new FileHandle(fwt).U()));
					SystemUtils.SamePath(source, target);
					fwt = target.rP();
				}
			}

			string result = base.ResolvePath();
			return result;
		} //ResolvePath

		/// <summary>
		/// The content location of the attachment.
		/// </summary>
		public void SetContentLocation(string value) {
			contentLocation = value;
		} //SetContentLocation

		/// <summary>
		/// The content location of the attachment.
		/// </summary>
		public string GetContentLocation() {
			string value = contentLocation;
			return value;
		} //GetContentLocation

		/// <summary>
		/// The attachment description.
		/// </summary>
		public void SetDisposition(string value) {
			F(value);
		} //SetDisposition

		/// <summary>
		/// The attachment description.
		/// </summary>
		public string GetDisposition() {
			string value = s();
			return value;
		} //GetDisposition

		/// <summary>
		/// The directory in which the attachment file is placed.
		/// </summary>
		public void SetDirectory(string value) {
			this.directory = value;
		} //SetDirectory
	} //AttachmentPart
}
