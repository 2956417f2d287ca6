/*
 * Turns region names into object-storage host names and request URLs, and signs GET requests. The
 * static constructor fills hostNames once with 300 pairs, each a region name and a host prefix.
 * ResolveHostName reads that table and appends a fixed domain suffix. BuildEndpointUrl uses
 * ResolveHostName for any region without a dot. PagedResponseHandler calls SignRequest when no
 * bearer token is set.
 */
using System;
using System.Linq.Expressions;

namespace AmazonS3Metadata
{
	internal class CosEndpointResolver
	{
		/// <summary>
		/// Shared by all calls. Every value begins with "s3.". The keys come in 50 groups of six: a
		/// base name, then the same name with -cold, -flex, -smart, -vault and -standard, all six
		/// sharing one prefix.
		/// </summary>
		private static KeyDictionary hostNames;

		/// <summary>
		/// Runs once before the class is first used, so the table is complete before any
		/// ResolveHostName call. This is the only place hostNames is assigned.
		/// </summary>
		static CosEndpointResolver()
		{
			hostNames = new KeyDictionary();
			// The bare us name and its five suffixed forms all give s3.us; for example us-cold
			// resolves to s3.us plus the domain suffix.
			hostNames.B((object)"us", (object)"s3.us");
			hostNames.B((object)"us-standard", (object)"s3.us");
			hostNames.B((object)"us-cold", (object)"s3.us");
			hostNames.B((object)"us-flex", (object)"s3.us");
			hostNames.B((object)"us-smart", (object)"s3.us");
			hostNames.B((object)"us-vault", (object)"s3.us");
			// The us-geo names share s3.us with the plain us names, so us-geo-vault and us-vault
			// produce the same host.
			hostNames.B((object)"us-geo", (object)"s3.us");
			hostNames.B((object)"us-geo-cold", (object)"s3.us");
			hostNames.B((object)"us-geo-flex", (object)"s3.us");
			hostNames.B((object)"us-geo-smart", (object)"s3.us");
			hostNames.B((object)"us-geo-vault", (object)"s3.us");
			hostNames.B((object)"us-geo-standard", (object)"s3.us");
			// Dallas names map to s3.dal.us, with the city code placed before the us part.
			hostNames.B((object)"us-dallas", (object)"s3.dal.us");
			hostNames.B((object)"us-dallas-cold", (object)"s3.dal.us");
			hostNames.B((object)"us-dallas-flex", (object)"s3.dal.us");
			hostNames.B((object)"us-dallas-smart", (object)"s3.dal.us");
			hostNames.B((object)"us-dallas-vault", (object)"s3.dal.us");
			hostNames.B((object)"us-dallas-standard", (object)"s3.dal.us");
			// The dal-us-geo spelling, with the city code first, reaches the same s3.dal.us prefix
			// as us-dallas.
			hostNames.B((object)"dal-us-geo", (object)"s3.dal.us");
			hostNames.B((object)"dal-us-geo-cold", (object)"s3.dal.us");
			hostNames.B((object)"dal-us-geo-flex", (object)"s3.dal.us");
			hostNames.B((object)"dal-us-geo-smart", (object)"s3.dal.us");
			hostNames.B((object)"dal-us-geo-vault", (object)"s3.dal.us");
			hostNames.B((object)"dal-us-geo-standard", (object)"s3.dal.us");
			// San Jose names give s3.sjc.us. They are separate from sjc04 further down, which
			// gives s3.sjc04.
			hostNames.B((object)"us-sanjose", (object)"s3.sjc.us");
			hostNames.B((object)"us-sanjose-cold", (object)"s3.sjc.us");
			hostNames.B((object)"us-sanjose-flex", (object)"s3.sjc.us");
			hostNames.B((object)"us-sanjose-smart", (object)"s3.sjc.us");
			hostNames.B((object)"us-sanjose-vault", (object)"s3.sjc.us");
			hostNames.B((object)"us-sanjose-standard", (object)"s3.sjc.us");
			// sjc-us-geo mirrors us-sanjose, so both spellings yield s3.sjc.us.
			hostNames.B((object)"sjc-us-geo", (object)"s3.sjc.us");
			hostNames.B((object)"sjc-us-geo-cold", (object)"s3.sjc.us");
			hostNames.B((object)"sjc-us-geo-flex", (object)"s3.sjc.us");
			hostNames.B((object)"sjc-us-geo-smart", (object)"s3.sjc.us");
			hostNames.B((object)"sjc-us-geo-vault", (object)"s3.sjc.us");
			hostNames.B((object)"sjc-us-geo-standard", (object)"s3.sjc.us");
			// Washington names give s3.wdc.us.
			hostNames.B((object)"us-washington", (object)"s3.wdc.us");
			hostNames.B((object)"us-washington-cold", (object)"s3.wdc.us");
			hostNames.B((object)"us-washington-flex", (object)"s3.wdc.us");
			hostNames.B((object)"us-washington-smart", (object)"s3.wdc.us");
			hostNames.B((object)"us-washington-vault", (object)"s3.wdc.us");
			hostNames.B((object)"us-washington-standard", (object)"s3.wdc.us");
			// wdc-us-geo and its suffixed forms reach s3.wdc.us, like the us-washington names.
			hostNames.B((object)"wdc-us-geo", (object)"s3.wdc.us");
			hostNames.B((object)"wdc-us-geo-cold", (object)"s3.wdc.us");
			hostNames.B((object)"wdc-us-geo-flex", (object)"s3.wdc.us");
			hostNames.B((object)"wdc-us-geo-smart", (object)"s3.wdc.us");
			hostNames.B((object)"wdc-us-geo-vault", (object)"s3.wdc.us");
			hostNames.B((object)"wdc-us-geo-standard", (object)"s3.wdc.us");
			// us-south keeps the region name after "s3.". BucketListRequest passes us-south to ke
			// together with the Region setting.
			hostNames.B((object)"us-south", (object)"s3.us-south");
			hostNames.B((object)"us-south-cold", (object)"s3.us-south");
			hostNames.B((object)"us-south-flex", (object)"s3.us-south");
			hostNames.B((object)"us-south-smart", (object)"s3.us-south");
			hostNames.B((object)"us-south-vault", (object)"s3.us-south");
			hostNames.B((object)"us-south-standard", (object)"s3.us-south");
			// us-east names give s3.us-east, with -standard listed second instead of last.
			hostNames.B((object)"us-east", (object)"s3.us-east");
			hostNames.B((object)"us-east-standard", (object)"s3.us-east");
			hostNames.B((object)"us-east-cold", (object)"s3.us-east");
			hostNames.B((object)"us-east-flex", (object)"s3.us-east");
			hostNames.B((object)"us-east-smart", (object)"s3.us-east");
			hostNames.B((object)"us-east-vault", (object)"s3.us-east");
			// Plain eu names give s3.eu.
			hostNames.B((object)"eu", (object)"s3.eu");
			hostNames.B((object)"eu-cold", (object)"s3.eu");
			hostNames.B((object)"eu-flex", (object)"s3.eu");
			hostNames.B((object)"eu-smart", (object)"s3.eu");
			hostNames.B((object)"eu-vault", (object)"s3.eu");
			hostNames.B((object)"eu-standard", (object)"s3.eu");
			// eu-geo names share s3.eu with the plain eu names.
			hostNames.B((object)"eu-geo", (object)"s3.eu");
			hostNames.B((object)"eu-geo-cold", (object)"s3.eu");
			hostNames.B((object)"eu-geo-flex", (object)"s3.eu");
			hostNames.B((object)"eu-geo-smart", (object)"s3.eu");
			hostNames.B((object)"eu-geo-vault", (object)"s3.eu");
			hostNames.B((object)"eu-geo-standard", (object)"s3.eu");
			// Amsterdam names give s3.ams.eu, which is distinct from ams03 and its s3.ams03
			// prefix.
			hostNames.B((object)"eu-amsterdam", (object)"s3.ams.eu");
			hostNames.B((object)"eu-amsterdam-cold", (object)"s3.ams.eu");
			hostNames.B((object)"eu-amsterdam-flex", (object)"s3.ams.eu");
			hostNames.B((object)"eu-amsterdam-smart", (object)"s3.ams.eu");
			hostNames.B((object)"eu-amsterdam-vault", (object)"s3.ams.eu");
			hostNames.B((object)"eu-amsterdam-standard", (object)"s3.ams.eu");
			// ams-eu-geo mirrors eu-amsterdam and yields s3.ams.eu.
			hostNames.B((object)"ams-eu-geo", (object)"s3.ams.eu");
			hostNames.B((object)"ams-eu-geo-cold", (object)"s3.ams.eu");
			hostNames.B((object)"ams-eu-geo-flex", (object)"s3.ams.eu");
			hostNames.B((object)"ams-eu-geo-smart", (object)"s3.ams.eu");
			hostNames.B((object)"ams-eu-geo-vault", (object)"s3.ams.eu");
			hostNames.B((object)"ams-eu-geo-standard", (object)"s3.ams.eu");
			// Frankfurt names give s3.fra.eu, not the s3.eu-de prefix used by eu-de and
			// eu-germany.
			hostNames.B((object)"eu-frankfurt", (object)"s3.fra.eu");
			hostNames.B((object)"eu-frankfurt-cold", (object)"s3.fra.eu");
			hostNames.B((object)"eu-frankfurt-flex", (object)"s3.fra.eu");
			hostNames.B((object)"eu-frankfurt-smart", (object)"s3.fra.eu");
			hostNames.B((object)"eu-frankfurt-vault", (object)"s3.fra.eu");
			hostNames.B((object)"eu-frankfurt-standard", (object)"s3.fra.eu");
			// fra-eu-geo mirrors eu-frankfurt at s3.fra.eu.
			hostNames.B((object)"fra-eu-geo", (object)"s3.fra.eu");
			hostNames.B((object)"fra-eu-geo-cold", (object)"s3.fra.eu");
			hostNames.B((object)"fra-eu-geo-flex", (object)"s3.fra.eu");
			hostNames.B((object)"fra-eu-geo-smart", (object)"s3.fra.eu");
			hostNames.B((object)"fra-eu-geo-vault", (object)"s3.fra.eu");
			hostNames.B((object)"fra-eu-geo-standard", (object)"s3.fra.eu");
			// Milan names give s3.mil.eu, while mil01 below gives s3.mil01.
			hostNames.B((object)"eu-milan", (object)"s3.mil.eu");
			hostNames.B((object)"eu-milan-cold", (object)"s3.mil.eu");
			hostNames.B((object)"eu-milan-flex", (object)"s3.mil.eu");
			hostNames.B((object)"eu-milan-smart", (object)"s3.mil.eu");
			hostNames.B((object)"eu-milan-vault", (object)"s3.mil.eu");
			hostNames.B((object)"eu-milan-standard", (object)"s3.mil.eu");
			// mil-eu-geo mirrors eu-milan at s3.mil.eu.
			hostNames.B((object)"mil-eu-geo", (object)"s3.mil.eu");
			hostNames.B((object)"mil-eu-geo-cold", (object)"s3.mil.eu");
			hostNames.B((object)"mil-eu-geo-flex", (object)"s3.mil.eu");
			hostNames.B((object)"mil-eu-geo-smart", (object)"s3.mil.eu");
			hostNames.B((object)"mil-eu-geo-vault", (object)"s3.mil.eu");
			hostNames.B((object)"mil-eu-geo-standard", (object)"s3.mil.eu");
			// eu-gb names give s3.eu-gb.
			hostNames.B((object)"eu-gb", (object)"s3.eu-gb");
			hostNames.B((object)"eu-gb-cold", (object)"s3.eu-gb");
			hostNames.B((object)"eu-gb-flex", (object)"s3.eu-gb");
			hostNames.B((object)"eu-gb-smart", (object)"s3.eu-gb");
			hostNames.B((object)"eu-gb-vault", (object)"s3.eu-gb");
			hostNames.B((object)"eu-gb-standard", (object)"s3.eu-gb");
			// eu-germany names share s3.eu-de with the eu-de names that follow, so eu-germany-flex
			// and eu-de-flex yield the same host.
			hostNames.B((object)"eu-germany", (object)"s3.eu-de");
			hostNames.B((object)"eu-germany-cold", (object)"s3.eu-de");
			hostNames.B((object)"eu-germany-flex", (object)"s3.eu-de");
			hostNames.B((object)"eu-germany-smart", (object)"s3.eu-de");
			hostNames.B((object)"eu-germany-vault", (object)"s3.eu-de");
			hostNames.B((object)"eu-germany-standard", (object)"s3.eu-de");
			// eu-de names give s3.eu-de, the same prefix as eu-germany.
			hostNames.B((object)"eu-de", (object)"s3.eu-de");
			hostNames.B((object)"eu-de-cold", (object)"s3.eu-de");
			hostNames.B((object)"eu-de-flex", (object)"s3.eu-de");
			hostNames.B((object)"eu-de-smart", (object)"s3.eu-de");
			hostNames.B((object)"eu-de-vault", (object)"s3.eu-de");
			hostNames.B((object)"eu-de-standard", (object)"s3.eu-de");
			// Plain ap names give s3.ap.
			hostNames.B((object)"ap", (object)"s3.ap");
			hostNames.B((object)"ap-cold", (object)"s3.ap");
			hostNames.B((object)"ap-flex", (object)"s3.ap");
			hostNames.B((object)"ap-smart", (object)"s3.ap");
			hostNames.B((object)"ap-vault", (object)"s3.ap");
			hostNames.B((object)"ap-standard", (object)"s3.ap");
			// ap-geo names share s3.ap with the plain ap names.
			hostNames.B((object)"ap-geo", (object)"s3.ap");
			hostNames.B((object)"ap-geo-cold", (object)"s3.ap");
			hostNames.B((object)"ap-geo-flex", (object)"s3.ap");
			hostNames.B((object)"ap-geo-smart", (object)"s3.ap");
			hostNames.B((object)"ap-geo-vault", (object)"s3.ap");
			hostNames.B((object)"ap-geo-standard", (object)"s3.ap");
			// Tokyo names give s3.tok.ap, unlike jp-tok and ap-japan, which give s3.jp-tok.
			hostNames.B((object)"ap-tokyo", (object)"s3.tok.ap");
			hostNames.B((object)"ap-tokyo-cold", (object)"s3.tok.ap");
			hostNames.B((object)"ap-tokyo-flex", (object)"s3.tok.ap");
			hostNames.B((object)"ap-tokyo-smart", (object)"s3.tok.ap");
			hostNames.B((object)"ap-tokyo-vault", (object)"s3.tok.ap");
			hostNames.B((object)"ap-tokyo-standard", (object)"s3.tok.ap");
			// tok-ap-geo mirrors ap-tokyo at s3.tok.ap.
			hostNames.B((object)"tok-ap-geo", (object)"s3.tok.ap");
			hostNames.B((object)"tok-ap-geo-cold", (object)"s3.tok.ap");
			hostNames.B((object)"tok-ap-geo-flex", (object)"s3.tok.ap");
			hostNames.B((object)"tok-ap-geo-smart", (object)"s3.tok.ap");
			hostNames.B((object)"tok-ap-geo-vault", (object)"s3.tok.ap");
			hostNames.B((object)"tok-ap-geo-standard", (object)"s3.tok.ap");
			// Seoul names give s3.seo.ap, separate from seo01 at s3.seo01.
			hostNames.B((object)"ap-seoul", (object)"s3.seo.ap");
			hostNames.B((object)"ap-seoul-cold", (object)"s3.seo.ap");
			hostNames.B((object)"ap-seoul-flex", (object)"s3.seo.ap");
			hostNames.B((object)"ap-seoul-smart", (object)"s3.seo.ap");
			hostNames.B((object)"ap-seoul-vault", (object)"s3.seo.ap");
			hostNames.B((object)"ap-seoul-standard", (object)"s3.seo.ap");
			// seo-ap-geo mirrors ap-seoul at s3.seo.ap.
			hostNames.B((object)"seo-ap-geo", (object)"s3.seo.ap");
			hostNames.B((object)"seo-ap-geo-cold", (object)"s3.seo.ap");
			hostNames.B((object)"seo-ap-geo-flex", (object)"s3.seo.ap");
			hostNames.B((object)"seo-ap-geo-smart", (object)"s3.seo.ap");
			hostNames.B((object)"seo-ap-geo-vault", (object)"s3.seo.ap");
			hostNames.B((object)"seo-ap-geo-standard", (object)"s3.seo.ap");
			// Hong Kong names give s3.hkg.ap, separate from hkg02 at s3.hkg02.
			hostNames.B((object)"ap-hongkong", (object)"s3.hkg.ap");
			hostNames.B((object)"ap-hongkong-cold", (object)"s3.hkg.ap");
			hostNames.B((object)"ap-hongkong-flex", (object)"s3.hkg.ap");
			hostNames.B((object)"ap-hongkong-smart", (object)"s3.hkg.ap");
			hostNames.B((object)"ap-hongkong-vault", (object)"s3.hkg.ap");
			hostNames.B((object)"ap-hongkong-standard", (object)"s3.hkg.ap");
			// hkg-ap-geo mirrors ap-hongkong at s3.hkg.ap.
			hostNames.B((object)"hkg-ap-geo", (object)"s3.hkg.ap");
			hostNames.B((object)"hkg-ap-geo-cold", (object)"s3.hkg.ap");
			hostNames.B((object)"hkg-ap-geo-flex", (object)"s3.hkg.ap");
			hostNames.B((object)"hkg-ap-geo-smart", (object)"s3.hkg.ap");
			hostNames.B((object)"hkg-ap-geo-vault", (object)"s3.hkg.ap");
			hostNames.B((object)"hkg-ap-geo-standard", (object)"s3.hkg.ap");
			// ap-japan names share s3.jp-tok with the jp-tok names below, not s3.tok.ap.
			hostNames.B((object)"ap-japan", (object)"s3.jp-tok");
			hostNames.B((object)"ap-japan-cold", (object)"s3.jp-tok");
			hostNames.B((object)"ap-japan-flex", (object)"s3.jp-tok");
			hostNames.B((object)"ap-japan-smart", (object)"s3.jp-tok");
			hostNames.B((object)"ap-japan-vault", (object)"s3.jp-tok");
			hostNames.B((object)"ap-japan-standard", (object)"s3.jp-tok");
			// jp-osa names give s3.jp-osa.
			hostNames.B((object)"jp-osa", (object)"s3.jp-osa");
			hostNames.B((object)"jp-osa-cold", (object)"s3.jp-osa");
			hostNames.B((object)"jp-osa-flex", (object)"s3.jp-osa");
			hostNames.B((object)"jp-osa-smart", (object)"s3.jp-osa");
			hostNames.B((object)"jp-osa-vault", (object)"s3.jp-osa");
			hostNames.B((object)"jp-osa-standard", (object)"s3.jp-osa");
			// jp-tok names give s3.jp-tok, the same prefix as ap-japan.
			hostNames.B((object)"jp-tok", (object)"s3.jp-tok");
			hostNames.B((object)"jp-tok-cold", (object)"s3.jp-tok");
			hostNames.B((object)"jp-tok-flex", (object)"s3.jp-tok");
			hostNames.B((object)"jp-tok-smart", (object)"s3.jp-tok");
			hostNames.B((object)"jp-tok-vault", (object)"s3.jp-tok");
			hostNames.B((object)"jp-tok-standard", (object)"s3.jp-tok");
			// ap-sydney names share s3.au-syd with the au-syd names that follow.
			hostNames.B((object)"ap-sydney", (object)"s3.au-syd");
			hostNames.B((object)"ap-sydney-cold", (object)"s3.au-syd");
			hostNames.B((object)"ap-sydney-flex", (object)"s3.au-syd");
			hostNames.B((object)"ap-sydney-smart", (object)"s3.au-syd");
			hostNames.B((object)"ap-sydney-vault", (object)"s3.au-syd");
			hostNames.B((object)"ap-sydney-standard", (object)"s3.au-syd");
			// au-syd names give s3.au-syd.
			hostNames.B((object)"au-syd", (object)"s3.au-syd");
			hostNames.B((object)"au-syd-cold", (object)"s3.au-syd");
			hostNames.B((object)"au-syd-flex", (object)"s3.au-syd");
			hostNames.B((object)"au-syd-smart", (object)"s3.au-syd");
			hostNames.B((object)"au-syd-vault", (object)"s3.au-syd");
			hostNames.B((object)"au-syd-standard", (object)"s3.au-syd");
			// From here on each group maps to "s3." plus its own base; for example ams03-flex
			// gives s3.ams03 and mex01-cold gives s3.mex01.
			hostNames.B((object)"ams03", (object)"s3.ams03");
			hostNames.B((object)"ams03-cold", (object)"s3.ams03");
			hostNames.B((object)"ams03-flex", (object)"s3.ams03");
			hostNames.B((object)"ams03-smart", (object)"s3.ams03");
			hostNames.B((object)"ams03-vault", (object)"s3.ams03");
			hostNames.B((object)"ams03-standard", (object)"s3.ams03");
			hostNames.B((object)"che01", (object)"s3.che01");
			hostNames.B((object)"che01-cold", (object)"s3.che01");
			hostNames.B((object)"che01-flex", (object)"s3.che01");
			hostNames.B((object)"che01-smart", (object)"s3.che01");
			hostNames.B((object)"che01-vault", (object)"s3.che01");
			hostNames.B((object)"che01-standard", (object)"s3.che01");
			hostNames.B((object)"hkg02", (object)"s3.hkg02");
			hostNames.B((object)"hkg02-cold", (object)"s3.hkg02");
			hostNames.B((object)"hkg02-flex", (object)"s3.hkg02");
			hostNames.B((object)"hkg02-smart", (object)"s3.hkg02");
			hostNames.B((object)"hkg02-vault", (object)"s3.hkg02");
			hostNames.B((object)"hkg02-standard", (object)"s3.hkg02");
			hostNames.B((object)"mel01", (object)"s3.mel01");
			hostNames.B((object)"mel01-cold", (object)"s3.mel01");
			hostNames.B((object)"mel01-flex", (object)"s3.mel01");
			hostNames.B((object)"mel01-smart", (object)"s3.mel01");
			hostNames.B((object)"mel01-vault", (object)"s3.mel01");
			hostNames.B((object)"mel01-standard", (object)"s3.mel01");
			hostNames.B((object)"osl01", (object)"s3.osl01");
			hostNames.B((object)"osl01-cold", (object)"s3.osl01");
			hostNames.B((object)"osl01-flex", (object)"s3.osl01");
			hostNames.B((object)"osl01-smart", (object)"s3.osl01");
			hostNames.B((object)"osl01-vault", (object)"s3.osl01");
			hostNames.B((object)"osl01-standard", (object)"s3.osl01");
			// sao01 gives s3.sao01, separate from br-sao at s3.br-sao.
			hostNames.B((object)"sao01", (object)"s3.sao01");
			hostNames.B((object)"sao01-cold", (object)"s3.sao01");
			hostNames.B((object)"sao01-flex", (object)"s3.sao01");
			hostNames.B((object)"sao01-smart", (object)"s3.sao01");
			hostNames.B((object)"sao01-vault", (object)"s3.sao01");
			hostNames.B((object)"sao01-standard", (object)"s3.sao01");
			// tor01 gives s3.tor01, separate from ca-tor at s3.ca-tor.
			hostNames.B((object)"tor01", (object)"s3.tor01");
			hostNames.B((object)"tor01-cold", (object)"s3.tor01");
			hostNames.B((object)"tor01-flex", (object)"s3.tor01");
			hostNames.B((object)"tor01-smart", (object)"s3.tor01");
			hostNames.B((object)"tor01-vault", (object)"s3.tor01");
			hostNames.B((object)"tor01-standard", (object)"s3.tor01");
			hostNames.B((object)"seo01", (object)"s3.seo01");
			hostNames.B((object)"seo01-cold", (object)"s3.seo01");
			hostNames.B((object)"seo01-flex", (object)"s3.seo01");
			hostNames.B((object)"seo01-smart", (object)"s3.seo01");
			hostNames.B((object)"seo01-vault", (object)"s3.seo01");
			hostNames.B((object)"seo01-standard", (object)"s3.seo01");
			hostNames.B((object)"sng01", (object)"s3.sng01");
			hostNames.B((object)"sng01-cold", (object)"s3.sng01");
			hostNames.B((object)"sng01-flex", (object)"s3.sng01");
			hostNames.B((object)"sng01-smart", (object)"s3.sng01");
			hostNames.B((object)"sng01-vault", (object)"s3.sng01");
			hostNames.B((object)"sng01-standard", (object)"s3.sng01");
			hostNames.B((object)"mon01", (object)"s3.mon01");
			hostNames.B((object)"mon01-cold", (object)"s3.mon01");
			hostNames.B((object)"mon01-flex", (object)"s3.mon01");
			hostNames.B((object)"mon01-smart", (object)"s3.mon01");
			hostNames.B((object)"mon01-vault", (object)"s3.mon01");
			hostNames.B((object)"mon01-standard", (object)"s3.mon01");
			hostNames.B((object)"mex01", (object)"s3.mex01");
			hostNames.B((object)"mex01-cold", (object)"s3.mex01");
			hostNames.B((object)"mex01-flex", (object)"s3.mex01");
			hostNames.B((object)"mex01-smart", (object)"s3.mex01");
			hostNames.B((object)"mex01-vault", (object)"s3.mex01");
			hostNames.B((object)"mex01-standard", (object)"s3.mex01");
			hostNames.B((object)"mil01", (object)"s3.mil01");
			hostNames.B((object)"mil01-cold", (object)"s3.mil01");
			hostNames.B((object)"mil01-flex", (object)"s3.mil01");
			hostNames.B((object)"mil01-smart", (object)"s3.mil01");
			hostNames.B((object)"mil01-vault", (object)"s3.mil01");
			hostNames.B((object)"mil01-standard", (object)"s3.mil01");
			hostNames.B((object)"par01", (object)"s3.par01");
			hostNames.B((object)"par01-cold", (object)"s3.par01");
			hostNames.B((object)"par01-flex", (object)"s3.par01");
			hostNames.B((object)"par01-smart", (object)"s3.par01");
			hostNames.B((object)"par01-vault", (object)"s3.par01");
			hostNames.B((object)"par01-standard", (object)"s3.par01");
			// sjc04 gives s3.sjc04, separate from the us-sanjose and sjc-us-geo names at
			// s3.sjc.us.
			hostNames.B((object)"sjc04", (object)"s3.sjc04");
			hostNames.B((object)"sjc04-cold", (object)"s3.sjc04");
			hostNames.B((object)"sjc04-flex", (object)"s3.sjc04");
			hostNames.B((object)"sjc04-smart", (object)"s3.sjc04");
			hostNames.B((object)"sjc04-vault", (object)"s3.sjc04");
			hostNames.B((object)"sjc04-standard", (object)"s3.sjc04");
			// ca-tor names give s3.ca-tor.
			hostNames.B((object)"ca-tor", (object)"s3.ca-tor");
			hostNames.B((object)"ca-tor-cold", (object)"s3.ca-tor");
			hostNames.B((object)"ca-tor-flex", (object)"s3.ca-tor");
			hostNames.B((object)"ca-tor-smart", (object)"s3.ca-tor");
			hostNames.B((object)"ca-tor-vault", (object)"s3.ca-tor");
			hostNames.B((object)"ca-tor-standard", (object)"s3.ca-tor");
			// br-sao names give s3.br-sao and close the table.
			hostNames.B((object)"br-sao", (object)"s3.br-sao");
			hostNames.B((object)"br-sao-cold", (object)"s3.br-sao");
			hostNames.B((object)"br-sao-flex", (object)"s3.br-sao");
			hostNames.B((object)"br-sao-smart", (object)"s3.br-sao");
			hostNames.B((object)"br-sao-vault", (object)"s3.br-sao");
			hostNames.B((object)"br-sao-standard", (object)"s3.br-sao");
		}

