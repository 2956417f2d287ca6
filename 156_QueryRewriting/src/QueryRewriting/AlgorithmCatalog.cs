/*
 * Holds SSH algorithm names as fixed constants and arrays, and builds offer lists whose contents
 * depend on CryptoEngine checks made at call time. Each Get* method fills an ObjectList2 in a
 * fixed order and returns StringHelper2.Hf(list). Each Filter* method passes a caller's requested
 * names and a freshly built Get* list to FilterAlgorithms, which keeps the matching names in the
 * caller's order or throws PgpException 1005. The GSSAPI methods turn a bit mask (0 read as 255)
 * into mechanism OIDs and match OIDs read from a buffer against that mask. Two clamps keep
 * Diffie-Hellman group sizes between 1024 and 8192, or 4096 when CryptoSettings.evv is set.
 */
using System;

namespace QueryRewriting
{
	internal sealed class AlgorithmCatalog
	{
		public static char SlashChar = '/';

		/// <summary>
		/// SlashChar must stay declared above this field, because static field initializers run in
		/// textual order and this one reads SlashChar while it is initialized.
		/// </summary>
		public static string SlashText = AlgorithmCatalog.SlashChar.ToString();

		/// <summary>
		/// Built as "diffie-hellman-" + group + "-" + hash, so this one is
		/// "diffie-hellman-group1-sha1". These name fields must stay above the arrays that read
		/// them; a field read before its initializer has run would put null into those arrays.
		/// </summary>
		public static string DhGroup1Sha1 = AlgorithmCatalog.DiffieHellmanName("group1", "sha1");

		public static string DhGroup14Sha1 = AlgorithmCatalog.DiffieHellmanName("group14", "sha1");

		public static string DhGroup14Sha256 = AlgorithmCatalog.DiffieHellmanName("group14", "sha256");

		public static string DhGroup16Sha512 = AlgorithmCatalog.DiffieHellmanName("group16", "sha512");

		public static string DhGroup18Sha512 = AlgorithmCatalog.DiffieHellmanName("group18", "sha512");

		public static string DhGexSha1 = AlgorithmCatalog.DiffieHellmanName("group-exchange", "sha1");

		public static string DhGexSha256 = AlgorithmCatalog.DiffieHellmanName("group-exchange", "sha256");

		/// <summary>
		/// The six Gss* names are plain literals with no suffix, unlike the KexGss* names below.
		/// GetKeyExchangeAlgorithms can offer both kinds, but IsGssKeyExchange tests only the
		/// KexGss* ones.
		/// </summary>
		public static string GssGroup14Sha256 = "gss-group14-sha256";

		public static string GssGroup16Sha512 = "gss-group16-sha512";

		public static string GssNistp256Sha256 = "gss-nistp256-sha256";

		public static string GssCurve25519Sha256 = "gss-curve25519-sha256";

		public static string GssGroup14Sha1 = "gss-group14-sha1";

		public static string GssGexSha1 = "gss-gex-sha1";

		/// <summary>
		/// GssKexName builds this as "gss-group14-sha256-" followed by the fixed suffix text held
		/// in that method.
		/// </summary>
		public static string KexGssGroup14Sha256 = AlgorithmCatalog.GssKexName("group14", "sha256", "1.2.840.113554.1.2.2");

		public static string KexGssGroup16Sha512 = AlgorithmCatalog.GssKexName("group16", "sha512", "1.2.840.113554.1.2.2");

		public static string KexGssNistp256Sha256 = AlgorithmCatalog.GssKexName("nistp256", "sha256", "1.2.840.113554.1.2.2");

		public static string KexGssCurve25519Sha256 = AlgorithmCatalog.GssKexName("curve25519", "sha256", "1.2.840.113554.1.2.2");

		public static string KexGssGroup14Sha1 = AlgorithmCatalog.GssKexName("group14", "sha1", "1.2.840.113554.1.2.2");

		public static string KexGssGexSha1 = AlgorithmCatalog.GssKexName("gex", "sha1", "1.2.840.113554.1.2.2");

		/// <summary>
		/// Eighteen names. The string references are copied in when the static initializers run, so
		/// assigning a new value to one of the public name fields later leaves this array
		/// unchanged, while the Is* tests read the fields on every call.
		/// </summary>
		public static string[] KexAlgorithmsAll = new string[]
		{
			"curve25519-sha256",
			"curve25519-sha256@libssh.org",
			AlgorithmCatalog.DhGexSha256,
			AlgorithmCatalog.DhGroup14Sha256,
			AlgorithmCatalog.DhGroup16Sha512,
			AlgorithmCatalog.DhGroup18Sha512,
			"ecdh-sha2-nistp256",
			"ecdh-sha2-nistp384",
			"ecdh-sha2-nistp521",
			AlgorithmCatalog.DhGexSha1,
			AlgorithmCatalog.DhGroup14Sha1,
			AlgorithmCatalog.DhGroup1Sha1,
			AlgorithmCatalog.KexGssGroup14Sha256,
			AlgorithmCatalog.KexGssGroup16Sha512,
			AlgorithmCatalog.KexGssNistp256Sha256,
			AlgorithmCatalog.KexGssCurve25519Sha256,
			AlgorithmCatalog.KexGssGroup14Sha1,
			AlgorithmCatalog.KexGssGexSha1
		};

