/*
 * Holds the key derivation used by the secured request code and two delete operations. Bxu keeps a
 * base key and, for each request, builds a BxQ over a seed made of two byte arrays, then reads the
 * requested number of bits from it. BxQ hands out bytes block by block and refills from a chain of
 * wH.J calls. BxT and BxC share one flow: Qh stores the entity, runs base.x, then SubmitDelete
 * formats a delete body and passes the request to J. During reply parsing, p sends each node to
 * HandleNode, which writes success and the id back to the entity.
 */
using rms1500S;
using ralriRen;
using System;
using System.Windows.Forms;
using System.Xml.Schema;

namespace ralriRen
{
	internal sealed class Bxu
	{
		private byte[] derivedKey;

		internal Bxu(byte[] derivedKey1)
		{
			this.derivedKey = new byte[derivedKey1.Length];
			BVM.h(derivedKey1, 0, this.derivedKey, 0, derivedKey1.Length);
		}

		/// <summary>
		/// requiredLength is in bits, for example 192 yields 24 bytes and 256 yields 32. Each call
		/// starts a new BxQ at offset 0, so two calls with the same inputs begin from the same
		/// state.
		/// </summary>
		public byte[] c(byte[] data1, byte[] data2, int requiredLength)
		{
			BxQ bxQ = new BxQ(this.derivedKey, data1, data2);
			return bxQ.q(requiredLength, 0);
		}
	}
	internal sealed class BxQ
	{
		private byte[] currentHash;

		private byte[] block;

		private int position;

		private int count;

		private byte[] buffer;

		private byte[] key;

		private byte[] seed;

		/// <summary>
		/// The seed is data1 followed by data2. block starts empty, so the first NextByte refills
		/// at once. buffer has room for 20 bytes of chain value plus the seed, so each wH.J result
		/// must be at most 20 bytes long.
		/// </summary>
		public BxQ(byte[] signKey, byte[] data1, byte[] data2)
		{
			this.key = signKey;
			this.seed = new byte[data1.Length + data2.Length];
			BVM.h(data1, 0, this.seed, 0, data1.Length);
			BVM.h(data2, 0, this.seed, data1.Length, data2.Length);
			this.currentHash = this.seed;
			this.block = new byte[0];
			this.position = 0;
			this.count = 0;
			this.buffer = new byte[20 + this.seed.Length];
		}

		/// <summary>
		/// When block is used up, the chain value is advanced by wH.J over itself. The next block
		/// comes from wH.J over a buffer holding that value followed by the seed, and position
		/// restarts at 0. count tracks every byte handed out, across refills.
		/// </summary>
		private byte NextByte()
		{
			if (this.position >= this.block.Length)
			{
				try
				{
					this.currentHash = wH.J(this.currentHash, this.key);
					BVM.h(this.currentHash, 0, this.buffer, 0, this.currentHash.Length);
					BVM.h(this.seed, 0, this.buffer, this.currentHash.Length, this.seed.Length);
					this.block = wH.J(this.buffer, this.key);
					this.position = 0;
				}
				catch (Exception)
				{
					throw Bni.i("CRM2011ServiceHandlerException", "The keyed hash could not be computed.", new object[0]);
				}
			}
			this.count++;
			return this.block[this.position++];
		}

		/// <summary>
		/// Uses the truncation method for generating the key with the hash chain.
		/// </summary>
		/// <returns> byte[] array representing the desired key.
		/// </returns>
		public byte[] q(int requiredLength, int initialHashCount)
		{
			// initialHashCount skips that many bytes first, as an offset into the stream.
			// requiredLength / 8 truncates, so 192 gives 24 bytes and 100 gives 12. Further calls
			// on the same instance continue the same stream.
			while (this.count < initialHashCount)
			{
				this.NextByte();
			}
			int num = requiredLength / 8;
			byte[] array = new byte[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = this.NextByte();
			}
			return array;
		}
	}

