/*
 * Wraps another SMQ and forwards every call to it, except NP, which copies an item by passing it
 * through a temporary local file.
 */
using System;
using System.IO;
namespace rxo220u
{
	internal class StQ : SMQ, IX
	{

		private readonly SMQ inner;

		private readonly SeV output;

		private readonly Seh config;

		public StQ(SMQ inner, SeV output, Seh config)
		{
			this.inner = inner;
			this.output = output;
			this.config = config;
		}

		public void Fr(SeS item)
		{
			this.inner.Fr(item);
		}

		public SIl Fv(SeS item)
		{
			return this.inner.Fv(item);
		}

		public void Bk()
		{
			this.inner.Bk();
		}

		public bool Fu(SeS item)
		{
			return this.inner.Fu(item);
		}

		public void NP(SeS source, SeS target)
		{
			string tempPath = string.Concat(new string[]
			{
				pO.T(),
				"\\",
				pO.w(),
				"_",
				source.G()
			});
			// The current output is saved so the finally block can put it back after the temporary
			// redirect.
			SMS previous = this.output.Y();
			cIZ content = null;
			SMA tempOutput = null;
			try
			{
				try
				{
					tempOutput = new SMA(tempPath);
					this.output.Y(tempOutput);
					content = new ckB(tempPath);
					// Fr runs while output points at the temp file; the file is then read back
					// through content and passed to Ng, with target's path extended by "/" and the
					// source name.
					this.Fr(source);
					target.U(target.S() + "/" + source.G());
					this.Ng(target, content);
				}
				catch (Exception e)
				{
					Sen.E(this.config.R(), e);
					// Any failure is logged and rethrown as pS carrying pO.Fh's text for it.
					throw new pS(pO.Fh(e));
				}
			}
			finally
			{
				// Output is restored first, then content and tempOutput are released; an
				// IOException there is only logged, and pO.WO removes the temp file in every case.
				this.output.Y(previous);
				try
				{
					if (content != null)
					{
						content.Jt();
					}
					if (tempOutput != null)
					{
						tempOutput.yI();
					}
				}
				catch (IOException e2)
				{
					Sen.E(this.config.R(), e2);
				}
				pO.WO(tempPath);
			}
		}

		public void NQ(SeS source, SeS target)
		{
			this.inner.NQ(source, target);
		}

		public void Ng(SeS target, cIZ content)
		{
			this.inner.Ng(target, content);
		}

		public void yI()
		{
			this.inner.yI();
		}

	}

}
