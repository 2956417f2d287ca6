/*
 * Runs an XML get operation. Exec reads options from the context, sets up the parser object J (an
 * Oq) with this instance as its receiver, then starts the parse with J.U. Parsed rows come back in
 * batches through gX. gX copies each raw item into the context's output item, adds response
 * headers if asked, joins aggregate values and pushes the item. After the parse, l(r) runs, any
 * exception stored in e is rethrown, and status values mapped to fixed keys in J.Q() decide
 * whether Exec throws. The row counter g and the limit s are shared between Exec and gX.
 */
using System;
using System.Collections.Generic;
using MelmeTro;

namespace dwo240f
{
	internal class VMZ : VMT, MelmeTro.RSBOperation, WO
	{
		public VMZ()
		{
		}

		/// <summary>
		/// Saved by Exec so that gX, which is called later during the parse, can read inputs and
		/// push output items.
		/// </summary>
		internal MelmeTro.RSBContext f;

		internal bool dtt = false; // PushRowsNext
		internal bool I = false; // PushResponseHeader
		/// <summary>
		/// Zero means no limit; gX stops a batch once g passes this value.
		/// </summary>
		internal int s = 0; // Limit
		/// <summary>
		/// Counts rows across all gX calls on this instance; Exec does not reset it.
		/// </summary>
		internal int g = 0; // Row Counter

		/// <summary>
		/// Aggregate path-to-name mapping, built in Exec and passed to the parser through J.m.
		/// </summary>
		internal JAC o;
		/// <summary>
		/// Split aggregate mapping from a path to an output attribute name; gX looks keys up as the
		/// lower-cased aggregate name, or that name plus "[j]".
		/// </summary>
		internal DPL<string, string> y;

		public string Info()
		{
			string x = "";
			return x;
		}

