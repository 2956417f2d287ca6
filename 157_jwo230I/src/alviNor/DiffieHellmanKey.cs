namespace alviNor {
    /// <summary>
    /// Base for Diffie-Hellman style key agreement. The usual order is to pick parameters
    /// (InitializeParameters, or SetModulus and SetGenerator), generate the key pair, set the
    /// peer's public value, and then read the shared secret or pre-master secret.
    /// </summary>
    internal abstract class DiffieHellmanKey {
        /// <summary>
        /// The basic 1024-bit prime (hexadecimal).
        /// </summary>
        public static string BasicPrime1024 = "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF";

        /// <summary>
        /// The standard 2048-bit prime (hexadecimal).
        /// </summary>
        public static string StandardPrime2048 = "FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF97D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FBB96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F619172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA886B423861285C97FFFFFFFFFFFFFFFF";

        /// <summary>
        /// The standard 3072-bit prime (hexadecimal).
        /// </summary>
        public static string StandardPrime3072 = "FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF97D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FBB96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F619172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91CAEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0DABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B66C62E37FFFFFFFFFFFFFFFF";

        /// <summary>
        /// The standard 4096-bit prime (hexadecimal).
        /// </summary>
        public static string StandardPrime4096 = "FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF97D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FBB96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F619172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91CAEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0DABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B669E1EF16E6F52C3164DF4FB7930E9E4E58857B6AC7D5F42D69F6D187763CF1D5503400487F55BA57E31CC7A7135C886EFB4318AED6A1E012D9E6832A907600A918130C46DC778F971AD0038092999A333CB8B7A1A1DB93D7140003C2A4ECEA9F98D0ACC0A8291CDCEC97DCF8EC9B55A7F88A46B4DB5A851F44182E1C68A007E5E655F6AFFFFFFFFFFFFFFFF";

        /// <summary>
        /// The standard 6144-bit prime (hexadecimal).
        /// </summary>
        public static string StandardPrime6144 = "FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF97D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FBB96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F619172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91CAEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0DABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B669E1EF16E6F52C3164DF4FB7930E9E4E58857B6AC7D5F42D69F6D187763CF1D5503400487F55BA57E31CC7A7135C886EFB4318AED6A1E012D9E6832A907600A918130C46DC778F971AD0038092999A333CB8B7A1A1DB93D7140003C2A4ECEA9F98D0ACC0A8291CDCEC97DCF8EC9B55A7F88A46B4DB5A851F44182E1C68A007E5E0DD9020BFD64B645036C7A4E677D2C38532A3A23BA4442CAF53EA63BB454329B7624C8917BDD64B1C0FD4CB38E8C334C701C3ACDAD0657FCCFEC719B1F5C3E4E46041F388147FB4CFDB477A52471F7A9A96910B855322EDB6340D8A00EF092350511E30ABEC1FFF9E3A26E7FB29F8C183023C3587E38DA0077D9B4763E4E4B94B2BBC194C6651E77CAF992EEAAC0232A281BF6B3A739C1226116820AE8DB5847A67CBEF9C9091B462D538CD72B03746AE77F5E62292C311562A846505DC82DB854338AE49F5235C95B91178CCF2DD5CACEF403EC9D1810C6272B045B3B71F9DC6B80D63FDD4A8E9ADB1E6962A69526D43161C1A41D570D7938DAD4A40E329CD0E40E65FFFFFFFFFFFFFFFF";

        /// <summary>
        /// The standard 8192-bit prime (hexadecimal).
        /// </summary>
        public static string StandardPrime8192 = "FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF97D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FBB96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F619172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91CAEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0DABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B669E1EF16E6F52C3164DF4FB7930E9E4E58857B6AC7D5F42D69F6D187763CF1D5503400487F55BA57E31CC7A7135C886EFB4318AED6A1E012D9E6832A907600A918130C46DC778F971AD0038092999A333CB8B7A1A1DB93D7140003C2A4ECEA9F98D0ACC0A8291CDCEC97DCF8EC9B55A7F88A46B4DB5A851F44182E1C68A007E5E0DD9020BFD64B645036C7A4E677D2C38532A3A23BA4442CAF53EA63BB454329B7624C8917BDD64B1C0FD4CB38E8C334C701C3ACDAD0657FCCFEC719B1F5C3E4E46041F388147FB4CFDB477A52471F7A9A96910B855322EDB6340D8A00EF092350511E30ABEC1FFF9E3A26E7FB29F8C183023C3587E38DA0077D9B4763E4E4B94B2BBC194C6651E77CAF992EEAAC0232A281BF6B3A739C1226116820AE8DB5847A67CBEF9C9091B462D538CD72B03746AE77F5E62292C311562A846505DC82DB854338AE49F5235C95B91178CCF2DD5CACEF403EC9D1810C6272B045B3B71F9DC6B80D63FDD4A8E9ADB1E6962A69526D43161C1A41D570D7938DAD4A40E329CCFF46AAA36AD004CF600C8381E425A31D951AE64FDB23FCEC9509D43687FEB69EDD1CC5E0B8CC3BDF64B10EF86B63142A3AB8829555B2F747C932665CB2C0F1CC01BD70229388839D2AF05E454504AC78B7582822846C0BA35C35F5C59160CC046FD8251541FC68C9C86B022BB7099876A460E7451A8A93109703FEE1C217E6C3826E52C51AA691E0E423CFC99E9E31650C1217B624816CDAD9A95F9D5B8019488D9C0A0A1FE3075A577E23183F81D4A3F2FA4571EFC8CE0BA8A4FE8B6855DFE72B0A66EDED2FBABFBE58A30FAFABE1C5D71A87E2F741EF8C1FE86FEA6BBFDE530677F0D97D11D49F7A8443D0822E506A9F4614E011E2A94838FF88CD68C8BB7C5C6424CFFFFFFFFFFFFFFFF";

        /// <summary>
        /// The bit-lengths of the basic primes.
        /// </summary>
        public static int[] basicPrimeSizes = new int[7] { 1024, 1536, 2048, 3072, 4096, 6144, 8192 };

        /// <summary>
        /// The basic primes (1024 bits - 8192 bits), in the order of their bit-lengths.
        /// </summary>
        public static string[] basicPrimes = new string[7] {
            BasicPrime1024,
            "DF09936D6567325CD4EDE975CB3B9BFFB26C5EC31A71ABA0931BE89AEEB81A531708540B7EA03875E5DF4935ED021F3955D5C941BB682DBDA5425F4EF84DD1F42C6DCC5E313D64DE5B658682A51785102358771DDB6C2B86079C3D0A4EB0DA149E7B2CAC0AC254FFBCD82DF11D74A4E0BBE3FA0AD0675B8A3C6E794E943B7F3799BA8C0F80D602F85D3032D206A96EB16DAFD2C036F8D4F3DA1CCDB2178F08BD851D7BB1C2E964F48F91B2546916E76A80D8E16F700E1FC194308DD6AF5B1533",
            "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF",
            "D3230D237572ECE9F92358715EBAC3A4D89F2D6B4DC39F056450263BEF1665FBD7B93916ABC867B7064802159D273C7EB01C5F9281A3D6DCCB7CF997D385998EC0E1FA3319AFE771A90ADBACEB414A020630D7C7F161FAFEC6C9FC06D3205C712AAE8848A1B2C21DFF301C7FFC0B75D13F060A313C32AFEEAF1493F641760EBEF38829B3371699D2A3264D0ECEB4E5C19581ED8C57699F559B9828BBFE147952E289F0E171C9C60335DD2F492CB409A4DB97BDF86E2DBA605064DB040A3DF5678E24F66718CA115C95C892FF7AEDFAABC2E6414716298CEC1A604270FEADF191B7C8A59C238C395A65442C0B963BF83025BED3951A271B7440EC7687C31DE63355DA7FEAC15DC962C7BF7614EB59B077B9889AD8703DFE98AC99615B722A0ABE89956D1058E025C7733420CB51D7E1608EFF2C0A30C9A5EB77CCA02C6B00CE781B172001C6C458630890062E27CE307D513A7686A69D1D548DE8334B13136D9E842A5E17FD67522C93823E03F08AEE8024AF5D88B2EE01D4D9980084F01CBFBB",
            "DA110847314B537539F2A20681212A0B2ED264BF1F2595B817CC516D5AA4211585948B248F77277B11AB206738C71B5FB2FCC4041927B40B985282795A89EF66BDB111E1D07D790AC487DA5841B66FC407ED5DD8612703136422C442139C12040CE776FEB6C8B59B95408F31FB50073AD54B03F97113E61BE577E76D13AA971BA82CEE621C31C4770A7E076245A16689A9FE3E9190FB617FB330AA70AAC623B447D1858C24993D486C2B9A3C63FFCB3F230E7185F163C1EED434C24EE11EAC5B2369FEAF790523BD8BF7E8F9C87467ED6C89E5596974DCA6960E537259EA3AA587BF5198B26CE37638BC57012851903BB4CC0E2A28EC741EECB6220556EC5C118AE0142E5374AE2A3D1CEF165C09C0988A37877BCA6BBCAE28D52DA6701BF077307195C3618D4CAC58DDF64B6A8C2BF8E2FDCC0840973A8ED1F8413689BE05EA54AB6CD30464F94DD926D8CEC6B56704F534C6D8329A27ECAD9836721BC0C283E63CDA54FCEA851C0203E747BB02B75C92036928EFC201FFCBB747A2E093CCED157C3C3F74258D5607B6B8AA330DECCF42A73A6F81D300BAFCA921BAFF635DFC90824938F7454B258C1967FF90C1D828E028F9FA86AA7B287A87EC750EDCECEEEC223EAEA78511CB3C0130043950478737FDF6D56EA2B705D5E4C57701E955A9C862DBCAF36D0624D2F2C20616AA3E0478A4A722BBA577BC02578EE58DD7278B",
            "E95A4131F86234D27EE1E51791599559EEDB618912E4FE36B81B80CDA4D497959DBFAEE929317A66BE64A328BAB6183EA5A5CBB3581490B4B613B225ADD00EFD38540356E0F4716229CDDB260283AF044FDAF1EF9248BB0CE9031C117CF15D3259B3E7B0301CA1AAC91AFA7A57CCDEED2DA4EFC2DBC7A9FC53BB4D3CB2D57D209D5DDEF25DE14F8226404296BD504EC14F6340F0AA2A1A943B9552C4B91D3EB48C08A13671C36EE5042857625DD2CB58965C0975EB775057FF82BC2B8B69D0BF26E2F80115B3E1A984D1D73D9D02AD69C3A1AF90EC915DE6FC9F574BD755B2EF6BBE62F3717E128DC797A06FE35C1C28CED57A0F64F61A4439ACFE7A7B95A1A948417A5B8B69916A32989B00E2C3FB7C74139A4DA9E533C439E59FC7C4F90780D2BBCDF012C499C15A1E0B5C318F84FB17DF97AB3EC356FD0072CFA3884EFBED319009DE6DBF2A5C7C87A93DEB04CCD9147EF8C9BEC2FD713793E4F0BF8C4EFCEBFBF95D555E523AB5D742808C4E425979A1C216C8CB2B42C7715B8CA5907E84E6FBC35DA7BFBFC892870B659C882C6E3697E0DCC6C24771F26D51A890786DA516DBC2D161680B134F1715B32F734E667650398EC2241AF78877BB3D61D83D0158DDE894862EE6E1BEE278724EA7B34C74F0A5D6B7F79F1322E20AD5757E11D9AC31BFE27C56ABB23A275130533433DC41DDBA1081E3A018E0D0B55DF33ECAE104909DC74F1CA2256CFD423A859B0AC2112A0AE684396C0029AD07D0D30AC84FFD2C2E80B74DE29310FCAFE7D0CB8864729B6FD1F86052D7DD9A9CB085A186259A67C175B3F81C5DA19AFED1BF9C5C07F40A29ED47ED4F1C7DE878B8411E3239ED15AC0E4CCC1D7F8842E9FD9C989F301E2689F800C3D14A38810906A36EEA34207014E99C843C599D56FCFBC14278A2A009C13B6E4AC7460B54D2C7EF38D72AC450540097D2AF609D3FFF874D14582FA8FF21027DEC92844BD22A9A7EC14C66BCC8DB1E058B95AF87ACB60A5725767A76C9185744E483BCCD9278ED9FF15A04061D0F6E32D98B6853A39AA498673C7DD012982B1913B3C3CE2C7080E809C413",
            "D2D64D8CC6FDFA9897C8AE805EA7CB972D7A10F5A268EB5B33B0CCE2C75E480365A49070185D8B316872BAF0F3AAF94498A8E0007A13D574C905441F19D4B0D55A83E2A70C09F7B3E353DEA76F5FEB4191E31F4A52D0BC643B9FD1959BDF8B99C13F245B5D9E8589D6C18A844814486F25A8E189B964A9E72675DDE4D759C901C09F7C24CB3E939B54D2009AE9331446C1EDE5FA9D0A33B36F6A6C9B55E956A94169FBE9C1A24EC9A3E497371F4131F2B1E4FB25A1BB27B23A6661155F37C6EC913E5CB207AD894C2319852C556CA040C6B72DE6E913BCF419E5914507119F771206FAB25B1D6BAD57AFEAF74D807CC576549CD979B0AAC13F5D2B637CCF4A54D2D903A4B29C16B9E8BEE8AD6200D24E4E3E97EB25B2DD13C31AE2A4F27D6EFBFA113F9334F92204FCFFCAA5EBDCCBA986C5B6E665FE71D6654ACA3C8051424133597FD65A18BB2AA24FFDD8B09A8758D984E09BE1F55B16A37B36B058295B1E9942A89D386D4B4DB58C516429248052D97DE42BFC32AB14F13D7F963E86867B8B7245062061C9F315EA94C38FCC0E118373BEFC41D1004CF0FA6D951E20BAC5D2C15F5796163469B88A75FE5F5D2C69C949DA47DAC75D22869F37FAB2490791FA5A5854360EAA13701CEE40EC371797272A12746ABA9CB303224B82F8CCE3F62C0D3EA0D62BF3B2C387E015B1A96A4C4A2A73ADA521B0536B81A536A5119EC559D524BA7F2B25A094A164A4EEBB8ADA886DCBA9647FC4D2D4A91BA0DB32805EDA75B61E09F44BC49862D70B8F28C8E630CD6F0DF245535D79DCD75ECBDE51B29AA6DD3F59736E5028E3AB1E75CFCDA1FF9E6F8D52027A4BC218FC9A9E660BF7EB14D300F4199C04B24725405AFA6535DF0837FEF33C0F8B57B9BDFFB1D956E7B40E822FF40603FB5417523B115FE5864094001CEF2526395C19532F153C4630B95E9835FAC985E1C9DF62188DBA12D5B8BEEB414FFD90AFEDF8F986DF33EF5BC7F7C16ACDC4D40A00822CE17A9724066EED89127195BB9D037CB7FB74AA7178A1A4CBECC5D9F67747AA74156C70E54BABA8641A55B93637385A0D1D56E5220867B5A11ED44CFC405AC238DC39690A966A2DE238FFA1E3B3C859D988DE14916C32AB2A2CB35C57F3609C34F1E8E4B5FAC2F446E0EB78CFD64DD7A3570677D373E8FEC6FF47D5471577D92F22B115D03F302C8CD1A43FCDCEBBA823EE942D7733FF7F78672BEAACCEA279744CC14D60E3912E81A14421989CF5B2C10FD1CDB6CA95E2CA8C574AA6C4F3856602A0D32A9978697752878C0DCB50EF5463EE61C83F776AB9D8098755AF00D2972D3E5E502C39A9CE52C8588472C1D3242CA658290F472D48CB0876752643C2F63CFEB66DF6E93C8BE2404DFA10AB3D8EEF214C371DC0EC29755C086574B1AA92A892B517F6E01056DD5EFEB2437E23100E4A4C3B0B"
        };

        /// <summary>
        /// The bit-lengths of the standard primes (2048 bits, 3072 bits, 4096 bits, 6144 bits, 8192 bits).
        /// </summary>
        public static int[] standardPrimeSizes = new int[5] { 2048, 3072, 4096, 6144, 8192 };

        /// <summary>
        /// The standard primes (2048 bits - 8192 bits), in the order of their bit-lengths.
        /// </summary>
        public static string[] standardPrimes = new string[5] { StandardPrime2048, StandardPrime3072, StandardPrime4096, StandardPrime6144, StandardPrime8192 };

        /// <summary>
        /// Gets the local public value.
        /// </summary>
        /// <returns>Return the public value.</returns>
        public abstract byte[] GetPublicKey();

        /// <summary>
        /// Sets the local public value.
        /// </summary>
        /// <param name="publicKey">The public value.</param>
        public abstract void SetPublicKey(Avi publicKey);

        /// <summary>
        /// Sets the peer's public key.
        /// </summary>
        /// <param name="peerPublicKey">The peer's public key.</param>
        public abstract void SetPeerPublicKey(Avi peerPublicKey);

        /// <summary>
        /// Calculates the common secret key.
        /// </summary>
        public abstract void ComputeSharedSecret();

        /// <summary>
        /// Gets the requested key size.
        /// </summary>
        /// <returns>Returns the requested key size.</returns>
        public int GetRequestedKeySize() {
            // Only InitializeParameters with useStandardPrimes set writes this value, so it stays
            // 0 otherwise.
            int result = requestedKeySize;
            return result;
        }

        /// <summary>
        /// Gets the generator.
        /// </summary>
        /// <returns>Returns the generator.</returns>
        public byte[] GetGenerator() {
            // The generator must be set first, because a null generator fails here.
            byte[] result = generator.D();
            return result;
        }

        /// <summary>
        /// Sets the generator.
        /// </summary>
        /// <param name="value">The generator.</param>
        public void SetGenerator(byte[] value) {
            // The sign argument 1 makes the bytes read as a positive magnitude, so a leading byte
            // of 0x80 or above does not turn the value negative.
            generator = new Avi(1, value);
        }

        /// <summary>
        /// Gets the prime modulus p.
        /// </summary>
        /// <returns>Returns the positive modulus number.</returns>
        public byte[] GetModulus() {
            // The modulus must be set first, because a null modulus fails here.
            byte[] result = modulus.D();
            return result;
        }

        /// <summary>
        /// Sets the prime modulus p and takes the key size from its length.
        /// </summary>
        /// <param name="value">The positive modulus number.</param>
        public void SetModulus(byte[] value) {
            // The key size is taken from the byte length, so leading zero bytes count toward it.
            // For example, a 257-byte array that starts with 0x00 gives 2056 bits, not 2048.
            keyBits = value.Length * 8;
            // The sign argument 1 makes the bytes read as a positive magnitude.
            modulus = new Avi(1, value);
        }

        /// <summary>
        /// Generate the public and private keys.
        /// </summary>
        public void GenerateKeyPair() {
            // When AWk.dzb is set, moduli above 4096 bits are rejected. The 6144 and 8192-bit
            // primes can then be picked but never used to generate a key.
            bool flag = !AWk.dzb || !(keyBits > 4096);
            if (!flag) {
                throw new Fsk("The DH key size should less than or equal to 4096 bits.");
            }
            GenerateKeyPair(keyBits);
        }

        /// <summary>
        /// Generate the public and private key pairs.
        /// </summary>
        /// <param name="size">The key size in bits.</param>
        public virtual void GenerateKeyPair(int size) {
            // The first element of the result is kept as the private value and the second as the
            // public value, so the order matters here.
            Avi[] array = AQz.V(generator, modulus, size);
            privateKey = array[0];
            // This goes through the subclass, which decides which public-value field receives the
            // local value.
            SetPublicKey(array[1]);
        }

        /// <summary>
        /// Set the peer's public key.
        /// </summary>
        /// <param name="peerPublicKey">The peer's public key.</param>
        public virtual void SetPeerPublicKeyBytes(byte[] peerPublicKey) {
            // The peer's bytes are read as an unsigned big integer in the same way as the modulus
            // and generator.
            Avi value = new Avi(1, peerPublicKey);
            SetPeerPublicKey(value);
        }

        /// <summary>
        /// Generates the DH parameters for key agreement.
        /// </summary>
        public void InitializeParameters(bool useShortModulus, int size, bool useStandardPrimes) {
            // Only the standard-prime path records the requested size and runs it through FWi.Q
            // before the size is compared with the table sizes.
            bool flag = !useStandardPrimes;
            if (!flag) {
                requestedKeySize = size;
                size = FWi.Q(requestedKeySize);
            }
            // The generator is always 2, whatever modulus is chosen.
            generator = new Avi("2", 10);
            bool flag2 = !useShortModulus;
            if (!flag2) {
                // The short modulus is a fixed 512-bit value. It takes priority over the size and
                // the choice of prime family.
                modulus = new Avi("ADFD5C434D5AD94D0A7A5C58678D02AE6B1FE7887373951C5AD5C061B28B673E9B61883E77E148D214F2ACB0F753FDE39B33419D82B073F3E7A04D341A269C5B", 16);
                keyBits = 512;
            } else {
                // The default is the smallest prime of the chosen family. A requested size no
                // larger than it keeps this prime.
                modulus = new Avi(useStandardPrimes ? StandardPrime2048 : BasicPrime1024, 16);
                keyBits = useStandardPrimes ? 2048 : 1024;
                // Only a larger request looks further in the tables. A size that matches no table
                // entry, such as 2500, falls back silently to the default prime.
                flag2 = size <= keyBits;
                if (!flag2) {
                    int[] array = useStandardPrimes ? standardPrimeSizes : basicPrimeSizes;
                    string[] array2 = useStandardPrimes ? standardPrimes : basicPrimes;
                    // The search starts at index 1 because index 0 is the default prime already
                    // loaded above. The size and prime arrays must stay in the same order.
                    for (int i = 1; i < array.Length; i++) {
                        flag2 = size == array[i];
                        if (flag2) {
                            modulus = new Avi(array2[i], 16);
                            keyBits = array[i];
                            break;
                        }
                    }
                }
            }
            // Every path ends by generating a fresh key pair, so any earlier private key is
            // replaced.
            GenerateKeyPair();
        }

        /// <summary>
        /// Gets the common secret key.
        /// </summary>
        /// <returns>Returns the common secret key.</returns>
        public virtual byte[] GetSharedSecret() {
            byte[] result;
            // The secret is computed lazily once and then cached. A later change of the peer's
            // public value does not recompute it unless sharedSecret is cleared.
            bool flag = sharedSecret == null;
            if (flag) {
                ComputeSharedSecret();
            }
            result = sharedSecret.D();
            return result;
        }

        /// <summary>
        /// Gets the TLS PreMasterSecret.
        /// </summary>
        /// <returns>Returns the PreMasterSecret as a byte-array.</returns>
        public virtual byte[] GetPreMasterSecret() {
            // The secret is sized to the modulus length in bytes through ACC.cy. For example, a
            // 2048-bit key gives 256 bytes.
            byte[] result = ACC.cy(keyBits / 8, GetSharedSecret());
            return result;
        }

        /// <summary>
        /// Gets the bit size of this Diffie-Hellman key.
        /// </summary>
        /// <returns>Returns the bit size of this DH key.</returns>
        public int GetKeySize() {
            int result = keyBits;
            return result;
        }

        /// <summary>
        /// Gets the public key padded to the key size.
        /// </summary>
        /// <returns>Returns a byte[] containing the public key.</returns>
        public virtual byte[] GetEncodedPublicKey() {
            // The public value is sized to the modulus byte length in the same way as the
            // pre-master secret.
            byte[] result = ACC.cy(keyBits / 8, GetPublicKey());
            return result;
        }

        /// <summary>
        /// Creates a Diffie-Hellman key instance.
        /// </summary>
        /// <returns>Returns the Diffie-Hellman key instance.</returns>
        public static DiffieHellmanKey CreateStandardKey() {
            DiffieHellmanKey result = new StandardKey();
            return result;
        }

        /// <summary>
        /// Creates a Diffie-Hellman key instance that keeps the public values in swapped fields.
        /// </summary>
        /// <returns>Returns the Diffie-Hellman key instance.</returns>
        public static DiffieHellmanKey CreateAlternateKey() {
            DiffieHellmanKey result = new AlternateKey();
            return result;
        }

        /// <summary>
        /// Creates an elliptic-curve Diffie-Hellman key instance.
        /// </summary>
        /// <returns>Returns the elliptic-curve key instance.</returns>
        public static DiffieHellmanKey CreateEllipticCurveKey() {
            DiffieHellmanKey result = new EllipticCurveKey();
            return result;
        }

        /// <summary>
        /// Represents the prime modulus.
        /// </summary>
        protected internal Avi modulus = null;

        /// <summary>
        /// Represents the generator.
        /// </summary>
        protected internal Avi generator = null;

        /// <summary>
        /// Represents the private key.
        /// </summary>
        protected internal Avi privateKey = null;

        /// <summary>
        /// Represents the common secret key.
        /// </summary>
        protected internal Avi sharedSecret = null;

        /// <summary>
        /// Holds one of the two public values; which one depends on the subclass.
        /// </summary>
        protected internal Avi publicValueA = null;

        /// <summary>
        /// Holds the other of the two public values.
        /// </summary>
        protected internal Avi publicValueB = null;
        /// <summary>
        /// Nothing in the shown code reads or writes this field.
        /// </summary>
        protected internal Avi auxiliaryValue = null;

        /// <summary>
        /// Represents the size of Diffie-Hellman key in bits.
        /// </summary>
        protected internal int keyBits = 0;

        /// <summary>
        /// Represents the requested key size.
        /// </summary>
        protected internal int requestedKeySize = 0;

        protected DiffieHellmanKey() {
        }

        /// <summary>
        /// Keeps the local public value in publicValueA and the peer's value in publicValueB.
        /// </summary>
        internal sealed class StandardKey : DiffieHellmanKey {

            /// <summary>
            /// Gets the local public value.
            /// </summary>
            /// <returns>Return the public value.</returns>
            public override byte[] GetPublicKey() {
                byte[] result = publicValueA.D();
                return result;
            }

            /// <summary>
            /// Sets the local public value.
            /// </summary>
            /// <param name="publicKey">The public value.</param>
            public override void SetPublicKey(Avi publicKey) {
                publicValueA = publicKey;
            }

            /// <summary>
            /// Sets the peer's public key.
            /// </summary>
            /// <param name="peerPublicKey">The peer's public key.</param>
            public override void SetPeerPublicKey(Avi peerPublicKey) {
                publicValueB = peerPublicKey;
            }

            /// <summary>
            /// Calculates the common secret key.
            /// </summary>
            public override void ComputeSharedSecret() {
                try {
                    // The peer's value, the private key, the modulus and the generator are passed
                    // to AQz.R in this order. The generator must already be set.
                    sharedSecret = AQz.R(publicValueB, privateKey, modulus, generator);
                } catch (System.Security.Cryptography.CryptographicException ex) {
                    // Cryptographic failures are rethrown wrapped in Fsk, so callers catch only
                    // one exception type.
                    throw new Fsk(ex);
                }
            }
        }

        /// <summary>
        /// The mirror of StandardKey, with the local value in publicValueB and the peer's value in
        /// publicValueA. Both use the same computation on the peer's value.
        /// </summary>
        internal sealed class AlternateKey : DiffieHellmanKey {

            /// <summary>
            /// Gets the local public value.
            /// </summary>
            /// <returns>Return the public value.</returns>
            public override byte[] GetPublicKey() {
                byte[] result = publicValueB.D();
                return result;
            }

            /// <summary>
            /// Sets the local public value.
            /// </summary>
            /// <param name="publicKey">The public value.</param>
            public override void SetPublicKey(Avi publicKey) {
                publicValueB = publicKey;
            }

            /// <summary>
            /// Sets the peer's public key.
            /// </summary>
            /// <param name="peerPublicKey">The peer's public key.</param>
            public override void SetPeerPublicKey(Avi peerPublicKey) {
                publicValueA = peerPublicKey;
            }

            /// <summary>
            /// Calculates the common secret key.
            /// </summary>
            public override void ComputeSharedSecret() {
                try {
                    // The peer's value lives in publicValueA for this subclass.
                    sharedSecret = AQz.R(publicValueA, privateKey, modulus, generator);
                } catch (System.Security.Cryptography.CryptographicException ex) {
                    throw new Fsk(ex);
                }
            }
        }
    }
}
