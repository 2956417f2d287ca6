/*
 * Decrypts EncryptedData elements in XML, and serves as both the settings source and the progress
 * relay for the helpers that do the work. P runs the steps in order. First it optionally sets up
 * the input text. Next ParseEncryptedElements has hUF locate EncryptedData and EncryptedKey
 * elements and loads each one into an hUV. Then DecryptElements passes both item lists, keyData
 * and keyCertificate to hUW, with this object as its configuration. Progress calls go to the owner
 * only when the owner implements hUm. nfK reads and writes named settings and sends unknown names
 * to the base class.
 */
using System.Web;

namespace rys250J
{
	/// <summary>
	/// Provides XML Decryptor functionality
	/// </summary>
	internal sealed class hUk : hUj, hUm, hUt
	{
		/// <summary>
		/// Set through nvQ and read through nwg; nDn resets it to false.
		/// </summary>
		private bool optionEnabled;
		private bool resetPending;
		/// <summary>
		/// Set by G(eLA) and passed to hUW in DecryptElements. nDn sets it to null, so it has to be
		/// set again after a reset.
		/// </summary>
		private eLA keyCertificate;
		private XWr encryptedDataElements = new XWr();
		private XWr encryptedKeyElements = new XWr();
		private XYZ keyData = new XYZ();
		private hXc keyName = new hXc();
		private hXc encryptedKeyXPath = new hXc();
		private XWr auxElements = new XWr();
		private XWr auxKeyElements = new XWr();
		private hXc auxText = new hXc();
		/// <summary>
		/// nDn gives it "3DES" when edS.Qb() is true and "AES256" otherwise.
		/// </summary>
		private hXc encryptionAlgorithm = new hXc();
		/// <summary>
		/// rsaHashAlgorithm, mgf1HashAlgorithm and oaepParams are the OAEP settings that nfK
		/// exposes. Both hash settings default to "SHA1".
		/// </summary>
		private hXc rsaHashAlgorithm = new hXc();
		private hXc mgf1HashAlgorithm = new hXc();
		private hXc oaepParams = new hXc();
		private eLF auxDataItems = new eLF();
		private eLF auxKeyItems = new eLF();
		private eLF encryptedDataItems = new eLF();
		private eLF encryptedKeyItems = new eLF();
		/// <summary>
		/// Stays null unless the owner implements hUm. In that case every progress override below
		/// does nothing.
		/// </summary>
		private hUm progressListener = null;

		/// <summary>
		/// constructor
		/// </summary>
		public hUk(object owner, object state) : base(owner, state)
		{
			if (owner is hUm)
			{
				this.progressListener = (hUm)owner;
			}
			// Any htc thrown by nDn is swallowed, so construction always completes. The fields
			// already hold their initializer values at this point.
			try
			{
				this.resetPending = false;
				this.nDn();
			}
			catch (htc)
			{
			}
		}

		/// <summary>
		/// Signals that a new stage with specified type and total progress has started
		/// </summary>
		public override void v(int stageType, string stageName)
		{
			if (this.progressListener != null)
			{
				this.progressListener.v(stageType, stageName);
			}
		}

		/// <summary>
		/// Signals about progress in current processing stage
		/// </summary>
		public override void tv(string taskName, int progress, string details)
		{
			if (this.progressListener != null)
			{
				this.progressListener.tv(taskName, progress, details);
			}
		}

		/// <summary>
		/// Allows notification of when a significant amount of time is consumed
		/// </summary>
		public override void nxo(string message)
		{
			if (this.progressListener != null)
			{
				this.progressListener.nxo(message);
			}
		}

		/// <summary>
		/// Signals that some data has been processed by current task
		/// </summary>
		public override void Ew(long processed, int start, int count, bool[] flags)
		{
			if (this.progressListener != null)
			{
				this.progressListener.Ew(processed, start, count, flags);
			}
		}

		public void G(eLA certificate)
		{
			this.keyCertificate = certificate;
		}

		public override string nwH()
		{
			string result = this.encryptionAlgorithm.V();
			return result;
		}

		public override void nvx(string value)
		{
			this.encryptionAlgorithm.c(value);
		}

		public override void nvQ(bool value)
		{
			this.optionEnabled = value;
		}

		public override bool nwg()
		{
			bool result = this.optionEnabled;
			return result;
		}

		public override void nvt(string value)
		{
			this.keyName.c(value);
		}

		public override string nwL()
		{
			string result = this.keyName.V();
			return result;
		}

		public override void nvv(string value)
		{
			this.encryptedKeyXPath.c(value);
		}

