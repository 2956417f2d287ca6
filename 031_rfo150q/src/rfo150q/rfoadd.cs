using System;
using System.Web;
using System.Windows.Forms;

namespace rfo150q
{
	//[Summary('Adds a new entity or set of entities to a given table.')]
	//[Details]
	//Inserts one or more new records into a Salesforce table.
	//[/Details]
	//[Example]
	//Below is an example to insert one new record into an "Account" object in Salesforce:
	//  INSERT INTO SalesforceAccount (Name) 
	//  VALUES ('Big Time Corp.')
	//[/Example]
	//[Example]
	//Below is an example to insert multiple records into an "Account" object in Salesforce:
	//  INSERT INTO SalesforceAccount (Name) 
	//  VALUES ('Big Time Corp.'),('Big Time Corp. West'),('Big Time Corp. East')
	//[/Example]
	//[Example]
	//Below is an example to insert new records into an "Account" object in Salesforce with the output showing the id of the record inserted:
	//  INSERT INTO SalesforceAccounts (Name) 
	//  OUT SELECT id FROM @@xmltable
	//  VALUES ('Big Time Corp.'),('Big Time Corp. Assignments'),('Big Time Corp. West'),('Big Time Corp. East')
        //[/Example]
	internal class SalesforceAddOperation	: SalesforceOperation, Hs, oC
	{
		public void Gm(FDX a)
		{
    	    this.Initialize(a);
			string sOperation = "salesforceAddRow";

			FAo services = (FAo)Script.Wj("language.service");
    	    FKE connectionProps = services.WX("_connection");
    	    FKE originalQueryProps = services.WX("_query");
			
			this.Inputs.PS("objectname", originalQueryProps.ve("table"));
			bool bIsUpsert = false;
			// If upsert, an externalidcolumn should be provided
			if (!FvE.Bj(a.WO("externalidcolumn")))
			{
				this.Inputs.PS("externalidcolumn", a.WO("externalidcolumn"));
				sOperation = "salesforceUpsertRow";
				bIsUpsert = true;
			}
			// The id column be provided if it is going to be upserted
			else if (originalQueryProps.ve("IsUpsert").Equals("true"))
			{
				this.Inputs.PS("externalidcolumn", "id");
				sOperation = "salesforceUpsertRow";
				bIsUpsert = true;
			}
			
			bool bUsedBulkAPI = false;
			bool bUsedbatchAPI = false;
			bool bUseBulk = FvE.Ry(connectionProps.ve("usebulkapi"), false);
			
			if (bUseBulk)
			{
				bUsedBulkAPI = ExecuteWithBulkApi(sOperation, this);
			}
			else
			{
				bUsedbatchAPI = ExecuteWithSoapApi(sOperation, this);
			}
			
			if( !bUsedBulkAPI && !bUsedbatchAPI)
			{
        	    FKE sfValues = a.Wd();
				FvE.z(connectionProps, sfValues, false);
        	    sfValues.PS("query:table", originalQueryProps.ve("table"));
        	    sfValues.PS("connectionobject", connectionProps.ve("connectionobject"));
				
				this.Results.Clear();
				((FDU)a).tu((Hs)new HH(), sfValues, this);
				
				// Find the pseudocolumns and parameters in the data description
				for (int rowIndex = 0; rowIndex < this.Results.J(); rowIndex++) 
				{
					FDn rowMap = (FDn)this.Results.Y(rowIndex);
					if(FvE.Ry(rowMap.R("IsPseudoColumn"), false)
						 || FvE.Ry(rowMap.R("IsReadOnly"), false))
					{
						if(!sOperation.Equals("salesforceUpsertRow")
						   || !this.Inputs.ve("externalidcolumn").ToLower().Equals(rowMap.R("columnname").ToLower()))
						{
							continue;
						}
					}
					string fieldname = rowMap.R("columnName");
					string sType = rowMap.R("int_dstype").ToLower();
					if (Script.WO(fieldname) != null)
					{
						string sValue = Script.WO(fieldname);
						if (!FvE.Bj(sValue) && (sType.Equals("xsd:date") || sType.Equals("xsd:datetime") ))
						{
							FvG fdselectTime = FvG.o(sValue, false, true);
							if (sType.EndsWith("xsd:datetime"))
							{
								sValue = fdselectTime.es(SalesforceOperation.DateTimeFormat);
							}
							else if (sType.EndsWith("xsd:date"))
							{
								sValue = fdselectTime.es(SalesforceOperation.DateFormat);
							}
						}
						
						// Explicitly set new values to null that aren't being set at the moment... Mainly for upserts
						this.Inputs.PS("new:" + fieldname, sValue);
						if (bIsUpsert && sValue != null && sValue.Equals(""))
						{
							this.Inputs.PS("null:" + fieldname, "true");
						}					
					}
				}
				
				this.Inputs.PS("connectionobject", For.E(a));
				this.Results.Clear();
				((FDU)a).tu(CreateRequest((sOperation)), this.Inputs, this);
			}

			if (bUsedbatchAPI)
			{
				this.WriteLastResultInfo(this.Results);
			}
			else
			{
				this.PublishResult(this.Results);
			}

        }
		
		public string Pm()
		{
			FwY desc = new FwY();
			desc.vf("<rsb:info                     desc='Adds a new entity or set of entities to a given table.'>");
			desc.vf("<input name='*'               desc='Inputs may vary for various operations.' />");
			desc.vf("<output name='id'             desc='Id of the inserted entity.' />");
			desc.vf("<output name='*'              desc='Entities may be returned with additional values.' />");
			desc.vf("</rsb:info>");

			string ret = desc.ToString();
			return ret;
		}

		public void Ie(FKE a)
		{
			FDn fdrow = ((FKD)a).N();
			Results.Add((fdrow));
		}
		
		// Publish the id and success flag of the first entity returned by the request.
		private void PublishResult(FJA a)
		{
			if (a.J() > 0)
			{
				FDn row = (FDn)a.k(0);
				
				Script.dO("id", row.R("id"));
				Script.dO("successs", row.R("sf:success"));
				
				Script.WP();
			}			
		}
	}
}