		public void Exec(MelmeTro.RSBContext r)
		{
			f = r;
			int pageSize;

			// When parsedata is false (the default is true), all parser setup is skipped and only
			// l(r) runs.
			bool parseData = LA.LS(r.GetInput("parsedata"), true);

			if (!parseData)
			{
				l(r);
				return;
			}

			// Giving pushresponseheader at all turns on header copying in gX; the values give the
			// header names.
			I = ((r.GetInputCount("pushresponseheader") > 0) ? true : false);
			dtt = LA.LS(r.GetInput("pushrowsnext"), false);

			s = LA.LQ(r.GetInput("Limit"), 0);

			// The page size defaults to 1000 and is capped by a positive Limit: Limit 200 with
			// PageSize 1000 gives 200.
			pageSize = LA.LQ(r.GetInput("PageSize"), 1000);
			if (s > 0 && s < pageSize)
				pageSize = s;

			// The decoding value is upper-cased, and dtq is true only when it matches NONE through
			// JqD.t.
			dts = LA.LU(r.GetInput("decoding"), "NONE").ToUpper();
			if (JqD.t(dts, "NONE")) dtq = true;
			else dtq = false;

			// J must exist and have this receiver before the options below are set and before J.U
			// starts the parse.
			J = new Oq(r);
			J.XV(this);

			// XML Parse Options
			J.Xa(pageSize);
			J.S(LA.LS(r.GetInput("usevectoritems"), false));
			J.w(LA.LU(r.GetInput("pushprefix"), ""));
			J.R(LA.LS(r.GetInput("outputprefix"), false));
			J.XP(LA.LS(r.GetInput("pushrepeatelementorder"), false));
			J.XS(LA.LS(r.GetInput("pushrowifmissingsubrepeat"), true));

			// Destorage Options
			JAC elementMapping = new JAC();
			// Checking the counts first means every index i in the loop has both a path and a
			// name.
			if (r.GetInputCount("elementmappath") != r.GetInputCount("elementmapname"))
				throw new RSBException("XMLGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
		
			for (int i = 0; i < r.GetInputItem().GetAttrCount("elementmappath"); i++)
				elementMapping.j(r.GetInput("elementmappath", i), r.GetInput("elementmapname", i));

			JAC arrayElementMapping = new JAC();
			if (r.GetInputCount("elementarraymappath") != r.GetInputCount("elementarraymapname"))
				throw new RSBException("XMLGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
			for (int i = 0; i < r.GetInputCount("elementarraymappath"); i++)
				arrayElementMapping.j(r.GetInput("elementarraymappath", i), r.GetInput("elementarraymapname", i));
			J.j(arrayElementMapping);

			// Aggregate Mapping
			o = new JAC();
			if (r.GetInputCount("aggregatepath") != r.GetInputCount("aggregatename"))
				throw new RSBException("XMLGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
			for (int i = 0; i < r.GetInputCount("aggregatepath"); i++)
				o.j(r.GetInput("aggregatepath", i), r.GetInput("aggregatename", i));
			J.m(o);
			J.XQ(LA.LU(r.GetInput("aggregateformat"), Oq.aly));

			// Delimited Mapping
			JAC delimitedMapping = new JAC();
			if (r.GetInputCount("delimitedpath") != r.GetInputCount("delimitedname"))
				throw new RSBException("XMLGetOps", "You must specify a delimitedpath for each delimitedname, and vice versa.");
			for (int i = 0; i < r.GetInputCount("delimitedpath"); i++)
				delimitedMapping.j(r.GetInput("delimitedpath", i), r.GetInput("delimitedname", i));
			J.b(delimitedMapping);
			J.XX(LA.LU(r.GetInput("fielddelimiter"), ","));

			// Split Aggregate Mapping
			y = new DPL<string, string>();
			if (r.GetInputCount("splitaggregatepath") != r.GetInputCount("splitaggregatename"))
				throw new RSBException("XMLGetOps", "You must specify a splitaggregatepath for each splitaggregatename, and vice versa.");
			for (int i = 0; i < r.GetInputCount("splitaggregatepath"); i++)
			{
				// With duplicate split paths, only the first name is kept.
				if (!y.ContainsKey(r.GetInput("splitaggregatepath", i)))
					y.e(r.GetInput("splitaggregatepath", i), r.GetInput("splitaggregatename", i));
			}

			// Status & Errors
			if (!LA.Gh(r.GetInput("resultcodexpath")))
				elementMapping.j(r.GetInput("resultcodexpath"), "resultcodexpath");
			if (!LA.Gh(r.GetInput("resultsuccesscode")))
				elementMapping.j(r.GetInput("resultsuccesscode"), "resultsuccesscode");
			if (!LA.Gh(r.GetInput("errormsgxpath")))
				elementMapping.j(r.GetInput("errormsgxpath"), "errormsgxpath");

			// Repeat Element List
			gEA<string> repeatElements = new gEA<string>();
			for (int i = 0; i < r.GetInputItem().GetAttrCount("repeatelement"); i++)
				repeatElements.Add(r.GetInput("repeatelement", i));

			J.y(LA.LS(r.GetInput("indexparentnodes"), true));

			// Sub repeats
			gEA<string> subRepeatElements = new gEA<string>();
			for (int i = 0; i < r.GetInputItem().GetAttrCount("subrepeatelement"); i++)
				subRepeatElements.Add(r.GetInput("subrepeatelement", i));
			J.K(subRepeatElements);

			// Actually parse things...
			J.U(elementMapping, repeatElements, LA.LS(r.GetInput("getallrepeatelementtags"), true));

			l(r);

			// An exception stored during the parse is rethrown before the status checks.
			if ((object)e != null)
				throw e;

			DPL<string, JAM<string>> results = J.Q();
			// Throws when the result code differs from resultsuccesscode, ignoring case, so "ok"
			// against "OK" passes. The error message mapping is checked only when no result code
			// was mapped.
			if (results.ContainsKey("resultcodexpath"))
			{
				if (!results.S("resultcodexpath").Pk(0).ToLower().Equals(r.GetInput("resultsuccesscode").ToLower()))
					throw new RSBException("XMLGetOps", results.S("").Pk(0));
			}
			else if (results.ContainsKey("errormsgxpath"))
				throw new RSBException("XMLGetOps", results.S("").Pk(0));
		}

		public void gY(MelmeTro.RSBContext r)
		{
		}

		/// <summary>
		/// Receives one batch of parsed rows and turns each into a pushed output item.
		/// </summary>
		public void gX(gEA<MelmeTro.RSBItem> items)
		{
			foreach (MelmeTro.RSBItem rawItem in items)
			{
				// g is raised before the check, so with s = 3 the fourth row calls S() and ends
				// the batch without being pushed.
				g++;
				if (s > 0 && g > s)
				{
					S();
					break;
				}

				bool bUseVectorItem = LA.LS(f.GetInput("usevectoritems"), false);

				// Adds the running row number to the raw row, so the output item gets it through
				// CopyFrom.
				if (dtt)
					rawItem.AppendAttr("rows@next", LA.Gj(g));

				// The same output item is reused for every row, so its attributes are cleared
				// before the raw row is copied in.
				MelmeTro.RSBItem parsedItem = f.GetOutputItem();
				parsedItem.UseVectorItem(bUseVectorItem);
				parsedItem.ClearAttrs("*");
				parsedItem.CopyFrom(rawItem);
				if (X != null && I)
				{
					DPL<string, string> headers = X.n();
					// Header names are lower-cased, looked up in X.n(), and written as "header:"
					// plus the name.
					for (int i = 0; i < f.GetInputCount("pushresponseheader"); i++)
					{
						string hdr = f.GetInput("pushresponseheader", i).ToLower();
						parsedItem.SetAttr("header:" + hdr, headers.S(hdr));
					}
				}

				int aggCount = f.GetInputCount("aggregatename");
				// For each aggregate name, vector mode finds the attribute by position through
				// GetAttrIndex; otherwise the values are counted by name.
				for (int i = 0; i < aggCount; i++)
				{
					string aggregateName = LA.LU(f.GetInput("aggregatename", i), "").ToLower();
					bool foundAgg = false;
					int pos = -1;
					if (bUseVectorItem)
					{
						pos = parsedItem.GetAttrIndex(aggregateName);
						if (pos >= 0)
							foundAgg = true;
					}
					else
					{
						if (parsedItem.GetAttrCount(aggregateName) > 0)
							foundAgg = true;
					}

					if (foundAgg)
					{
						string spiltAggregate = f.GetInput("aggregatename", i).ToLower();
						JqO combinerBuffer = new JqO();
						int valCount;
						if (bUseVectorItem)
							valCount = parsedItem.GetAttrCount(pos);
						else
							valCount = parsedItem.GetAttrCount(aggregateName);

						for (int j = 0; j < valCount; j++)
						{
							// A separator is added only when the buffer already has text: values
							// "a" and "b" become "a\r\nb", but an empty first value adds no
							// separator before the second.
							if (combinerBuffer.i() > 0)
								combinerBuffer.Pu("\r\n");
							if (bUseVectorItem)
								combinerBuffer.Pu(parsedItem.GetAttr(pos, j));
							else
								combinerBuffer.Pu(parsedItem.GetAttr(aggregateName, j));

							// Each value can also be mapped on its own by index, such as
							// "total[0]" for the first value of "total".
							string splitAggregateName = spiltAggregate + "[" + j + "]";
							if (y.ContainsKey(splitAggregateName))
								parsedItem.SetAttr(y.S(splitAggregateName), bUseVectorItem ? parsedItem.GetAttr(pos, j) : parsedItem.GetAttr(aggregateName, j));
						}

						// The whole joined text goes to the name mapped to the plain aggregate
						// name.
						if (y.ContainsKey(spiltAggregate))
							parsedItem.SetAttr(y.S(spiltAggregate), combinerBuffer.ToString());
					}
				}

				// Pushes only after every header and aggregate attribute is set.
				f.PushItem();
			}
		}
	}
}