		/// <summary>
		/// Holds the first twelve entries of KexAlgorithmsAll, in the same order, without the six
		/// KexGss* names.
		/// </summary>
		public static string[] KexAlgorithmsBasic = new string[]
		{
			"curve25519-sha256",
			"curve25519-sha256@libssh.org",
			AlgorithmCatalog.DhGexSha256,
			AlgorithmCatalog.DhGroup14Sha256,
			AlgorithmCatalog.DhGroup16Sha512,
			AlgorithmCatalog.DhGroup18Sha512,
			"ecdh-sha2-nistp256",
			"ecdh-sha2-nistp384",
			"ecdh-sha2-nistp521",
			AlgorithmCatalog.DhGexSha1,
			AlgorithmCatalog.DhGroup14Sha1,
			AlgorithmCatalog.DhGroup1Sha1
		};

		/// <summary>
		/// Thirteen names. GetCiphers builds its own list rather than reading this array, and its
		/// result can also contain the AEAD_AES_* and arcfour names, which are absent here.
		/// </summary>
		public static string[] CipherAlgorithms = new string[]
		{
			"aes256-ctr",
			"aes192-ctr",
			"aes128-ctr",
			"aes256-cbc",
			"aes192-cbc",
			"aes128-cbc",
			"3des-ctr",
			"3des-cbc",
			"blowfish-cbc",
			"cast128-cbc",
			"aes256-gcm@openssh.com",
			"aes128-gcm@openssh.com",
			"chacha20-poly1305@openssh.com"
		};

		public static string[] CompressionAlgorithms = new string[]
		{
			"none",
			"zlib"
		};

		public static string[] MacAlgorithms = new string[]
		{
			"hmac-sha2-256",
			"hmac-sha2-512",
			"hmac-sha1",
			"hmac-md5",
			"hmac-ripemd160",
			"hmac-sha1-96",
			"hmac-md5-96",
			"hmac-sha2-256-96",
			"hmac-sha2-512-96",
			"hmac-ripemd160-96",
			"hmac-sha2-256-etm@openssh.com",
			"hmac-sha2-512-etm@openssh.com",
			"hmac-sha2-256-96-etm@openssh.com",
			"hmac-sha2-512-96-etm@openssh.com",
			"umac-64@openssh.com",
			"umac-64-etm@openssh.com",
			"umac-128@openssh.com",
			"umac-128-etm@openssh.com"
		};

		public static string[] PublicKeyAlgorithms = new string[]
		{
			"ssh-ed25519",
			"ecdsa-sha2-nistp256",
			"ecdsa-sha2-nistp384",
			"ecdsa-sha2-nistp521",
			"rsa-sha2-256",
			"rsa-sha2-512",
			"ssh-rsa",
			"ssh-ed448",
			"ssh-dss",
			"x509v3-sign-rsa",
			"x509v3-sign-dss"
		};

		public static string[] HostKeyAlgorithms = new string[]
		{
			"ssh-rsa",
			"rsa-sha2-256",
			"rsa-sha2-512",
			"ssh-dss",
			"ecdsa-sha2-nistp256",
			"ecdsa-sha2-nistp384",
			"ecdsa-sha2-nistp521",
			"ssh-ed25519"
		};

		/// <summary>
		/// Seven values in ascending order. NormalizeDhGroupSize accepts any value between the
		/// first and the last entry, not only the values listed here.
		/// </summary>
		public static int[] DhGroupSizes = new int[]
		{
			1024,
			1536,
			2048,
			3072,
			4096,
			6144,
			8192
		};

