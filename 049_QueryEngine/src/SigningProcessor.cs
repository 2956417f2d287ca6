/*
 * Wraps a CmsProcessor as Core, forwards algorithm and content setters to it, and routes option
 * queries between Core, its own temp-file flag and the base class.
 */
namespace QueryEngine
{
	using System;
	
	internal sealed class SigningProcessor : HtmlMailBuilder
	{
		public SigningProcessor(object listener, object owner) : base(listener, owner)
		{
			Core = new CmsProcessor(listener, owner);
		}
		
		
		
		
		/// <summary>
		/// Reports the UseTempFile option, which stays false until that option is written.
		/// </summary>
		protected internal override bool IsUsingTempFile()
		{
			bool usingTempFile = useTempFile;
			return usingTempFile;
		}
		
		
		
		public void  SetAllowUnsignedContent(bool value)
		{
			Core.SetAllowUnsignedContent(value);
		}
		public void  SetEncryptionAlgorithm(System.String value)
		{
			Core.SetEncryptionAlgorithm(value);
		}
		public void  SetDigestAlgorithm(System.String value)
		{
			Core.SetDigestAlgorithm(value);
		}
		public void  SetProcessTransfer(bool value)
		{
			Core.SetProcessTransfer(value);
		}
		
		public override System.String GetBody()
		{
			// Uses this.p() plus bodySuffix only when bodySuffix is non-empty, and otherwise
			// defers to the base body.
			System.String body = bodySuffix.Length > 0?this.p() + bodySuffix:base.GetBody();
			return body;
		}
		
		protected internal override System.String GetSetting(OptionQuery query)
		{
			System.String result;
			// Same split as in EnvelopeProcessor: writes of UseCryptoAPI or UseInternalSecurityAPI
			// reach Core and the base class, and the listed options go to Core only, with
			// SMIMECapabilities here in place of NormalizeMIC. UseTempFile is then read or written
			// locally before any other name reaches the base class.
			bool flag = query.g() || (!query.u("UseCryptoAPI") && !query.u("UseInternalSecurityAPI"));
			if (!flag)
			{
				Core.ProcessOption(query);
				result = base.GetSetting(query);
            }
			else
			{
				flag = !query.u("UseCryptoAPI") && !query.u("UseInternalSecurityAPI") && !query.u("UsePSS") && !query.u("UseOAEP") && !query.u("RequirePSS") && !query.u("RequireOAEP") && !query.u("SMIMECapabilities") && !query.u("OAEPRSAHashAlgorithm") && !query.u("OAEPMGF1HashAlgorithm") && !query.u("OAEPParams");
				if (!flag)
				{
					result = Core.ProcessOption(query);
                }
				else
				{
					flag = !query.u("UseTempFile");
					if (!flag)
					{
						flag = query.g();
						if (!flag)
						{
							useTempFile = query.B();
							result = "";
                        }
						else
						{
							result = string.Concat((object)useTempFile);
						}
					}
					else
					{
						result = base.GetSetting(query);
					}
				}
			}
			return result;
		}
		
		
		internal CmsProcessor Core;
		private System.String bodySuffix = "";
		private bool useTempFile = false;
	}
}
