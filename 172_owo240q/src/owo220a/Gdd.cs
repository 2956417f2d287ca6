/*
 * S3 download job for one stage file. uf adds the stage's region, path, bucket and AWS
 * credentials, plus the file name at index h. VY fetches the object through Gjj and decrypts it
 * when Gjj.D returns a decryptor. It then writes the data under the destination folder and records
 * the result row.
 */
using System;
using System.IO;

namespace owo220a
{
	internal sealed class Gdd : Gdo
	{
		public Gdd(int index, string destination, GTB stage, dG connection)
			: base(index, destination, stage, connection)
		{
		}

		public override string nB()
		{
			return "S3DownloadJob";
		}

		protected internal override void VY(VWX settings)
		{
			GFX decryptor = Gjj.D(settings, false);
			Um data = Gjj.j(settings);
			if (decryptor != null)
			{
				data = decryptor.I(data);
			}
			string folder = IF.s(a);
			if (!IF.q(folder))
			{
				IF.h(folder);
			}
			// Size is taken after decryption, so it is the size that gets written.
			int size = data.s();
			string path = IF.j(folder, settings.HH("_uploadobjectidentifier"));
			// Names such as "../x" that escape the folder are refused before anything is written.
			if (!IsInsideFolder(folder, path))
			{
				throw new Ad("Download", "File name " + settings.HH("_uploadobjectidentifier") + " resolves outside the destination folder.");
			}
			string directory = IF.Uc(path);
			if (!IF.q(directory))
			{
				IF.h(directory);
			}
			RN.J(RB.O, data.I(), path, 2, false, 0, data.s());
			g = new string[GTN.dcl.Length];
			GTN.C("File", settings.HH("_uploadobjectidentifier"), GTN.dcl, g);
			GTN.C("Size", IF.UK(size), GTN.dcl, g);
			GTN.C("Status", "Downloaded", GTN.dcl, g);
			GTN.C("Encryption", decryptor == null ? "None" : "Decrypted", GTN.dcl, g);
			GTN.C("Message", "", GTN.dcl, g);
		}

		private static bool IsInsideFolder(string folder, string path)
		{
			// An empty folder means the current directory. A trailing separator is added so that a
			// base of /out does not match /outside/x. The prefix test ignores case.
			string basePath = Path.GetFullPath(IF.Uq(folder) ? "." : folder);
			string fullPath = Path.GetFullPath(path);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		protected internal override VWX uf()
		{
			VWX settings = base.uf();
			settings.nT("_s3region", this.L.C);
			settings.nT("_s3resourcepath", this.L.u);
			settings.nT("_s3bucket", this.L.B);
			settings.nT("_s3accesskey", this.L.J.C("AWS_ID"));
			settings.nT("_s3secretkey", this.L.J.C("AWS_SECRET_KEY"));
			settings.nT("_s3securitytoken", this.L.J.C("AWS_TOKEN"));
			settings.nT("UseVirtualHosting", "True");
			if (this.L.dch != null)
			{
				settings.nT("_uploadobjectidentifier", this.L.dch[this.h]);
			}
			return settings;
		}
	}
}
