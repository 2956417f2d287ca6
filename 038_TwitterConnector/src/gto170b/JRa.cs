/*
 * Favorites one status by POSTing its id to favorites/create.json. Ou follows the shared pattern:
 * it stores the request, runs DoAction, rethrows errors as vy, and calls t() in finally when i()
 * is false.
 */
using System;


using SelneVio.Twitter;

namespace gto170b
{
	/// <summary>
	/// Summary description for CreateFavoriteQP.
	/// </summary>
	class JRa : JRt, Ry
	{
		#region Constructor
                                                 
		#endregion //Constructor

		#region Public Methods

		public void Ou(JJE req)
		{
			a = req;
			RC httpClient = new RC(a.Im());

			try
			{
				DoAction(httpClient);
			}
			catch(System.Exception ex)
			{
				throw new vy(vR.dL(ex));
			}
			finally
			{
				if(httpClient.i() == false)
					httpClient.t();
			}
		}


		#endregion

		#region Private Methods

		private void DoAction(RC httpClient)
		{
			JPR dictParams = new JPR();

			// P("id") runs before o(), so it comes ahead of the cleanup step.
			P("id");

			string url = "https://api.twitter.com/1.1/favorites/create.json";
			
			// Cleanup from previous execution.
			o();
			
			// The id is sent exactly as given, with no blank check at this point.
			dictParams.y("id", a.AH("id"));

			L(httpClient, "POST", url, dictParams);
			// The whole "/json" response is passed to X.
			X(httpClient.r(), "/json" );
		}

		#endregion //Private Methods

		/// <summary>
		/// Marks id as required, in line with the P("id") call in DoAction.
		/// </summary>
		public string sc() {
			Jih b = new Jih();

			b.cq("<rsb:info desc='Adds a favorite based on id.'>");
			b.cq(JRt.det);
			b.cq("<input name='id' desc='The id of the status you want to favorite.' required='true'/>");
			b.cq("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			b.cq(JRt.deu);
			b.cq(JRt.C(""));
			b.cq("</rsb:info>");
			
			return b.ToString();
		}




	}
}