		/// <summary>
		/// Seven hexadecimal strings, the same count as DhGroupSizes.
		/// </summary>
		public static string[] DhGroupPrimes = new string[]
		{
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF",
			"DF09936D6567325CD4EDE975CB3B9BFFB26C5EC31A71ABA0931BE89AEEB81A531708540B7EA03875E5DF4935ED021F3955D5C941BB682DBDA5425F4EF84DD1F42C6DCC5E313D64DE5B658682A51785102358771DDB6C2B86079C3D0A4EB0DA149E7B2CAC0AC254FFBCD82DF11D74A4E0BBE3FA0AD0675B8A3C6E794E943B7F3799BA8C0F80D602F85D3032D206A96EB16DAFD2C036F8D4F3DA1CCDB2178F08BD851D7BB1C2E964F48F91B2546916E76A80D8E16F700E1FC194308DD6AF5B1533",
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF",
			"D3230D237572ECE9F92358715EBAC3A4D89F2D6B4DC39F056450263BEF1665FBD7B93916ABC867B7064802159D273C7EB01C5F9281A3D6DCCB7CF997D385998EC0E1FA3319AFE771A90ADBACEB414A020630D7C7F161FAFEC6C9FC06D3205C712AAE8848A1B2C21DFF301C7FFC0B75D13F060A313C32AFEEAF1493F641760EBEF38829B3371699D2A3264D0ECEB4E5C19581ED8C57699F559B9828BBFE147952E289F0E171C9C60335DD2F492CB409A4DB97BDF86E2DBA605064DB040A3DF5678E24F66718CA115C95C892FF7AEDFAABC2E6414716298CEC1A604270FEADF191B7C8A59C238C395A65442C0B963BF83025BED3951A271B7440EC7687C31DE63355DA7FEAC15DC962C7BF7614EB59B077B9889AD8703DFE98AC99615B722A0ABE89956D1058E025C7733420CB51D7E1608EFF2C0A30C9A5EB77CCA02C6B00CE781B172001C6C458630890062E27CE307D513A7686A69D1D548DE8334B13136D9E842A5E17FD67522C93823E03F08AEE8024AF5D88B2EE01D4D9980084F01CBFBB",
			"DA110847314B537539F2A20681212A0B2ED264BF1F2595B817CC516D5AA4211585948B248F77277B11AB206738C71B5FB2FCC4041927B40B985282795A89EF66BDB111E1D07D790AC487DA5841B66FC407ED5DD8612703136422C442139C12040CE776FEB6C8B59B95408F31FB50073AD54B03F97113E61BE577E76D13AA971BA82CEE621C31C4770A7E076245A16689A9FE3E9190FB617FB330AA70AAC623B447D1858C24993D486C2B9A3C63FFCB3F230E7185F163C1EED434C24EE11EAC5B2369FEAF790523BD8BF7E8F9C87467ED6C89E5596974DCA6960E537259EA3AA587BF5198B26CE37638BC57012851903BB4CC0E2A28EC741EECB6220556EC5C118AE0142E5374AE2A3D1CEF165C09C0988A37877BCA6BBCAE28D52DA6701BF077307195C3618D4CAC58DDF64B6A8C2BF8E2FDCC0840973A8ED1F8413689BE05EA54AB6CD30464F94DD926D8CEC6B56704F534C6D8329A27ECAD9836721BC0C283E63CDA54FCEA851C0203E747BB02B75C92036928EFC201FFCBB747A2E093CCED157C3C3F74258D5607B6B8AA330DECCF42A73A6F81D300BAFCA921BAFF635DFC90824938F7454B258C1967FF90C1D828E028F9FA86AA7B287A87EC750EDCECEEEC223EAEA78511CB3C0130043950478737FDF6D56EA2B705D5E4C57701E955A9C862DBCAF36D0624D2F2C20616AA3E0478A4A722BBA577BC02578EE58DD7278B",
			"E95A4131F86234D27EE1E51791599559EEDB618912E4FE36B81B80CDA4D497959DBFAEE929317A66BE64A328BAB6183EA5A5CBB3581490B4B613B225ADD00EFD38540356E0F4716229CDDB260283AF044FDAF1EF9248BB0CE9031C117CF15D3259B3E7B0301CA1AAC91AFA7A57CCDEED2DA4EFC2DBC7A9FC53BB4D3CB2D57D209D5DDEF25DE14F8226404296BD504EC14F6340F0AA2A1A943B9552C4B91D3EB48C08A13671C36EE5042857625DD2CB58965C0975EB775057FF82BC2B8B69D0BF26E2F80115B3E1A984D1D73D9D02AD69C3A1AF90EC915DE6FC9F574BD755B2EF6BBE62F3717E128DC797A06FE35C1C28CED57A0F64F61A4439ACFE7A7B95A1A948417A5B8B69916A32989B00E2C3FB7C74139A4DA9E533C439E59FC7C4F90780D2BBCDF012C499C15A1E0B5C318F84FB17DF97AB3EC356FD0072CFA3884EFBED319009DE6DBF2A5C7C87A93DEB04CCD9147EF8C9BEC2FD713793E4F0BF8C4EFCEBFBF95D555E523AB5D742808C4E425979A1C216C8CB2B42C7715B8CA5907E84E6FBC35DA7BFBFC892870B659C882C6E3697E0DCC6C24771F26D51A890786DA516DBC2D161680B134F1715B32F734E667650398EC2241AF78877BB3D61D83D0158DDE894862EE6E1BEE278724EA7B34C74F0A5D6B7F79F1322E20AD5757E11D9AC31BFE27C56ABB23A275130533433DC41DDBA1081E3A018E0D0B55DF33ECAE104909DC74F1CA2256CFD423A859B0AC2112A0AE684396C0029AD07D0D30AC84FFD2C2E80B74DE29310FCAFE7D0CB8864729B6FD1F86052D7DD9A9CB085A186259A67C175B3F81C5DA19AFED1BF9C5C07F40A29ED47ED4F1C7DE878B8411E3239ED15AC0E4CCC1D7F8842E9FD9C989F301E2689F800C3D14A38810906A36EEA34207014E99C843C599D56FCFBC14278A2A009C13B6E4AC7460B54D2C7EF38D72AC450540097D2AF609D3FFF874D14582FA8FF21027DEC92844BD22A9A7EC14C66BCC8DB1E058B95AF87ACB60A5725767A76C9185744E483BCCD9278ED9FF15A04061D0F6E32D98B6853A39AA498673C7DD012982B1913B3C3CE2C7080E809C413",
			"D2D64D8CC6FDFA9897C8AE805EA7CB972D7A10F5A268EB5B33B0CCE2C75E480365A49070185D8B316872BAF0F3AAF94498A8E0007A13D574C905441F19D4B0D55A83E2A70C09F7B3E353DEA76F5FEB4191E31F4A52D0BC643B9FD1959BDF8B99C13F245B5D9E8589D6C18A844814486F25A8E189B964A9E72675DDE4D759C901C09F7C24CB3E939B54D2009AE9331446C1EDE5FA9D0A33B36F6A6C9B55E956A94169FBE9C1A24EC9A3E497371F4131F2B1E4FB25A1BB27B23A6661155F37C6EC913E5CB207AD894C2319852C556CA040C6B72DE6E913BCF419E5914507119F771206FAB25B1D6BAD57AFEAF74D807CC576549CD979B0AAC13F5D2B637CCF4A54D2D903A4B29C16B9E8BEE8AD6200D24E4E3E97EB25B2DD13C31AE2A4F27D6EFBFA113F9334F92204FCFFCAA5EBDCCBA986C5B6E665FE71D6654ACA3C8051424133597FD65A18BB2AA24FFDD8B09A8758D984E09BE1F55B16A37B36B058295B1E9942A89D386D4B4DB58C516429248052D97DE42BFC32AB14F13D7F963E86867B8B7245062061C9F315EA94C38FCC0E118373BEFC41D1004CF0FA6D951E20BAC5D2C15F5796163469B88A75FE5F5D2C69C949DA47DAC75D22869F37FAB2490791FA5A5854360EAA13701CEE40EC371797272A12746ABA9CB303224B82F8CCE3F62C0D3EA0D62BF3B2C387E015B1A96A4C4A2A73ADA521B0536B81A536A5119EC559D524BA7F2B25A094A164A4EEBB8ADA886DCBA9647FC4D2D4A91BA0DB32805EDA75B61E09F44BC49862D70B8F28C8E630CD6F0DF245535D79DCD75ECBDE51B29AA6DD3F59736E5028E3AB1E75CFCDA1FF9E6F8D52027A4BC218FC9A9E660BF7EB14D300F4199C04B24725405AFA6535DF0837FEF33C0F8B57B9BDFFB1D956E7B40E822FF40603FB5417523B115FE5864094001CEF2526395C19532F153C4630B95E9835FAC985E1C9DF62188DBA12D5B8BEEB414FFD90AFEDF8F986DF33EF5BC7F7C16ACDC4D40A00822CE17A9724066EED89127195BB9D037CB7FB74AA7178A1A4CBECC5D9F67747AA74156C70E54BABA8641A55B93637385A0D1D56E5220867B5A11ED44CFC405AC238DC39690A966A2DE238FFA1E3B3C859D988DE14916C32AB2A2CB35C57F3609C34F1E8E4B5FAC2F446E0EB78CFD64DD7A3570677D373E8FEC6FF47D5471577D92F22B115D03F302C8CD1A43FCDCEBBA823EE942D7733FF7F78672BEAACCEA279744CC14D60E3912E81A14421989CF5B2C10FD1CDB6CA95E2CA8C574AA6C4F3856602A0D32A9978697752878C0DCB50EF5463EE61C83F776AB9D8098755AF00D2972D3E5E502C39A9CE52C8588472C1D3242CA658290F472D48CB0876752643C2F63CFEB66DF6E93C8BE2404DFA10AB3D8EEF214C371DC0EC29755C086574B1AA92A892B517F6E01056DD5EFEB2437E23100E4A4C3B0B"
		};

