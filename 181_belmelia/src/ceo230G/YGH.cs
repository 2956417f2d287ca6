/*
 * Works out what kind of certificate or key input it has been given and loads the result into a
 * store, reporting which format matched. The entry point takes raw bytes that may instead hold a
 * short file name, and reads that file in their place. It then tries PEM blocks first and
 * otherwise a fixed sequence of ASN.1 and text parsers, stopping at the first success. format[0]
 * receives one of two codes per format, one for in-memory data and one for file input, and CK
 * turns these codes into display names. Helpers check PuTTY key headers, test text for Base64,
 * split concatenated PEM certificates and fetch bytes over HTTP.
 */
using System;
using System.IO;
using System.Net;

namespace ceo230G
{
	internal sealed partial class YGH
	{
		/// <summary>
		/// Collects every "Name: value" line into headers and returns true only when those headers
		/// form a complete PuTTY key file for one of the listed algorithms. Lines without a colon
		/// are skipped. headers and keys are filled whatever the result. A non-numeric line count
		/// makes int.Parse throw rather than return false.
		/// </summary>
		public static bool l(string text, System.Collections.Hashtable headers, System.Collections.Hashtable keys)
		{
			int pos = 0;
			int length = text.Length;
			string[] line;
			line = new string[1] { "" };
			while (pos < length)
			{
				// u returns the new position, and line[0] is read straight after the call, so the
				// one-element array is how the line text reaches this loop.
				pos = u(text, pos, line);
				line[0] = line[0].Trim();
				if (line[0].Contains(":"))
				{
					// Splitting happens at the first colon only, so "Comment: a:b" gives the name
					// "Comment" and the value "a:b".
					int colon = line[0].IndexOf(":", StringComparison.Ordinal);
					string name = Pal.KK(line[0], 0, colon).Trim();
					string value = Pal.nc(line[0], colon + 1).Trim();
					Paw.y(headers, name, value);
					if (name.Equals("Public-Lines"))
					{
						// With "Public-Lines: 2", the next two lines are trimmed and joined with
						// no separator into keys["Public"], and the outer loop resumes after them.
						int count = int.Parse(value);
						string data = "";
						for (int k = 0; k < count; k++)
						{
							pos = u(text, pos, line);
							line[0] = line[0].Trim();
							data += line[0];
						}
						Paw.y(keys, "Public", data);
					}
					if (name.Equals("Private-Lines"))
					{
						int count = int.Parse(value);
						string data = "";
						for (int k = 0; k < count; k++)
						{
							pos = u(text, pos, line);
							line[0] = line[0].Trim();
							data += line[0];
						}
						Paw.y(keys, "Private", data);
					}
				}
			}
			// Version 3 is checked first, so any version 1 or 2 header in the same text is not
			// consulted.
			if (headers.ContainsKey("PuTTY-User-Key-File-3"))
			{
				if (!headers.ContainsKey("Encryption") || !headers.ContainsKey("Comment") || !headers.ContainsKey("Public-Lines") || !headers.ContainsKey("Private-Lines") || !headers.ContainsKey("Private-MAC"))
				{
					return false;
				}
				string keyType = (string)Paw.v(headers, "PuTTY-User-Key-File-3");
				if (!keyType.Equals("ssh-rsa") && !keyType.Equals("ssh-dsa") && !keyType.Equals("ssh-dss") && !keyType.Equals("ssh-ed25519") && !keyType.Equals("ssh-ed448") && !keyType.Equals("ecdsa-sha2-nistp256") && !keyType.Equals("ecdsa-sha2-nistp384") && !keyType.Equals("ecdsa-sha2-nistp521"))
				{
					return false;
				}
				string encryption = (string)Paw.v(headers, "Encryption");
				if (encryption.Equals("aes256-cbc"))
				{
					// A version 3 key encrypted with aes256-cbc also needs the key-derivation
					// header and all four Argon2 parameters. Only their presence is checked here,
					// not their values.
					return headers.ContainsKey("Key-Derivation") && headers.ContainsKey("Argon2-Memory") && headers.ContainsKey("Argon2-Passes") && headers.ContainsKey("Argon2-Parallelism") && headers.ContainsKey("Argon2-Salt");
				}
				if (encryption.Equals("none"))
				{
					return true;
				}
			}
			else if (headers.ContainsKey("PuTTY-User-Key-File-1") || headers.ContainsKey("PuTTY-User-Key-File-2"))
			{
				if (!headers.ContainsKey("Encryption") || !headers.ContainsKey("Comment") || !headers.ContainsKey("Public-Lines") || !headers.ContainsKey("Private-Lines") || !headers.ContainsKey("Private-MAC"))
				{
					return false;
				}
				string keyType = headers.ContainsKey("PuTTY-User-Key-File-1") ? ((string)Paw.v(headers, "PuTTY-User-Key-File-1")) : ((string)Paw.v(headers, "PuTTY-User-Key-File-2"));
				if (!keyType.Equals("ssh-rsa") && !keyType.Equals("ssh-dsa") && !keyType.Equals("ssh-dss") && !keyType.Equals("ssh-ed25519") && !keyType.Equals("ssh-ed448") && !keyType.Equals("ecdsa-sha2-nistp256") && !keyType.Equals("ecdsa-sha2-nistp384") && !keyType.Equals("ecdsa-sha2-nistp521"))
				{
					return false;
				}
				string encryption = (string)Paw.v(headers, "Encryption");
				if (encryption.Equals("aes256-cbc") || encryption.Equals("none"))
				{
					return true;
				}
			}
			// Reached when no version header exists or when the encryption value is not one of the
			// accepted ones.
			return false;
		}