		public override string nwI()
		{
			string result = this.encryptedKeyXPath.V();
			return result;
		}

		/// <summary>
		/// V(string) sets the RSA hash, but V() returns the MGF1 hash. nfK pairs V(string) with G()
		/// and i(string) with V().
		/// </summary>
		public void V(string value)
		{
			this.rsaHashAlgorithm.c(value);
		}

		public string G()
		{
			string result = this.rsaHashAlgorithm.V();
			return result;
		}

		public string V()
		{
			string result = this.mgf1HashAlgorithm.V();
			return result;
		}

		public void i(string value)
		{
			this.mgf1HashAlgorithm.c(value);
		}

		public string i()
		{
			string result = this.oaepParams.V();
			return result;
		}

		public void P(string value)
		{
			this.oaepParams.c(value);
		}

		/// <summary>
		/// Starts parsing and decrypting the XML using current configuration
		/// </summary>
		public void P()
		{
			this.M("Starting to decrypt XML.");
			base.V();
			try
			{
				// The text from uX goes to O only when isi is set or isq is true. The finally
				// block always sends O an empty string afterwards.
				if (this.isi != null || this.isq)
				{
					hXc text = new hXc();
					this.uX(text);
					this.O(text.V());
				}
				// The G calls with 0 and 100 bracket the whole parse-and-decrypt run.
				this.G(0, 100, 0, 0);
				this.ParseEncryptedElements();
				this.DecryptElements();
				this.G(0, 100, 100, 0);
			}
			finally
			{
				this.M("Finished decrypting XML.");
				this.uG(this.h());
				this.O("");
			}
		}

		/// <summary>
		/// Resets the component to initial state
		/// </summary>
		public override void nDn()
		{
			// Recreates any collection or buffer that is null, then restores every default. Its
			// trailing i(2) call runs after the fields are reset.
			base.nDn();
			if (this.encryptedKeyElements == null)
			{
				this.encryptedKeyElements = new XWr();
			}
			if (this.encryptedDataElements == null)
			{
				this.encryptedDataElements = new XWr();
			}
			if (this.auxDataItems == null)
			{
				this.auxDataItems = new eLF();
			}
			if (this.auxKeyItems == null)
			{
				this.auxKeyItems = new eLF();
			}
			if (this.encryptedDataItems == null)
			{
				this.encryptedDataItems = new eLF();
			}
			if (this.encryptedKeyItems == null)
			{
				this.encryptedKeyItems = new eLF();
			}
			if (this.keyData == null)
			{
				this.keyData = new XYZ();
			}
			if (this.keyName == null)
			{
				this.keyName = new hXc();
			}
			if (this.auxElements == null)
			{
				this.auxElements = new XWr();
			}
			if (this.auxKeyElements == null)
			{
				this.auxKeyElements = new XWr();
			}
			if (this.encryptedKeyXPath == null)
			{
				this.encryptedKeyXPath = new hXc();
			}
			if (this.auxText == null)
			{
				this.auxText = new hXc();
			}
			if (this.encryptionAlgorithm == null)
			{
				this.encryptionAlgorithm = new hXc();
			}
			if (this.rsaHashAlgorithm == null)
			{
				this.rsaHashAlgorithm = new hXc();
			}
			if (this.mgf1HashAlgorithm == null)
			{
				this.mgf1HashAlgorithm = new hXc();
			}
			if (this.oaepParams == null)
			{
				this.oaepParams = new hXc();
			}
			this.keyCertificate = null;
			this.optionEnabled = false;
			this.encryptionAlgorithm.c(edS.Qb() ? "3DES" : "AES256");
			this.encryptedKeyElements.G();
			this.encryptedDataElements.G();
			this.auxElements.G();
			this.auxKeyElements.G();
			this.rsaHashAlgorithm.c("SHA1");
			this.mgf1HashAlgorithm.c("SHA1");
			this.oaepParams.c();
			this.auxDataItems.Clear();
			this.auxKeyItems.Clear();
			this.encryptedDataItems.Clear();
			this.encryptedKeyItems.Clear();
			this.keyData.s();
			this.keyName.c();
			this.encryptedKeyXPath.c();
			this.auxText.c();
			this.i(2);
		}