		/// <summary>
		/// Returns one of three sets, chosen by CryptoEngine checks. When IsFipsEnforced() is
		/// false, the set is twelve SHA-2 and GSS names, plus three SHA-1 Diffie-Hellman names if
		/// IsSha1Allowed() is true. When it is true and IsPlatformMode() is false, the set is nine
		/// Diffie-Hellman and ECDH names. When both are true, the set is the full 25 names,
		/// including curve25519 and mlkem768x25519-sha256.
		/// </summary>
		public static string[] GetKeyExchangeAlgorithms()
		{
			ObjectList2 list = new ObjectList2();
			bool flag = !CryptoEngine.IsFipsEnforced();
			if (flag)
			{
				list.Add(AlgorithmCatalog.DhGroup14Sha256);
				list.Add(AlgorithmCatalog.DhGexSha256);
				list.Add(AlgorithmCatalog.DhGroup16Sha512);
				list.Add("ecdh-sha2-nistp256");
				list.Add("ecdh-sha2-nistp384");
				list.Add("ecdh-sha2-nistp521");
				list.Add(AlgorithmCatalog.KexGssGroup14Sha256);
				list.Add(AlgorithmCatalog.KexGssGroup16Sha512);
				list.Add(AlgorithmCatalog.KexGssNistp256Sha256);
				list.Add(AlgorithmCatalog.GssGroup14Sha256);
				list.Add(AlgorithmCatalog.GssGroup16Sha512);
				list.Add(AlgorithmCatalog.GssNistp256Sha256);
				// In this branch the three SHA-1 names are added last, after every SHA-2 and GSS
				// name, so the list order places them after all the others.
				flag = CryptoEngine.IsSha1Allowed();
				if (flag)
				{
					list.Add(AlgorithmCatalog.DhGroup14Sha1);
					list.Add(AlgorithmCatalog.DhGroup1Sha1);
					list.Add(AlgorithmCatalog.DhGexSha1);
				}
			}
			else
			{
				// Reached only when IsFipsEnforced() is true. IsPlatformMode() then picks between
				// the nine-name list and the full list.
				flag = !CryptoEngine.IsPlatformMode();
				if (flag)
				{
					list.Add(AlgorithmCatalog.DhGroup14Sha1);
					list.Add(AlgorithmCatalog.DhGroup14Sha256);
					list.Add(AlgorithmCatalog.DhGroup1Sha1);
					list.Add(AlgorithmCatalog.DhGexSha1);
					list.Add(AlgorithmCatalog.DhGexSha256);
					list.Add(AlgorithmCatalog.DhGroup16Sha512);
					list.Add("ecdh-sha2-nistp256");
					list.Add("ecdh-sha2-nistp384");
					list.Add("ecdh-sha2-nistp521");
				}
				else
				{
					list.Add("curve25519-sha256");
					list.Add("curve25519-sha256@libssh.org");
					list.Add(AlgorithmCatalog.DhGroup14Sha1);
					list.Add(AlgorithmCatalog.DhGroup14Sha256);
					list.Add(AlgorithmCatalog.DhGroup1Sha1);
					list.Add(AlgorithmCatalog.DhGexSha1);
					list.Add(AlgorithmCatalog.DhGexSha256);
					list.Add(AlgorithmCatalog.DhGroup16Sha512);
					list.Add(AlgorithmCatalog.DhGroup18Sha512);
					list.Add("ecdh-sha2-nistp256");
					list.Add("ecdh-sha2-nistp384");
					list.Add("ecdh-sha2-nistp521");
					list.Add(AlgorithmCatalog.KexGssGroup14Sha256);
					list.Add(AlgorithmCatalog.KexGssGroup16Sha512);
					list.Add(AlgorithmCatalog.KexGssNistp256Sha256);
					list.Add(AlgorithmCatalog.KexGssCurve25519Sha256);
					list.Add(AlgorithmCatalog.KexGssGroup14Sha1);
					list.Add(AlgorithmCatalog.KexGssGexSha1);
					list.Add(AlgorithmCatalog.GssGroup14Sha256);
					list.Add(AlgorithmCatalog.GssGroup16Sha512);
					list.Add(AlgorithmCatalog.GssNistp256Sha256);
					list.Add(AlgorithmCatalog.GssCurve25519Sha256);
					list.Add(AlgorithmCatalog.GssGroup14Sha1);
					list.Add(AlgorithmCatalog.GssGexSha1);
					// Only this branch offers the hybrid name that IsMlKem768KeyExchange tests
					// for.
					list.Add("mlkem768x25519-sha256");
				}
			}
			return StringHelper2.Hf(list);
		}