		public static void p(YGt store, byte[] data, string password)
		{
			// Runs the full loader without logging and without the file-flag and format outputs.
			I(store, data, password, null, null, null);
		}

		/// <summary>
		/// fromFile and format are optional one-element output arrays. They are reset first, so
		/// input that no parser accepts leaves them at false and 0 unless a later step set them.
		/// </summary>
		public static void I(YGt store, byte[] data, string password, wdH log, bool[] fromFile, int[] format)
		{
			store.gK();
			bool isData = true;
			if (fromFile != null)
			{
				fromFile[0] = false;
			}
			if (format != null)
			{
				format[0] = 0;
			}
			// Only inputs under 1024 bytes are tried as a file name. When the check on new
			// Pax(fileName).D() succeeds, the file's bytes replace data, and isData becomes false,
			// which selects the file code of each format pair.
			if (data.Length < 1024)
			{
				string fileName = Pal.Ik(data);
				if (new Pax(fileName).D())
				{
					if (log != null)
					{
						log.h("Input data is in file format.\r\n");
					}
					data = Ih(fileName);
					if (fromFile != null)
					{
						fromFile[0] = true;
					}
					isData = false;
				}
			}
			// The PEM and text parsers work on text, while the ASN.1 parsers work on data.
			string text = Pal.Iu(data);
			YmZ xmlCerts = new YmZ();
			YmZ xmlKeys = new YmZ();
			YmZ pemTags = new YmZ();
			YmZ pemHeaders = new YmZ();
			YmZ pemBodies = new YmZ();
			// The three lists are parallel, so index k in each one describes the same PEM block.
			if (v(text, pemTags, pemHeaders, pemBodies))
			{
				if (log != null)
				{
					log.h("Parsed PEM input data successfully.\r\n");
				}
				// These hold the last certificate and the last PKCS#8 or traditional private key
				// seen, so the pair can be combined after the loop.
				YGx pemCert = null;
				Yxw pemKey = null;
				for (int k = 0; k < pemTags.Count; k++)
				{
					Yxw key = new Yxw();
					string tag = (string)pemTags[k];
					System.Collections.Hashtable headers = (System.Collections.Hashtable)pemHeaders[k];
					byte[] body = (byte[])pemBodies[k];
					if (log != null)
					{
						log.h("current tag: " + tag + "\r\n");
					}
					if (tag.Equals("PKCS7"))
					{
						YGG p7 = new YGG();
						p7.l(body);
						if (format != null)
						{
							// The PKCS7 entry keeps the whole input as its raw bytes, not just
							// this block's body.
							format[0] = (isData ? 12 : 11);
						}
						YGn entry = new YGn();
						entry.s = p7;
						entry.gkv = data;
						store.v(entry);
					}
					else if (tag.Equals("CERTIFICATE"))
					{
						YGx cert = new YGx(body);
						if (format != null)
						{
							format[0] = (isData ? 7 : 6);
						}
						YGn entry = new YGn();
						entry.gku = cert;
						entry.gkv = Pal.ny(body, "CERTIFICATE");
						store.v(entry);
						pemCert = cert;
					}
					else if (tag.Equals("SSH2 ENCRYPTED PRIVATE KEY"))
					{
						j(key, body, password);
						if (format != null)
						{
							format[0] = (isData ? 7 : 6);
						}
						YGn entry = new YGn();
						entry.g = key;
						entry.gkv = Pal.IS(Ir(key));
						store.v(entry);
					}
					else if (tag.Equals("SSH2 PUBLIC KEY"))
					{
						yd(key, body);
						if (format != null)
						{
							format[0] = (isData ? 7 : 6);
						}
						YGn entry = new YGn();
						entry.g = key;
						entry.gkv = Pal.IS(Ir(key));
						// Public-key entries also pass Pal.X(body) to R. Private-key entries skip
						// this step.
						entry.g.R(Pal.X(body));
						store.v(entry);
					}
					else if (tag.Equals("OPENSSH PRIVATE KEY"))
					{
						B(key, body, password);
						if (format != null)
						{
							format[0] = (isData ? 7 : 6);
						}
						YGn entry = new YGn();
						entry.g = key;
						entry.gkv = Pal.IS(Ir(key));
						store.v(entry);
					}
					else if (tag.Equals("ENCRYPTED PRIVATE KEY") || tag.Equals("PRIVATE KEY"))
					{
						v(key, body, false, tag.Equals("ENCRYPTED PRIVATE KEY"), password);
						if (format != null)
						{
							format[0] = (isData ? 7 : 6);
						}
						YGn entry = new YGn();
						entry.g = key;
						entry.gkv = Pal.IS(Ir(key));
						store.v(entry);
						// OpenSSH and SSH2 private keys never set pemKey, so they never take part
						// in certificate-key pairing.
						pemKey = key;
					}
					else if (tag.Equals("PUBLIC KEY"))
					{
						yw(key, Pal.Iu(Pal.ny(body, "PUBLIC KEY")));
						if (format != null)
						{
							format[0] = (isData ? 7 : 6);
						}
						YGn entry = new YGn();
						entry.g = key;
						entry.gkv = Pal.IS(Ir(key));
						entry.g.R(Pal.X(body));
						store.v(entry);
					}
					else
					{
						// cipher and iv stay null unless the block has a DEK-Info header. That
						// header's value is split at the comma into a cipher name and a hex IV.
						string cipher = null;
						byte[] iv = null;
						if (headers != null && Paw.v(headers, "DEK-Info") != null)
						{
							string[] dekInfo = Pal.w((string)Paw.v(headers, "DEK-Info"), ",", true);
							cipher = dekInfo[0];
							iv = Pal.p(8, Pal.Ig(dekInfo[1]));
						}
						if (tag.Equals("RSA PRIVATE KEY"))
						{
							body = B(body, password, cipher, iv, false);
							A(key, 1, body);
							if (format != null)
							{
								format[0] = (isData ? 7 : 6);
							}
							YGn entry = new YGn();
							entry.g = key;
							entry.gkv = Pal.IS(Ir(key));
							store.v(entry);
							pemKey = key;
						}
						else if (tag.Equals("DSA PRIVATE KEY"))
						{
							body = B(body, password, cipher, iv, false);
							A(key, 2, body);
							if (format != null)
							{
								format[0] = (isData ? 7 : 6);
							}
							YGn entry = new YGn();
							entry.g = key;
							entry.gkv = Pal.IS(Ir(key));
							store.v(entry);
							pemKey = key;
						}
						else if (tag.Equals("EC PRIVATE KEY"))
						{
							body = B(body, password, cipher, iv, false);
							A(key, 3, body);
							if (format != null)
							{
								format[0] = (isData ? 7 : 6);
							}
							YGn entry = new YGn();
							entry.g = key;
							entry.gkv = Pal.IS(Ir(key));
							store.v(entry);
							pemKey = key;
						}
						else if (tag.Equals("RSA PUBLIC KEY"))
						{
							yw(key, Pal.Iu(Pal.ny(body, "RSA PUBLIC KEY")));
							if (format != null)
							{
								format[0] = (isData ? 7 : 6);
							}
							YGn entry = new YGn();
							entry.g = key;
							entry.gkv = Pal.IS(Ir(key));
							entry.g.R(Pal.X(body));
							store.v(entry);
						}
						else if (tag.Equals("DSA PUBLIC KEY"))
						{
							yw(key, Pal.Iu(Pal.ny(body, "DSA PUBLIC KEY")));
							if (format != null)
							{
								format[0] = (isData ? 7 : 6);
							}
							YGn entry = new YGn();
							entry.g = key;
							entry.gkv = Pal.IS(Ir(key));
							entry.g.R(Pal.X(body));
							store.v(entry);
						}
						else if (tag.Equals("EC PUBLIC KEY"))
						{
							yw(key, Pal.Iu(Pal.ny(body, "EC PUBLIC KEY")));
							if (format != null)
							{
								format[0] = (isData ? 7 : 6);
							}
							YGn entry = new YGn();
							entry.g = key;
							entry.gkv = Pal.IS(Ir(key));
							entry.g.R(Pal.X(body));
							store.v(entry);
						}
						else if (tag.Equals("SECURITY KEY"))
						{
							// The security key is built from the whole input text and the
							// password, not from the block body. Its code is 20 whether the input
							// came from a file or from data.
							YGc securityKey = new YGc();
							securityKey.y(text, password);
							if (format != null)
							{
								format[0] = 20;
							}
							YGn entry = new YGn();
							entry.U = securityKey;
							entry.gkv = data;
							store.v(entry);
						}
						else if (log != null)
						{
							log.h("Unknown PEM tag (" + tag + ") was ignored.\r\n");
						}
					}
				}
				// Exactly two blocks, a certificate and a private key, are combined into PFX bytes
				// and loaded again through p. That nested call runs store.gK() before adding its
				// entry and writes no format, so the PEM code is set here afterwards.
				if (pemTags.Count == 2 && pemCert != null && pemKey != null)
				{
					byte[] pfxData = I(pemCert.v.N, password, pemKey, null);
					p(store, pfxData, password);
					if (format != null)
					{
						format[0] = (isData ? 7 : 6);
					}
				}
				else if (pemCert != null && pemKey != null && store.gB() && format != null)
				{
					// With any other number of blocks, the PEM code is set only when store.gB()
					// returns true.
					format[0] = (isData ? 7 : 6);
				}
			}
			else
			{
				// When CC accepts the text as Base64, data is replaced with Pal.D(text) before the
				// ASN.1 attempts and the headerless SSH attempt.
				if (CC(text))
				{
					data = Pal.D(text);
				}
				// The ASN.1 attempts run in the order PFX, X.509, PKCS#7, BCFKS, and the first one
				// that does not throw returns.
				if (YmI.nL(data, true))
				{
					try
					{
						YGf pfx = new YGf();
						pfx.v(data, password);
						if (format != null)
						{
							format[0] = (isData ? 3 : 2);
						}
						YGn entry = new YGn();
						entry.k = pfx;
						entry.gkv = data;
						store.v(entry);
						if (log != null)
						{
							log.h("Successfully parsed ASN.1 input data as PFX certificate." + Environment.NewLine);
						}
						return;
					}
					catch (Exception ex)
					{
						if (log != null)
						{
							log.h("Parsing ASN.1 input data as PFX certificate failed: " + wat.y(ex) + Environment.NewLine);
						}
						// A wat error whose y() is 500 ends all parsing, with the PFX code set and
						// no entry stored. Any other failure moves on to the next parser.
						if (ex is wat && ((wat)ex).y() == 500)
						{
							if (format != null)
							{
								format[0] = (isData ? 3 : 2);
							}
							return;
						}
					}
					try
					{
						YGx cert = new YGx(data);
						if (format != null)
						{
							format[0] = (isData ? 7 : 6);
						}
						YGn entry = new YGn();
						entry.gku = cert;
						entry.gkv = Pal.ny(data, "CERTIFICATE");
						store.v(entry);
						if (log != null)
						{
							log.h("Successfully parsed ASN.1 input data as X509 certificate." + Environment.NewLine);
						}
						return;
					}
					catch (Exception ex)
					{
						if (log != null)
						{
							log.h("Parsing ASN.1 input data as X509 certificate failed: " + wat.y(ex) + Environment.NewLine);
						}
					}
					try
					{
						YGG p7 = new YGG();
						p7.l(data);
						if (format != null)
						{
							format[0] = (isData ? 12 : 11);
						}
						YGn entry = new YGn();
						entry.s = p7;
						entry.gkv = data;
						store.v(entry);
						if (log != null)
						{
							log.h("Successfully parsed ASN.1 input data as P7B certificate." + Environment.NewLine);
						}
						return;
					}
					catch (Exception ex)
					{
						if (log != null)
						{
							log.h("Parsing ASN.1 input data as P7B certificate failed: " + wat.y(ex) + Environment.NewLine);
						}
					}
					try
					{
						YGm bcfks = new YGm();
						bcfks.c(data, password);
						if (format != null)
						{
							format[0] = (isData ? 22 : 21);
						}
						YGn entry = new YGn();
						entry.d = bcfks;
						entry.gkv = data;
						store.v(entry);
						if (log != null)
						{
							log.h("Successfully parsed ASN.1 input data as PFX certificate." + Environment.NewLine);
						}
						return;
					}
					catch (Exception ex)
					{
						if (log != null)
						{
							log.h("Parsing ASN.1 input data as BCFKS certificate failed: " + wat.y(ex) + Environment.NewLine);
						}
					}
				}
				// The text formats are tried in the order XML, PPK, JWK, OpenSSH line, headerless
				// SSH. They also run when the ASN.1 gate passed but every ASN.1 parser failed.
				try
				{
					// M fills both lists before the format code is set, so if M throws, format is
					// left as it was.
					M(text, xmlCerts, xmlKeys);
					if (format != null)
					{
						format[0] = (isData ? 17 : 16);
					}
					for (int k = 0; k < xmlCerts.Count; k++)
					{
						YGn entry = new YGn();
						entry.gku = (YGx)xmlCerts[k];
						entry.gkv = Pal.ny(entry.gku.h(), "CERTIFICATE");
						store.v(entry);
					}
					for (int k = 0; k < xmlKeys.Count; k++)
					{
						YGn entry = new YGn();
						entry.g = (Yxw)xmlKeys[k];
						entry.gkv = Pal.IS(Ir(entry.g));
						store.v(entry);
					}
					if (log != null)
					{
						log.h("Successfully parsed ASCII input data as XML." + Environment.NewLine);
					}
					return;
				}
				catch (Exception ex)
				{
					if (log != null)
					{
						log.h("Parsing input data as XML failed: " + wat.y(ex) + Environment.NewLine);
					}
				}
				try
				{
					Yxw key = new Yxw();
					v(key, text, password);
					if (format != null)
					{
						format[0] = (isData ? 15 : 14);
					}
					YGn entry = new YGn();
					entry.g = key;
					entry.gkv = Pal.IS(Ir(key));
					store.v(entry);
					if (log != null)
					{
						log.h("Successfully parsed ASCII input data as PPK." + Environment.NewLine);
					}
					return;
				}
				catch (Exception ex)
				{
					if (log != null)
					{
						log.h("Parsing input data as PPK failed: " + wat.y(ex) + Environment.NewLine);
					}
					// A PPK failure whose message equals gkm stops all later attempts, leaving the
					// PPK code set and no entry stored.
					if (wat.y(ex).Equals(gkm))
					{
						if (format != null)
						{
							format[0] = (isData ? 15 : 14);
						}
						if (log != null)
						{
							log.h("Parsing PPK failed: " + gkm + Environment.NewLine);
						}
						return;
					}
				}
				try
				{
					Yxw key = new Yxw();
					yg(key, text);
					if (format != null)
					{
						format[0] = (isData ? 19 : 18);
					}
					YGn entry = new YGn();
					entry.g = key;
					entry.gkv = Pal.IS(Ir(key));
					store.v(entry);
					if (log != null)
					{
						log.h("Successfully parsed ASCII input data as JWK." + Environment.NewLine);
					}
					return;
				}
				catch (Exception ex)
				{
					if (log != null)
					{
						log.h("Parsing input data as JWK failed: " + wat.y(ex) + Environment.NewLine);
					}
				}
				try
				{
					// By default the whole text is a single candidate line.
					string[] lines = new string[1] { text };
					// Multi-line text that starts with "ssh-" or "ecdsa-" is treated as one OpenSSH
					// public key per line. If any line fails, the catch below skips to the next
					// format, but keys from earlier lines stay in the store.
					if ((text.StartsWith("ssh-", StringComparison.Ordinal)
						|| text.StartsWith("ecdsa-", StringComparison.Ordinal))
						&& (text.Contains("\n") || text.Contains("\r")))
					{
						text = text.Replace("\r\n", "\n").Replace("\r", "\n");
						lines = Pal.e(text, "\n", true, false);
					}
					for (int k = 0; k < lines.Length; k++)
					{
						text = lines[k];
						Yxw key = new Yxw();
						yK(key, text);
						if (format != null)
						{
							format[0] = (isData ? 10 : 13);
						}
						YGn entry = new YGn();
						entry.g = key;
						entry.gkv = Pal.IS(Ir(key));
						// For "ssh-ed25519 AAAAC3Nz... user@host", fields[1] is "AAAAC3Nz...", and
						// that second field is what gets passed to R.
						string[] fields = Pal.e(text, " ", true, false);
						if (fields.Length >= 2)
						{
							entry.g.R(Pal.IS(fields[1]));
						}
						store.v(entry);
						if (log != null)
						{
							log.h("Successfully parsed ASCII input data as OpenSSH public key." + Environment.NewLine);
						}
					}
					return;
				}
				catch (Exception ex)
				{
					if (log != null)
					{
						log.h("Parsing input data as OpenSSH public key failed: " + wat.y(ex) + Environment.NewLine);
					}
				}
				try
				{
					Yxw key = new Yxw();
					// This attempt reads data, which may already be the Base64-decoded form,
					// rather than text.
					yd(key, data);
					if (format != null)
					{
						format[0] = (isData ? 10 : 13);
					}
					YGn entry = new YGn();
					entry.g = key;
					entry.gkv = Pal.IS(Ir(key));
					store.v(entry);
					if (log != null)
					{
						log.h("Successfully parsed ASCII input data as SSH public key without header." + Environment.NewLine);
					}
					return;
				}
				catch (Exception ex)
				{
					if (log != null)
					{
						log.h("Parsing input data as SSH public key without header failed: " + wat.y(ex) + Environment.NewLine);
					}
				}
				// When every attempt fails, nothing is thrown, so callers can tell the outcome
				// only from the store and format.
				if (log != null)
				{
					log.h("All attempts to parse the input data failed." + "\n");
				}
			}
		}

