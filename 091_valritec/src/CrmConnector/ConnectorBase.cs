/*
 * Shared base for the CRM connector operations: turns connection properties into a normalised CRM
 * version, an organization name, a base service URL and an online region URN, and holds the token
 * values that authentication fills in. The URL helpers are chained: GetOrganizationName's result
 * goes to BuildServiceUrl together with the raw URL. ParseSecurityToken reads a SOAP token
 * response into EncryptedToken. SaveDeviceCredentials writes a user name and password into a small
 * XML file whose path comes from a context attribute. GetDescription returns the rsb:info metadata
 * listing inputs and outputs.
 */
namespace CrmConnector
{
	using System;
	using System.Data;
	
	internal abstract class ConnectorBase : SoapHelper
	{
		/// <summary>
		/// Token and account values start empty, are set during authentication, and are read back
		/// when results are written to the context.
		/// </summary>
		protected internal String EncryptedToken = "";
		protected internal String HostUrl = "";
		protected internal String EndpointUrl = "";
		protected internal String TokenValue = "";
		protected internal String TokenSecret = "";
		protected internal String ServiceId = "";
		protected internal String UserName = "";
		/// <summary>
		/// {0} receives the user name as an attribute value and {1} the password text. Callers
		/// escape both with SecurityElement.Escape first, so quotes, ampersands and angle brackets
		/// keep the XML valid.
		/// </summary>
		private static String CredentialsTemplate = "<?xml version=\"1.0\"?>\n<Data version=\"1\">\n  <User username=\"{0}\" type=\"Logical\">\n    <Pwd>{1}</Pwd>\n  </User>\n</Data>";
		