	/// <summary>
	/// Delete operation whose request wrapping depends on base.R.
	/// </summary>
	internal class BxT : BPk, wT
	{
		public BxT()
		{
		}

		/// <summary>
		/// Returns a fixed rsb:info description of the inputs and of the success and id outputs.
		/// </summary>
		public string NV()
		{
			BEA bEA = new BEA();
			bEA.tD("<rsb:info             desc='Deletes a given entity.'>");
			bEA.tD(BPd.ciy);
			bEA.tD("<input name='id'      desc='Id of the item that is being deleted.' required='true' />");
			bEA.tD("<input name='entityset'      desc='Id of the item that is being deleted.' required='true' />");
			bEA.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			bEA.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			bEA.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			bEA.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			bEA.tD("");
			bEA.tD("<output name='success'  desc='Whether or not the entity was deleted.' />");
			bEA.tD("<output name='id'       desc='Id of the deleted entity.' />");
			bEA.tD("</rsb:info>");
			return bEA.ToString();
		}

		/// <summary>
		/// The entity is stored before the request goes out because HandleNode writes results to it
		/// during reply parsing. base.x runs before the delete.
		/// </summary>
		public void Qh(BuM bbow)
		{
			this.entity = bbow;
			base.x(bbow);
			this.SubmitDelete(bbow);
		}

		protected internal void SubmitDelete(BuM ec)
		{
			// If the value under InputNames.xi fails BYn.kj, a CoreException-keyed error is raised
			// before anything is sent.
			string text = ec.bQ(InputNames.xi);
			if (!BYn.kj(text))
			{
				throw Bni.i("CoreException", "The Id attribute is null or empty", new object[0]);
			}
			string m = BPk.k(base.f);
			// {0} gets BPd.y of the value under InputNames.c and {1} the checked value. The
			// fragment ends by closing soap:Body and soap:Envelope, so the text placed before it
			// must open them.
			string p = string.Format(BxT.deleteBody, BPd.y(ec.bQ(InputNames.c)), text);
			// base.R picks one of two wrappings: BPk.x with a Delete header from BPk.U, or BPd.U
			// with the prefix text from this.w.
			if (base.R)
			{
				this.J(BPk.x(base.I, m, BPk.U("Delete", false), p));
				return;
			}
			this.J(BPd.U(base.I, null, m, this.w(ec.bQ(InputNames.Q), "Delete", m, false) + p));
		}

		/// <summary>
		/// HandleNode runs before base.p for each end tag. Exceptions from either are caught and
		/// not rethrown, and a failure in HandleNode also skips base.p for that tag.
		/// </summary>
		public override void p(string name, string nameSpace, string tagName, bool isEmptyEntity)
		{
			try
			{
				this.HandleNode(this.h.ToString(), this.cjg, this.cjf.ToString());
				base.p(name, nameSpace, tagName, isEmptyEntity);
			}
			catch (Exception ex)
			{
				if (BYn.kj(this.cjd))
				{
					this.cjd = BYn.SJ("The XML could not be parsed: {0}", new object[]
					{
						BYn.On(ex)
					});
				}
			}
		}

		protected internal void HandleNode(string nodePath, string nodeValue, string tagname)
		{
			// nodePath is lower-cased before comparing, so InputNames.WQ must be lower case to
			// ever match. A deleteresponse node marks success. A later WQ node reports failure
			// only when no deleteresponse came first, so node order in the reply decides the
			// outcome.
			if (nodePath.ToLower().Equals("/envelope/body/deleteresponse"))
			{
				this.deleted = true;
				// The value under InputNames.xi is written back under the same key so that it
				// appears among the outputs.
				this.entity.mu(InputNames.xi, this.entity.bQ(InputNames.xi));
				this.entity.mu("success", "true");
				this.entity.YG();
				return;
			}
			if (nodePath.ToLower().Equals(InputNames.WQ) && !this.deleted)
			{
				this.entity.mu("success", "false");
				this.entity.YG();
			}
		}

