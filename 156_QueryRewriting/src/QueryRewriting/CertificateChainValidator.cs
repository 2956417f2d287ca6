/*
 * Validates an X.509 certificate chain against configurable trust lists and then checks revocation
 * through CRL and OCSP. The setters store configuration and clear any cached root, intermediate or
 * system list that depends on it. The getters rebuild those lists lazily on next use, each time
 * dropping certificates matched by the customStorePath exclusion list. ValidateCertificate builds
 * a chain with BuildChain and hands it to ValidateChain. ValidateChain collects bit flags in
 * chainErrors[0], and per element in eltErrors, for validity period, CA usage, required usages and
 * an untrusted root. It then clears flags that validationFlags masks, runs CheckRevocation, which
 * downloads through FetchItem, and maps the remaining flags to a result code and message.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Net.Sockets;

using CRLDateTime = System.DateTime;

namespace QueryRewriting
{
	internal sealed class CertificateChainValidator
    {
        /// <summary>
        /// Builds the root list only while the cache is null and StringHelper2.Ha(rootsPath) is
        /// false. The list is the PEM certificates at rootsPath plus those from
        /// KeyFormatter.GetIntermediateCertificates(useSystemRoots), minus excluded entries.
        /// Otherwise the cached list is returned, or null when nothing was ever loaded.
        /// </summary>
        private List<Certificate> GetRootCertificates()
		{
			if ((this.rootCertificates == null) && (!StringHelper2.Ha(this.rootsPath)))
			{
				this.rootCertificates = KeyFormatter.ParsePemCertificates(this.rootsPath);
				this.rootCertificates.AddRange(KeyFormatter.GetIntermediateCertificates(this.useSystemRoots));
				this.RemoveExcluded(this.rootCertificates, this.customStorePath);
			}
			return this.rootCertificates;
		}

		public void SetRootsPath(string s)
		{
			this.rootsPath = s;
			// Dropping the cache makes GetRootCertificates reload from the new path on its next
			// call.
			this.rootCertificates = null;
		}

		private List<Certificate> GetIntermediateCertificates()
		{
            // Same lazy pattern as the root list, but only the PEM file is read; null is returned
            // while no path is set.
            if ((this.intermediateCertificates == null) && (!StringHelper2.Ha(this.intermediatesPath)))
			{
				this.intermediateCertificates = KeyFormatter.ParsePemCertificates(this.intermediatesPath);
				this.RemoveExcluded(this.intermediateCertificates, this.customStorePath);
			}
            return this.intermediateCertificates;
		}

		public void SetIntermediatesPath(string s)
		{
			this.intermediatesPath = s;
            this.intermediateCertificates = null;
		}

		/// <summary>
		/// The exclusion list filters all three caches, so all three are dropped and rebuilt with
		/// the new list on next use.
		/// </summary>
		public void SetCustomStorePath(string s)
		{
			this.customStorePath = s;
            this.intermediateCertificates = null;
			this.rootCertificates = null;
			this.systemCertificates = null;
		}

		public List<Certificate> LoadTrustedStore()
		{
			// Unlike the root and intermediate loaders, this loads without any path precondition
			// and stays cached until systemStorePath, useSystemRoots or customStorePath changes.
			if (this.systemCertificates == null)
			{
				this.systemCertificates = KeyFormatter.GetSystemCertificates(this.systemStorePath, this.useSystemRoots);
				this.RemoveExcluded(this.systemCertificates, this.customStorePath);
			}
			return this.systemCertificates;
		}

		public void SetSystemStorePath(string s)
		{
			this.systemStorePath = s;
			this.systemCertificates = null;
		}

		public void SetUseSystemRoots(bool f)
		{
			this.useSystemRoots = f;
			this.systemCertificates = null;
		}

        /// <summary>
        /// Bit 0x1 later clears validity-period errors, and bit 0x10 clears untrusted-root errors
        /// when the last chain element's kH() is true; see ValidateChain.
        /// </summary>
        public void SetValidationFlags(int i)
        {
            this.validationFlags = i;
        }

        public void SetHostname(string s)
        {
            // The value goes into validationTime. ValidateChain passes it to every certificate's H
            // check, and the revocation checks compare revocation dates against it. When it is
            // empty, revocations count regardless of date and ValidateChain may use the platform
            // trust fallback.
            this.validationTime = s;
        }

        public void SetRevocationMode(int i)
        {
            // 0 disables revocation checks; values 1 to 7 and bits 0x100, 0x200, 0x400 and 0x800
            // choose the CRL/OCSP combination in CheckRevocation.
            this.revocationMode = i;
        }

        public void SetStrictMode(bool f)
        {
            // Only read in ValidateChain's platform fallback, on the branch where
            // CryptoSettings.N() is true.
            this.strictMode = f;
        }

		/// <summary>
		/// Returns TlsUtilities.NullVersion when the chain passes, otherwise the code from
		/// ValidateChain. Any exception while building or validating is reported in err[0] with
		/// code 275. errText needs at least one slot because ValidateChain writes errText[0].
		/// eltErrors is null, so the first revocation failure stops the revocation walk.
		/// </summary>
		public uint ValidateCertificate(Certificate cert, string[] err, string[] errText)
		{
			uint result = TlsUtilities.NullVersion;
			try
			{
				// Single-element array used as an out parameter for the accumulated flag bits.
				int[] chainErrors = new int[1];
                List<Certificate> chain = this.BuildChain(cert);

				result = ValidateChain(chain, chainErrors, errText, null);
			}
			catch (Exception e)
			{
				err[0] = "Error verifying certificate chain: " + PgpException.D(e);
				result = 275u;
			}
			return result;
		}

		/// <summary>
		/// Copies each certificate from cert.Z() into a new Certificate built from its LW() bytes
		/// and removes excluded ones. It then appends issuers from the root list, then the
		/// intermediate list. Only the intermediate append sets builtTheChain, so the system store
		/// is searched whenever that step did not report success, including when no intermediates
		/// path is set.
		/// </summary>
		public List<Certificate> BuildChain(Certificate cert)
		{
			List<Certificate> result = new List<Certificate>();
			Certificate[] certChain = cert.Z();

			for (int i = 0; i < certChain.Length; i++)
			{
				result.Add(new Certificate(certChain[i].LW()));
			}
			this.RemoveExcluded(result, this.customStorePath);
			bool builtTheChain = false;
			if (!StringHelper2.Ha(this.rootsPath))
			{
				KeyFormatter.AppendIssuers(result, this.GetRootCertificates());
			}
			if (!StringHelper2.Ha(this.intermediatesPath))
			{
				builtTheChain = KeyFormatter.AppendIssuers(result, this.GetIntermediateCertificates());
			}
            if (this.useSystemStore && !builtTheChain)
            {
                KeyFormatter.AppendIssuers(result, this.LoadTrustedStore());
            }
			return result;
		}

		/// <summary>
		/// The chain must hold at least one certificate, because its last element is always read
		/// for the trust check. Flags in chainErrors[0]: 0x1 validity period, 1024 and 0x10 usage,
		/// 0x20 untrusted root, 0x100000 revocation. Element flags in eltErrors: 0x2 validity, 0x8
		/// usage, 0x4 untrusted, plus the revocation flags.
		/// </summary>
		public uint ValidateChain(List<Certificate> chain, int[] chainErrors, string[] errText, int[] eltErrors)
		{
			uint result = TlsUtilities.NullVersion;
            // Unless keepFullChain is set, the chain is cut just after its first trusted element.
            // For example, [leaf, intermediate, root] with the intermediate trusted becomes [leaf,
            // intermediate].
            if (!this.keepFullChain)
            {
                List<Certificate> roots = new List<Certificate>();
                for (int i = 0; i < chain.Count; i++)
                {
                    roots.Add(chain[i]);
                    if (this.IsTrusted(chain[i]))
                    {
                        break;
                    }
                }
                chain = roots;
            }
			for (int i = 0; i < chain.Count; i++)
			{
				if (chain[i].H(this.validationTime) != 0)
				{
					chainErrors[0] |= 0x1;
					if (eltErrors != null)
					{
						eltErrors[i] |= 0x2;
					}
				}
			}

            if (this.checkCaUsage)
            {

                // Starts at index 1 because only issuers need CA rights. A false LE().D sets 1024,
                // and a kj() without "Certificate Signing" sets 0x10.
                for (int i = 1; i < chain.Count; i++)
                {
                    Certificate certificate = chain[i];

                    if (!certificate.LE().D)
                    {
                        chainErrors[0] |= 1024;
                        if (eltErrors != null)
                        {
                            eltErrors[i] |= 0x8;
                        }
                    }
                    if (!certificate.kj().Contains("Certificate Signing"))
                    {
                        chainErrors[0] |= 0x10;
                        if (eltErrors != null)
                        {
                            eltErrors[i] |= 0x8;
                        }
                    }
                }
            }

            if (!StringHelper2.Ha(this.requiredUsages))
            {
                // Every comma-separated entry of requiredUsages must appear among the
                // comma-separated values of the leaf's jk(); each missing entry sets 0x10.
                string[] idArray = StringHelper2.GD(this.requiredUsages, ",");
                string[] certSubjectArray = StringHelper2.GD(chain[0].jk(), ",");
                for (int i = 0; i < idArray.Length; i++)
                {
                    if (!StringHelper2.Gc(certSubjectArray, idArray[i]))
                    {
                        chainErrors[0] |= 0x10;
                        if (eltErrors != null)
                        {
                            eltErrors[i] |= 0x8;
                        }
                    }
                }
            }
            // Trust is judged only on the final element of the possibly trimmed chain.
            bool rootCertTrusted = this.IsTrusted(chain[chain.Count - 1]);
            if (!rootCertTrusted)
            {
                chainErrors[0] |= 0x20;
                if (eltErrors != null)
                {
                    eltErrors[chain.Count - 1] |= 0x4;
                }
            }

            // The platform fallback runs only when the system store is enabled, the root is
            // untrusted and validationTime is empty. On either branch it replaces flag 0x20 with
            // the platform's own result.
            if (this.useSystemStore && !rootCertTrusted && StringHelper2.Ha(this.validationTime))
            {
                if (CryptoSettings.N())
                {
                    if (this.strictMode)
                    {
                        int err1 = 0;
                        int err2 = 0;
                        KeyFormatter.ReadNativeKeyInfo(chain[chain.Count - 1].kM(), ref err1, ref err2);
                        chainErrors[0] = (chainErrors[0] & ~0x20) | err1;
                    }
                }
                else if (!CryptoSettings.N())
                {
                    if (KeyFormatter.IsTrustFrameworkAvailable())
                    {
                        byte[][] certList = new byte[chain.Count][];
                        for (int i = 0; i < chain.Count; i++)
                        {
                            certList[i] = chain[i].LW();
                        }
                        int validPathBeginCert = KeyFormatter.EvaluateClientTrust(certList);
                        // A trust result of 1 or 4 counts as success and only clears 0x20. Any
                        // other value is ORed into the flags, so for example 0x20 turns into that
                        // value's bits.
                        chainErrors[0] = (chainErrors[0] & ~0x20) | ((validPathBeginCert == 1 || validPathBeginCert == 4) ? 0 : validPathBeginCert);
                    }
                }
            }
            
			// Masks are applied after trust evaluation, so they also override flags produced by
			// the platform fallback.
			if ((this.validationFlags & 1) != 0)
			{
				chainErrors[0] &= ~0x1;
				if (eltErrors != null)
				{
					for (int i = 0; i < eltErrors.Length; i++)
					{
						eltErrors[i] &= ~0x2;
					}
				}
			}
			if (((this.validationFlags & 0x10) != 0) && chain[chain.Count - 1].kH())
			{
				chainErrors[0] &= ~0x20;
				if (eltErrors != null)
				{
					for (int i = 0; i < eltErrors.Length; i++)
					{
						eltErrors[i] &= ~0x4;
					}
				}
			}

			// Revocation runs after masking, so its flag 0x100000 cannot be masked. The
			// exception's code and text become the result and errText[0].
			try
			{
				this.CheckRevocation(chain, eltErrors);
			}
			catch (PgpException e2)
			{
				chainErrors[0] |= 0x100000;
				result = (uint)e2.D();
				errText[0] = e2.I();
			}

			// The first matching branch decides the outcome: validity errors win over revocation,
			// and any other remaining flag yields ErrorCodeBaseAlt. With no flags the result is
			// NullVersion with "OK".
			if ((chainErrors[0] & 0x1) != 0)
			{
				result = TlsUtilities.ErrorCodeBase;
				errText[0] = "A required certificate is not within its validity period.";
			}
			else if ((chainErrors[0] & 0x100000) != 0)
			{
				// result and errText were already set by the revocation check
			}
			else if (chainErrors[0] != 0)
			{
				result = TlsUtilities.ErrorCodeBaseAlt;
				errText[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
			}
            else if ((chainErrors[0] & 1024) != 0)
            {
                result = TlsUtilities.ErrorCodeBaseAlt;
                errText[0] = "The certificate or one of the certificates in the certificate chain has a policy constraints extension, and one of the issued certificates has a disallowed policy mapping extension or does not have a required issuance policies extension.";
            }
            else if ((chainErrors[0] & 16) != 0)
			{
				result = TlsUtilities.ErrorCodeBaseAlt;
				errText[0] = "The certificate or certificate chain is not valid for its proposed usage.";
			}
			else
			{
				result = TlsUtilities.NullVersion;
				errText[0] = "OK";
			}

			return result;
		}

		/// <summary>
		/// Does nothing when StringHelper2.Ha(ta) is true or the list is null. Otherwise it removes
		/// each certificate whose kL() matches any comma-split entry of ta under StringHelper2.GM.
		/// It walks backwards so that RemoveAt does not shift entries still to be visited.
		/// </summary>
		private void RemoveExcluded(List<Certificate> chain, string ta)
		{
			if (StringHelper2.Ha(ta))
			{
				return;
			}
			if (chain != null)
			{
				string[] taList = StringHelper2.I(ta, ",", true, false);
				for (int i = chain.Count - 1; i >= 0; i--)
				{
					for (int j = 0; j < taList.Length; j++)
					{
						if (StringHelper2.GM(taList[j], chain[i].kL()))
						{
							chain.RemoveAt(i);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// A certificate is trusted when KeyFormatter.IsSameCertificate matches it against the
		/// intermediate list or, with useSystemStore, against the system store. The root list is
		/// not consulted here.
		/// </summary>
		private bool IsTrusted(Certificate cert)
		{
			List<Certificate> trustedRoots = this.GetIntermediateCertificates();
			if (trustedRoots != null)
			{
				for (int i = 0; i < trustedRoots.Count; i++)
				{
					if (KeyFormatter.IsSameCertificate(cert, trustedRoots[i]))
					{
						return true;
					}
				}
			}
			if (this.useSystemStore)
			{
				trustedRoots = this.LoadTrustedStore();
				if (trustedRoots != null)
				{
					for (int i = 0; i < trustedRoots.Count; i++)
					{
						if (KeyFormatter.IsSameCertificate(cert, trustedRoots[i]))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks only the leaf, certChain[0], using certChain[1] as issuer when present. It
		/// returns false when LZ() is true, or when there is no OCSP URL and safe is false; with
		/// safe true a missing URL throws 280. Every query failure is rethrown as 280, so a
		/// revocation code 900 reaches the caller as 280.
		/// </summary>
		public bool CheckOcsp(List<Certificate> certChain, bool safe, string ts)
		{
			bool checked1 = true;

			Certificate cert = certChain[0];
			if (cert.LZ())
			{
				checked1 = false;
			}
			else
			{
				string url = cert.jL();
				if (url.Length == 0)
				{
					if (safe)
					{
						throw new PgpException(280, "OCSP check failed: OCSP is not supported by the certificate.");
					}
					checked1 = false;
				}
				else
				{
					Certificate issuerCert = certChain.Count > 1 ? certChain[1] : null;
					try
					{
						this.QueryOcsp(cert, issuerCert, ts);
					}
					catch (PgpException e)
					{
						throw new PgpException(280, e.I());
					}
					checked1 = true;
				}
			}
			return checked1;
		}

		/// <summary>
		/// Returns silently when LZ() is true. If no issuer is given but jj() supplies a URL, it
		/// downloads that data and picks the certificate whose normalized jC() equals this
		/// certificate's normalized js(). It then sends one OCSP request and expects exactly one
		/// response item.
		/// </summary>
		public void QueryOcsp(Certificate cert, Certificate issuerCert, string ts)
		{
			if (cert.LZ())
			{
				return;
			}
			
            string url = cert.jL();
            if (url.Length == 0)
            {
                throw new PgpException(280, "OCSP check failed: OCSP is not supported by the certificate.");
            }

            string serial = KeyFormatter.NormalizeDistinguishedName(cert.js());
			string issuerCertUrl = cert.jj();
			
			if ((issuerCert == null) && (issuerCertUrl.Length > 0))
			{
				// A null or empty download means failure, because Download returns an empty array
				// for any HTTP error.
				byte[] issuerCertBytes = this.FetchItem(cert, issuerCert, "OCSP_ISSUER", issuerCertUrl, null, null);
				if ((issuerCertBytes == null) || (issuerCertBytes.Length == 0))
				{
					throw new PgpException(280, "Failed to get the issuer from the URL: " + issuerCertUrl);
				}
				CertificateKeyStore bc = new CertificateKeyStore();
				try
				{
					KeyFormatter.ParseInputInto(bc, issuerCertBytes, "");
				}
				catch
				{
					throw new PgpException(280, "Failed to decode the issuer certificate");
				}
				ObjectList2 crlList = bc.GetCertificates();
				for (int i = 0; i < crlList.Count; i++)
				{
					CertificateEntry crl = (CertificateEntry)crlList[i];
					Certificate cc = new Certificate(crl.GetEncoded());
					string ser = KeyFormatter.NormalizeDistinguishedName(cc.jC());
					if (serial.Equals(ser))
					{
						issuerCert = cc;
						break;
					}
				}
			}

			if (issuerCert == null)
			{
				throw new PgpException(280, "Failed to find the issuer of the certificate: " + cert.jC());
			}


			OcspExchange bqq = new OcspExchange();
			bqq.SetIssuerCertificate(issuerCert.LW());
			bqq.AddSerialNumber(cert.LW());
			if (!StringHelper2.Ha(this.ocspHashAlgorithm))
			{
				bqq.SetHashAlgorithm(this.ocspHashAlgorithm);
			}
			byte[] requestData = bqq.BuildRequest();

			// Headers are alternating name/value entries, consumed in pairs by Download.
			List<string> headers = new List<string>();
			headers.Add("Content-Type");
			headers.Add("application/ocsp-request");
			byte[] responseBytes = this.FetchItem(cert, issuerCert, "OCSP", url, headers, requestData);
			if ((responseBytes == null) || (responseBytes.Length == 0))
			{
				throw new PgpException(280, "Failed to get a valid response from the OCSP endpoint: " + url);
			}
			bqq.ParseResponse(responseBytes);

			List<SingleResponse> ocspList = bqq.GetResponseItems();
			if (ocspList.Count != 1)
			{
				throw new PgpException(280, "OCSP response doesn't match request");
			}
			SingleResponse ocsp = ocspList[0];
			
			// Status 0 passes, 1 means revoked and 2 means unknown; any other status returns
			// without error.
			if (ocsp.CertStatus != 0)
			{
                if (ocsp.CertStatus == 1)
                {
                    // With a ts value, a revocation counts only if it happened at or before ts.
                    // For ts at 12:00, a revocation at 11:00 throws 900 and one at 13:00 passes.
                    // Without ts every revocation throws.
                    if (!StringHelper2.Ha(ts))
                    {
                        CRLDateTime start = DateTimeValue.ParseDateTime(ts);
                        CRLDateTime revocationTime = DateTimeValue.ParseWithAbbreviations(ocsp.Revocation.u, new string[] { "yyyyMMddHHmmss" }, true);
                        if (revocationTime.CompareTo(start) <= 0)
                        {
                            throw new PgpException(900, "The certificate was revoked. The revocation date is: " + ocsp.Revocation.u + ". Reason: " + ocsp.Revocation.w);
                        }
                    }
                    else
                    {
                        throw new PgpException(900, "The certificate was revoked. The revocation date is: " + ocsp.Revocation.u + ". Reason: " + ocsp.Revocation.w);
                    }
                }
                else if (ocsp.CertStatus == 2)
                {
                    throw new PgpException(280, "Unknown certificate");
                }
			}
		}

		/// <summary>
		/// Skips the last element when the chain has more than one entry and its kH() is true. A
		/// certificate without CRL URLs throws when safe is true, otherwise it stops the walk for
		/// the rest of the chain. Each query uses checkType 1, and failures are rethrown as 280.
		/// </summary>
		public void CheckCrl(List<Certificate> certChain, bool safe, string ts)
		{
			int ln = certChain.Count;
			if ((ln > 1) && (certChain[ln - 1].kH()))
			{
				ln--;
			}
			for (int i = 0; i < ln; i++)
			{
				Certificate cert = certChain[i];
				Certificate issuerCert = (i + 1) < certChain.Count ? certChain[i + 1] : null;
				List<string> urls = cert.jA();
				if (urls.Count == 0)
				{
					if (safe)
					{
						throw new PgpException(280, "CRL check failed: CRL is not supported by the certificate.");
					}
					break;
				}
				try
				{
					this.QueryCrl(cert, issuerCert, ts, 1);
				}
				catch (PgpException e)
				{
					throw new PgpException(280, e.I());
				}
			}
		}

		/// <summary>
		/// Tries each CRL URL in order. checkType 1 stops after the first success. checkType 2
		/// tries every URL and ignores failures other than codes 900 and 301. checkType 3 rethrows
		/// any failure at once. If no URL succeeded, it throws 280 listing every URL tried; for
		/// example, with two URLs where the first fails with 280 and the second succeeds under
		/// checkType 2, nothing is thrown.
		/// </summary>
		private void QueryCrl(Certificate cert, Certificate issuerCert, string ts, int checkType)
		{
			List<string> urls = cert.jA();
			byte[] responseBytes = null;
			string urlList = "";
			int succeedCrls = 0;

			for (int j = 0; j < urls.Count; j++)
			{
				try
				{
					string url = (string)urls[j];
					urlList += (j > 0 ? ", " : "") + url;
					responseBytes = this.FetchItem(cert, issuerCert, "CRL", url, null, null);
					if ((responseBytes == null) || (responseBytes.Length == 0))
					{
						throw new PgpException(280, "Failed to get a valid response from the CRL endpoint: " + url);
					}
					SignedDataParser ret = new SignedDataParser();
					ret.Parse(responseBytes);
					// The CRL signature is verified only when an issuer is known; an exception
					// during verification counts as an invalid signature.
					if (issuerCert != null)
					{
						bool isValid = false;
						try
						{
							isValid = KeyFormatter.VerifySignatureData(issuerCert, ret.Signature, ret.Content, ret.Parameters);
						}
						catch (Exception)
						{
						}
						if (!isValid)
						{
							throw new PgpException(280, "Invalid signature over the CRL.");
						}
					}

					// Revocation is found by comparing each CertificateData entry with the bytes
					// derived from cert.jR(). The date comes from CertificateOids at the same
					// index, in yyyyMMddHHmmss format.
					byte[] serial = StringHelper2.Us(cert.jR());
					for (int i = 0; i < ret.CertificateData.Count; i++)
					{
						if (KeyFormatter.AreKeyDataEqual((byte[])ret.CertificateData[i], serial))
						{
							if (!StringHelper2.Ha(ts))
							{
								CRLDateTime start = DateTimeValue.ParseDateTime(ts);
								CRLDateTime revocationTime = DateTimeValue.ParseWithAbbreviations((String)ret.CertificateOids[i], new string[] { "yyyyMMddHHmmss" }, true);
								if (revocationTime.CompareTo(start) <= 0)
								{
									throw new PgpException(900, "The certificate was revoked. The revocation date is: " + (String)ret.CertificateOids[i]);
                                }
								// A match revoked after ts ends the scan of this CRL, and the URL
								// counts as a success.
								break;
                            }
                            else
                            {
								throw new PgpException(900, "The certificate was revoked. The revocation date is: " + ret.CertificateOids[i]);
							}
						}
					}
					
					succeedCrls++;

					if (checkType == 1)
					{
						break;
					}
				}
				catch (PgpException e1)
				{
					if (checkType == 3)
					{
						throw e1;
					}
					if (e1.D() == 900)
					{
						throw e1;
					}
					if (e1.D() == 301)
					{
						throw e1;
					}
				}
				catch (Exception ee)
				{
					if (checkType == 3)
					{
						throw new PgpException(280, PgpException.D(ee));
					}
					continue;
				}
			}
			if (succeedCrls == 0)
			{
				throw new PgpException(280, "Failed to get a valid response from the CRL endpoint: " + urlList);
			}
		}

		/// <summary>
		/// Returns at once for mode 0 or an empty chain. The last element is skipped when it is
		/// trusted, or when its kH() is true and the chain has more than one entry. Revocation code
		/// 900 is rewrapped as 280 with the same text. With eltErrors null the first failure is
		/// thrown immediately. Otherwise each failing element gets 0x1 when revoked or 0x10 for
		/// other errors, the walk continues, and the first error is thrown at the end.
		/// </summary>
		private void CheckRevocation(List<Certificate> chain, int[] eltErrors)
		{
			if ((this.revocationMode == 0) || (chain.Count == 0))
			{
				return;
			}

			int icount = chain.Count;
			Certificate rootCert = chain[icount - 1];
			if (((icount > 1) && (rootCert.kH())) || this.IsTrusted(rootCert))
			{
				icount--;
			}
			PgpException lastError = null;
			for (int i = 0; i < icount; i++)
			{
				try
				{
					Certificate cert = chain[i];
					Certificate issuerCert = (i + 1) < chain.Count ? chain[i + 1] : null;
					bool ocspSupport = !StringHelper2.Ha(cert.jL());
					bool crlSupport = cert.jA().Count > 0;
					// Modes 1 and 2 check only CRL or only OCSP, silently skipping certificates
					// without it. Mode 3 runs both strictly, and modes 4 and 5 run one of them
					// when available.
					if (this.revocationMode == 1)
					{
						if (!crlSupport)
						{
							continue;
						}
						this.QueryCrl(cert, issuerCert, this.validationTime, 3);
					}
					else if (this.revocationMode == 2)
					{
						if (!ocspSupport)
						{
							continue;
						}
						this.QueryOcsp(cert, issuerCert, this.validationTime);
					}
					else if (this.revocationMode == 3)
					{
						if (crlSupport)
						{
							this.QueryCrl(cert, issuerCert, this.validationTime, 3);
						}
						if (ocspSupport)
						{
							this.QueryOcsp(cert, issuerCert, this.validationTime);
						}
					}
					else if (this.revocationMode == 4)
					{
						if (crlSupport)
						{
							this.QueryCrl(cert, issuerCert, this.validationTime, 2);
						}
					}
					else if (this.revocationMode == 5)
					{
						if (ocspSupport)
						{
							this.QueryOcsp(cert, issuerCert, this.validationTime);
						}
					}
					else if (this.revocationMode == 6)
					{
						if (!crlSupport && !ocspSupport)
						{
							continue;
						}
						if (crlSupport)
						{
							try
							{
								this.QueryCrl(cert, issuerCert, this.validationTime, 2);
								continue;
							}
							catch (PgpException e)
							{
								if (e.D() == 900)
								{
									throw e;
								}
								if (e.D() == 301)
								{
									throw e;
								}
							}
						}
						if (ocspSupport)
						{
							try
							{
								this.QueryOcsp(cert, issuerCert, this.validationTime);
								continue;
							}
							catch (PgpException e)
							{
								if (e.D() == 900)
								{
									throw e;
								}
								if (e.D() == 301)
								{
									throw e;
								}
							}
						}
						throw new PgpException(280, "CRL/OCSP check failed for the certificate [" + cert.jC() + "]");
					}
					else if (this.revocationMode == 7)
					{
						if (!crlSupport && !ocspSupport)
						{
							continue;
						}
						if (ocspSupport)
						{
							try
							{
								this.QueryOcsp(cert, issuerCert, this.validationTime);
								continue;
							}
							catch (PgpException e)
							{
								if (e.D() == 900)
								{
									throw e;
								}
								if (e.D() == 301)
								{
									throw e;
								}
							}
						}
						if (crlSupport)
						{
							try
							{
								this.QueryCrl(cert, issuerCert, this.validationTime, 2);
								continue;
							}
							catch (PgpException e)
							{
								if (e.D() == 900)
								{
									throw e;
								}
								if (e.D() == 301)
								{
									throw e;
								}
							}
						}
						throw new PgpException(280, "CRL/OCSP check failed for the certificate [" + cert.jC() + "]");
					}
					else if ((this.revocationMode & 0x100) != 0 || (this.revocationMode & 0x200) != 0)
					{
						if (crlSupport)
						{
							this.QueryCrl(cert, issuerCert, this.validationTime, 1);
						}
						else if ((this.revocationMode & 0x200) != 0)
						{
							throw new PgpException(280, "CRL is not available for the certificate [" + cert.jC() + "]");
						}
					}

					if ((this.revocationMode & 0x400) != 0 || (this.revocationMode & 0x800) != 0)
					{
						if (ocspSupport)
						{
							this.QueryOcsp(cert, issuerCert, this.validationTime);
						}
						else if ((this.revocationMode & 0x800) != 0)
						{
							throw new PgpException(280, "OCSP is not available for the certificate [" + cert.jC() + "]");
						}
					}
				}
				catch (PgpException e1)
				{
					bool revoked = e1.D() == 900;
					if (revoked)
					{
						e1 = new PgpException(280, e1.I());
					}
					if (eltErrors == null)
					{
						throw e1;
					}
					if (lastError == null)
					{
						lastError = e1;
					}
					eltErrors[i] |= revoked ? 0x1 : 0x10;
				}
			}

			if (lastError != null)
			{
				throw lastError;
			}
		}

		/// <summary>
		/// A configured messageComposer handles every fetch and must add at least one entry to
		/// resultList, because its first entry is returned. Without a composer the item is fetched
		/// over HTTP.
		/// </summary>
		private byte[] FetchItem(Certificate cert, Certificate issuerCert, string itemType, string url, List<string> headers, byte[] requestData)
		{
			if (this.messageComposer != null)
			{
				List<byte[]> resultList = new List<byte[]>();

				this.ForwardRequest(cert, issuerCert, itemType, url, headers, requestData, resultList);

				return resultList[0];
			}

			return Download(url, headers, requestData);
		}

		/// <summary>
		/// Sends a POST when there is a body and a GET otherwise, following redirects. Headers are
		/// applied in name/value pairs. Content-Type goes through the ContentType property because
		/// HttpWebRequest rejects it in the Headers collection. Only a 200 response yields bytes;
		/// any exception, including WebException for error statuses, is swallowed and an empty
		/// array is returned.
		/// </summary>
		private static byte[] Download(string inUrl, List<string> inHeaderList, byte[] requestData)
		{
			HttpWebRequest request = null;
			HttpWebResponse response = null;
			MemoryStream ms = new MemoryStream();

			try
			{
				request = (HttpWebRequest)WebRequest.Create(inUrl);
				request.Method = (requestData == null ? "GET" : "POST");
				request.AllowAutoRedirect = true;
                if (inHeaderList != null)
				{
                    for (int i = 0; i < inHeaderList.Count; i += 2)
					{
                        string name = inHeaderList[i];
						if (StringHelper2.GM(name, "Content-Type"))
						{
                            request.ContentType = inHeaderList[i + 1];
						}
						else
						{
                            request.Headers.Add(inHeaderList[i], inHeaderList[i + 1]);
						}
					}
				}
                if (requestData != null)
                {
					Stream rs = request.GetRequestStream();
					rs.Write(requestData, 0, requestData.Length);
                }
                response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream responseStream = response.GetResponseStream();
                    byte[] buffer = new byte[4096];
                    // Copies the body in 4 KB chunks until Read returns 0.
                    int bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                    while (bytesRead > 0)
                    {
                        ms.Write(buffer, 0, bytesRead);
                        bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                    }
                }
			}
			catch
			{
			}
			finally
			{
				if (response != null)
				{
					response.Close();
				}
			}

            return ms.ToArray();
		}

		public void ForwardRequest(Certificate cert, Certificate issuerCert, string itemType, string url, List<string> headers, byte[] requestData, List<byte[]> resultList)
		{
			// Does nothing when no composer is set, leaving resultList untouched.
			if (this.messageComposer != null)
			{
				this.messageComposer.ComposeMessage(cert, issuerCert, itemType, url, headers, requestData, resultList);
			}
		}

        private string rootsPath = "";
		private string intermediatesPath = "";
		private string customStorePath = "";
		private string systemStorePath = "";
        /// <summary>
        /// Bit mask read in ValidateChain: 0x1 ignores validity errors and 0x10 ignores an
        /// untrusted root whose kH() is true.
        /// </summary>
        private int validationFlags = 0;
        private bool useSystemRoots = true;
        /// <summary>
        /// Holds whatever SetHostname stores. When non-empty, the revocation checks parse it with
        /// DateTimeValue.ParseDateTime.
        /// </summary>
        private string validationTime = "";
        private int revocationMode = 0;
        private bool strictMode = true;
        /// <summary>
        /// Enables the system store both for extending chains and for trust checks.
        /// </summary>
        private bool useSystemStore = true;
        private bool checkCaUsage = false;
        private string requiredUsages = "";
        private string ocspHashAlgorithm = "";
        /// <summary>
        /// When false, ValidateChain drops every element after the first trusted one.
        /// </summary>
        private bool keepFullChain = false;

        /// <summary>
        /// Null means not loaded yet; the getters fill these on demand and the setters reset them.
        /// </summary>
        private List<Certificate> rootCertificates = null;
        private List<Certificate> intermediateCertificates = null;
		private List<Certificate> systemCertificates = null;

        /// <summary>
        /// When set, CRL, OCSP and issuer downloads are routed to it instead of HTTP.
        /// </summary>
        private IMessageComposer messageComposer = null;
    }
}
