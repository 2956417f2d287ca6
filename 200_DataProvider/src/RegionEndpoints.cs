/*
 * Maps region names to object storage host names and builds request URLs and signed headers from
 * them. The static constructor fills a table, once, that maps each region key to a host prefix.
 * ResolveHost appends a fixed domain suffix to that prefix. BuildEndpointUrl turns a region,
 * bucket, method and path-and-query into an https URL, and uses the region itself as the host when
 * it contains a dot. SignGetRequest stamps a request with an x-amz-date header and an
 * authorization header computed from the same timestamp.
 */
using System;

namespace DataProvider
{
    internal class RegionEndpoints
    {
        /// <summary>
        /// Maps each region key to a host prefix and is written only by the static constructor.
        /// Values come back as object and are cast to string in ResolveHost.
        /// </summary>
        private static CookieJar DynamicHosts;

        // Initialize the host names from the cloud storage list
        static RegionEndpoints()
        {
            // The static constructor runs once, before the class is first used. If any Add here
            // throws, every later use of the class fails with TypeInitializationException.
            DynamicHosts = new CookieJar();
            // Each base key also appears with -cold, -flex, -smart, -vault and -standard, and
            // every variant maps to the base key's host, so the suffix never changes the host. For
            // us, the us-geo family maps to s3.us as well.
            DynamicHosts.Add("us", "s3.us");
            DynamicHosts.Add("us-standard", "s3.us");
            DynamicHosts.Add("us-cold", "s3.us");
            DynamicHosts.Add("us-flex", "s3.us");
            DynamicHosts.Add("us-smart", "s3.us");
            DynamicHosts.Add("us-vault", "s3.us");
            DynamicHosts.Add("us-geo", "s3.us");
            DynamicHosts.Add("us-geo-cold", "s3.us");
            DynamicHosts.Add("us-geo-flex", "s3.us");
            DynamicHosts.Add("us-geo-smart", "s3.us");
            DynamicHosts.Add("us-geo-vault", "s3.us");
            DynamicHosts.Add("us-geo-standard", "s3.us");

            // The us-dallas keys and the dal-us-geo keys are two spellings that resolve to the
            // same s3.dal.us prefix; for example, us-dallas-cold and dal-us-geo-cold give one
            // host.
            DynamicHosts.Add("us-dallas", "s3.dal.us");
            DynamicHosts.Add("us-dallas-cold", "s3.dal.us");
            DynamicHosts.Add("us-dallas-flex", "s3.dal.us");
            DynamicHosts.Add("us-dallas-smart", "s3.dal.us");
            DynamicHosts.Add("us-dallas-vault", "s3.dal.us");
            DynamicHosts.Add("us-dallas-standard", "s3.dal.us");
            DynamicHosts.Add("dal-us-geo", "s3.dal.us");
            DynamicHosts.Add("dal-us-geo-cold", "s3.dal.us");
            DynamicHosts.Add("dal-us-geo-flex", "s3.dal.us");
            DynamicHosts.Add("dal-us-geo-smart", "s3.dal.us");
            DynamicHosts.Add("dal-us-geo-vault", "s3.dal.us");
            DynamicHosts.Add("dal-us-geo-standard", "s3.dal.us");

            // Same two-spelling pattern: the us-sanjose keys and the sjc-us-geo keys all give
            // s3.sjc.us.
            DynamicHosts.Add("us-sanjose", "s3.sjc.us");
            DynamicHosts.Add("us-sanjose-cold", "s3.sjc.us");
            DynamicHosts.Add("us-sanjose-flex", "s3.sjc.us");
            DynamicHosts.Add("us-sanjose-smart", "s3.sjc.us");
            DynamicHosts.Add("us-sanjose-vault", "s3.sjc.us");
            DynamicHosts.Add("us-sanjose-standard", "s3.sjc.us");
            DynamicHosts.Add("sjc-us-geo", "s3.sjc.us");
            DynamicHosts.Add("sjc-us-geo-cold", "s3.sjc.us");
            DynamicHosts.Add("sjc-us-geo-flex", "s3.sjc.us");
            DynamicHosts.Add("sjc-us-geo-smart", "s3.sjc.us");
            DynamicHosts.Add("sjc-us-geo-vault", "s3.sjc.us");
            DynamicHosts.Add("sjc-us-geo-standard", "s3.sjc.us");

            // The us-washington keys and the wdc-us-geo keys all give s3.wdc.us.
            DynamicHosts.Add("us-washington", "s3.wdc.us");
            DynamicHosts.Add("us-washington-cold", "s3.wdc.us");
            DynamicHosts.Add("us-washington-flex", "s3.wdc.us");
            DynamicHosts.Add("us-washington-smart", "s3.wdc.us");
            DynamicHosts.Add("us-washington-vault", "s3.wdc.us");
            DynamicHosts.Add("us-washington-standard", "s3.wdc.us");
            DynamicHosts.Add("wdc-us-geo", "s3.wdc.us");
            DynamicHosts.Add("wdc-us-geo-cold", "s3.wdc.us");
            DynamicHosts.Add("wdc-us-geo-flex", "s3.wdc.us");
            DynamicHosts.Add("wdc-us-geo-smart", "s3.wdc.us");
            DynamicHosts.Add("wdc-us-geo-vault", "s3.wdc.us");
            DynamicHosts.Add("wdc-us-geo-standard", "s3.wdc.us");

            // us-south has only the base key and its five suffix variants, with no second
            // spelling, and its prefix keeps the key whole, giving s3.us-south.
            DynamicHosts.Add("us-south", "s3.us-south");
            DynamicHosts.Add("us-south-cold", "s3.us-south");
            DynamicHosts.Add("us-south-flex", "s3.us-south");
            DynamicHosts.Add("us-south-smart", "s3.us-south");
            DynamicHosts.Add("us-south-vault", "s3.us-south");
            DynamicHosts.Add("us-south-standard", "s3.us-south");

            // us-east has the same six-key shape as us-south and gives s3.us-east, a different
            // prefix from plain us.
            DynamicHosts.Add("us-east", "s3.us-east");
            DynamicHosts.Add("us-east-standard", "s3.us-east");
            DynamicHosts.Add("us-east-cold", "s3.us-east");
            DynamicHosts.Add("us-east-flex", "s3.us-east");
            DynamicHosts.Add("us-east-smart", "s3.us-east");
            DynamicHosts.Add("us-east-vault", "s3.us-east");

            // The eu family mirrors us: eu and eu-geo, with every suffix, give s3.eu.
            DynamicHosts.Add("eu", "s3.eu");
            DynamicHosts.Add("eu-cold", "s3.eu");
            DynamicHosts.Add("eu-flex", "s3.eu");
            DynamicHosts.Add("eu-smart", "s3.eu");
            DynamicHosts.Add("eu-vault", "s3.eu");
            DynamicHosts.Add("eu-standard", "s3.eu");
            DynamicHosts.Add("eu-geo", "s3.eu");
            DynamicHosts.Add("eu-geo-cold", "s3.eu");
            DynamicHosts.Add("eu-geo-flex", "s3.eu");
            DynamicHosts.Add("eu-geo-smart", "s3.eu");
            DynamicHosts.Add("eu-geo-vault", "s3.eu");
            DynamicHosts.Add("eu-geo-standard", "s3.eu");

            // The eu-amsterdam keys and the ams-eu-geo keys give s3.ams.eu; the ams03 keys further
            // down map to a different prefix, s3.ams03.
            DynamicHosts.Add("eu-amsterdam", "s3.ams.eu");
            DynamicHosts.Add("eu-amsterdam-cold", "s3.ams.eu");
            DynamicHosts.Add("eu-amsterdam-flex", "s3.ams.eu");
            DynamicHosts.Add("eu-amsterdam-smart", "s3.ams.eu");
            DynamicHosts.Add("eu-amsterdam-vault", "s3.ams.eu");
            DynamicHosts.Add("eu-amsterdam-standard", "s3.ams.eu");
            DynamicHosts.Add("ams-eu-geo", "s3.ams.eu");
            DynamicHosts.Add("ams-eu-geo-cold", "s3.ams.eu");
            DynamicHosts.Add("ams-eu-geo-flex", "s3.ams.eu");
            DynamicHosts.Add("ams-eu-geo-smart", "s3.ams.eu");
            DynamicHosts.Add("ams-eu-geo-vault", "s3.ams.eu");
            DynamicHosts.Add("ams-eu-geo-standard", "s3.ams.eu");

            // The eu-frankfurt keys and the fra-eu-geo keys all give s3.fra.eu.
            DynamicHosts.Add("eu-frankfurt", "s3.fra.eu");
            DynamicHosts.Add("eu-frankfurt-cold", "s3.fra.eu");
            DynamicHosts.Add("eu-frankfurt-flex", "s3.fra.eu");
            DynamicHosts.Add("eu-frankfurt-smart", "s3.fra.eu");
            DynamicHosts.Add("eu-frankfurt-vault", "s3.fra.eu");
            DynamicHosts.Add("eu-frankfurt-standard", "s3.fra.eu");
            DynamicHosts.Add("fra-eu-geo", "s3.fra.eu");
            DynamicHosts.Add("fra-eu-geo-cold", "s3.fra.eu");
            DynamicHosts.Add("fra-eu-geo-flex", "s3.fra.eu");
            DynamicHosts.Add("fra-eu-geo-smart", "s3.fra.eu");
            DynamicHosts.Add("fra-eu-geo-vault", "s3.fra.eu");
            DynamicHosts.Add("fra-eu-geo-standard", "s3.fra.eu");

            // The eu-milan keys and the mil-eu-geo keys give s3.mil.eu, separate from the mil01
            // keys below, which give s3.mil01.
            DynamicHosts.Add("eu-milan", "s3.mil.eu");
            DynamicHosts.Add("eu-milan-cold", "s3.mil.eu");
            DynamicHosts.Add("eu-milan-flex", "s3.mil.eu");
            DynamicHosts.Add("eu-milan-smart", "s3.mil.eu");
            DynamicHosts.Add("eu-milan-vault", "s3.mil.eu");
            DynamicHosts.Add("eu-milan-standard", "s3.mil.eu");
            DynamicHosts.Add("mil-eu-geo", "s3.mil.eu");
            DynamicHosts.Add("mil-eu-geo-cold", "s3.mil.eu");
            DynamicHosts.Add("mil-eu-geo-flex", "s3.mil.eu");
            DynamicHosts.Add("mil-eu-geo-smart", "s3.mil.eu");
            DynamicHosts.Add("mil-eu-geo-vault", "s3.mil.eu");
            DynamicHosts.Add("mil-eu-geo-standard", "s3.mil.eu");

            // eu-es keeps the key whole in its prefix, giving s3.eu-es, and the eu-gb group that
            // follows does the same, giving s3.eu-gb.
            DynamicHosts.Add("eu-es", "s3.eu-es");
            DynamicHosts.Add("eu-es-cold", "s3.eu-es");
            DynamicHosts.Add("eu-es-flex", "s3.eu-es");
            DynamicHosts.Add("eu-es-smart", "s3.eu-es");
            DynamicHosts.Add("eu-es-vault", "s3.eu-es");
            DynamicHosts.Add("eu-es-standard", "s3.eu-es");

            DynamicHosts.Add("eu-gb", "s3.eu-gb");
            DynamicHosts.Add("eu-gb-cold", "s3.eu-gb");
            DynamicHosts.Add("eu-gb-flex", "s3.eu-gb");
            DynamicHosts.Add("eu-gb-smart", "s3.eu-gb");
            DynamicHosts.Add("eu-gb-vault", "s3.eu-gb");
            DynamicHosts.Add("eu-gb-standard", "s3.eu-gb");

            // Two names share one host here: the eu-germany keys and the eu-de keys all give
            // s3.eu-de, so a caller may pass either spelling.
            DynamicHosts.Add("eu-germany", "s3.eu-de");
            DynamicHosts.Add("eu-germany-cold", "s3.eu-de");
            DynamicHosts.Add("eu-germany-flex", "s3.eu-de");
            DynamicHosts.Add("eu-germany-smart", "s3.eu-de");
            DynamicHosts.Add("eu-germany-vault", "s3.eu-de");
            DynamicHosts.Add("eu-germany-standard", "s3.eu-de");
            DynamicHosts.Add("eu-de", "s3.eu-de");
            DynamicHosts.Add("eu-de-cold", "s3.eu-de");
            DynamicHosts.Add("eu-de-flex", "s3.eu-de");
            DynamicHosts.Add("eu-de-smart", "s3.eu-de");
            DynamicHosts.Add("eu-de-vault", "s3.eu-de");
            DynamicHosts.Add("eu-de-standard", "s3.eu-de");

            // ap and ap-geo, with every suffix, give s3.ap.
            DynamicHosts.Add("ap", "s3.ap");
            DynamicHosts.Add("ap-cold", "s3.ap");
            DynamicHosts.Add("ap-flex", "s3.ap");
            DynamicHosts.Add("ap-smart", "s3.ap");
            DynamicHosts.Add("ap-vault", "s3.ap");
            DynamicHosts.Add("ap-standard", "s3.ap");
            DynamicHosts.Add("ap-geo", "s3.ap");
            DynamicHosts.Add("ap-geo-cold", "s3.ap");
            DynamicHosts.Add("ap-geo-flex", "s3.ap");
            DynamicHosts.Add("ap-geo-smart", "s3.ap");
            DynamicHosts.Add("ap-geo-vault", "s3.ap");
            DynamicHosts.Add("ap-geo-standard", "s3.ap");

            // The ap-tokyo keys and the tok-ap-geo keys give s3.tok.ap, which differs from the
            // s3.jp-tok prefix used by the ap-japan and jp-tok keys below.
            DynamicHosts.Add("ap-tokyo", "s3.tok.ap");
            DynamicHosts.Add("ap-tokyo-cold", "s3.tok.ap");
            DynamicHosts.Add("ap-tokyo-flex", "s3.tok.ap");
            DynamicHosts.Add("ap-tokyo-smart", "s3.tok.ap");
            DynamicHosts.Add("ap-tokyo-vault", "s3.tok.ap");
            DynamicHosts.Add("ap-tokyo-standard", "s3.tok.ap");
            DynamicHosts.Add("tok-ap-geo", "s3.tok.ap");
            DynamicHosts.Add("tok-ap-geo-cold", "s3.tok.ap");
            DynamicHosts.Add("tok-ap-geo-flex", "s3.tok.ap");
            DynamicHosts.Add("tok-ap-geo-smart", "s3.tok.ap");
            DynamicHosts.Add("tok-ap-geo-vault", "s3.tok.ap");
            DynamicHosts.Add("tok-ap-geo-standard", "s3.tok.ap");

            // The ap-seoul keys and the seo-ap-geo keys give s3.seo.ap, while the seo01 keys below
            // have their own prefix, s3.seo01.
            DynamicHosts.Add("ap-seoul", "s3.seo.ap");
            DynamicHosts.Add("ap-seoul-cold", "s3.seo.ap");
            DynamicHosts.Add("ap-seoul-flex", "s3.seo.ap");
            DynamicHosts.Add("ap-seoul-smart", "s3.seo.ap");
            DynamicHosts.Add("ap-seoul-vault", "s3.seo.ap");
            DynamicHosts.Add("ap-seoul-standard", "s3.seo.ap");
            DynamicHosts.Add("seo-ap-geo", "s3.seo.ap");
            DynamicHosts.Add("seo-ap-geo-cold", "s3.seo.ap");
            DynamicHosts.Add("seo-ap-geo-flex", "s3.seo.ap");
            DynamicHosts.Add("seo-ap-geo-smart", "s3.seo.ap");
            DynamicHosts.Add("seo-ap-geo-vault", "s3.seo.ap");
            DynamicHosts.Add("seo-ap-geo-standard", "s3.seo.ap");

            // The ap-hongkong keys and the hkg-ap-geo keys give s3.hkg.ap, while the hkg02 keys
            // below give s3.hkg02.
            DynamicHosts.Add("ap-hongkong", "s3.hkg.ap");
            DynamicHosts.Add("ap-hongkong-cold", "s3.hkg.ap");
            DynamicHosts.Add("ap-hongkong-flex", "s3.hkg.ap");
            DynamicHosts.Add("ap-hongkong-smart", "s3.hkg.ap");
            DynamicHosts.Add("ap-hongkong-vault", "s3.hkg.ap");
            DynamicHosts.Add("ap-hongkong-standard", "s3.hkg.ap");
            DynamicHosts.Add("hkg-ap-geo", "s3.hkg.ap");
            DynamicHosts.Add("hkg-ap-geo-cold", "s3.hkg.ap");
            DynamicHosts.Add("hkg-ap-geo-flex", "s3.hkg.ap");
            DynamicHosts.Add("hkg-ap-geo-smart", "s3.hkg.ap");
            DynamicHosts.Add("hkg-ap-geo-vault", "s3.hkg.ap");
            DynamicHosts.Add("hkg-ap-geo-standard", "s3.hkg.ap");

            // The ap-japan keys map to s3.jp-tok, the same prefix as the jp-tok keys, while the
            // jp-osa keys keep their own s3.jp-osa.
            DynamicHosts.Add("ap-japan", "s3.jp-tok");
            DynamicHosts.Add("ap-japan-cold", "s3.jp-tok");
            DynamicHosts.Add("ap-japan-flex", "s3.jp-tok");
            DynamicHosts.Add("ap-japan-smart", "s3.jp-tok");
            DynamicHosts.Add("ap-japan-vault", "s3.jp-tok");
            DynamicHosts.Add("ap-japan-standard", "s3.jp-tok");

            DynamicHosts.Add("jp-osa", "s3.jp-osa");
            DynamicHosts.Add("jp-osa-cold", "s3.jp-osa");
            DynamicHosts.Add("jp-osa-flex", "s3.jp-osa");
            DynamicHosts.Add("jp-osa-smart", "s3.jp-osa");
            DynamicHosts.Add("jp-osa-vault", "s3.jp-osa");
            DynamicHosts.Add("jp-osa-standard", "s3.jp-osa");

            DynamicHosts.Add("jp-tok", "s3.jp-tok");
            DynamicHosts.Add("jp-tok-cold", "s3.jp-tok");
            DynamicHosts.Add("jp-tok-flex", "s3.jp-tok");
            DynamicHosts.Add("jp-tok-smart", "s3.jp-tok");
            DynamicHosts.Add("jp-tok-vault", "s3.jp-tok");
            DynamicHosts.Add("jp-tok-standard", "s3.jp-tok");

            // The ap-sydney keys and the au-syd keys all give s3.au-syd.
            DynamicHosts.Add("ap-sydney", "s3.au-syd");
            DynamicHosts.Add("ap-sydney-cold", "s3.au-syd");
            DynamicHosts.Add("ap-sydney-flex", "s3.au-syd");
            DynamicHosts.Add("ap-sydney-smart", "s3.au-syd");
            DynamicHosts.Add("ap-sydney-vault", "s3.au-syd");
            DynamicHosts.Add("ap-sydney-standard", "s3.au-syd");
            DynamicHosts.Add("au-syd", "s3.au-syd");
            DynamicHosts.Add("au-syd-cold", "s3.au-syd");
            DynamicHosts.Add("au-syd-flex", "s3.au-syd");
            DynamicHosts.Add("au-syd-smart", "s3.au-syd");
            DynamicHosts.Add("au-syd-vault", "s3.au-syd");
            DynamicHosts.Add("au-syd-standard", "s3.au-syd");

            // From here on, each prefix is s3. followed by the base key unchanged; for example,
            // ams03-vault gives s3.ams03 and tor01-cold gives s3.tor01.
            DynamicHosts.Add("ams03", "s3.ams03");
            DynamicHosts.Add("ams03-cold", "s3.ams03");
            DynamicHosts.Add("ams03-flex", "s3.ams03");
            DynamicHosts.Add("ams03-smart", "s3.ams03");
            DynamicHosts.Add("ams03-vault", "s3.ams03");
            DynamicHosts.Add("ams03-standard", "s3.ams03");

            DynamicHosts.Add("che01", "s3.che01");
            DynamicHosts.Add("che01-cold", "s3.che01");
            DynamicHosts.Add("che01-flex", "s3.che01");
            DynamicHosts.Add("che01-smart", "s3.che01");
            DynamicHosts.Add("che01-vault", "s3.che01");
            DynamicHosts.Add("che01-standard", "s3.che01");

            DynamicHosts.Add("hkg02", "s3.hkg02");
            DynamicHosts.Add("hkg02-cold", "s3.hkg02");
            DynamicHosts.Add("hkg02-flex", "s3.hkg02");
            DynamicHosts.Add("hkg02-smart", "s3.hkg02");
            DynamicHosts.Add("hkg02-vault", "s3.hkg02");
            DynamicHosts.Add("hkg02-standard", "s3.hkg02");

            DynamicHosts.Add("mel01", "s3.mel01");
            DynamicHosts.Add("mel01-cold", "s3.mel01");
            DynamicHosts.Add("mel01-flex", "s3.mel01");
            DynamicHosts.Add("mel01-smart", "s3.mel01");
            DynamicHosts.Add("mel01-vault", "s3.mel01");
            DynamicHosts.Add("mel01-standard", "s3.mel01");

            DynamicHosts.Add("osl01", "s3.osl01");
            DynamicHosts.Add("osl01-cold", "s3.osl01");
            DynamicHosts.Add("osl01-flex", "s3.osl01");
            DynamicHosts.Add("osl01-smart", "s3.osl01");
            DynamicHosts.Add("osl01-vault", "s3.osl01");
            DynamicHosts.Add("osl01-standard", "s3.osl01");

            DynamicHosts.Add("sao01", "s3.sao01");
            DynamicHosts.Add("sao01-cold", "s3.sao01");
            DynamicHosts.Add("sao01-flex", "s3.sao01");
            DynamicHosts.Add("sao01-smart", "s3.sao01");
            DynamicHosts.Add("sao01-vault", "s3.sao01");
            DynamicHosts.Add("sao01-standard", "s3.sao01");

            DynamicHosts.Add("tor01", "s3.tor01");
            DynamicHosts.Add("tor01-cold", "s3.tor01");
            DynamicHosts.Add("tor01-flex", "s3.tor01");
            DynamicHosts.Add("tor01-smart", "s3.tor01");
            DynamicHosts.Add("tor01-vault", "s3.tor01");
            DynamicHosts.Add("tor01-standard", "s3.tor01");

            DynamicHosts.Add("seo01", "s3.seo01");
            DynamicHosts.Add("seo01-cold", "s3.seo01");
            DynamicHosts.Add("seo01-flex", "s3.seo01");
            DynamicHosts.Add("seo01-smart", "s3.seo01");
            DynamicHosts.Add("seo01-vault", "s3.seo01");
            DynamicHosts.Add("seo01-standard", "s3.seo01");

            DynamicHosts.Add("sng01", "s3.sng01");
            DynamicHosts.Add("sng01-cold", "s3.sng01");
            DynamicHosts.Add("sng01-flex", "s3.sng01");
            DynamicHosts.Add("sng01-smart", "s3.sng01");
            DynamicHosts.Add("sng01-vault", "s3.sng01");
            DynamicHosts.Add("sng01-standard", "s3.sng01");

            DynamicHosts.Add("mon01", "s3.mon01");
            DynamicHosts.Add("mon01-cold", "s3.mon01");
            DynamicHosts.Add("mon01-flex", "s3.mon01");
            DynamicHosts.Add("mon01-smart", "s3.mon01");
            DynamicHosts.Add("mon01-vault", "s3.mon01");
            DynamicHosts.Add("mon01-standard", "s3.mon01");

            DynamicHosts.Add("mex01", "s3.mex01");
            DynamicHosts.Add("mex01-cold", "s3.mex01");
            DynamicHosts.Add("mex01-flex", "s3.mex01");
            DynamicHosts.Add("mex01-smart", "s3.mex01");
            DynamicHosts.Add("mex01-vault", "s3.mex01");
            DynamicHosts.Add("mex01-standard", "s3.mex01");

            DynamicHosts.Add("mil01", "s3.mil01");
            DynamicHosts.Add("mil01-cold", "s3.mil01");
            DynamicHosts.Add("mil01-flex", "s3.mil01");
            DynamicHosts.Add("mil01-smart", "s3.mil01");
            DynamicHosts.Add("mil01-vault", "s3.mil01");
            DynamicHosts.Add("mil01-standard", "s3.mil01");

            DynamicHosts.Add("par01", "s3.par01");
            DynamicHosts.Add("par01-cold", "s3.par01");
            DynamicHosts.Add("par01-flex", "s3.par01");
            DynamicHosts.Add("par01-smart", "s3.par01");
            DynamicHosts.Add("par01-vault", "s3.par01");
            DynamicHosts.Add("par01-standard", "s3.par01");

            DynamicHosts.Add("sjc04", "s3.sjc04");
            DynamicHosts.Add("sjc04-cold", "s3.sjc04");
            DynamicHosts.Add("sjc04-flex", "s3.sjc04");
            DynamicHosts.Add("sjc04-smart", "s3.sjc04");
            DynamicHosts.Add("sjc04-vault", "s3.sjc04");
            DynamicHosts.Add("sjc04-standard", "s3.sjc04");

            // ca-tor and the br-sao group that follows use the same rule, giving s3.ca-tor and
            // s3.br-sao.
            DynamicHosts.Add("ca-tor", "s3.ca-tor");
            DynamicHosts.Add("ca-tor-cold", "s3.ca-tor");
            DynamicHosts.Add("ca-tor-flex", "s3.ca-tor");
            DynamicHosts.Add("ca-tor-smart", "s3.ca-tor");
            DynamicHosts.Add("ca-tor-vault", "s3.ca-tor");
            DynamicHosts.Add("ca-tor-standard", "s3.ca-tor");

            DynamicHosts.Add("br-sao", "s3.br-sao");
            DynamicHosts.Add("br-sao-cold", "s3.br-sao");
            DynamicHosts.Add("br-sao-flex", "s3.br-sao");
            DynamicHosts.Add("br-sao-smart", "s3.br-sao");
            DynamicHosts.Add("br-sao-vault", "s3.br-sao");
            DynamicHosts.Add("br-sao-standard", "s3.br-sao");
        }

