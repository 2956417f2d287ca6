/*
 * Holds one certificate together with the store it was loaded from. The constructors that take
 * store arguments call Initialize, which picks a DiE implementation from the store type or the
 * Gfm.u flag, opens it and looks up the certificate by subject. The parameterless constructor
 * instead makes an empty, editable DKG. Most accessors forward to certificate or certStore and
 * return an empty string, null or zero when those are missing. Extensions are read from the
 * certificate once and cached in extensions, and the setters change that cached list only on an
 * editable instance.
 */
using System;

namespace dzo150j
{
	internal sealed class Dpf : GfE, GuB
	{
		string[] GuB.V()
		{
			return new string[]
			{
				"StoreType",
				"Store",
				"StorePassword",
				"Subject"
			};
		}

		bool GuB.a()
		{
			return true;
		}

		/// <summary>
		/// Starts empty and is filled by h() the first time it is asked for while still empty.
		/// </summary>
		private byte[] encoded = GfB.i;

		private byte[] store = Gui.Ks("MY");

		private string keyPassword = "";

		private string storePassword = "";

		private string subject = "";

		/// <summary>
		/// -1 means the value is not yet known; PO() works it out on first use and caches it.
		/// </summary>
		private int keyAlgorithm = -1;

		private int storeType = 0;

		private DKG certificate = null;

		private Gau extensions = null;

		private DiE certStore = null;

		/// <summary>
		/// The chained this() call sets this to true first, and the loading constructor then sets
		/// it back to false, so only a parameterless instance stays editable.
		/// </summary>
		private bool editable = false;

		private bool loaded = false;

		public Dpf()
		{
			this.editable = true;
			this.certificate = new DKG();
		}

		public Dpf(int type, byte[] storeName, string password, string subjectName, byte[] certificateData) : this()
		{
			this.editable = false;
			this.Initialize(type, storeName, password, subjectName, certificateData);
		}

		public Dpf(int type, byte[] storeName, string password, string subjectName) : this(type, storeName, password, subjectName, GfB.i)
		{
		}

		public Dpf(int type, string storeName, string password, string subjectName) : this(type, Gui.Ks(storeName), password, subjectName, GfB.i)
		{
		}

		/// <summary>
		/// The data travels as the store name under type 9 with subject "*"; Initialize then also
		/// copies it into encoded because of the type rule below.
		/// </summary>
		public Dpf(byte[] certificateData) : this(9, certificateData, "", "*", GfB.i)
		{
		}

		/// <summary>
		/// Same idea for text: it is converted by Gui.Ks and passed as the store name under type 8,
		/// which keeps encoded empty.
		/// </summary>
		public Dpf(string certificateText) : this(8, Gui.Ks(certificateText), "", "*", GfB.i)
		{
		}

		private void Initialize(int type, byte[] storeName, string password, string subjectName, byte[] certificateData)
		{
			this.storeType = type;
			this.store = Gui.A(storeName);
			this.storePassword = password;
			this.subject = subjectName;
			this.encoded = Gui.A(certificateData);
			this.keyPassword = password;
			// The order of the checks matters. Types 11 and 12 win over the Gfm.u flag, and when
			// the flag is set every other type goes to DiC. Without the flag, types 4 and 5 and
			// any negative type reach the throw.
			if (type == 11 || type == 12)
			{
				this.certStore = new DlC();
			}
			else if (Gfm.u)
			{
				this.certStore = new DiC();
			}
			else if (type == 0 || type == 1)
			{
				this.certStore = new Dih();
			}
			else if (type >= 6)
			{
				this.certStore = new Diq();
				// Types 7 and above other than 8 take a non-empty store name as the certificate
				// bytes as well. Type 6 and type 8 keep what certificateData gave.
				if (storeName.Length > 0 && type != 6 && type != 8)
				{
					this.encoded = Gui.A(storeName);
				}
			}
			else if (type == 3 || type == 2)
			{
				this.certStore = new DlN();
			}
			else
			{
				throw new Gup(271, "Store type not supported.");
			}
			// The store has to be opened with Cw before id can look up the certificate in it.
			this.certStore.Cw(type, storeName, password);
			this.certificate = this.certStore.id(subjectName, certificateData);
			this.loaded = true;
		}

		public DKG X()
		{
			return this.certificate;
		}

		public DiE j()
		{
			return this.certStore;
		}

