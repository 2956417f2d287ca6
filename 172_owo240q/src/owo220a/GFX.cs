using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace owo220a
{
	internal class GFX
	{
		public GFX(string masterKey)
		{
			this.masterKey = IF.sz(masterKey);
			this.keySize = this.masterKey.Length * 8;
			// The iv is random and one AES block long; the file key is random and as long as the master key.
			this.iv = FY.Uc(16);
			this.fileKey = FY.Uc(this.masterKey.Length);
		}

		public GFX(string masterKey, string encryptedKey, string iv)
		{
			this.masterKey = IF.sz(masterKey);
			this.keySize = this.masterKey.Length * 8;
			this.iv = IF.sz(iv);
			this.fileKey = IF.sz(encryptedKey);
			this.derivedKey = this.e();
		}

		/// <summary>
		/// Only the AES_CBC algorithm value passes the check, and any other value throws Ad. A
		/// missing key or IV path leaves that field null before the derived key is computed.
		/// </summary>
		public GFX(string masterKey, VG metadata)
		{
			this.masterKey = IF.sz(masterKey);
			this.keySize = this.masterKey.Length * 8;
			bool flag = metadata.h("/json/EncryptionAgent/EncryptionAlgorithm");
			if (flag)
			{
				metadata.x("/json/EncryptionAgent/EncryptionAlgorithm");
				string algorithm = metadata.j();
				flag = !IF.q(algorithm, "AES_CBC", true);
				if (flag)
				{
					throw new Ad("CoreException", IF.sf("The encrypt method '{0}' hasn't been supported yet.", new string[]
					{
						algorithm
					}));
				}
			}
			flag = metadata.h("/json/WrappedContentKey/EncryptedKey");
			if (flag)
			{
				metadata.x("/json/WrappedContentKey/EncryptedKey");
				this.fileKey = IF.sz(metadata.j());
			}
			flag = metadata.h("/json/ContentEncryptionIV");
			if (flag)
			{
				metadata.x("/json/ContentEncryptionIV");
				this.iv = IF.sz(metadata.j());
			}
			this.derivedKey = this.e();
		}

		public string b()
		{
			return IF.sr(this.iv);
		}

		/// <summary>
		/// v() and e() share the derivedKey cache but make different hmB calls (U versus D).
		/// Whichever runs first fixes the value the other returns, and v() then encodes it through
		/// IF.sr.
		/// </summary>
		public string v()
		{
			if (this.derivedKey == null)
			{
				hmB cipher = new hmB();
				cipher.y("ecb");
				cipher.x("PKCS7");
				cipher.b(this.masterKey);
				cipher.k(this.fileKey);
				this.derivedKey = cipher.U(this.fileKey, true);
			}
			return IF.sr(this.derivedKey);
		}

		public byte[] e()
		{
			if (this.derivedKey == null)
			{
				hmB cipher = new hmB();
				cipher.y("ecb");
				cipher.x("PKCS7");
				cipher.b(this.masterKey);
				cipher.k(this.fileKey);
				this.derivedKey = cipher.D(this.fileKey, true);
			}
			return this.derivedKey;
		}

		public int C()
		{
			return this.keySize;
		}

		public Um p(Um data)
		{
			VCZ output = new VCZ();
			hmB cipher = new hmB();
			cipher.y("cbc");
			cipher.x("PKCS7");
			cipher.b(this.fileKey);
			cipher.e(this.iv);
			cipher.a(data.I(), 0, data.s());
			cipher.r(output);
			cipher.w();
			return new Um(output.U());
		}

		public Um I(Um data)
		{
			VCZ output = new VCZ();
			hmB cipher = new hmB();
			cipher.y("cbc");
			cipher.x("PKCS7");
			cipher.b(this.derivedKey);
			cipher.e(this.iv);
			cipher.a(data.I(), 0, data.s());
			cipher.r(output);
			cipher.t();
			return new Um(output.U());
		}

		/// <summary>
		/// Settings values are added as name/value pairs only when they are non-empty, followed by
		/// keySize as text; for example, a 32-byte master key gives "256".
		/// </summary>
		public static string C(GFX encryption, VWX settings)
		{
			VCL vcl = new VCL();
			if (!IF.Uq(settings.HH("_querystagequeryid")))
			{
				vcl.Add("queryId");
				vcl.Add(settings.HH("_querystagequeryid"));
			}
			if (!IF.Uq(settings.HH("_querystagesmkid")))
			{
				vcl.Add("smkId");
				vcl.Add(settings.HH("_querystagesmkid"));
			}
			vcl.Add("keySize");
			vcl.Add(string.Concat(encryption.C()));
			return GdW.a(vcl);
		}

		/// <summary>
		/// Each nested list is added as the value that follows its name. This gives EncryptionMode,
		/// WrappedContentKey, EncryptionAgent, ContentEncryptionIV and KeyWrappingMetadata at the
		/// top level.
		/// </summary>
		public static string b(GFX encryption)
		{
			VCL vclroot = new VCL();
			vclroot.Add("EncryptionMode");
			vclroot.Add("FullBlob");
			VCL vcl = new VCL();
			vcl.Add("KeyId");
			vcl.Add("symmKey1");
			vcl.Add("EncryptedKey");
			vcl.Add(encryption.v());
			vcl.Add("Algorithm");
			vcl.Add("AES_CBC_256");
			vclroot.Add("WrappedContentKey");
			vclroot.Add(vcl);
			VCL vcl2 = new VCL();
			vcl2.Add("Protocol");
			vcl2.Add("1.0");
			vcl2.Add("EncryptionAlgorithm");
			vcl2.Add("AES_CBC_256");
			vclroot.Add("EncryptionAgent");
			vclroot.Add(vcl2);
			vclroot.Add("ContentEncryptionIV");
			vclroot.Add(encryption.b());
			VCL vcl3 = new VCL();
			vcl3.Add("EncryptionLibrary");
			vcl3.Add("Java 5.3.0");
			vclroot.Add("KeyWrappingMetadata");
			vclroot.Add(vcl3);
			return GdW.a(vclroot);
		}

		private byte[] masterKey;

		private byte[] iv;

		private byte[] derivedKey;

		private byte[] fileKey;

		private int keySize;
	}
}