		/// <summary>
		/// True when StringHelper2.GM is true against either group-exchange name. The || operator
		/// stops at the first test that returns true.
		/// </summary>
		public static bool IsGexKeyExchange(string name)
		{
			return StringHelper2.GM(name, AlgorithmCatalog.DhGexSha1) || StringHelper2.GM(name, AlgorithmCatalog.DhGexSha256);
		}

		/// <summary>
		/// Tests the three ECDH NIST names first and then both curve25519 spellings, stopping at
		/// the first test that returns true.
		/// </summary>
		public static bool IsEcdhOrCurve25519(string name)
		{
			return StringHelper2.GM(name, "ecdh-sha2-nistp256") || StringHelper2.GM(name, "ecdh-sha2-nistp384") || StringHelper2.GM(name, "ecdh-sha2-nistp521") || StringHelper2.GM(name, "curve25519-sha256") || StringHelper2.GM(name, "curve25519-sha256@libssh.org");
		}

		/// <summary>
		/// Covers only two of the six KexGss* names: the ones built from nistp256 and from
		/// curve25519.
		/// </summary>
		public static bool IsGssNistOrCurve25519(string name)
		{
			return StringHelper2.GM(name, AlgorithmCatalog.KexGssNistp256Sha256) || StringHelper2.GM(name, AlgorithmCatalog.KexGssCurve25519Sha256);
		}

		/// <summary>
		/// Tests only the six suffixed KexGss* names. The unsuffixed Gss* literals, which
		/// GetKeyExchangeAlgorithms also offers, are not checked here.
		/// </summary>
		public static bool IsGssKeyExchange(string name)
		{
			return StringHelper2.GM(name, AlgorithmCatalog.KexGssGroup14Sha256) || StringHelper2.GM(name, AlgorithmCatalog.KexGssGroup16Sha512) || StringHelper2.GM(name, AlgorithmCatalog.KexGssNistp256Sha256) || StringHelper2.GM(name, AlgorithmCatalog.KexGssCurve25519Sha256) || StringHelper2.GM(name, AlgorithmCatalog.KexGssGroup14Sha1) || StringHelper2.GM(name, AlgorithmCatalog.KexGssGexSha1);
		}