		private BuM entity;

		/// <summary>
		/// Guards the failure branch of HandleNode; nothing resets it.
		/// </summary>
		private bool deleted = false;

		/// <summary>
		/// Delete uses a default namespace, so it needs no prefix declared by the text before it.
		/// </summary>
		private static string deleteBody = "\n  <soap:Body>\n      <Delete xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n        <entityName>{0}</entityName>\n        <id>{1}</id>\n      </Delete>\n   </soap:Body>\n</soap:Envelope>";
	}
	/// <summary>
	/// Same flow as BxT, but the request is always built through BPd.U, with the header from base.q
	/// and the prefix text from this.v.
	/// </summary>
	internal class BxC : BPl, wT
	{
		public BxC()
		{
		}

		public string NV()
		{
			BEA bEA = new BEA();
			bEA.tD("<rsb:info             desc='Deletes a given entity.'>");
			bEA.tD(BPd.ciy);
			bEA.tD("<input name='id'      desc='Id of the item that is being deleted.' required='true' />");
			bEA.tD("<input name='entityset'      desc='Id of the item that is being deleted.' required='true' />");
			bEA.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			bEA.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			bEA.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			bEA.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			bEA.tD("");
			bEA.tD("<output name='success'  desc='Whether or not the entity was deleted.' />");
			bEA.tD("<output name='id'       desc='Id of the deleted entity.' />");
			bEA.tD("</rsb:info>");
			return bEA.ToString();
		}

		public void Qh(BuM bbow)
		{
			this.entity = bbow;
			base.x(bbow);
			this.SubmitDelete(bbow);
		}

		protected internal void SubmitDelete(BuM ec)
		{
			string text = ec.bQ(InputNames.xi);
			// As in BxT, a value failing BYn.kj stops the delete before any request is built.
			if (!BYn.kj(text))
			{
				throw Bni.i("CoreException", "The Id attribute is null or empty", new object[0]);
			}
			string cip = base.q(base.f, "Delete");
			string p = string.Format(BxC.deleteBody, BPd.y(ec.bQ(InputNames.c)), text);
			this.J(BPd.U(base.I, null, cip, this.v(ec.bQ(InputNames.Q)) + p));
		}

		/// <summary>
		/// As in BxT, a failure in HandleNode is caught and also skips base.p for that tag.
		/// </summary>
		public override void p(string name, string nameSpace, string tagName, bool isEmptyEntity)
		{
			try
			{
				this.HandleNode(this.h.ToString(), this.cjg, this.cjf.ToString());
				base.p(name, nameSpace, tagName, isEmptyEntity);
			}
			catch (Exception ex)
			{
				if (BYn.kj(this.cjd))
				{
					this.cjd = BYn.SJ("The XML could not be parsed: {0}", new object[]
					{
						BYn.On(ex)
					});
				}
			}
		}

		protected internal void HandleNode(string nodePath, string nodeValue, string tagname)
		{
			// Same rules as BxT.HandleNode: comparison is in lower case, and a failure is reported
			// only if no deleteresponse came first.
			if (nodePath.ToLower().Equals("/envelope/body/deleteresponse"))
			{
				this.deleted = true;
				this.entity.mu(InputNames.xi, this.entity.bQ(InputNames.xi));
				this.entity.mu("success", "true");
				this.entity.YG();
				return;
			}
			if (nodePath.ToLower().Equals(InputNames.WQ) && !this.deleted)
			{
				this.entity.mu("success", "false");
				this.entity.YG();
			}
		}

		private BuM entity;

		private bool deleted = false;

		/// <summary>
		/// The web prefix is not declared in this fragment, so the text placed before it must
		/// declare it.
		/// </summary>
		private static string deleteBody = "\n   <soap:Body>\n      <web:Delete>\n         <web:entityName>{0}</web:entityName>\n         <web:id>{1}</web:id>\n      </web:Delete>\n   </soap:Body>\n</soap:Envelope>";
	}
}