		public static string BuildEndpointUrl(string region, string bucket, string key, string query)
		{
			string result;

			// When JJ is true for region, the 500 error from ServiceErrors is thrown before any
			// host work.
			bool check = !ResponseDecoder.JJ(region);
			if (!check)
			{
				throw ServiceErrors.CreateError("500", "A region could not be resolved for this bucket.");
			}

			string host;
			host = region.IndexOf('.') == -1 ? ResolveHostName(region) : region;
			string baseUrl;
			baseUrl = "https://" + host;
			check = ResponseDecoder.JJ(bucket);
			// When JJ is true for bucket, the bucket part becomes empty and the path starts at the
			// slash before key; otherwise a leading slash is prepended to bucket.
			if (!check)
			{
				bucket = "/" + bucket;
			}
			else
			{
				bucket = "";
			}

			string path;
			// The slash before key is always added, so bucket photos with an empty key gives
			// /photos/.
			path = bucket + "/" + key;
			result = baseUrl + path + query;
			return result;
		}

		/// <summary>
		/// Casts to string the value hostNames.B gives for region, and appends the domain suffix
		/// only when that value is not null. Example: jp-osa-smart gives s3.jp-osa plus the suffix,
		/// while a name absent from the table returns null unchanged.
		/// </summary>
		internal static string ResolveHostName(string region)
		{
			string host;
			host = (string)hostNames.B((object)region);
			string result;

			bool missing = host == null;
			if (!missing)
			{
				host += ".cloud-object-storage.appdomain.cloud";
			}

			result = host;
			return result;
		}

		/// <summary>
		/// PagedResponseHandler supplies Y.EY() as url. The result of SignatureHelper.t, built with
		/// service s3, method get, the keys, the region and request.OF(), is passed to request.IV.
		/// </summary>
		public static void SignRequest(vRw request, string url, string accessKey, string secretKey, string region)
		{
			DateParser now = DateParser.q();
			// The single DateParser instance feeds both the x-amz-date value given to N and the
			// SignatureHelper.t call, so both come from one value.
			request.N("x-amz-date", now.Ln(""));
			request.IV(SignatureHelper.t("s3", accessKey, secretKey, now, region, "get", url, "", request.OF()));
		}
	}
}