		public byte[] t()
		{
			return this.store;
		}

		public string y()
		{
			return this.storePassword;
		}

		public int E()
		{
			return this.storeType;
		}

		public Dpf[] k()
		{
			Dpf[] result;
			if (this.certStore == null)
			{
				result = null;
			}
			else
			{
				try
				{
					// Gives null when there is no store; any failure during the lookup is rethrown
					// as a Gup with code 274.
					result = this.certStore.TO(this.certificate.o());
				}
				catch (Exception ex)
				{
					throw new Gup(274, "Unable to retrieve certificate chain: " + Gup.P(ex));
				}
			}
			return result;
		}

		public byte[] h()
		{
			// Encoded on demand. Type 10 keeps the raw bytes from c(), while other types wrap
			// non-empty bytes through Gui.o with the label "CERTIFICATE". If c() returns nothing,
			// encoded stays empty and the next call tries again.
			if (this.encoded == null || this.encoded.Length == 0)
			{
				byte[] array = this.c();
				if (this.storeType == 10)
				{
					this.encoded = array;
				}
				else if (array.Length > 0)
				{
					this.encoded = Gui.o(array, "CERTIFICATE");
				}
			}
			return this.encoded;
		}

		public byte[] c()
		{
			byte[] result;
			if (this.certificate == null)
			{
				result = GfB.i;
			}
			else
			{
				result = this.certificate.B();
			}
			return result;
		}

		public byte[] G(string oid)
		{
			byte[] result = GfB.i;
			if (this.extensions == null)
			{
				// m() fills the cache from the certificate; with no certificate it stays null and
				// the getter returns the empty array.
				this.m();
			}
			if (this.extensions != null)
			{
				for (int i = 0; i < this.extensions.B(); i++)
				{
					Dpj entry = (Dpj)this.extensions.h(i);
					// The first entry whose identifier matches wins.
					if (oid.Equals(entry.X()))
					{
						result = entry.m();
						break;
					}
				}
			}
			return result;
		}

		public void G(string oid, byte[] value)
		{
			if (!this.editable)
			{
				throw new Gup(202, "This property may not be set when a certificate is loaded.");
			}
			if (this.extensions == null)
			{
				this.m();
			}
			if (this.extensions != null)
			{
				for (int i = 0; i < this.extensions.B(); i++)
				{
					Dpj entry = (Dpj)this.extensions.h(i);
					if (oid.Equals(entry.X()))
					{
						entry.V(value);
						return;
					}
				}
				// Adds a new entry only when no existing one matched; when m() gives no list,
				// nothing is stored.
				this.extensions.Add(new Dpj(oid, Gui.A(value)));
			}
		}

		public Gau m()
		{
			if (this.extensions == null && this.certificate != null)
			{
				this.extensions = this.certificate.Q();
			}
			return this.extensions;
		}

