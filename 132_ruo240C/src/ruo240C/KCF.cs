/*
 * Chooses the batch executor for a connection: KCv when the batch mode matches KCm.k ("BCP"),
 * otherwise KCG, both built with the stored settings.
 */
namespace ruo240C
{
	internal sealed class KCF
	{
		protected internal Cm W;

		protected internal string Q;

		public KCF(Cm settings, string batchMode)
		{
			this.W = settings;
			this.Q = batchMode;
		}

		public mv O(KWx connection)
		{
			mv result;
			if (UK.Xd(this.Q, KCm.k))
			{
				result = new KCv(this.W, connection.Bu(), connection.BN());
			}
			else
			{
				result = new KCG(this.W, connection.Bu(), connection.BN());
			}
			return result;
		}
	}
}