		/// <summary>
		/// Returns true when, after skipping via Fu, the text is made of runs of A-Z, a-z, 0-9, '+'
		/// and '/', separated by whitespace and optionally ended by one or two '='. The counted
		/// characters, whitespace excluded, must be a positive multiple of 4. "QUJD\nREVG" counts 8
		/// and passes, "QUJ" counts 3 and fails, and a '-' or '_' fails at once.
		/// </summary>
		public static bool CC(string text)
		{
			int pos = 0;
			int length = text.Length;
			char c = ' ';
			pos = Fu(text, pos);
			if (pos >= length)
			{
				return false;
			}
			int count = 0;
			while (true)
			{
				while (pos < length)
				{
					c = text[pos];
					if (c != '/' && c != '+' && (c < '0' || c > '9') && (c < 'a' || c > 'z') && (c < 'A' || c > 'Z'))
					{
						break;
					}
					pos++;
					count++;
				}
				if (pos >= length)
				{
					break;
				}
				// Whitespace between runs is skipped and not counted, so line-wrapped Base64 is
				// accepted.
				if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
				{
					while (pos < length && (c == ' ' || c == '\t' || c == '\r' || c == '\n'))
					{
						pos++;
						if (pos < length)
						{
							c = text[pos];
						}
					}
					if (pos >= length)
					{
						break;
					}
					continue;
				}
				// Padding ends the scan, so anything after it must be consumed by the final Fu
				// call for the result to be true.
				if (c == '=')
				{
					pos++;
					count++;
					if (pos < length && text[pos] == '=')
					{
						pos++;
						count++;
					}
					break;
				}
				return false;
			}
			pos = Fu(text, pos);
			return pos >= length && count > 0 && count % 4 == 0;
		}

