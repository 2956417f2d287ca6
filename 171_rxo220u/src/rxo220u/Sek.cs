/*
 * An SMQ that routes Fr through a new SRY and Fv through a new SeZ, each built from the stored
 * manager, properties and parameters. The remaining members pass straight to the inner SMQ.
 */
namespace rxo220u
{
    internal class Sek : SMQ, IX
    {
        private readonly SMQ m_objectDataManager;
        private readonly Seh m_connectionProperties;
        private readonly SeV m_parameters;

        public Sek(SMQ objectDataManager, Seh connectionProperties, SeV parameters)
        {
            m_objectDataManager = objectDataManager;
            m_connectionProperties = connectionProperties;
            m_parameters = parameters;
        }

        public void Fr(SeS dataStream)
        {
            // A new SRY is made for every call, so no state from one call carries over to the
            // next.
            SRY targetManager = new SRY(m_objectDataManager, m_connectionProperties, m_parameters);
            targetManager.d(dataStream);
        }

        public SIl Fv(SeS dataStreamPath)
        {
            // The list comes from R() after d has run on the same SeZ.
            SeZ streamTargetManager = new SeZ(m_objectDataManager, m_connectionProperties, m_parameters);
            streamTargetManager.d(dataStreamPath);
            SIl result = streamTargetManager.R();
            return result;
        }

        public void Bk()
        {
            m_objectDataManager.Bk();
        }

        public bool Fu(SeS dataStream)
        {
            bool result = m_objectDataManager.Fu(dataStream);
            return result;
        }

        public void NP(SeS sourceDataStream, SeS targetDataStream)
        {
            m_objectDataManager.NP(sourceDataStream, targetDataStream);
        }

        public void NQ(SeS sourceDataStream, SeS targetDataStream)
        {
            m_objectDataManager.NQ(sourceDataStream, targetDataStream);
        }

        public void Ng(SeS dataStream, cIZ accessType)
        {
            m_objectDataManager.Ng(dataStream, accessType);
        }

        public void yI()
        {
            m_objectDataManager.yI();
        }
    }
}
