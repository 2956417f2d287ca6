using System.IO;

namespace ehp200V
{
	abstract internal class SKd
	{
		/// <summary>
		/// Set only by the parameterized constructors; bS builds R from it.
		/// </summary>
		public gMn N;

		public gYv H = new gYv();

		public gYv e = new gYv();

		public gYv I = new gYv();

		public nKT<string> g = new nKT<string>();

		public nKT<string> p = new nKT<string>();

		public Sl R;

		/// <summary>
		/// SKv.bg sets this from its reader, and SKj.Oe runs its error-body check only when it is 0
		/// or 1.
		/// </summary>
		protected internal int C = 0;


		public abstract void OP(string savedData);

		public abstract void Oy(gMn dBParms);

		public abstract void OA(object curWriter);

		public abstract void bf();

		public abstract void dz(char[] queueData, int beginProcessing, int charactersProcessed);

		public abstract void bg();

		public SKd()
		{
		}
		public SKd(gMn dBParms) : this(dBParms, true)
		{
		}



		public SKd(gMn dBParms, bool init)
		{
			N = dBParms;
			Oy(dBParms);
			if (init)
			{
				bf();
			}
		}

		public virtual void bS()
		{
			R = new Sl(N);
		}

		/// <summary>
		/// Runtime type tests run in the order shown; any type not listed returns Default.
		/// </summary>
		public SKU U()
		{
			if (this is SKv)
			{
				return SKU.Json;
			}
			if (this is SKa)
			{
				return SKU.JsonRows;
			}
			if (this is SKI)
			{
				return SKU.JsonAggregate;
			}
			if (this is SKW)
			{
				return SKU.JsonExtended;
			}
			if (this is SCK)
			{
				return SKU.Xml;
			}
			if (this is SCC)
			{
				return SKU.XmlRows;
			}
			if (this is SCl)
			{
				return SKU.XmlAggregate;
			}
			if (this is SCp)
			{
				return SKU.XmlExtended;
			}
			if (this is SKM)
			{
				return SKU.File;
			}
			if (this is SKl)
			{
				return SKU.Csv;
			}
			return SKU.Default;
		}

		public void B(gMn dBParms)
		{
			// An SKx stored under "OpSettings" supplies all five collections; the indexed
			// parameters are read through v only when none is stored.
			SKx opSettings = (SKx)dBParms.Hn("OpSettings");
			if (opSettings == null)
			{
				v(dBParms);
				return;
			}
			H.v(opSettings.B());
			e.v(opSettings.p());
			g.B(opSettings.v());
			p.B(opSettings.D());
			I.v(opSettings.U());
		}

		/// <summary>
		/// SKM takes its path from the "filepath" parameter. Values without a branch here, such as
		/// Default, Csv, XmlAggregate and XmlExtended, produce an SKr.
		/// </summary>
		public static SKd q(SKU driverResponseType, gMn dBParms)
		{
			if (driverResponseType == SKU.Json)
			{
				return new SKv(dBParms);
			}
			if (driverResponseType == SKU.JsonRows)
			{
				return new SKa(dBParms);
			}
			if (driverResponseType == SKU.JsonAggregate)
			{
				return new SKI(dBParms);
			}
			if (driverResponseType == SKU.JsonExtended)
			{
				return new SKW(dBParms);
			}
			if (driverResponseType == SKU.JsonAlternate)
			{
				return new SKo(dBParms);
			}
			if (driverResponseType == SKU.Xml)
			{
				return new SCK(dBParms);
			}
			if (driverResponseType == SKU.XmlRows)
			{
				return new SCC(dBParms);
			}
			if (driverResponseType == SKU.File)
			{
				return new SKM(dBParms, dBParms.Wu("filepath"));
			}
			return new SKr(dBParms);
		}

		public void v(gMn dBParms)
		{
			// Each loop runs up to WQ of its name key and reads the path and the name at the same
			// index. With two aggregatename entries, H gets (aggregatepath 0, aggregatename 0) and
			// then (aggregatepath 1, aggregatename 1). g and p take one value per index.
			for (int i = 0; i < dBParms.WQ("aggregatename"); i++)
			{
				H.s(dBParms.Pj("aggregatepath", i), dBParms.Pj("aggregatename", i));
			}
			for (int j = 0; j < dBParms.WQ("elementname"); j++)
			{
				e.s(dBParms.Pj("elementpath", j), dBParms.Pj("elementname", j));
			}
			for (int k = 0; k < dBParms.WQ("repeatelementxpath"); k++)
			{
				g.Add(dBParms.Pj("repeatelementxpath", k));
			}
			for (int l = 0; l < dBParms.WQ("subrepeatelement"); l++)
			{
				p.Add(dBParms.Pj("subrepeatelement", l));
			}
			for (int m = 0; m < dBParms.WQ("delimitedname"); m++)
			{
				I.s(dBParms.Pj("delimitedpath", m), dBParms.Pj("delimitedname", m));
			}
		}

		/// <summary>
		/// Returns null unless overridden, as SKI and SKa do.
		/// </summary>
		public virtual string bd()
		{
			return null;
		}
	}
}