		/// <summary>
		/// A single test against the hybrid name, which only the third branch of
		/// GetKeyExchangeAlgorithms offers.
		/// </summary>
		public static bool IsMlKem768KeyExchange(string name)
		{
			return StringHelper2.GM(name, "mlkem768x25519-sha256");
		}

		/// <summary>
		/// The ten AES names are always added: CTR before CBC for each key size, then the GCM and
		/// AEAD_AES forms. Each later CryptoEngine check is made on its own, so any mix of the
		/// optional groups can follow, always in the order written here.
		/// </summary>
		public static string[] GetCiphers()
		{
			ObjectList2 list = new ObjectList2();
			list.Add("aes256-ctr");
			list.Add("aes256-cbc");
			list.Add("aes192-ctr");
			list.Add("aes192-cbc");
			list.Add("aes128-ctr");
			list.Add("aes128-cbc");
			list.Add("aes128-gcm@openssh.com");
			list.Add("aes256-gcm@openssh.com");
			list.Add("AEAD_AES_128_GCM");
			list.Add("AEAD_AES_256_GCM");
			// The 3des names need IsFipsOrLegacyAllowed() to return true. The checks after this
			// one run whether or not it passed.
			bool flag = CryptoEngine.IsFipsOrLegacyAllowed();
			if (flag)
			{
				list.Add("3des-ctr");
				list.Add("3des-cbc");
			}
			flag = CryptoEngine.IsNotFipsRsa();
			if (flag)
			{
				list.Add("cast128-cbc");
			}
			flag = CryptoEngine.IsNotFips();
			if (flag)
			{
				list.Add("blowfish-cbc");
			}
			flag = CryptoEngine.IsNotFipsMac();
			if (flag)
			{
				list.Add("arcfour");
				list.Add("arcfour128");
				list.Add("arcfour256");
			}
			// When its check passes, chacha20-poly1305 is always the last entry of the list.
			flag = CryptoEngine.IsNotFipsOrPlatformAes();
			if (flag)
			{
				list.Add("chacha20-poly1305@openssh.com");
			}
			return StringHelper2.Hf(list);
		}

		/// <summary>
		/// The two rsa-sha2 names come first and are always offered. The SHA-1 group, which
		/// includes the ssh-rsa certificate name and the DSA names, needs IsSha1Allowed(). The
		/// Edwards names need IsRandomFipsDisabled(). With both checks false, the result has five
		/// names.
		/// </summary>
		public static string[] GetPublicKeyAlgorithms()
		{
			ObjectList2 list = new ObjectList2();
			list.Add("rsa-sha2-256");
			list.Add("rsa-sha2-512");
			bool flag = CryptoEngine.IsSha1Allowed();
			if (flag)
			{
				list.Add("ssh-rsa");
				list.Add("ssh-rsa-cert-v01@openssh.com");
				list.Add("x509v3-sign-rsa");
				list.Add("ssh-dss");
				list.Add("x509v3-sign-dss");
			}
			list.Add("ecdsa-sha2-nistp256");
			list.Add("ecdsa-sha2-nistp384");
			list.Add("ecdsa-sha2-nistp521");
			flag = CryptoEngine.IsRandomFipsDisabled();
			if (flag)
			{
				list.Add("ssh-ed25519");
				list.Add("ssh-ed448");
			}
			return StringHelper2.Hf(list);
		}

		/// <summary>
		/// A fixed three-name list, and "none" must stay first. When FilterAlgorithms gets a null
		/// or empty request, it tests only supported[0] against "none". This is the only Get* list
		/// whose first entry is "none".
		/// </summary>
		public static string[] GetCompressionAlgorithms()
		{
			ObjectList2 list = new ObjectList2();
			list.Add("none");
			list.Add("zlib");
			list.Add("zlib@openssh.com");
			return StringHelper2.Hf(list);
		}

		/// <summary>
		/// hmac-sha1-96 and hmac-sha1 always come first, and the eight SHA-2 names are always
		/// present, so the result has at least ten entries. The MD5 names need IsFipsDisabled(),
		/// the RIPEMD-160 names need IsFipsAndPlatformDisabled(), and the UMAC names need
		/// IsNotFipsOrPlatformUmac().
		/// </summary>
		public static string[] GetMacAlgorithms()
		{
			ObjectList2 list = new ObjectList2();
			list.Add("hmac-sha1-96");
			list.Add("hmac-sha1");
			bool flag = CryptoEngine.IsFipsDisabled();
			if (flag)
			{
				list.Add("hmac-md5");
				list.Add("hmac-md5-96");
			}
			list.Add("hmac-sha2-256");
			list.Add("hmac-sha2-256-96");
			list.Add("hmac-sha2-256-etm@openssh.com");
			list.Add("hmac-sha2-256-96-etm@openssh.com");
			list.Add("hmac-sha2-512");
			list.Add("hmac-sha2-512-96");
			list.Add("hmac-sha2-512-etm@openssh.com");
			list.Add("hmac-sha2-512-96-etm@openssh.com");
			flag = CryptoEngine.IsFipsAndPlatformDisabled();
			if (flag)
			{
				list.Add("hmac-ripemd160");
				list.Add("hmac-ripemd160-96");
			}
			flag = CryptoEngine.IsNotFipsOrPlatformUmac();
			if (flag)
			{
				list.Add("umac-64@openssh.com");
				list.Add("umac-64-etm@openssh.com");
				list.Add("umac-128@openssh.com");
				list.Add("umac-128-etm@openssh.com");
			}
			return StringHelper2.Hf(list);
		}

