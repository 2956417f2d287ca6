/*
 * Prepares a request for a single Exchange item from the query on the request context and sends it
 * through context.QU. KZ copies the response status back into the context and then finishes with
 * mX.
 */
using System;

namespace ceo150x
{
 internal class 	 GwZ: 	 Gwa,	 IP,	 wc
{


	private GQs	connection;
	private Gbr context;


	public void 	 Ke( 	 Gbr 	 request)
	{
		bool hasChangeKey;
		context=request;
		h(context);
		GoG service=(GoG)context.mR("language.service");
		connection=service.mQ("_connection");
		GQs query=service.mQ("_query");
		string table=query.GetAttr("table");
		string changeKey=query.GetAttr("EXCHANGE_ItemChangeKey");
		ccg.SetAttr("url",context.mw("server"));
		ccg.SetAttr("foldername",table.ToLower());
		ccg.SetAttr("itemid",context.mw("ItemId"));
		// Without a change key in the query, one is obtained from q using the table and the item
		// id.
		hasChangeKey=!Gss.VT(changeKey);
		if (!hasChangeKey)
		{
			ccg.SetAttr("itemchangekey",q(table,context.mw("ItemId")));
		}
		else
		{
			ccg.SetAttr("itemchangekey",changeKey);
		}

		// x is emptied before the request is handed to QU along with ccg and this object.
		x.Clear();
		context.QU(new GJc(),ccg,this);
	}


	public string 	 Xe()
	{
		GXf info=new GXf();
		info.Uj("<rsb:info                     desc='Deletes for an entity from Exchange.'>");
		info.Uj("<input name='*'               desc='Inputs may vary for various operations.' />");
		info.Uj("<output name='id'             desc='Id of the returned entity.' />");
		info.Uj("<output name='*'              desc='Entities may be returned with many values.' />");
		info.Uj("</rsb:info>");
		string text=info.ToString();
		return text;
	}


	public void KZ( 	 GQs 	 response)
	{
		// Response code, class and message text are each copied only when present, and mX is
		// called in every case.
		bool isEmpty=Gss.VT(response.GetAttr("ResponseCode"));
		if (!isEmpty)
		{
			context.XX("ResponseCode",response.GetAttr("ResponseCode"));
		}

		isEmpty=Gss.VT(response.GetAttr("ResponseClass"));
		if (!isEmpty)
		{
			context.XX("ResponseClass",response.GetAttr("ResponseClass"));
		}

		isEmpty=Gss.VT(response.GetAttr("MessageText"));
		if (!isEmpty)
		{
			context.XX("MessageText",response.GetAttr("MessageText"));
		}

		context.mX();
	}
}
}
