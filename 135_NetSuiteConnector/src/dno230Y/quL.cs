namespace dno230Y
{
	class quL : quh, Vc {

		public string GD(){
			string lcResult = "";

			return lcResult;
		}
		
		/// <summary>
		/// Fetches customization refs first, then reads the full records with getList in batches of
		/// up to 25 refs.
		/// </summary>
		public void FE(hKf oQuery) {

			((th)this).s = oQuery;

			// Catch the exception. At least the first time through let the system initialize.
			this.X("webservicesurl");
			// Important! The customization type is what is used to populate the target table.
			this.X("customizationtype");

			base.g();

			// Only login if we're not connected.
			bool lcIsConnected = quh.l(((th)this).s);

			// Set the endpoint.
			dkp.J(this.X());

			// Start the envelope.
			dkp.r("getCustomizationId");
			dkp.f(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",oQuery.wm("nsversion")));
			if (wn.sT(oQuery.wm("accountid"))){throw qyc.X("GetAllCustomizations","An account must be specified in order to login to NetSuite.");}

			string localXML = "    <platformMsgs:getCustomizationId>\r\n      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n    </platformMsgs:getCustomizationId>\r\n";
			// Include-inactives defaults to false when the setting is missing or unparseable.
			dkp.g(string.Format(localXML,wn.UE(oQuery.wm("customizationtype")),wn.ee(oQuery.wm("includeinactives"),false)?"True":"False"));
			dkp.J(this.I());

			string lcEnvelope = dkp.J();

			qhu<string> entityxpath = new qhu<string>();
			entityxpath.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");

			// Results do not return an internal id, which the get needs, so the
			// customization refs are requested in batches of 25.
			var loFirstResponse = new qyu(oQuery);
			loFirstResponse.ic(lcEnvelope,entityxpath,null,false);

			qqX getList = new qqX();
			var loRecord = loFirstResponse.H();
			// Consumes the first response's rows from the front; each pass of the outer loop sends
			// one getList request.
			while(loRecord.Y() > 0){
			for(int i = 0; i < 25; i++){

				quG loWork = (quG)loRecord.O(0);

				getList.yi(string.Format("      <platformMsgs:baseRef xsi:type=\"platformCore:CustomizationRef\" internalId=\"{0}\" scriptId=\"{1}\" type=\"{2}\"/>\r\n",
					wn.sT(loWork.X.M("internalId"))?"":loWork.X.M("internalId"),
					wn.sT(loWork.X.M("scriptId"))?"":loWork.X.M("scriptId"),
					wn.sT(oQuery.wm("customizationtype"))?"":oQuery.wm("customizationtype")));

				loRecord.I(0);
				// Ends the batch early when the rows run out, so the last batch may hold fewer
				// than 25 refs.
				if(loRecord.Y()==0){i=25;}
			  }
			  if (lcIsConnected)
			  {
			    string cookieName = a();
			    dkp.s(cookieName);
			  }

				// Now start the query on the second request.
				dkp.r("getList");
				string getListEnvelope = "    <platformMsgs:getList>\r\n" + getList.ToString() + "    </platformMsgs:getList>";
				dkp.g(getListEnvelope);
				dkp.J(this.I());

				lcEnvelope = dkp.J();

				// Replaces the first request's entity path with the getList record path before
				// parsing the batch reply.
				entityxpath.a(0);
				entityxpath.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");
				var loFinalResponse = new qyu(oQuery);
				loFinalResponse.e(lcEnvelope,entityxpath);

				// Clears the batch so the next getList holds only the next 25 refs.
				getList.g(0);
			}
		}
	}
}