		public virtual String GetDescription()
		{
			// Builds the rsb:info block one line at a time; SoapHelper.K goes right after the
			// opening tag, ahead of the timeout, proxy and firewall inputs.
			StringAccumulator stringBuilder = new StringAccumulator();
			stringBuilder.OC("<rsb:info                     desc='Adds a given entity.'>");
			stringBuilder.OC(SoapHelper.K);
			stringBuilder.OC("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			stringBuilder.OC("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			stringBuilder.OC("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			stringBuilder.OC("");
			stringBuilder.OC("<output name='success'                         desc='Whether or not the entity was deleted.' />");
			stringBuilder.OC("<output name='securitydata'                    desc='securitydata' />");
			stringBuilder.OC("<output name='crmticket'                       desc='crmticket' />");
			stringBuilder.OC("<output name='crmurl'                          desc='crmurl' />");
			stringBuilder.OC("<output name='organizationname'                desc='organizationname' />");
			stringBuilder.OC("<output name='organizationid'                  desc='organizationid' />");
			stringBuilder.OC("<output name='pricingdecimalprecision'         desc='pricingdecimalprecision' />");
			stringBuilder.OC("</rsb:info>");
			
			System.String rsbuilder = stringBuilder.ToString();
			return rsbuilder;
		}
		
		protected internal static void SaveCredentials(IExecutionContext entity, String text, String text2)
		{
			// Only delegates, so every path, existence and password rule of SaveDeviceCredentials
			// applies.
			SaveDeviceCredentials(entity, text, text2);
		}
		
		protected internal static void SaveDeviceCredentials(IExecutionContext entity, String text, String text2)
		{
			// The target path comes from attribute qa; an empty path means nothing is saved and
			// the method returns without error.
			String text3 = entity.yJ(AttributeName.qa);
			if (AttributeHelper.dG(text3))
			{
				return ;
			}
			// A true result from AttributeHelper.x for the path stops the save. This throw sits
			// outside the try block, so it reaches the caller unwrapped.
			if (AttributeHelper.x(text3))
			{
				throw ErrorFactory.j("CoreException", "The device credentials could not be saved. The file already exists.", new object[0]);
			}
			// Attribute qq decides the password form. When qq is empty the password is written as
			// given; otherwise it goes through AttributeHelper.hG and then AesCryptoHelper.o
			// together with the qq value.
			String text4 = entity.yJ(AttributeName.qq);
			try
			{
				if (AttributeHelper.dG(text4))
				{
					String text5 = CredentialsTemplate;
					System.Object[] vals = new System.Object[]{System.Security.SecurityElement.Escape(text), System.Security.SecurityElement.Escape(text2)};
					System.Object[] args = vals;
					String fileContents;
					{
						fileContents = System.String.Format(text5, args);
					}
					AttributeHelper.D(entity, fileContents, text3);
				}
				else
				{
					String text6 = CredentialsTemplate;
					System.Object[] vals2 = new System.Object[]{System.Security.SecurityElement.Escape(text), System.Security.SecurityElement.Escape(AesCryptoHelper.o(text4, AttributeHelper.hG(text2)))};
					System.Object[] args2 = vals2;
					String fileContents2;
					{
						fileContents2 = System.String.Format(text6, args2);
					}
					AttributeHelper.D(entity, fileContents2, text3);
				}
			}
			catch (System.Exception throwable)
			{
				// Any failure while formatting or writing, including one from AttributeHelper.D,
				// becomes a CoreException carrying the text from hB.
				throw ErrorFactory.j("CoreException", "The device name and password could not be saved: {0}", new object[]{AttributeHelper.hB(throwable)});
			}
		}
		
		/// <summary>
		/// Returns num characters drawn from text with a cryptographic generator, so characters may
		/// repeat. Only the last space in text is tracked, and it is kept out of the first and last
		/// positions.
		/// </summary>
		protected internal static System.String PickRandomCharacters(System.String text, int num)
		{
			char[] vals = new char[num];
			char[] _str = text.ToCharArray();
			int num2 = -1;
			for (int i = 0; i < _str.Length; i++)
			{
				if (' ' == _str[i])
				{
					num2 = i;
				}
			}
			System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create();
			byte[] randomBytes = new byte[4];
			for (int i = 0; i < num; i++)
			{
				int num3 = _str.Length;
				// At the first and last position the draw range shrinks by one, and any index at
				// or past the space shifts up by one to skip it. Example: text "ab c" (space at
				// index 2) and num 3. The two ends draw 0..2 and map 2 to 3, giving a, b or c; the
				// middle draws 0..3 and may return the space.
				if (- 1 != num2 && (i == 0 || num == i + 1))
				{
					num3--;
				}
				random.GetBytes(randomBytes);
				// Each character uses four fresh random bytes read as an unsigned value, reduced
				// modulo the range.
				int num4 = num3 > 0 ? (int) (BitConverter.ToUInt32(randomBytes, 0) % (uint) num3) : 0;
				if (num3 != _str.Length && num4 >= num2)
				{
					num4++;
				}
				vals[i] = _str[num4];
			}
			return new System.String(vals);
		}
		
		/// <summary>
		/// Normalises version property m: it is lowercased and stripped of spaces, then compared
		/// with each known constant in lowercase. On a match, the canonical constant is returned.
		/// </summary>
		public static String GetCrmVersion(AttributeContainer connectionProperties)
		{
			String text = connectionProperties.GetAttr(AttributeName.m);
			// A missing version defaults to qt.
			if (AttributeHelper.dG(text))
			{
				return AttributeName.qt;
			}
			text = text.ToLower().Replace(" ", "");
			if (text.Equals(AttributeName.qt.ToLower()))
			{
				// For qt, the CRM4.0Services property, read as a boolean with false as the
				// fallback argument, switches the result to qy.
				if (AttributeHelper.u(connectionProperties.GetAttr("CRM4.0Services"), false))
				{
					return AttributeName.qy;
				}
				return AttributeName.qt;
			}
			else
			{
				if (text.Equals(AttributeName.bb.ToLower()))
				{
					return AttributeName.bb;
				}
				else
				{
					if (text.Equals(AttributeName.qy.ToLower()))
					{
						return AttributeName.qy;
					}
					else
					{
						if (text.Equals(AttributeName.qC.ToLower()))
						{
							return AttributeName.qC;
						}
						else
						{
							if (text.Equals(AttributeName.bs.ToLower()))
							{
								return AttributeName.bs;
							}
							else
							{
								if (text.Equals(AttributeName.ba.ToLower()))
								{
									return AttributeName.ba;
								}
								else
								{
									if (text.Equals(AttributeName.bq.ToLower()))
									{
										return AttributeName.bq;
									}
									else
									{
										if (text.Equals(AttributeName.qz.ToLower()))
										{
											return AttributeName.qz;
										}
										else
										{
											if (text.Equals(AttributeName.bU.ToLower()))
											{
												return AttributeName.bU;
											}
											else
											{
												// bn and bj are accepted as aliases and map to bb
												// and bU.
												if (text.Equals(AttributeName.bn.ToLower()))
												{
													return AttributeName.bb;
												}
												else
												{
													if (text.Equals(AttributeName.bj.ToLower()))
													{
														return AttributeName.bU;
													}
													else
													{
														// Any other value is rejected with a CoreException.
														throw ErrorFactory.j("CoreException", "Set the '{0}' connection string property to one of the following values: CRM 4.0, CRM 4.0 IFD, CRM 2011, CRM 2011IFD, CRM Online.", new object[0]);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Loads the SOAP response, selects the EncryptedData element under RequestedSecurityToken
		/// and stores its value in EncryptedToken.
		/// </summary>
		protected internal void ParseSecurityToken(String text)
		{
			try
			{
				SoapXmlWriter xMLHandler = new SoapXmlWriter();
				xMLHandler.XH(text);
				xMLHandler.XT("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/EncryptedData");
				EncryptedToken = xMLHandler.p();
			}
			catch (System.Exception)
			{
				// On any failure, a non-empty response is first passed to SoapHelper.q. A
				// non-empty result from it becomes the error text; otherwise a generic parse error
				// is thrown.
				if (AttributeHelper.dG(text) == false)
				{
					System.String text2 = SoapHelper.q(text);
					if (!text2.Equals(""))
					{
						throw ErrorFactory.j("CoreException", text2, new object[0]);
					}
				}
				throw ErrorFactory.j("CoreException", "The security response could not be parsed", new object[0]);
			}
		}
		
		protected internal static String GetOrganizationName(String text, String text2)
		{
			String text3 = "";
			if (text.ToLower().StartsWith("http://"))
			{
				text3 = TextHelper.i(text, 7);
			}
			else
			{
				if (text.ToLower().StartsWith("https://"))
				{
					text3 = TextHelper.i(text, 8);
				}
			}
			System.String[] parts = TextHelper.p(text3, "/");
			String text4 = "";
			if (parts.Length >= 2)
			{
				text4 = parts[1];
			}
			// With no configured name, the URL's name is returned if one was found. Otherwise the
			// configured name is returned, provided any name in the URL passes TextHelper.V
			// against it; if it does not, a CoreException is thrown.
			if (AttributeHelper.dG(text2))
			{
				if (!AttributeHelper.dG(text4))
				{
					return text4;
				}
			}
			else
			{
				if (!(AttributeHelper.dG(text4) || TextHelper.V(text2, text4)))
				{
					throw ErrorFactory.j("CoreException", "The specified organization name does not match the organization name in the URL {0}", new object[]{text});
				}
			}
			return text2;
		}
		
		/// <summary>
		/// Maps an online host to its region URN by ordered substring checks on the lowercased URL.
		/// "crm.dynamics.com" is not a substring of the numbered hosts, so the first check does not
		/// capture them. Unknown hosts throw.
		/// </summary>
		protected internal static String GetUrnForCrmUrl(String text)
		{
			if (text.ToLower().Contains("crm.dynamics.com"))
			{
				return "urn:crmna:dynamics.com";
			}
			if (text.ToLower().Contains("crm4.dynamics.com"))
			{
				return "urn:crmemea:dynamics.com";
			}
			if (text.ToLower().Contains("crm5.dynamics.com"))
			{
				return "urn:crmapac:dynamics.com";
			}
			if (text.ToLower().Contains("crm2.dynamics.com"))
			{
				return "urn:crmsam:dynamics.com";
			}
			if (text.ToLower().Contains("crm6.dynamics.com"))
			{
				return "urn:crmoce:dynamics.com";
			}
			if (text.ToLower().Contains("crm7.dynamics.com"))
			{
				return "urn:crmjpn:dynamics.com";
			}
			if (text.ToLower().Contains("crm9.dynamics.com"))
			{
				return "urn:crmgcc:dynamics.com";
			}
			throw ErrorFactory.j("CoreException", "The URN address could not be obtained from the Dynamics CRM URL.", new object[0]);
		}
		
		protected internal static String BuildServiceUrl(String text, String text2)
		{
			String text3 = "";
			String text4 = "";
			if (text2.EndsWith("/"))
			{
				text2 = TextHelper.n(text2, 0, text2.Length - 1);
			}
			if (text2.StartsWith("http://"))
			{
				text4 = "http://";
			}
			else
			{
				if (text2.StartsWith("https://"))
				{
					text4 = "https://";
				}
			}
			if (AttributeHelper.dG(text4) == false)
			{
				String text5 = TextHelper.i(text2, text4.Length);
				int num = text5.IndexOf("/");
				if (num != - 1)
				{
					text3 = text4 + TextHelper.n(text5, 0, text5.IndexOf("/"));
				}
				else
				{
					text3 = text4 + text5;
				}
			}
			if (AttributeHelper.dG(text) == false)
			{
				if (text3.ToLower().EndsWith(text.ToLower()) == false)
				{
					text3 = text3 + "/" + text;
				}
			}
			return text3;
		}
	}
}
