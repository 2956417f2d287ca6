/*
 * Obtains temporary credentials for the role attached to the EC2 instance from the instance
 * metadata service at 169.254.169.254. Q first probes the service without a token; if the probe
 * fails, it requests an IMDSv2 token with a 300-second TTL and sends it on the later reads. It
 * then reads the role name, falling back to the InstanceProfileArn in iam/info, fetches that
 * role's credential JSON and stores the four values that X, W, E and o return. Those stay null
 * until Q completes.
 */
using System;
using MelmeTro;

namespace dwo230R {
	internal class jmG
	{
		private readonly sG mConnection;
		private readonly string mTokenTtlHeaderName = "X-aws-ec2-metadata-token-ttl-seconds";
		private readonly string mTokenHeaderName = "X-aws-ec2-metadata-token";
		private string mAccessKeyId = null;
		private string mSecretAccessKey = null;
		private string mSessionToken = null;
		private string mExpiration = null;

		public jmG(sG oConnection)
		{
			mConnection = oConnection;
		}

		public void Q(MelmeTro.RSBItem mData)
		{
			jO httpProps = new jO(mData, mConnection.Of());
			jQ conn = new jQ(httpProps);
			httpProps.VO(true);
			httpProps.Vh(true);
			httpProps.pB().Add(this.mTokenHeaderName);
			// A null token from RequestToken leaves the header off, so the reads below go out
			// without one.
			if (!this.CanReadMetadataWithoutToken(mData))
			{
				String token = this.RequestToken(mData);
				if (token != null)
				{
					httpProps.C(this.mTokenHeaderName, token.Trim());
				}
			}

			String iamRoleName;
			try
			{
				httpProps.FW("http://169.254.169.254/latest/meta-data/iam/security-credentials");
				iamRoleName = new js().X(conn, "GET");
			}
			catch (Exception) 
			{
				// Reached when listing security-credentials fails; the role name then comes from
				// iam/info, and any failure in this block ends in the same 500 error.
				String iamInfo;
				try
				{
					httpProps.FW("http://169.254.169.254/latest/meta-data/iam/info");
					iamInfo = new js().X(conn, "GET");
				}
				catch (Exception ex2)
				{
					throw jml.o("500", jml.o("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
				}

				if (!KK.aG(iamInfo) && iamInfo.Trim().StartsWith("{"))
				{
					Nd nr = new Nd();
					nr.t(iamInfo);
					nr.v();

					if (nr.A("/json/InstanceProfileArn"))
					{
						iamRoleName = KK.@as(nr.n(), true);
						// The index just past the last '/' selects the trailing name, so an ARN
						// ending in "instance-profile/WebRole" gives "WebRole"; with no '/' the
						// index is 0 and the whole value is kept.
						iamRoleName = jNR.C(iamRoleName, iamRoleName.LastIndexOf('/') + 1);
					}
					else
					{
						throw jml.o("500", jml.o("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
					}
				}
				else
				{
					throw jml.o("500", jml.o("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
				}
			}

			string @in;
			try
			{
				httpProps.VX(true);
				httpProps.FW("http://169.254.169.254/latest/meta-data/iam/security-credentials/" + KK.Cf(iamRoleName));
				@in = new js().X(conn, "GET");
			}
			catch (Exception ex)
			{
				throw jml.o("500", jml.o("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
			}

			if (!KK.aG(@in) && @in.Trim().StartsWith("{"))
			{
				Nd nr = new Nd();
				nr.v(true);
				nr.t(@in);
				nr.v();

				// A JSON body carrying both Code and Message is rethrown with that code and text
				// instead of being read as credentials.
				if (nr.n("/json/Code") && nr.n("/json/Message"))
				{
					nr.s("/json/Code");
					string code = KK.@as(nr.n(), true);

					nr.s("/json/Message");
					string msg = KK.@as(nr.n(), true);

					throw jml.o(code, msg, new object[0]);
				}

				nr.s("/json/AccessKeyId");
				mAccessKeyId = KK.@as(nr.n(), true);

				nr.s("/json/SecretAccessKey");
				mSecretAccessKey = KK.@as(nr.n(), true);

				nr.s("/json/Token");
				mSessionToken = KK.@as(nr.n(), true);

				nr.s("/json/Expiration");
				mExpiration = KK.@as(nr.n(), true);
			}
			else
			{
				throw jml.o("500", jml.o("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
			}
		}

		/// <summary>
		/// Only an RSBException from the probe counts as needing a token and is logged at level 1;
		/// other exception types propagate out of Q.
		/// </summary>
		private bool CanReadMetadataWithoutToken(RSBItem mData)
		{
			jO httpProps = new jO(mData, mConnection.Of());
			httpProps.FW("");
			try
			{
				new jQ(httpProps).E();
				return true;
			}
			catch (RSBException ex)
			{
				String msg = KK.BG(ex);
				mConnection.yt(KK.CG("Error retrieving instance metadata without a token: {0}.", msg), 1);
				return false;
			}
			
		}

		/// <summary>
		/// Returns the body of a PUT that carries the TTL header, or logs and returns null when the
		/// request raises an RSBException.
		/// </summary>
		private string RequestToken(RSBItem mData)
		{
			try
			{
				mConnection.yt("Attempting to retrieve an IMDSv2 Metadata Token.", 1);
				jO httpProps = new jO(mData, mConnection.Of());
				httpProps.C(this.mTokenTtlHeaderName, "300");
				httpProps.VX(true);
				httpProps.FW("");
				jQ conn = new jQ(httpProps);
				string @in = new js().X(conn, "PUT");
				return @in;
			}
			catch (RSBException ex)
			{
				mConnection.yt("Error getting IMDSv2 Metadata Token: " + KK.BG(ex), 1);
				return null;
			}
		}

		public string X()
		{
			string @in = this.mAccessKeyId;
			return @in;
		}
		public string W()
		{
			string @in = mSecretAccessKey;
			return @in;
		}
		public string E()
		{
			string @in = mSessionToken;
			return @in;
		}
		public string o()
		{
			string @in = mExpiration;
			return @in;
		}
	}
}
