using owo220a;
using owo4d9;
using ysH;
using yqN;

namespace owo220a
{
    #region Datasource

    /// <summary>
    /// Snowflake configuration after all dependencies have been resolved.
    /// </summary>
    internal sealed class SnowflakeDataSource : XII
    {
        #region Basic Configuration

        public override void WX()
        {
            // Configuration Settings
            XWN m_config = new XWN();

            SnowflakeConfiguration.Configure(m_config);

            // Grouping
            m_config.j(XWL.E, "General");

            // Universal Multiple Row
            m_config.j(XWL.cA, true);
            m_config.j(XWL.g, new string[] {"PreBuildBatchParameters"});

            // Parameter Rule
            m_config.j(XWL.X, typeof(SnowflakeMetadataRule));

            this.I("sf_arrow", m_config);
        }

        /// <summary>
        /// Dynamically determines the appropriate RTK configuration to select at runtime.
        /// </summary>
        /// <returns>The configuration key specifying the driver version to load.</returns>
        protected internal override string Wc()
        {
            dG dSNP = (dG) Wf();

            // Check Arrow connection setting
            return (dSNP.Ym("enablearrow", SnowflakeConfiguration.EnableArrowDefault)) ? "sf_arrow" : null;
        }

        #endregion
    }
    #endregion
}
