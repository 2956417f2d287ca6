/*
 * Fetches the next block of an earlier SOAP query through queryMore. qG rejects a call without
 * querylocator or query. It then fills diz with the endpoint, operation, locator and headers: an
 * optional batchSize QueryOptions, call options, text from b and an optional AllOrNoneHeader.
 * Records under queryMoreResponse/result/records are read by the reader from g or by a COL set up
 * for joins, and diz.m and diz.t end up in U and W.
 */
namespace zenrovik
{
	internal class COs : CLf, nu
	{
		public string uc()
		{
			string result = null;
			return result;
		}

		public void qG(XRV c)
		{
			if (fb.hL(c.Lw("querylocator")))
			{
				throw COj.D("QueryException", "The 'querylocator' input attribute must be specified.", new object[0]);
			}
			if (fb.hL(c.Lw("query")))
			{
				throw COj.D("QueryException", "The 'query' input attribute must be specified.", new object[0]);
			}
			this.afo = c;
			string headers = null;
			this.R(c);
			this.diz.A(this.Q(c));
			this.diz.v("");
			this.diz.Z(COs.djb);
			this.diz.t("queryMore");
			if (!fb.hL(c.Lw("batchsize")))
			{
				headers = this.diz.p();
				headers = headers + "<QueryOptions><batchSize>" + c.Lw("batchsize") + "</batchSize></QueryOptions>";
				this.diz.Y(headers);
			}
			this.p(c, this.diz, c.Lw("calloptionsclient"));
			this.diz.p("queryLocator", c.Lw("querylocator"));
			this.diz.p(this.Q(c));
			headers = this.diz.p();
			headers += this.b(c, this.m);
			// The header is added only when AllOrNone parses as true, so its element text is
			// always the C# bool text 'True'.
			if (!fb.hL(c.Lw("AllOrNone")) && fb.hk(c.Lw("AllOrNone"), false))
			{
				headers = headers + "<AllOrNoneHeader><allOrNone>" + fb.hk(c.Lw("AllOrNone"), false) + "</allOrNone></AllOrNoneHeader>";
			}
			this.diz.Y(headers);
			// Join columns and mapping are fetched from the OP.Gc store under keys built from
			// rows@next. They are removed again in finally, whether or not reading succeeds.
			string joinColumnsKey = fb.Ci(COL.G, c.Lw("rows@next"));
			string joinMappingKey = fb.Ci(COL.d, c.Lw("rows@next"));
			bool useDefaultReader = fb.hk(c.Lw(""), false);
			CLQ reader;
			if (useDefaultReader)
			{
				reader = this.g();
			}
			else
			{
				COL recordReader = new COL(c);
				recordReader.F(c.Lw("aliasmapping"));
				recordReader.m("/Envelope/Body/queryMoreResponse/result/records");
				bool isJoin = CRh.Y(c.Lw("IsJoin"));
				if (isJoin)
				{
					recordReader.e(true);
					recordReader.t(c.Lw("JoinTables"));
					recordReader.g(CRh.Y(c.Lw("isP2cInnerJoin")));
					recordReader.p(CRh.Y(c.Lw("isC2pInnerJoin")));
					object joinColumns = OP.dt(OP.Gc(c), joinColumnsKey);
					if (joinColumns != null)
					{
						recordReader.R((Xbw)joinColumns);
					}
					object joinMapping = OP.dt(OP.Gc(c), joinMappingKey);
					if (joinMapping != null)
					{
						recordReader.Y((Xbe)joinMapping);
					}
				}
				reader = recordReader;
			}
			try
			{
				this.diz.C(reader);
				this.diz.F(fb.hk(c.Lw(""), false));
				reader.Bj();
				this.U = this.diz.m();
				((Cj)this).W = this.diz.t();
			}
			finally
			{
				OP.Gc(c).wh(joinColumnsKey);
				OP.Gc(c).wh(joinMappingKey);
				this.diz.C();
			}
		}
	}
}
