/*
 * Answers GetOAuthAuthorizationURL: it checks the context's attributes against fixed rules, builds
 * the authorization URL with GoogleAuthUrlBuilder and passes it to wh under url. Each rule holds
 * an attribute name and, optionally, a default and a comma-separated list of allowed values.
 */
namespace AmazonS3Metadata
{
	internal class GoogleAuthUrlHandler : ActionBase
	{
		public string GetTag()
		{
			string text = null;
			return text;
		}

		public void Handle(IActionContext context)
		{
			ValidateAttributes(context.OA());
			OAuthRequest request = OAuthRequest.jb(context);
			context.wh("url", GoogleAuthUrlBuilder.BuildAuthUrl(request, context));
			context.Ob();
		}

		private static void ValidateAttributes(IPropertyBag attributes)
		{
			new AttributeRule("client_id").Check(attributes);
			new AttributeRule("scope").Check(attributes);
			new AttributeRule("response_type", "code", "CODE,TOKEN").Check(attributes);
			new AttributeRule("access_type", "online", "ONLINE,OFFLINE").Check(attributes);
			new AttributeRule("prompt", "SELECT_ACCOUNT", "NONE,CONSENT,SELECT_ACCOUNT").Check(attributes);
		}

		private sealed class AttributeRule
		{
			private string name;
			private string defaultValue;
			private string allowedValues;

			public AttributeRule(string text)
			{
				name = text;
			}

			public AttributeRule(string text, string text2, string text3)
			{
				name = text;
				defaultValue = text2;
				allowedValues = text3;
			}

			/// <summary>
			/// When JJ holds for the attribute, the rule throws only if JJ also holds for its
			/// default; client_id and scope, built with the one-argument constructor, leave the
			/// default null. Otherwise a rule with an allowed list splits it with VQ and throws
			/// unless ks matches the value against one entry; for example access_type OFFLINE is
			/// checked against ONLINE and OFFLINE, while client_id has no list and is accepted as
			/// it is.
			/// </summary>
			public void Check(IPropertyBag attributes)
			{
				string text = attributes.pz(name);
				if (ResponseDecoder.JJ(text))
				{
					if (ResponseDecoder.JJ(defaultValue))
					{
						throw new FlattenException("300", ResponseDecoder.Rz("The attribute {0} is required by GetOAuthAuthorizationURL.", name));
					}
				}
				else if (!ResponseDecoder.JJ(allowedValues))
				{
					bool flag = false;
					string[] array = ResponseDecoder.VQ(allowedValues, true, ",");
					for (int i = 0; i < array.Length; i++)
					{
						string text2 = array[i];
						if (ResponseDecoder.ks(text, text2))
						{
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						throw new FlattenException("300", ResponseDecoder.RC("The operation GetOAuthAuthorizationURL expects one of the following as a value for the attribute '{0}'. The eligible values are: {1}", new string[] { name, allowedValues }));
					}
				}
			}
		}
	}
}
