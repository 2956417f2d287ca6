using System;
using System.Runtime.InteropServices;
using rsbip150F;

namespace App.Items
{
	/// <summary>
	/// Query the schema.
	/// </summary>
	internal class SelectOperation : fKK, RY, Ke
	{
		private int rowCount = 0;
		private int limit = 0;
		private int startIndex = -1;
		private int endIndex = -1;

		///////////////////////////////////////////////////////////////////////
		// RY Implementation
		///////////////////////////////////////////////////////////////////////
		public string GetDescription() 
		{ 
			string description = "";
			return description;
		}

		private fvx context; 
			
		public void Execute(fvx input)
		{
			context = input;

			fjd item = context.Pd();

			fHd.ff(context.Pg(), item, false);
			fKY.m(context, item);

			// get our query and say how many we should return..
			fan languageService = (fan)context.PL("language.service");
			fjd connection = languageService.Pd("_connection");
			fjd query = languageService.Pd("_query");
			this.limit = fHd.p(query.GetAttr("limit"), -1);

			// configure our limitations
			int pageSize = fHd.p(item.GetAttr("pagesize"), 20);
			// The continuation token has the form "rowCount|startIndex|endIndex" and is written by
			// ProcessRows. If the token is absent, all three values keep their defaults and paging
			// starts at row 1.
			if (!fHd.@if(context.PK("rows@next")))
			{
				string[] parts = fHd.D(context.PK("rows@next"), false, '|');
				rowCount = fHd.p(parts[0], -1);
				this.startIndex = fHd.p(parts[1], -1);
				endIndex = fHd.p(parts[2], -1);
			}
			// stop when the limit is reached or the last page came back short
			if ((limit > 0 && rowCount >= limit) || (endIndex > 0 && endIndex > rowCount))
			{
				return;
			}

			// first round uses our query's limits
			this.startIndex = rowCount + 1;
			// Each page is a 1-based inclusive range. With limit 0 or less, a plain page is
			// requested: rowCount 40 and pageSize 20 give rows 41 to 60. With a limit, the page is
			// clipped to what remains: limit 50 and rowCount 40 give rows 41 to 50.
			endIndex = limit > 0 ? rowCount + ((limit - rowCount) > pageSize ? pageSize : limit - rowCount) : rowCount + pageSize;

			//
			// now configure our grabbing the schema
			// columns/tables
			//
			item.SetAttr("connectionobject", fKY.U(context));
			string tbl = item.GetAttr("Table");
			string uri = R(context, tbl, "SELECT", this.startIndex, endIndex);

			item.SetAttr("uri", uri);
			item.SetAttr("repeatelement", "/response/result/" + tbl + "/row");
			item.SetAttr("errormsgxpath", "/response/error/message");
			p.Clear();
			context.gY(new fsI(), item, this);

			ProcessRows();
		}

		/// <summary>
		/// Emits one result row per buffered dataset. rowCount is a running total across all pages,
		/// not a count within this page.
		/// </summary>
		public void ProcessRows()
		{
			bool bBreak = false;

			// configure all our rows/datasets, so that we can
			// resolve the XML correctly at the end/get
			// pages/etc..
			for (int i = 0; (i < p.l() && !bBreak); i++)
			{
				fvT dataset =
					(fvT)p.J(i);

				bool asIsKeyVar = true;

				fqj attrs =
					dataset.F("fl*@val");
				for (int j = 0; j < attrs.l(); j++)
				{
					// Repeated FL elements come back as "fl", "fl_1", "fl_2" and so on. The value
					// lookup is 1-based, so the name at index j pairs with the value at j + 1.
					string name =
						j == 0 ? dataset.l("fl@val") : dataset.l("fl_" + j + "@val");

					string val =
						dataset.F("fl", j + 1);

					//
					// we need to re-name the PKs 
					// to ID so generics can grab the "primary key" 
					// and override the web service call
					//
					if (asIsKeyVar == true && name.EndsWith("ID"))
					{
						context.At("ID", val);
						asIsKeyVar = false;
					}
					else
					{
						name = fHd.ir(name);
						if (name.EndsWith("_")) {
							name = fcf.G(name, 0, name.Length - 1);
						}
						context.At(name, val);
					}
				}

				// update our total count..
				rowCount++;

				// do we need to add "continues"?
				if (!bBreak)
				{
					// Every row carries the current token, so the next call resumes after the last
					// row that was emitted.
					context.At("rows@next", rowCount + "|" + this.startIndex + "|" + endIndex);
				}

				//
				// finish (standard metadata stuff)
				context.Pt();

				// see if we should continue
				bBreak = (limit > 0) ? rowCount == limit : false;
			}
		}

		public void HandleRow(fjd row)
		{
			// Rows are only buffered here. They are emitted by ProcessRows after the whole
			// response has been parsed.
			fvT dataset = ((fjq)row).Pr();
			p.Add(dataset);
		}
	}
}