		/// <summary>
		/// Bit 1 of mechanisms selects the OID that MechanismNameFromOid maps to "Kerberos", and
		/// bit 2 selects the one it maps to "NTLM"; other bits are ignored. Example: 2 yields only
		/// "1.3.6.1.4.1.311.2.2.10", and 3 yields both OIDs with the Kerberos one first.
		/// </summary>
		public static string[] GetGssapiMechanisms(int mechanisms)
		{
			ObjectList2 list = new ObjectList2();
			// Zero is read as no restriction and becomes 255, so both OIDs are returned.
			bool flag = mechanisms == 0;
			if (flag)
			{
				mechanisms = 255;
			}
			flag = (mechanisms & 1) != 0;
			if (flag)
			{
				list.Add("1.2.840.113554.1.2.2");
			}
			flag = (mechanisms & 2) != 0;
			if (flag)
			{
				list.Add("1.3.6.1.4.1.311.2.2.10");
			}
			return StringHelper2.Hf(list);
		}

		/// <summary>
		/// Reads encodedOid with an Asn1Validator and compares decoder.qq() with the two known OID
		/// strings. Any other value throws PgpException 1005, with that value included in the
		/// message.
		/// </summary>
		public static string MechanismNameFromOid(byte[] encodedOid)
		{
			Asn1Validator decoder = new Asn1Validator(encodedOid);
			string text = decoder.qq();
			bool flag = "1.2.840.113554.1.2.2".Equals(text);
			string result;
			if (flag)
			{
				result = "Kerberos";
			}
			else
			{
				flag = "1.3.6.1.4.1.311.2.2.10".Equals(text);
				if (flag)
				{
					result = "NTLM";
				}
				else
				{
					throw new PgpException(1005, "Unknown GSSAPI Mechanism: " + text);
				}
			}
			return result;
		}

		/// <summary>
		/// Takes an entry count from buffer.V(), then reads one encoded OID per entry from
		/// buffer.KN(), in buffer order. The first entry that matches an enabled mechanism wins, so
		/// when both mechanisms are enabled, the buffer's order decides between Kerberos and NTLM,
		/// not the mask.
		/// </summary>
		public static string NegotiateGssapiMechanism(BitBuffer buffer, int mechanisms)
		{
			int count = buffer.V();
			// As in GetGssapiMechanisms, a mask of 0 is widened to 255.
			bool flag = mechanisms == 0;
			if (flag)
			{
				mechanisms = 255;
			}
			for (int i = 0; i < count; i++)
			{
				byte[] array = buffer.KN();
				Asn1Validator decoder = new Asn1Validator(array);
				string text = decoder.qq();
				// Each entry is checked against Kerberos first, then NTLM. An entry that matches
				// neither enabled mechanism is skipped, and the loop reads the next one.
				flag = (mechanisms & 1) != 0 && text.Equals("1.2.840.113554.1.2.2");
				if (flag)
				{
					return "Kerberos";
				}
				flag = (mechanisms & 2) != 0 && text.Equals("1.3.6.1.4.1.311.2.2.10");
				if (flag)
				{
					return "NTLM";
				}
			}
			// Reached when the count is zero or negative, or when no entry matched. Example: with
			// mechanisms set to 1 and only the NTLM OID in the buffer, the call ends here.
			throw new PgpException(1005, "Could not agree on GSSAPI Mechanism.");
		}

		/// <summary>
		/// Example: ("group-exchange", "sha256") gives "diffie-hellman-group-exchange-sha256".
		/// </summary>
		private static string DiffieHellmanName(string group, string hash)
		{
			return "diffie-hellman-" + group + "-" + hash;
		}

		/// <summary>
		/// Joins "gss-", group, "-", hash, "-" and the fixed text below. Example: ("nistp256",
		/// "sha256", ...) gives "gss-nistp256-sha256-" followed by that text.
		/// </summary>
		private static string GssKexName(string group, string hash, string mechanismOid)
		{
			string text = "toWM5Slw5Ew8Mqkay+al2g==";
			return string.Concat(new string[]
			{
				"gss-",
				group,
				"-",
				hash,
				"-",
				text
			});
		}

		/// <summary>
		/// Each Filter* wrapper pairs the request with a freshly built Get* list, so the supported
		/// set reflects the CryptoEngine checks at the moment of the call. The kind text is used
		/// only in the error message.
		/// </summary>
		public static string[] FilterCompression(string[] requested)
		{
			return AlgorithmCatalog.FilterAlgorithms(requested, "compression", AlgorithmCatalog.GetCompressionAlgorithms());
		}

		public static string[] FilterCiphers(string[] requested)
		{
			return AlgorithmCatalog.FilterAlgorithms(requested, "cipher", AlgorithmCatalog.GetCiphers());
		}

