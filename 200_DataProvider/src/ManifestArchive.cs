/*
 * Keeps a META-INF/ folder entry and a META-INF/MANIFEST.MF entry in the archive and writes them
 * as dedicated records. EnsureManifestEntries inserts whichever is missing at the front of the
 * list t and sets the pending flags. WriteEntryData then clears each flag when it writes that
 * entry's record. The manifest text travels in the entry's archive name field. LoadManifestText
 * reads it back into manifestContent, and ExtractManifestEntry uses manifestContent when it is
 * non-empty.
 */
namespace DataProvider
{
    using System;
    using System.Globalization;
    using System.IO;

    internal sealed class ManifestArchive:ArchiveComponentBase
    {
        /// <summary>
        /// Four-byte extra field attached only to the META-INF/ record.
        /// </summary>
        private byte[] jarMarker;

        /// <summary>
        /// Set by EnsureManifestEntries and cleared by WriteEntryData once the matching record is
        /// written, so each special record is written at most once per pass.
        /// </summary>
        private bool pendingDirectory, pendingManifest;

        private void InitJarMarker()
        {
            jarMarker = new byte[4];
            jarMarker[0] = unchecked ((byte)(0xfe));
            jarMarker[1] = unchecked ((byte)(0xca));
            jarMarker[2] = 0x00;
            jarMarker[3] = 0x00;
        }

        private string manifestContent = "";

        public ManifestArchive(object settings, object owner): base(settings, owner)
        {
            InitJarMarker();
            s("UTF-8");
            if (settings is ManifestSettings)
            {
                base.Q = (ManifestSettings)settings;
            }
        }

        /// <summary>
        /// Fallback manifest body, written when the manifest entry carries no text.
        /// </summary>
        private byte[] GetDefaultManifest()
        {
            string text = "Manifest-Version: 1.0\n\n";
            byte[] bytes = StringHelper.rZ(text);
            return bytes;
        }

        public string GetManifestContent()
        {
            string content = manifestContent;
            return content;
        }
        /// <summary>
        /// Refused with error 125 while u is 2; the value is stored after conversion by o.
        /// </summary>
        public void SetManifestContent(string content)
        {
            if (((ArchiveComponentCore)this).u == 2)
            {
                o(125, "Component is busy.");
            }

            manifestContent = o(content);
        }

        protected internal override void CreateNewEntry()
        {
            t.Add(new ArchiveEntry());
        }

