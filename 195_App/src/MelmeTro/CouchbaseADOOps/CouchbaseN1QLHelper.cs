/*
 * CouchbaseConnectionCheck tests the connection by sending GET /pools through connect and walking
 * the collected response from its root. It adds a success=true result row each time the traverser
 * calls handle, and an exception from connect leaves no row. JSONDocBuilder, used by connect for
 * credentials files, keeps the first user and pass pair in which both are non-empty.
 */
using System;

namespace MelmeTro.CouchbaseADOOps
{
	internal class CouchbaseConnectionCheck : CouchbaseHelperFunctions, JSONDocBuilderConsumer, DRFunction
	{
		public String describe()
		{
			String result = "<rsb:info><rsb:output name='*' desc='' /></rsb:info>";
			return result;
		}

		public void Process(TransformContext cb) {
			Init(cb);

			CouchbaseResponseCollector supportConnection = new CouchbaseResponseCollector(cb);
			supportConnection.HandleContent(true);
			connect("GET", "/pools", null, null, supportConnection);
			
			
			JSONTraverser sa = new JSONTraverser(cb);
			sa.SetQuiet(true);
			sa.SetContentHandler(this);
			sa.SetStrict(false);
			sa.SetXPath("$");
			sa.SetJSONString(supportConnection.GetResponse());
			sa.Run();	

		}

		public void handle(TransformContext transformer)
		{
			transformer.addResultColumn("success","true");
			transformer.endResultRow();
		}
	}
	internal sealed class JSONDocBuilder : JSONDocBuilderConsumer
	{
		public String user;
		public String pass;

		public void handle(TransformContext d)
		{
			if(!StaticHelper.isNullOrEmpty(user) && !StaticHelper.isNullOrEmpty(pass))
				return;

			user = d.getItem().getValue("user");
			pass = d.getItem().getValue("pass");

		}
		
	}
}
