/*
 * Fetches the signed-in Google user's email addresses, names and photos from the People API, using
 * the token input as a Bearer credential. It parses the JSON reply and, in gY, outputs Emails,
 * Name and PhotoUrl.
 */
using System;

using MelmeTro;
using MelmeTro.Core.Schema;
using MelmeTro.StoredProcedures;
using MelmeTro.DataProvider;
using CR;
using MelmeTro.ConnectionServer;

namespace dwo240f
{
	internal class JZT : RSBOperation, WA {
		
		public System.String Info()
		{
			System.String info = null;
			
			return info;
		}

		private System.String peopleUrl = "https://people.googleapis.com/v1/people/me?personFields=";
		
		public void Exec(RSBContext context) {
			VJ f = new VJ(context.GetInputItem(), IO.cQ(context));
			f.Q("Bearer " + context.GetInput("token"));
			f.Wv("application/json");
			// /json/error/message is added to f.RQ(), the list given to the VJ request.
			f.RQ().Add((System.Object)"/json/error/message");
			
			f.jQ(peopleUrl+LA.Gx("emailAddresses,names,photos"));
			
			Ju res = new Ju(f);
			JZ output = new JZ();
		    
			System.String strRes = output.o(res, "GET");
			
			Wf r = new Wf(context);
			
			r.w("/json");
			r.R((WA)this);
			r.gC(strRes, "/json");
		}
		
		public void gY(RSBContext context)
		{
			
			RSBItem resRaw = context.CreateItem();
            resRaw.UseVectorItem(true);
			LA.bP(context.GetOutputItem(), resRaw, false);
            // The values are copied into resRaw before the output item gets a new JAL and JAC, so
            // the outputs below are read from the copy.
            context.GetOutputItem().SetValues(new JAL());
            context.GetOutputItem().SetKeyIndex(new JAC());
			
			System.String emailsString = "";
			// Emails are joined with commas and no trailing comma: values a and b give "a,b", and
			// no values leave the string unset.
			for(int i = 0; i < resRaw.GetAttrCount("emailAddresses.value"); i++) {
				if(i != resRaw.GetAttrCount("emailAddresses.value")-1)
					emailsString += resRaw.GetAttr("emailAddresses.value", i) + ",";
				else
					emailsString += resRaw.GetAttr("emailAddresses.value", i);
			}
			
			context.SetOutput("Emails",emailsString);
			context.SetOutput("Name",resRaw.GetAttr("names.displayName"));
			context.SetOutput("PhotoUrl",resRaw.GetAttr("photos.url"));
			context.PushItem();
		}
	}
}
