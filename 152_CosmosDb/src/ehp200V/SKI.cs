/*
 * Adapts an SZ to the SKd handler contract: every override forwards to the field g, which Oy
 * creates once with the same parameters. bf hands g the base path list and then e, after copying
 * H's entries into e.
 */
namespace ehp200V
{
	internal class SKI : SKd
	{
		/// <summary>
		/// Hides SKd.g, so the inherited path list has to be reached through base.g.
		/// </summary>
		public SZ g;

		public SKI()
		{
		}

		public SKI(gMn dBParms)
			: base(dBParms)
		{
		}

		public override void bS()
		{
			base.bS();
			g.Y(R);
		}

		public override void OP(string savedData)
		{
			g.L(savedData);
		}

		public override void Oy(gMn dBParms)
		{
			B(dBParms);
			// The base constructor calls Oy before this class's constructor body runs, so g is
			// created here; the null check keeps an SZ that already exists.
			if (g == null)
			{
				g = new SZ(dBParms);
			}
			base.g.B(p);
		}

		public override void OA(object curWriter)
		{
			if (curWriter != null && curWriter is Sj)
			{
				g.v((SQ)curWriter);
			}
		}

		public override void bf()
		{
			g.B(base.g);
			// H's keys are copied into e only when H.L() is positive, each key mapped to the value
			// H.B returns for it.
			if (H.L() > 0)
			{
				gYQ keys = H.G();
				while (keys.Of())
				{
					string text = (string)keys.OS();
					string text2 = (string)H.B(text);
					e.s(text, text2);
				}
			}
			g.fP(e);
		}

		public override void dz(char[] queueData, int beginProcessing, int charactersProcessed)
		{
			g.U(queueData, beginProcessing, charactersProcessed);
		}

		public override void bg()
		{
			if (g != null)
			{
				g.B();
			}
		}

		public override string bd()
		{
			string text = g.U();
			return text;
		}
	}
}
