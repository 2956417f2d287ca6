/*
 * Keeps a META-INF/ folder entry and a META-INF/MANIFEST.MF entry in every archive this engine
 * commits, and carries the manifest text through load, commit and processing. CommitChanges finds
 * or inserts both entries at the front of the list and sets two one-shot flags. WriteEntry then
 * uses each flag once, writing a bare folder header and, when the manifest entry has no text, a
 * default manifest. LoadManifest copies the text out of the loaded manifest entry's FileName, and
 * ProcessEntry writes that text in place of the stored data. Names are compared upper-cased with
 * the invariant culture, with or without a leading slash.
 */
using System;
using System.Globalization;
using System.IO;

namespace Archiving {

	internal sealed class ManifestArchiver : SettingsEngine {
		public ManifestArchiver(object owner, object context) : base(owner, context) {
			InitExtraField();
			SetFileNameEncoding("UTF-8");
			// Only a FieldSettingsBase owner is stored as settings here; any other owner leaves
			// the field untouched.
			if (owner is FieldSettingsBase) {
				settings = (FieldSettingsBase)owner;
			}
		}
		/// <summary>
		/// Four bytes built by InitExtraField and attached as the extra field of the synthetic
		/// META-INF/ header.
		/// </summary>
		private byte[] extraField;
		/// <summary>
		/// One-shot flags: CommitChanges sets them and WriteEntry clears each one at the first
		/// matching entry, so each synthetic entry is written at most once per commit.
		/// </summary>
		private bool writeMetaDirectory;
		private bool writeDefaultManifest;
		private void InitExtraField() {
			extraField = new byte[4];
			extraField[0] = 0xFE;
			extraField[1] = 0xCA;
			extraField[2] = 0x00;
			extraField[3] = 0x00;
		}
		private string manifestText = "";
		private byte[] GetDefaultManifest() {
			string text = "Manifest-Version: 1.0\n\n";
			return ByteConverter.ToBytes(text);
		}
		public string GetManifestText() {
			return manifestText;
		}
		public void SetManifestText(string text) {
			// State 2 marks a running operation, so the text can't change while entries are being
			// written.
			if (state == 2) {
				ThrowError(125, "Component is busy.");
			}
			manifestText = NormalizeText(text);
		}
		protected internal override void AddEntry() {
			entries.Add(new BasicEntry());
		}
		public override void CommitChanges() {
			if (IsBusy()) {
				ThrowError(125, "Component is busy.");
			}
			int metaDirIndex = -1;
			int manifestIndex = -1;
			// The scan stops once both indexes are found; with duplicate names, the first of each
			// wins.
			for (int i = 0; i < entries.Count && (metaDirIndex == -1 || manifestIndex == -1); i++) {
				string name = ((BasicEntry)entries[i]).GroupName().ToUpper(CultureInfo.InvariantCulture);
				if (name.Equals("META-INF/") || name.Equals("/META-INF/")) {
					metaDirIndex = i;
				} else if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) {
					manifestIndex = i;
				}
			}
			// A missing manifest is created from manifestText with attribute value 32 and inserted
			// at index 0; the folder check below may move it.
			if (manifestIndex == -1) {
				BasicEntry manifest = new BasicEntry();
				entries.Insert(0, manifest);
				manifest.SetGroupName("META-INF/MANIFEST.MF");
				manifest.SetFileName(manifestText);
				manifest.SetUserId(32);
				manifest.SetComment("");
				manifestIndex = 0;
			}
			if (metaDirIndex == -1) {
				BasicEntry folder = new BasicEntry();
				entries.Insert(0, folder);
				folder.SetGroupName("META-INF/");
				folder.SetFileName("");
				folder.SetUserId(16);
				folder.SetComment("");
				// The folder insert at 0 pushes the manifest down by one, e.g. from 0 to 1 when
				// both were missing, or from a found index 3 to 4.
				manifestIndex++;
			}
			if (!manifestText.Equals("")) {
				((BasicEntry)entries[manifestIndex]).SetFileName(manifestText);
			}
			writeMetaDirectory = true;
			// An empty FileName on the manifest entry means no manifest text was set, so
			// WriteEntry will emit the default manifest instead.
			writeDefaultManifest = ((BasicEntry)entries[manifestIndex]).FileName().Equals("");
			base.CommitChanges();
		}
		public override void LoadManifest() {
			base.LoadManifest();
			manifestText = "";
			for (int i = 0; i < entries.Count; i++) {
				string name = ((BasicEntry)entries[i]).GroupName().ToUpper(CultureInfo.InvariantCulture);
				if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) {
					manifestText = ((BasicEntry)entries[i]).FileName();
					break;
				}
			}
		}
		protected internal override void WriteEntry(int index, ZipEntryWriter writer) {
			string name = ((BasicEntry)entries[index]).GroupName().ToUpper(CultureInfo.InvariantCulture);
			// Only the exact name META-INF/ (no leading slash) matches here, and only once per
			// commit; it becomes a data-less folder header with attribute value 16, and later
			// entries fall through to the base writer.
			if (writeMetaDirectory && name.Equals("META-INF/")) {
				FireBeginFile(index, new bool[1]);
				writeMetaDirectory = false;
				ZipEntryHeader header = new ZipEntryHeader("META-INF/");
				header.SetExtra(extraField);
				header.SetMethod(8);
				header.SetCurrentTime();
				header.SetExternalAttributes(16);
				writer.PutNextEntry(header);
				writer.CloseEntry();
				FireEndFile(index);
				return;
			}
			// The default manifest is the single line "Manifest-Version: 1.0" followed by a blank
			// line.
			if (writeDefaultManifest && name.Equals("META-INF/MANIFEST.MF")) {
				FireBeginFile(index, new bool[1]);
				writeDefaultManifest = false;
				ZipEntryHeader header = new ZipEntryHeader("META-INF/MANIFEST.MF");
				header.SetMethod(8);
				header.SetCurrentTime();
				writer.PutNextEntry(header);
				byte[] data = GetDefaultManifest();
				writer.Write(data, 0, data.Length);
				writer.CloseEntry();
				FireEndFile(index);
				return;
			}
			base.WriteEntry(index, writer);
		}
		protected internal override void ProcessEntry(int index) {
			string name = ((BasicEntry)entries[index]).GroupName().ToUpper(CultureInfo.InvariantCulture);
			bool isManifest = name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF");
			// The manifest text replaces the stored manifest data only when text is set and the
			// run isn't cancelled; an IOException goes to HandleException instead of propagating.
			if (isManifest && !manifestText.Equals("") && !cancelled) {
				try {
					string fileName = ((BasicEntry)entries[index]).FileName();
					WriteManifestFile(fileName, manifestText, directory.GetEntryTime(index), directory.GetEntry(index).GetAttributes(), index, ((BasicEntry)entries[index]).OutputStream());
				} catch (IOException ex) {
					HandleException(ex);
				}
			} else {
				base.ProcessEntry(index);
			}
		}
		public override void ResetState() {
			base.ResetState();
			// Clearing goes through SetManifestText, so it is also normalized and subject to the
			// busy check.
			SetManifestText("");
			SetFileNameEncoding("UTF-8");
		}
		public void WriteBytes(byte[] data) {
			SetArchiveData(data);
		}
	}
}