        public static string BuildEndpointUrl(string cloudStorageRegion, string storageBucket, string method, string pathAndQuery)
        {
            string hostname, baseUri, resourcePath, absoluteUri;

            // check If the region is empty and throw an exception
            // We cannot derive region from the cloud storage credentials
            if (StringUtil.IsNullOrEmpty(cloudStorageRegion))
            {
                // The region is the only source of the host, so a null or empty region fails at
                // once instead of producing a URL.
                throw ErrorMessageFactory.CreateError("500", "A region could not be resolved for this bucket.", new object[0]);
            }

            // A region containing a dot is used as the host as given, so region my.host yields
            // host my.host with no table lookup; any other region goes through ResolveHost.
            hostname = (cloudStorageRegion.IndexOf('.') == -1) ? ResolveHost(cloudStorageRegion) : cloudStorageRegion;

            baseUri = "https://" + hostname;

            // A null or empty bucket adds nothing, so the method follows the host directly with a
            // single slash.
            if (!StringUtil.IsNullOrEmpty((storageBucket)))
                storageBucket = "/" + storageBucket;
            else
                storageBucket = "";

            resourcePath = storageBucket + "/" + method;
            // pathAndQuery is appended with no separator added, so it must bring its own leading ?
            // or / when one is needed.
            absoluteUri = baseUri + resourcePath + pathAndQuery;

            return absoluteUri;
        }

