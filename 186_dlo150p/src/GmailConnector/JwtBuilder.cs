namespace GmailConnector
{
	using System;

	/// <Summary>
	/// OAuth 2-legged JSON Web Token (JWT) construction.
	/// </Summary>
	internal class JwtBuilder
	{
		private JwtSettings settings;
		
		private JwtBuilder(JwtSettings jwtSettings)
		{
			settings = jwtSettings;
		}
		
		/// <Summary>
		/// Constructs JWT components.
		/// </Summary>
		/// <Param name="jwtSettings">Helper object containing JWT settings</Param>
		/// <Returns>JWT</Returns>
		public static string Create(JwtSettings jwtSettings)
		{
			JwtBuilder builder = new JwtBuilder(jwtSettings);
			return builder.Build();
		}
		
		/// <Summary>
		/// Signs JWT header + claimset.
		/// </Summary>
		/// <Param name="signingText">Header + claimset</Param>
		/// <Param name="storeType">Key store type</Param>
		/// <Param name="storePath">Path to key store</Param>
		/// <Param name="storePassword">Password to key store</Param>
		/// <Param name="scopes">Scope constructed from OAuth2Scopes param</Param>
		/// <Returns>SHA256withRSA encrypted signature for transmission with Header + ClaimSet.</Returns>
		private byte[] Sign(string signingText, int storeType, string storePath, string storePassword, string scopes)
		{
			byte[] signature = null;
			RsaSigner signer = new RsaSigner(null, new object());
			signer.N(2);
			signer.F(new SigningParameters(storeType, storePath, storePassword, scopes));
			signer.g(OperationHelper.Kg(signingText));
			signer.K();
			signature = signer.a();
			return signature;
		}
		
		/// <Summary>
		/// Builds JWT header.
		/// </Summary>
		/// <Returns>JWT header as a JSON string</Returns>
		private string BuildHeader()
		{
			DescriptionBuilder header = new DescriptionBuilder();
			AppendStart(header);
			AppendClaim(header, "typ", "JWT"); // JSON Web Signature type 
			AppendClaim(header, "alg", settings.Kj()); // Signature Algorithm 
			
			this.AppendEnd(header);
			
			string result = header.ToString();
			return result;
		}
		
		/// <Summary>
		/// Constructs the JWT claimset.
		/// </Summary>
		/// <Returns>JWT claimset as a JSON string</Returns>
		private string BuildClaimSet()
		{
			DescriptionBuilder claims = new DescriptionBuilder();
			AppendStart(claims);
			
			int lifetime = settings.Ko();
			
			System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
			System.DateTime now = System.DateTime.Now.ToUniversalTime();
		
			long issuedAt = (long)now.Subtract(epoch).TotalSeconds;

			{
				// iss, scope, aud, iat, exp must be specified
				if (OperationHelper.Bh(settings.Kh()) || OperationHelper.Bh(settings.KT()) || OperationHelper.Bh(settings.Kl()))
				{
					throw OAuthErrorMessages.CreateException("OAuthException", "The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.");
				}
				
				// Issuer
				AppendClaim(claims, "iss", settings.Kh());
	
				// Scope
				AppendClaim(claims, "scope", settings.KT());
	
				// Audience
				AppendClaim(claims, "aud", settings.Kl());

				// Issued Time
				AppendClaim(claims, "iat", issuedAt);

				// Expiration Time
				AppendClaim(claims, "exp", issuedAt + lifetime);

				// Subject (optional)
				AppendClaim(claims, "sub", settings.Ky());
	
				this.AppendEnd(claims);

				string claimSet = claims.ToString();
				return claimSet;
			}
		}

		/// <start>
		/// Append a beginning brace.
		/// </start>
		private void AppendStart(DescriptionBuilder builder)
		{
			builder.Dt("{");
		}
		
		/// <Summary>
		/// Appends a key and value to the claimset.
		/// </Summary>
		/// <Param name="claimSet">Claimset for appending the key/value to</Param>
		/// <Param name="key">Claim key to be added</Param>
		/// <Param name="value">Claim value to be assigned to the key</Param>
		private void AppendClaim(DescriptionBuilder claimSet, string key, object value)
		{
			if (value != null && (!(value is string) || !OperationHelper.Bh(value.ToString())))
			{
				claimSet.Dt("\"" + key + "\"" + ":");
				if (value is string)
				{
					claimSet.Dt("\"");
				}
				
				claimSet.Dt(OperationHelper.Ke(value.ToString(), false));
				
				if (value is string)
				{
					claimSet.Dt("\"");
				}

				claimSet.Dt(",");
			}
		}

		/// <end>
		/// Append a trailing brace, remove the trailing comma.
		/// </end>
		private string AppendEnd(DescriptionBuilder builder)
		{
			if (StringHelper.K(builder, builder.K() - 1).Equals(","))
			{
				builder.S(builder.K() - 1, builder.K());
			}
			
			if (!StringHelper.K(builder, builder.K() - 1).Equals("}"))
			{
				builder.Dt("}");
			}
			
			string result = builder.ToString();
			return result;
		}
		
		/// <Summary>
		/// Constructs the entire Header + Signature portion of the JWT
		/// </Summary>
		/// <Returns>JWT Header + Signature</Returns>
		private string Build()
		{
				int storeType = settings.KG();
				string storePath = settings.KN();
				string storePassword = settings.Ku();
				string scopes = settings.Kr();
				string algorithm = settings.Kj();

				// store type, store path, store password and scope must be specified
				if (OperationHelper.Bh(storePath)|| OperationHelper.Bh(storePassword) || OperationHelper.Bh(scopes) || storeType <= 0)
				{
					throw OAuthErrorMessages.CreateException("OAuthException", "The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.");
				}

				string header = OperationHelper.KD(this.BuildHeader());
				string claims = OperationHelper.KD(this.BuildClaimSet());
				
				string signature;
				// Only RS256 is supported
				if (!OperationHelper.Bh(algorithm) && algorithm.Equals("RS256"))
				{
					// Signed JWT
					signature = OperationHelper.Kl(this.Sign(header + "." + claims, storeType, storePath, storePassword, scopes));
				}
				else
				{
					throw OAuthErrorMessages.CreateException("OAuthException", "Unknown JWT signature algorithm.");
				}

				string jwt = header + "." + claims + "." + signature;
				return jwt;
		}
	}
}