		public static string[] FilterKeyExchange(string[] requested)
		{
			return AlgorithmCatalog.FilterAlgorithms(requested, "key exchange", AlgorithmCatalog.GetKeyExchangeAlgorithms());
		}

		public static string[] FilterMacs(string[] requested)
		{
			return AlgorithmCatalog.FilterAlgorithms(requested, "message authentication code", AlgorithmCatalog.GetMacAlgorithms());
		}

		public static string[] FilterPublicKeys(string[] requested)
		{
			return AlgorithmCatalog.FilterAlgorithms(requested, "public key", AlgorithmCatalog.GetPublicKeyAlgorithms());
		}

		public static string[] FilterSignatureAlgorithms(string[] requested)
		{
			return AlgorithmCatalog.FilterAlgorithms(requested, "public key authentication signature", AlgorithmCatalog.GetSignatureAlgorithms());
		}

		/// <summary>
		/// Unlike GetPublicKeyAlgorithms, each family is offered only when keyTypes.c(name) is true
		/// for it. The DSA names also need IsSha1Allowed(), and for EdDSA only ssh-ed25519 is
		/// added, never ssh-ed448. If no family passes, the list stays empty.
		/// </summary>
		public static string[] GetSignatureAlgorithms()
		{
			KeyTypeSet keyTypes = KeyTypeSet.J();
			ObjectList2 list = new ObjectList2();
			bool flag = keyTypes.c("RSA");
			if (flag)
			{
				list.Add("rsa-sha2-256");
				list.Add("rsa-sha2-512");
				flag = CryptoEngine.IsSha1Allowed();
				if (flag)
				{
					list.Add("ssh-rsa");
					list.Add("x509v3-sign-rsa");
				}
			}
			flag = keyTypes.c("DSA");
			if (flag)
			{
				flag = CryptoEngine.IsSha1Allowed();
				if (flag)
				{
					list.Add("ssh-dss");
					list.Add("x509v3-sign-dss");
				}
			}
			flag = keyTypes.c("ECDSA");
			if (flag)
			{
				list.Add("ecdsa-sha2-nistp256");
				list.Add("ecdsa-sha2-nistp384");
				list.Add("ecdsa-sha2-nistp521");
			}
			flag = keyTypes.c("EdDSA");
			if (flag)
			{
				flag = CryptoEngine.IsRandomFipsDisabled();
				if (flag)
				{
					list.Add("ssh-ed25519");
				}
			}
			return StringHelper2.Hf(list);
		}

		/// <summary>
		/// Walks requested in order and, for each name, adds the first supported entry for which
		/// StringHelper2.GM(text, supported[j]) is true. The result therefore follows the caller's
		/// order and holds the supported spelling. Names with no match are dropped, and a repeated
		/// request adds its match again.
		/// </summary>
		public static string[] FilterAlgorithms(string[] requested, string kind, string[] supported)
		{
			ObjectList2 list = new ObjectList2();
			bool flag = requested != null && requested.Length > 0;
			if (flag)
			{
				for (int i = 0; i < requested.Length; i++)
				{
					string text = requested[i];
					for (int j = 0; j < supported.Length; j++)
					{
						flag = StringHelper2.GM(text, supported[j]);
						if (flag)
						{
							list.Add(supported[j]);
							break;
						}
					}
				}
			}
			else
			{
				// With no request, only "none" can be chosen, and only when it tests true against
				// the first supported entry. Among the Get* lists, only the compression list has
				// "none" as its first entry.
				flag = StringHelper2.GM("none", supported[0]);
				if (flag)
				{
					list.Add("none");
				}
			}
			// An empty result always throws PgpException 1005. The message is built from
			// StringHelper2.GS(requested, ",") and StringHelper2.GS(supported, ",").
			flag = list.Count == 0;
			if (flag)
			{
				string message = "There were no known " + kind + " algorithms in algorithm list \"" + StringHelper2.GS(requested, ",") + "\". Please use one of the following algorithms: \"" + StringHelper2.GS(supported, ",") + "\".";
				throw new PgpException(1005, message);
			}
			return StringHelper2.Hf(list);
		}

		/// <summary>
		/// A value below 1024 or above 8192, or above 4096 when CryptoSettings.evv is true, becomes
		/// 2048. Any other value passes through unchanged, even one that is not in DhGroupSizes.
		/// Example: 512 gives 2048, and 6144 stays 6144 unless evv is true, in which case it gives
		/// 2048.
		/// </summary>
		public static int NormalizeDhGroupSize(int size)
		{
			bool flag = size < 1024 || size > 8192 || (CryptoSettings.evv && size > 4096);
			if (flag)
			{
				size = 2048;
			}
			return size;
		}

		/// <summary>
		/// Uses the same bounds as NormalizeDhGroupSize, but a rejected value is replaced by the
		/// upper limit: 4096 when evv is true, 8192 otherwise. Example: with evv false, both 512
		/// and 10000 give 8192, not 2048.
		/// </summary>
		public static int NormalizeDhMaxGroupSize(int size)
		{
			bool flag = size < 1024 || size > 8192 || (CryptoSettings.evv && size > 4096);
			if (flag)
			{
				size = (CryptoSettings.evv ? 4096 : 8192);
			}
			return size;
		}
	}
}