        /// <summary>
        ///  builds the standard IBM endpoint from the cloud storage region.
        /// </summary>
        /// <param name="cloudRegion"></param>
        /// <returns>the standard IBM endpoint for a customer's cloud storage region</returns>
        internal static string ResolveHost(string cloudRegion)
        {
            // The key is looked up in the table; when GetValue yields null, the suffix below is
            // skipped and null is returned to the caller.
            string domain = (string) DynamicHosts.GetValue(cloudRegion);

            // The fixed domain suffix is joined to the prefix, so us-east becomes s3.us-east
            // followed by that suffix.
            if (domain != null)
                domain += ".cloud-object-storage.appdomain.cloud";

            return domain;
        }

        // Provide a common way to sign requests
        public static void SignGetRequest(HttpRequest2 settings, string apiVersion, string region, string apiKey, string serviceCrn)
        {
            // One timestamp serves both the header and the signature. SigV4 checks the signed time
            // against x-amz-date, so the two must come from the same value.
            DateTimeParser requestInitTime = DateTimeParser.CreateRequestTime();

            // generate signature and Initialize the HTTP headers
            settings.SetHeader("x-amz-date", requestInitTime.GetAmzDate(""));
            // x-amz-date is set before GetHeaders is read, so the headers handed to the signer
            // include it. The signer receives the s3 service name, the region, the key, the
            // timestamp, serviceCrn, the method get, apiVersion, an empty string and those
            // headers.
            settings.SetAuthorization(
                SigV4Signer.BuildAuthorizationHeader("s3", region, apiKey, requestInitTime,
                    serviceCrn, "get", apiVersion, "", settings.GetHeaders()));
        }
    }
}
