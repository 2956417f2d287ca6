using BigQueryConnector;

namespace BigQueryConnector
{
	/// <summary>
	/// This class implements the GetOAuthAuthorizationURL operation for Google.
	/// </summary>
	internal class GetAuthorizationUrlProcedure : IBigQueryActivity
	{
		private sealed class AttributeValidator
		{
			private string name;            // The attribute name.
			private string defaultValue;          // The attribute's default.
			private string eligibleValues; // The eligible values for the attribute.

			/// <summary>
			/// Constructs a new validator for a non-enum property.
			/// </summary>
			/// <param name="name">The name of the property.</param>
			public AttributeValidator(string name)
			{
				this.name = name;
			}

			/// <summary>
			/// Constructs a new validator for an enum property.
			/// The property must be one of the eligibles.
			/// </summary>
			/// <param name="name">The name of the property.</param>
			/// <param name="defaultValue">The default value of the property.</param>
			/// <param name="eligibleValues">The eligible string values for the property.</param>
			public AttributeValidator(string name, string defaultValue, string eligibleValues)
			{
				this.name = name;
				this.defaultValue = defaultValue;
				this.eligibleValues = eligibleValues;
			}

			/// <summary>
			/// Verify that properties meet the requirements.
			/// </summary>
			/// <param name="attributes">The configuration object for this class.</param>
			public void Validate(ConfigRecord attributes)
			{
				string value = attributes.GetValue(name);
				if (StringUtils.IsNullOrEmpty(value))
				{
					if (StringUtils.IsNullOrEmpty(defaultValue))
					{
						throw new BigQueryException("300", StringUtils.FormatMessage("The attribute {0} is required by GetOAuthAuthorizationURL.", name));
					}
				}
				else if (!StringUtils.IsNullOrEmpty(eligibleValues))
				{
					bool found = false;
					string[] values = StringUtils.SplitList(eligibleValues, true, ",");
					for (int index = 0; index < values.Length; index++)
					{
						string eligible = values[index];
						if (StringUtils.EqualsIgnoreCase(value, eligible))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						throw new BigQueryException("300", StringUtils.Format("The operation GetOAuthAuthorizationURL expects one of the following as a value for the attribute '{0}'. The eligible values are: {1}", name, eligibleValues));
					}
				}
			}
		}

		/// <summary>
		/// Returns the user name for this operation; none applies.
		/// </summary>
		/// <returns>
		/// Always null.
		/// </returns>
		public string GetUsername()
		{
			string username = null;
			return username;
		}

		/// <summary>
		/// The operation method.
		/// </summary>
		/// <param name="context">The cloud connection that is executing this request.</param>
		public void Execute(ConnectionContext context)
		{
			ValidateAttributes(context.GetAttributes());
			OAuthClient client = OAuthClient.Create(context);
			bool usePkce = StringUtils.EqualsIgnoreCase(context.GetInput("AuthScheme"), "OAuthPKCE");
			if (usePkce)
			{
				client.SetUsePkce(true);
				client.SetPkceChallengeMethod("SHA256");
			}
			context.SetOutput("url", AuthorizationUrlBuilder.CreateAuthorizationUrl(client, context));
			if (usePkce)
			{
				context.SetOutput("pkceverifier", client.GetPkceVerifier());
			}
			context.CommitOutput();
		}

		private static void ValidateAttributes(ConfigRecord attributes)
		{
			new GetAuthorizationUrlProcedure.AttributeValidator("client_id").Validate(attributes);
			new GetAuthorizationUrlProcedure.AttributeValidator("scope").Validate(attributes);
			new GetAuthorizationUrlProcedure.AttributeValidator("response_type", "code", "CODE,TOKEN").Validate(attributes);
			new GetAuthorizationUrlProcedure.AttributeValidator("access_type", "online", "ONLINE,OFFLINE").Validate(attributes);
			new GetAuthorizationUrlProcedure.AttributeValidator("prompt", "SELECT_ACCOUNT", "NONE,CONSENT,SELECT_ACCOUNT").Validate(attributes);
		}
	}
}
