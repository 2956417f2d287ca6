/*
 * Runs AuthenticateProcedure with the connection's user and password and the given authmode,
 * collecting its rows through CollectResponse. It then keeps the access token and secret from the
 * first collected row in public fields and tries to persist them, along with an expiry value, on
 * the connection.
 */
namespace TwitterConnector 
{ 
	using System;

	
internal class OAuthAuthenticator:IFileOperation
{
	public string AccessToken = "";
	public string AccessTokenSecret = "";
	
    public string AuthModeValue = "";
	public string ExtraValue = "";

	private ObjectList responses = new ObjectList();

	/// <summary>
	/// Default constructor.
	/// </summary>
	public OAuthAuthenticator()
	{
	}

	public void Authenticate(OperationContext callInfo, IInfoRow res, string authmode)
	{
		ConnectionBase connection = (ConnectionBase)callInfo.BD("connection");
		res.Az("authmode", authmode);
		res.Az("user", connection.GetStringProperty("user"));
		res.Az("password", connection.GetStringProperty("password"));

		callInfo.IA(new AuthenticateProcedure(), res, this);

		ResponseEntry row;
		if (responses.v() > 0)
		{
			row = (ResponseEntry)responses.K(0);
			if (row.Q("access_token") > 0)
			{
				AccessToken = row.a("access_token");
				if (!StringUtil.Pl(AccessToken))
				{
					try
					{
						// Persistence failures are swallowed, so AccessToken stays set even if the
						// connection rejects the property.
						connection.TrySetProperty("_persist_oauthaccesstoken", AccessToken);
					}
					catch (System.Exception)
					{
					}
				}
			}
			if (row.Q("secret_key") > 0)
			{
				AccessTokenSecret = row.a("secret_key");
				if (!StringUtil.Pl(AccessTokenSecret))
				{
					try
					{
						connection.TrySetProperty("_persist_oauthaccesstokensecret", AccessTokenSecret);
					}
					catch (System.Exception)
					{
					}
				}
			}
			long liTicks = 86400;
			// DateTime.Ticks divided by 600000000 gives whole minutes since DateTime's zero point,
			// and 86400 is added to that count.
			string sTempDate2 = Convert.ToString((liTicks + (DateTime.Now.Ticks / 600000000)));
			try
			{
				connection.TrySetProperty("_persist_expires", sTempDate2);
			}
			catch (System.Exception)
			{
			}
		}

		// Clearing responses lets a later Authenticate call read only its own first row.
		responses.Clear();
	}

	public void CollectResponse(IInfoRow nrwRowWriterWrapper)
	{
		ResponseEntry row = ((RecordAdapter) nrwRowWriterWrapper).E();
		responses.Add(row);
	}
}
}
