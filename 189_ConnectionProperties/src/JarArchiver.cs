using System;
using System.Globalization;
using System.IO;

using ConnectionProperties;

namespace ConnectionProperties
{
	/// <summary>
	/// Writes zip archives in JAR layout: Execute makes sure a META-INF/ folder entry and a
	/// META-INF/MANIFEST.MF entry exist before the base class writes anything.
	/// </summary>
	internal sealed class JarArchiver : ZipArchiveWriter
	{
		private byte[] ExtraFieldHeader;
		private bool JARmetaSkip = false;
		private bool JARmetaReplace = false;
        private void InitExtraFieldHeader()
        {
            // These four bytes go into the extra field of the META-INF/ folder entry only; the
            // manifest entry gets no extra data.
            ExtraFieldHeader = new byte[4];
            ExtraFieldHeader[0] = (byte)0xfe; ExtraFieldHeader[1] = (byte)0xca; ExtraFieldHeader[2] = (byte)0x00; ExtraFieldHeader[3] = (byte)0x00;
        }
		private string manifest = "";
		public JarArchiver(object source, object environment) : base(source, environment)
		{
            InitExtraFieldHeader();
			// Set default encoding to UTF-8
			B("UTF-8");
			if (source is JarArchiveSource)
				jeh = (JarArchiveSource) source;
		}

		// Returns the default manifest written for the META-INF/MANIFEST.MF
		// entry as a byte[].
		private byte[] ManifestToBuffer()
		{
			// Write out the manifest data
			string Manifest =
				"Manifest-Version: 1.0\n" +
				"\n";
			// The default manifest is a version line followed by the blank line that ends the main
			// section.
			byte[] buff = StringUtil.kI(Manifest);
			return buff;
		}

		public string ComputeSizes()
		{
			string val = manifest;
			return val;
		}

		public void SetComment(string value)
		{
			if (jeb == 2)
				Q(125, "Component is busy.");
			// Only the busy state 2 is refused, so the manifest text can still be changed after
			// Prepare.
			manifest = base.k(value);
		}

		protected internal override void AddNewEntry()
		{
			base.Entries.Add(new JarEntry());
		}