		/// <summary>
		/// Both codes of each pair map to the same name. The values 0, 1 and 99 are not produced by
		/// the loader, and any unlisted value, including 20, returns "Unknown".
		/// </summary>
		public static string CK(int format)
		{
			switch (format)
			{
			case 0:
				return "User";
			case 1:
				return "Machine";
			case 2:
			case 3:
				return "PFX";
			case 4:
			case 5:
				return "JKS";
			case 6:
			case 7:
				return "PEM";
			case 8:
			case 9:
				return "Public Key";
			case 11:
			case 12:
				return "P7B";
			case 10:
			case 13:
				return "SSH Public Key";
			case 14:
			case 15:
				return "PPK";
			case 16:
			case 17:
				return "XML";
			case 18:
			case 19:
				return "JWK";
			case 21:
			case 22:
				return "BCFKS";
			case 99:
				return "Auto";
			default:
				return "Unknown";
			}
		}

		/// <summary>
		/// Splits text at each "-----BEGIN CERTIFICATE-----" marker. Text before the first marker
		/// becomes a part of its own, and text with no marker comes back as one part.
		/// </summary>
		public static string[] CT(string text)
		{
			PaH parts = new PaH();
			int start = 0;
			int next = 0;
			while (true)
			{
				next = text.IndexOf("-----BEGIN CERTIFICATE-----", next, StringComparison.Ordinal);
				// A marker found past start closes the current part with Pal.KK(text, start,
				// next), and start moves to the marker. When no marker remains, everything from
				// start onward is added as the last part.
				if (next > start)
				{
					parts.f(Pal.KK(text, start, next));
					start = next;
				}
				else if (next < 0)
				{
					if (start >= 0)
					{
						parts.f(Pal.nc(text, start));
					}
					return parts.v();
				}
				// Moving one character past the current hit makes the next search find the
				// following marker. Without this, a marker at start would be found again forever.
				next++;
			}
		}