		public void o(string usages)
		{
			if (!this.editable)
			{
				throw new Gup(202, "This property may not be set when a certificate is loaded.");
			}
			Dam usageList = new Dam();
			// For example, "a, b" splits into "a" and "b". Each item is trimmed, wrapped in a DpR
			// and added to the list, and the encoded list replaces any existing value under the
			// fixed identifier.
			string[] array = Gui.F(usages, ",");
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i].Trim();
				DpR usage = new DpR();
				usage.g = text;
				usageList.G(usage);
			}
			this.G("2.5.29.37", usageList.G());
		}

		public string D()
		{
			byte[] array = this.G("2.5.29.35");
			if (array != null && array.Length > 0)
			{
				DpV sequence = new DpV(array);
				sequence.D();
				sequence.y();
				sequence.D();
				sequence.D();
				sequence.D();
				while (!sequence.B())
				{
					DpV attribute = new DpV(sequence.y());
					attribute.D();
					if (attribute.h().Equals("2.5.4.3"))
					{
						return Gui.KF(attribute.y());
					}
				}
			}
			return "";
		}

		public string U()
		{
			string result;
			if (this.certificate == null)
			{
				result = "";
			}
			else
			{
				result = this.certificate.I();
			}
			return result;
		}

		public string Z()
		{
			string result;
			if (this.certificate == null)
			{
				result = "";
			}
			else
			{
				result = this.certificate.N();
			}
			return result;
		}

		public int PR()
		{
			// Formats the current time and parses it back with Dpa, so it compares in the same
			// form as U() and Z(). The result is -1 before the start, 1 after the end and 0 inside
			// the range, ends included.
			DateTime dateTime = Dpa.A(Dpa.t("dd-MMM-yyyy HH:mm:ss"));
			DateTime dateTime2 = Dpa.A(this.U());
			DateTime dateTime3 = Dpa.A(this.Z());
			int result;
			if (dateTime.CompareTo(dateTime2) < 0)
			{
				result = -1;
			}
			else if (dateTime.CompareTo(dateTime3) > 0)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public string PP()
		{
			string result;
			if (this.certificate == null)
			{
				// Without a loaded certificate, the subject given to the constructor is returned
				// unchanged.
				result = this.subject;
			}
			else
			{
				result = this.certificate.j();
			}
			return result;
		}

		public string Pq()
		{
			string result;
			if (this.certificate == null)
			{
				result = "";
			}
			else
			{
				result = this.certificate.r();
			}
			return result;
		}

		public bool Ps()
		{
			// Ps, PX and PL all pass certificate.o(), so they rely on certificate being set
			// whenever certStore is.
			return this.certStore != null && this.certStore.Td(this.certificate.o());
		}

		public string PX()
		{
			string result;
			if (this.certStore == null)
			{
				result = "";
			}
			else
			{
				result = this.certStore.iM(this.certificate.o(), this.keyPassword);
			}
			return result;
		}

		public string Pb()
		{
			string result;
			if (this.certStore == null)
			{
				result = "";
			}
			else
			{
				// Pb and Pa work from subject and encoded rather than from the loaded certificate.
				result = this.certStore.@if(this.subject, this.encoded);
			}
			return result;
		}

		public int PO()
		{
			int result;
			if (this.certStore == null)
			{
				result = 0;
			}
			else
			{
				// Asks the store first. If the store also gives -1, the method maps Pi(): empty
				// gives 0, "RSA_RSA" gives 1, "X957_DSA" gives 2 and anything else gives 255. The
				// result is then cached, but the 0 returned without a store is not.
				if (this.keyAlgorithm == -1)
				{
					this.keyAlgorithm = this.certStore.TK();
					if (this.keyAlgorithm == -1)
					{
						string text = this.Pi();
						if (text == null || text.Length == 0)
						{
							this.keyAlgorithm = 0;
						}
						else if (text.Equals("RSA_RSA"))
						{
							this.keyAlgorithm = 1;
						}
						else if (text.Equals("X957_DSA"))
						{
							this.keyAlgorithm = 2;
						}
						else
						{
							this.keyAlgorithm = 255;
						}
					}
				}
				result = this.keyAlgorithm;
			}
			return result;
		}

		public string Pi()
		{
			string result;
			if (this.certificate == null)
			{
				result = "";
			}
			else
			{
				result = this.certificate.k();
			}
			return result;
		}

		public string Pj()
		{
			string result;
			if (this.certificate == null)
			{
				result = "";
			}
			else
			{
				result = this.certificate.h();
			}
			return result;
		}

		public DRD PL()
		{
			DRD result;
			if (this.certStore == null)
			{
				result = null;
			}
			else
			{
				result = this.certStore.iT(this.certificate.o(), this.keyPassword);
			}
			return result;
		}

		public DRG Pa()
		{
			DRG result;
			if (this.certStore == null)
			{
				result = null;
			}
			else
			{
				result = this.certStore.iJ(this.subject, this.encoded);
			}
			return result;
		}

		public IntPtr Pt()
		{
			IntPtr result;
			if (this.certStore == null)
			{
				result = IntPtr.Zero;
			}
			else
			{
				result = this.certStore.Ti();
			}
			return result;
		}

		public override object Clone()
		{
			// The copy is shallow, so it shares certificate, certStore, the extension list and the
			// byte arrays with the original.
			return base.MemberwiseClone();
		}

		/// <summary>
		/// Eight single-bit masks from the highest bit down, the same count as the labels in x.
		/// </summary>
		protected internal static int[] J = new int[]
		{
			128,
			64,
			32,
			16,
			8,
			4,
			2,
			1
		};

		protected internal static string[] x = new string[]
		{
			"Digital Signatures",
			"Key Authentication",
			"Key Encryption",
			"Data Encryption",
			"Key Agreement",
			"Certificate Signing",
			"Key Signing",
			"Encryption Only"
		};
	}
}