		public override void Execute()
		{
			if (G())
				Q(125, "Component is busy.");

			// id for the META-INF dir name in the entries list, if found
			int idmeta = -1;

			// id for the Manifest file name in the entries list, if found
			int idmetadir = -1;

			// Search through file list for Manifest.
			for (int i = 0; (i < base.Entries.Count) && ((idmeta == -1) || (idmetadir == -1)); i++)
			{
				string name = ((JarEntry) base.Entries[i]).r();

				if (name.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/"))
					idmeta = i;
				else if (name.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/"))
					idmeta = i;
				else if ((name.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/MANIFEST.MF")) ||
					(name.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/MANIFEST.MF")))
					idmetadir = i;
			}

			// If Manifest not found add it
			if (idmetadir == -1)
			{
				// The manifest is inserted first, so that a folder inserted later at index 0 lands
				// ahead of it.
				base.Entries.Insert(0, new JarEntry());
				((JarEntry) base.Entries[0]).l("META-INF/MANIFEST.MF");
				((JarEntry) base.Entries[0]).j(manifest);
				((JarEntry) base.Entries[0]).B(32);
				((JarEntry) base.Entries[0]).p("");
				idmetadir = 0;
			}

			// If META-INF dir not found, add it
			if (idmeta == -1)
			{
				base.Entries.Insert(0, new JarEntry());
				((JarEntry) base.Entries[0]).l("META-INF/");
				((JarEntry) base.Entries[0]).j("");
				((JarEntry) base.Entries[0]).B(16);
				((JarEntry) base.Entries[0]).p("");
				// Inserting the folder at index 0 moves the manifest up one place, so its index
				// has to follow it.
				idmetadir++;
			}

			// If a manifest value is set, use it for the manifest entry
			if (!manifest.Equals(""))
			{
				((JarEntry) base.Entries[idmetadir]).j(manifest);
			}

			// These JARmeta* values tell SaveEntry to write the META-INF dir
			// and, when the manifest entry has no value, the default manifest.
			JARmetaSkip = true;
			// The default manifest replaces the entry only when that entry has no value of its
			// own.
			JARmetaReplace = ((JarEntry) base.Entries[idmetadir]).t().Equals("");

			base.Execute();
		}

		// Reads the manifest text back from the manifest entry, if present.
		public override void Prepare()
		{
			base.Prepare();

			// Cleared first so that an archive without a manifest leaves no manifest text from an
			// earlier archive.
			manifest = "";

			// Search through file list for Manifest.
			for (int i = 0; (i < base.Entries.Count); i++)
			{
				string name = ((JarEntry) base.Entries[i]).r().ToUpper(CultureInfo.InvariantCulture);

				if ((name.Equals("META-INF/MANIFEST.MF")) ||
					(name.Equals("/META-INF/MANIFEST.MF")))
				{
					manifest = ((JarEntry) base.Entries[i]).t();
					break;
				}
			}
		}

		// Intercepts the META-INF dir and Manifest file entries; all other
		// entries are written by the base class.
		protected internal override void SaveEntry(int index, IChannel csOut)
		{
			string fileName = ((JarEntry) base.Entries[index]).r().ToUpper(CultureInfo.InvariantCulture);
            ZipEntry ze;
            byte[] manifestBuffer;

			// Write the headers for the JAR support.
			// These next two obey the JAR info we are to use.

			if (JARmetaSkip)
			{
				// The names compared here are only the forms without a leading slash, which are
				// the forms Execute inserts.
				if (fileName.Equals("META-INF/"))
				{
					H(index, new bool[1]);

					// Both flags are one-shot, so only the first matching entry of each kind is
					// taken over here.
					JARmetaSkip = false;

					// Write the JAR folder
					ze = new ZipEntry("META-INF/");
					ze.SetExtraData(ExtraFieldHeader);
					ze.SetExtractVersion(8);
					ze.SetLastModifiedToNow();
					ze.SetCompressionMethod(16);
					csOut.YLx(ze);
					csOut.YIn();

					e(index);

					return;
				}
			}

			if (JARmetaReplace)
			{
				if (fileName.Equals("META-INF/MANIFEST.MF"))
				{
					H(index, new bool[1]);

					JARmetaReplace = false;

					ze = new ZipEntry("META-INF/MANIFEST.MF");
					ze.SetExtractVersion(8);
					ze.SetLastModifiedToNow();
					csOut.YLx(ze);

					manifestBuffer = ManifestToBuffer();
					csOut.MA(manifestBuffer, 0, manifestBuffer.Length);
					csOut.YIn();

					e(index);

					return;
				}
			}

			// If we haven't skipped or inserted a new swapped value, we
			// can just do the base stuff
			base.SaveEntry(index, csOut);
		}

		protected internal override void ProcessEntry(int index)
		{
			// If this is the manifest entry and a manifest value is set,
			// the entry is written with that value; otherwise the base
			// class handles the entry.
			string item = ((JarEntry) base.Entries[index]).r().ToUpper(CultureInfo.InvariantCulture);
			string n;

			// This path is taken only when a manifest text is set and the operation is not
			// cancelled.
			if (((item.Equals("META-INF/MANIFEST.MF")) || (item.Equals("/META-INF/MANIFEST.MF")))
				&& (!manifest.Equals("")) && (!jec))
			{
				try
				{
					n = ((JarEntry) base.Entries[index]).t();

					WriteFile(
						n,
						manifest,
						base.Archive.a(index), 
						base.Archive.N(index).GetLastModifiedTicks(),
						index,
						((JarEntry) base.Entries[index]).QW());
				}
				catch (System.IO.IOException localIOException)
				{
					t(localIOException);
				}
			}
			else
				base.ProcessEntry(index);
		}

		public override void Reset()
		{
			base.Reset();

			// Goes through SetComment, so a Reset while busy fails in the same way as a direct
			// call.
			SetComment("");

			B("UTF-8");
		}

	}
}