		/// <summary>
		/// Sends a GET when body is null and a POST otherwise, following redirects, and returns the
		/// response bytes only for status 200. Any other status or any exception gives an empty
		/// array, because the catch ignores every error.
		/// </summary>
		private static byte[] n(string url, YmZ headers, byte[] body)
		{
			HttpWebRequest httpWebRequest = null;
			HttpWebResponse httpWebResponse = null;
			MemoryStream memoryStream = new MemoryStream();
			try
			{
				httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				httpWebRequest.Method = ((body == null) ? "GET" : "POST");
				httpWebRequest.AllowAutoRedirect = true;
				if (headers != null)
				{
					// headers is read as a flat sequence of pairs, with the name at k and the
					// value at k+1.
					for (int k = 0; k < headers.I(); k += 2)
					{
						string name = (string)headers.A(k);
						if (Pal.nV(name, "Content-Type"))
						{
							// Content-Type must go through the ContentType property, because
							// HttpWebRequest refuses it as an ordinary entry in Headers.
							httpWebRequest.ContentType = (string)headers.A(k + 1);
						}
						else
						{
							httpWebRequest.Headers.Add((string)headers.A(k), (string)headers.A(k + 1));
						}
					}
				}
				if (body != null)
				{
					Stream requestStream = httpWebRequest.GetRequestStream();
					requestStream.Write(body, 0, body.Length);
				}
				// GetResponse throws WebException for error statuses. That exception is swallowed
				// below and the method returns an empty array.
				httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				if (httpWebResponse.StatusCode == HttpStatusCode.OK)
				{
					Stream responseStream = httpWebResponse.GetResponseStream();
					byte[] buffer = new byte[4096];
					int read = responseStream.Read(buffer, 0, buffer.Length);
					while (read > 0)
					{
						memoryStream.Write(buffer, 0, read);
						read = responseStream.Read(buffer, 0, buffer.Length);
					}
				}
			}
			catch
			{
			}
			finally
			{
				if (httpWebResponse != null)
				{
					httpWebResponse.Close();
				}
			}
			return memoryStream.ToArray();
		}

		public static uint X(YGq context, YmZ list, string first, string second, int kind, string third, string fourth, string[] names, string[] values)
		{
			// Same call as the fuller overload below, with option fixed at 0.
			return X(context, list, first, second, kind, third, fourth, names, values, 0);
		}

		public static uint X(YGq context, YmZ list, string first, string second, int kind, string third, string fourth, string[] names, string[] values, int option)
		{
			// Forwards to c, passing "" after first, the given option, true, and a final "".
			return c(context, list, first, "", second, kind, third, fourth, names, values, option, true, "");
		}
	}
}