		private void ParseEncryptedElements()
		{
			hUF locator = new hUF();
			// The uT/uN pairs advance through the stages: 5/20 and 25/40 here, 45/55 for keys,
			// then 60/95 in DecryptElements.
			this.uT(5);
			this.uN(20);
			locator.q(((hjW)this).W());
			locator.Qr(this);
			locator.T(this.encryptedDataElements, this.encryptedKeyElements);
			// The check comes before the item lists are cleared, so when it throws, the items from
			// the previous run are left in place.
			if (this.encryptedDataElements.l() == 0)
			{
				throw new htc(609, "Required element \"<EncryptedData>\" is missing.");
			}
			this.encryptedDataItems.Clear();
			this.encryptedKeyItems.Clear();
			this.uT(25);
			this.uN(40);
			int index = 0;
			while (index < this.encryptedDataElements.l())
			{
				this.encryptedDataItems.Add(new hUV());
				hUV dataItem = (hUV)this.encryptedDataItems[this.encryptedDataItems.Count - 1];
				// WU receives evenly spaced steps computed with integer division. For example,
				// with 3 elements the values are 0, 5, 10 and 15 (15*i/3). Key elements use a
				// scale of 10.
				int progressStart = 15 * index / this.encryptedDataElements.l();
				int progressEnd = 15 * (index + 1) / this.encryptedDataElements.l();
				this.WU(progressStart, 0);
				// The second argument is false for EncryptedData items and true for EncryptedKey
				// items.
				dataItem.G(this.encryptedDataElements.P(index), false);
				this.WU(progressEnd, 0);
				index++;
			}
			this.uT(45);
			this.uN(55);
			index = 0;
			while (index < this.encryptedKeyElements.l())
			{
				this.encryptedKeyItems.Add(new hUV());
				hUV keyItem = (hUV)this.encryptedKeyItems[this.encryptedKeyItems.Count - 1];
				int progressStart = 10 * index / this.encryptedKeyElements.l();
				int progressEnd = 10 * (index + 1) / this.encryptedKeyElements.l();
				this.WU(progressStart, 0);
				keyItem.G(this.encryptedKeyElements.P(index), true);
				this.WU(progressEnd, 0);
				index++;
			}
		}

		private void DecryptElements()
		{
			hUW decryptor = new hUW();
			this.uT(60);
			this.uN(95);
			this.nxg(true);
			decryptor.q(((hjW)this).W());
			decryptor.Qr(this);
			decryptor.q((hUj)this, this.encryptedDataItems, this.encryptedKeyItems, this.keyData, this.keyCertificate);
		}

		/// <summary>
		/// Every recognized name is read when setting.i() is true and written otherwise; a write
		/// returns "". KeyName and EncryptedKeyXPath are written with setting.e(), the hash and
		/// OAEP settings with setting.d(). Each hash setting answers to two names.
		/// </summary>
		protected internal override string nfK(XYk setting)
		{
			string result;
			if (setting.T("KeyName"))
			{
				if (setting.i())
				{
					result = this.nwL();
				}
				else
				{
					this.nvt(setting.e());
					result = "";
				}
			}
			else if (setting.T("EncryptedKeyXPath"))
			{
				if (setting.i())
				{
					result = this.encryptedKeyXPath.V();
				}
				else
				{
					this.encryptedKeyXPath.c(setting.e());
					result = "";
				}
			}
			else if (setting.T("RSAHashAlgorithm") || setting.T("OAEPRSAHashAlgorithm"))
			{
				if (setting.i())
				{
					result = this.G() ?? "";
				}
				else
				{
					this.V(setting.d());
					result = "";
				}
			}
			else if (setting.T("MGF1HashAlgorithm") || setting.T("OAEPMGF1HashAlgorithm"))
			{
				if (setting.i())
				{
					result = this.V() ?? "";
				}
				else
				{
					this.i(setting.d());
					result = "";
				}
			}
			else if (setting.T("OAEPParams"))
			{
				if (setting.i())
				{
					result = this.i() ?? "";
				}
				else
				{
					this.P(setting.d());
					result = "";
				}
			}
			else if (setting.T("UseFIPSCompliantAPI"))
			{
				if (setting.i())
				{
					result = base.nfK(setting);
				}
				else
				{
					// The base class sees the new value only when it differs from eBg.D. If eBg.D
					// is then true, the algorithm is 3DES and edS.Qb() is false, the algorithm
					// switches to AES256.
					if (eBg.D != setting.W())
					{
						base.nfK(setting);
						if (eBg.D && this.encryptionAlgorithm.z("3DES") && !edS.Qb())
						{
							this.encryptionAlgorithm.c("AES256");
						}
					}
					result = "";
				}
			}
			else
			{
				result = base.nfK(setting);
			}
			return result;
		}
	} // End of Class  hUk
} // End of Namespace