        public override void EnsureManifestEntries()
        {
            int folderIndex, manifestIndex, i;
            string name;
            if (((ArchiveComponentCore)this).q())
            {
                o(125, "Component is busy.");
            }

            folderIndex = -1;
            manifestIndex = -1;
            // Names are matched after invariant upper-casing, with or without a leading slash, and
            // the scan stops once both indices are found.
            for (i = 0; (i < t.Count) && ((folderIndex == (-1)) || (manifestIndex == (-1))); i++)
            {
                name = ((ArchiveEntry)t[i]).GetSourceName();
                if (name.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/"))
                {
                    folderIndex = i;
                }
                else if (name.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/"))
                {
                    folderIndex = i;
                }
                else if ((name.ToUpper(CultureInfo.InvariantCulture).Equals(
                            "META-INF/MANIFEST.MF")) ||
                        (name.ToUpper(CultureInfo.InvariantCulture).Equals(
                            "/META-INF/MANIFEST.MF")))
                {
                    manifestIndex = i;
                }
            }

            // A missing manifest is inserted first, carrying manifestContent as its text.
            if (manifestIndex == (-1))
            {
                t.Insert(0, new ArchiveEntry());
                ((ArchiveEntry)t[0]).SetSourceName("META-INF/MANIFEST.MF");
                ((ArchiveEntry)t[0]).SetArchiveName(manifestContent);
                ((ArchiveEntry)t[0]).SetStatus(32);
                ((ArchiveEntry)t[0]).SetWorkingName("");
                manifestIndex = 0;
            }

            if (folderIndex == (-1))
            {
                t.Insert(0, new ArchiveEntry());
                ((ArchiveEntry)t[0]).SetSourceName("META-INF/");
                ((ArchiveEntry)t[0]).SetArchiveName("");
                ((ArchiveEntry)t[0]).SetStatus(16);
                ((ArchiveEntry)t[0]).SetWorkingName("");
                // Inserting the folder at 0 shifts every entry down by one, so the manifest index
                // follows. With neither entry present, the list ends up with the folder at 0 and
                // the manifest at 1.
                manifestIndex++;
            }

            if (!manifestContent.Equals(""))
            {
                ((ArchiveEntry)t[manifestIndex]).SetArchiveName(manifestContent);
            }

            pendingDirectory = true;
            // True only when the manifest entry still has no text, which makes WriteEntryData
            // write the default body.
            pendingManifest = ((ArchiveEntry)t[manifestIndex]).GetArchiveName().Equals("");
            base.EnsureManifestEntries();
        }

        /// <summary>
        /// The first entry named like the manifest supplies manifestContent; if there is none, it
        /// stays empty.
        /// </summary>
        public override void LoadManifestText()
        {
            int i;
            string name;
            base.LoadManifestText();
            manifestContent = "";
            for (i = 0; i < t.Count; i++)
            {
                name = ((ArchiveEntry)t[i]).GetSourceName().ToUpper(CultureInfo.InvariantCulture);
                if ((name.Equals("META-INF/MANIFEST.MF")) ||
                        (name.Equals("/META-INF/MANIFEST.MF")))
                {
                    manifestContent = ((ArchiveEntry)t[i]).GetArchiveName();
                    break;
                }
            }
        }

        /// <summary>
        /// Matches the exact upper-cased names without a leading slash, so an entry named
        /// /META-INF/ takes the base path. The folder record carries jarMarker and the fixed values
        /// shown, and the manifest record gets the body from GetDefaultManifest. Both then call K.
        /// Any other entry, or one whose flag is already cleared, goes to the base.
        /// </summary>
        protected internal override void WriteEntryData(int index, ArchiveOutput output)
        {
            string name = ((ArchiveEntry)t[index]).GetSourceName().ToUpper(CultureInfo.InvariantCulture);
            if (pendingDirectory && name.Equals("META-INF/"))
            {
                bool[] skip = new bool[1];
                A(index, skip);
                pendingDirectory = false;
                ZipFileRecord record = new ZipFileRecord("META-INF/");
                record.SetExtraField(jarMarker);
                record.SetCompressionMethod(8);
                record.SetLastModifiedNow();
                record.SetDiskNumber(16);
                output.baN(record);
                output.bXL();
                ((ArchiveComponentCore)this).K(index);
            }
            else if (pendingManifest && name.Equals("META-INF/MANIFEST.MF"))
            {
                bool[] skip = new bool[1];
                A(index, skip);
                pendingManifest = false;
                ZipFileRecord record = new ZipFileRecord("META-INF/MANIFEST.MF");
                record.SetCompressionMethod(8);
                record.SetLastModifiedNow();
                output.baN(record);
                byte[] data = GetDefaultManifest();
                output.wy(data, 0, data.Length);
                output.bXL();
                ((ArchiveComponentCore)this).K(index);
            }
            else
            {
                base.WriteEntryData(index, output);
            }
        }

        /// <summary>
        /// Uses manifestContent for a manifest entry only when it is non-empty and jhu is not set.
        /// IOExceptions go to q, and every other entry is handled by the base.
        /// </summary>
        protected internal override void ExtractManifestEntry(int index)
        {
            string name = ((ArchiveEntry)t[index]).GetSourceName().ToUpper(CultureInfo.InvariantCulture);
            string archiveName;
            // see if manifest stuff is applicable
            if (((name.Equals("META-INF/MANIFEST.MF")) ||
                    (name.Equals("/META-INF/MANIFEST.MF"))) && !manifestContent.Equals("") &&
                    !jhu)
            {
                try
                {
                    archiveName = ((ArchiveEntry)t[index]).GetArchiveName();
                    this.d(archiveName, manifestContent, base.u.m(index), base.u.o(index).Ta(), index,
                        ((ArchiveEntry)t[index]).GetDataStream());
                }
                catch (IOException e)
                { q(e); }
            }
            else
            {
                base.ExtractManifestEntry(index);
            }
        }

        /// <summary>
        /// Clearing goes through SetManifestContent, so it is refused while u is 2.
        /// </summary>
        public override void ResetManifestState()
        {
            base.ResetManifestState();
            SetManifestContent("");
            s("UTF-8");
        }
    }
}
