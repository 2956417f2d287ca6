/*
 * Holds the shared static configuration for product-search actions: XML fragments that describe
 * inputs and outputs, a namespace declaration, the provider name, and the category codes in three
 * forms. The static constructor assigns every string field, then builds AllCategoriesList from
 * those fields and fills Categories with a mixed-case name for each code, so all of them are set
 * before any subclass instance exists. Instances add per-search settings: the category choices, a
 * default category, a node adapter and the XPath of result items. LogTransfer is the one method;
 * it passes the request and response text of a transfer to LogFactory, guarded by the context's
 * logfile value.
 */
using System;
using System.Runtime;
using System.Xml.XPath;

namespace AmazonSimpleDbProvider {
    /// <summary>
    /// Abstract with a protected constructor, so it can only serve as a base for concrete search
    /// actions.
    /// </summary>
    internal abstract class AmazonProductSearch : SimpleDbActionBase {
        /// <summary>
        /// Shared by all subclasses and assigned only in the static constructor. Each entry pairs
        /// an upper-case code with a mixed-case name, e.g. "MP3DOWNLOADS" with "MP3Downloads" and
        /// "PCHARDWARE" with "PCHardware".
        /// </summary>
        internal static CategoryMap Categories;

        /// <summary>
        /// None of these has a declaration initializer; all are assigned in the static constructor.
        /// Each input string is a single input element with name and desc attributes, and each
        /// category field holds one upper-case code.
        /// </summary>
        public static string AmazonNamespaceXml, ProviderName, AssociatesIdInput, PageInput, ReviewInput, LocaleInput, OutputsXml,
            AllCategory, ApparelCategory, AutomotiveCategory, BabyCategory, BeautyCategory, BooksCategory, ClassicalCategory,
            DigitalMusicCategory, DvdCategory, ElectronicsCategory, GourmetFoodCategory, HealthPersonalCareCategory,
            HomeGardenCategory, IndustrialCategory, JewelryCategory, KindleStoreCategory, KitchenCategory, MagazinesCategory,
            MerchantsCategory, MiscellaneousCategory, Mp3DownloadsCategory, MusicCategory, MusicalInstrumentsCategory,
            MusicTracksCategory, OfficeProductsCategory, OutdoorLivingCategory, PcHardwareCategory, PetSuppliesCategory,
            PhotoCategory, ShoesCategory, SilverMerchantsCategory, SoftwareCategory, SportingGoodsCategory, ToolsCategory,
            ToysCategory, UnboxVideoCategory, VhsCategory, VideoCategory, VideoGamesCategory, WatchesCategory, WirelessCategory,
            WirelessAccessoriesCategory, AllCategoriesList;

        /// <summary>
        /// Runs once, before the type is first used. The order matters: the category fields must be
        /// assigned before AllCategoriesList concatenates them, because an unassigned field would
        /// be null and would join as empty text.
        /// </summary>
        static AmazonProductSearch() {
            // Kept as an XML fragment with single-quoted attributes, like the input strings below.
            AmazonNamespaceXml = "<ns prefix='amz' name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
            ProviderName = "amazon";

            // This is the only input here that is marked required='true' and the only one with a
            // source attribute; it has no default.
            AssociatesIdInput = "<input name='associatesid' desc='The Amazon Associates id to use.' source='amazon_associatesid' required='true' />";

            PageInput = "<input name='page' desc='The results are presented in pages of 10 items each. The page attribute gets the desired page.' default='1'/>";

            // values lists the allowed choices separated by commas, the same form that
            // AllCategoriesList produces for categories.
            ReviewInput = "<input name='review' desc='Whether to include reviews. Reviews, at times are big, and can be optionally skipped.' values='FALSE,TRUE' default='FALSE'/>";

            // The desc lists five locale codes, and the default is us.
            LocaleInput = "<input name='locale' desc='Amazon.com (us), Amazon.fr (fr), Amazon.ca (ca) Amazon.de (de), and Amazon.co.uk (uk).' default='us' />";

            // Names ending in '#' describe repeating outputs, one per review, offer or similar
            // item. Apostrophes are escaped as &apos; because the attributes are single-quoted.
            OutputsXml = "<output name='asin'             desc='Unique identifier assigned by Amazon.'/><output name='binding'          desc='Typically but not always similar to the product category. For example, for books it may indicate hardcover vs. papperback.'/><output name='brand'            desc='An item&apos;s brand.'/><output name='custrating'       desc='Average customer&apos;s rating in their review where a rating of 5 is the best.'/><output name='custreview#'      desc='Full text of the customer review.'/><output name='custreviewsum#'   desc='Summary of the customer review.'/><output name='custreviewasin#'  desc='ASIN of the product the customer reviewed.'/><output name='custreviewrating#'    desc='The customer&apos;s rating of the item.'/><output name='custreviewhelpful#'   desc='Number of helpful votes this review has received.'/><output name='custreviewvotes#'     desc='Total number of votes this review has received.'/><output name='custreviewdate#'      desc='Date of this review.'/><output name='ean'              desc='European Article Number, which is a number that uniquely identifies an item.'/><output name='edreview#'        desc='Editorial review.'/><output name='itemheight'       desc='The height of the item.'/><output name='itemheightunits'  desc='Units of the &apos;itemheight&apos; attribute.'/><output name='itemlength'       desc='The length of the item.'/><output name='itemlengthunits'  desc='Units of the &apos;itemlength&apos; attribute.'/><output name='itemweight'       desc='The weight of the item.'/><output name='itemweightunits'  desc='Units of the &apos;itemweight&apos; attribute.'/><output name='itemwidth'        desc='The width of the item.'/><output name='itemwidthunits'   desc='Units of the &apos;itemwidth&apos; attribute.'/><output name='largeimg'         desc='Url to the large image of the product.'/><output name='listprice'        desc='The list price for the item.'/><output name='lownewprice'      desc='The lowest price for the item new.'/><output name='lowusedprice'     desc='The lowest price for the item used.'/><output name='lowcollprice'     desc='The lowest price for the item collectible.'/><output name='lowrefurbprice'   desc='The lowest price for the item refurbished.'/><output name='mediumimg'        desc='Url to the medium image of the product.'/><output name='mpn'              desc='Manufacturer&apos;s part number.'/><output name='numitems'         desc='Number of returned items.'/><output name='numpages'         desc='Number of returned pages.'/><output name='offercondition#'  desc='Condition of the item in this offer.'/><output name='offermerchid#'    desc='Unique identifier for the merchant.'/><output name='offermerchurl#'   desc='URL to the merchant&apos;s Amazon site.'/><output name='offeravail#'      desc='How soon the item can be shipped.'/><output name='offerlistingid#'  desc='A number that uniquely identifies an offer listing. This number represents a sales offer from a specific merchant.'/><output name='offerprice#'      desc='Price the item is being offered for sale.'/><output name='offersss#'        desc='Is the offered item available for Super Saver Shipping?'/><output name='upc'              desc='Universal Product Code.'/><output name='productgroup'     desc='The product category an item belongs to.'/><output name='pkgheight'        desc='The height of the package.'/><output name='pkgheightunits'   desc='Units of the &apos;pkgheight&apos; attribute.'/><output name='pkglength'        desc='The length of the package.'/><output name='pkglengthunits'   desc='Units of the &apos;pkglength&apos; attribute.'/><output name='pkgweight'        desc='The weight of the package.'/><output name='pkgweightunits'   desc='Units of the &apos;pkgweight&apos; attribute.'/><output name='pkgwidth'         desc='The width of the package.'/><output name='pkgwidthunits'    desc='Units of the &apos;pkgwidth&apos; attribute.'/><output name='rank'             desc='Sales rank.'/><output name='similarasin#'     desc='Amazon identifier for a similar product.'/><output name='similartitle#'    desc='Title of a similar product.'/><output name='smallimg'         desc='Url to the small image of the product.'/><output name='title'            desc='Description or name of the product.'/><output name='totalnew'         desc='Total # of offers for the item new.'/><output name='totalused'        desc='Total # of offers for the item used.'/><output name='totalcoll'        desc='Total # of offers for the item collectible.'/><output name='totalrefurb'      desc='Total # of offers for the item refurbished.'/><output name='totaloffers'      desc='Total # of offers for the item.'/><output name='totalpages'       desc='Total # of pages of results for the search.'/><output name='totalresults'     desc='Total # of results for the search.'/><output name='url'              desc='URL to the product details at Amazon.'/>";

            // Each code is upper case with no spaces. The same literals reappear as the keys
            // passed to Categories.w below, so renaming a code means changing both places.
            AllCategory = "ALL";
            ApparelCategory = "APPAREL";
            AutomotiveCategory = "AUTOMOTIVE";
            BabyCategory = "BABY";
            BeautyCategory = "BEAUTY";
            BooksCategory = "BOOKS";
            ClassicalCategory = "CLASSICAL";
            DigitalMusicCategory = "DIGITALMUSIC";
            DvdCategory = "DVD";
            ElectronicsCategory = "ELECTRONICS";
            GourmetFoodCategory = "GOURMETFOOD";
            HealthPersonalCareCategory = "HEALTHPERSONALCARE";
            HomeGardenCategory = "HOMEGARDEN";
            IndustrialCategory = "INDUSTRIAL";
            JewelryCategory = "JEWELRY";
            KindleStoreCategory = "KINDLESTORE";
            KitchenCategory = "KITCHEN";
            MagazinesCategory = "MAGAZINES";
            MerchantsCategory = "MERCHANTS";
            MiscellaneousCategory = "MISCELLANEOUS";
            Mp3DownloadsCategory = "MP3DOWNLOADS";
            MusicCategory = "MUSIC";
            MusicalInstrumentsCategory = "MUSICALINSTRUMENTS";
            MusicTracksCategory = "MUSICTRACKS";
            OfficeProductsCategory = "OFFICEPRODUCTS";
            OutdoorLivingCategory = "OUTDOORLIVING";
            PcHardwareCategory = "PCHARDWARE";
            PetSuppliesCategory = "PETSUPPLIES";
            PhotoCategory = "PHOTO";
            ShoesCategory = "SHOES";
            SilverMerchantsCategory = "SILVERMERCHANTS";
            SoftwareCategory = "SOFTWARE";
            SportingGoodsCategory = "SPORTINGGOODS";
            ToolsCategory = "TOOLS";
            ToysCategory = "TOYS";
            UnboxVideoCategory = "UNBOXVIDEO";
            VhsCategory = "VHS";
            VideoCategory = "VIDEO";
            VideoGamesCategory = "VIDEOGAMES";
            WatchesCategory = "WATCHES";
            WirelessCategory = "WIRELESS";
            WirelessAccessoriesCategory = "WIRELESSACCESSORIES";
            // Joins the 42 codes with commas and no spaces, in the same order as CategoryValues.
            // The result starts "ALL,APPAREL,AUTOMOTIVE," and ends with "WIRELESSACCESSORIES".
            AllCategoriesList = AllCategory + "," + ApparelCategory + "," + AutomotiveCategory + "," + BabyCategory + "," + BeautyCategory + "," + BooksCategory + "," + ClassicalCategory + "," + DigitalMusicCategory + "," + DvdCategory + "," + ElectronicsCategory + "," + GourmetFoodCategory + "," + HealthPersonalCareCategory + "," + HomeGardenCategory + "," + IndustrialCategory + "," + JewelryCategory + "," + KindleStoreCategory + "," + KitchenCategory + "," + MagazinesCategory + "," + MerchantsCategory + "," + MiscellaneousCategory + "," + Mp3DownloadsCategory + "," + MusicCategory + "," + MusicalInstrumentsCategory + "," + MusicTracksCategory + "," + OfficeProductsCategory + "," + OutdoorLivingCategory + "," + PcHardwareCategory + "," + PetSuppliesCategory + "," + PhotoCategory + "," + ShoesCategory + "," + SilverMerchantsCategory + "," + SoftwareCategory + "," + SportingGoodsCategory + "," + ToolsCategory + "," + ToysCategory + "," + UnboxVideoCategory + "," + VhsCategory + "," + VideoCategory + "," + VideoGamesCategory + "," + WatchesCategory + "," + WirelessCategory + "," + WirelessAccessoriesCategory;

            // A new map replaces any earlier one. The keys are string literals rather than the
            // fields above, so the two lists must be kept in step by hand. The second argument
            // differs from the key only in case, restoring word capitals, as in
            // "HealthPersonalCare".
            Categories = new CategoryMap();
            Categories.w("ALL", "All");
            Categories.w("APPAREL", "Apparel");
            Categories.w("AUTOMOTIVE", "Automotive");
            Categories.w("BABY", "Baby");
            Categories.w("BEAUTY", "Beauty");
            Categories.w("BOOKS", "Books");
            Categories.w("CLASSICAL", "Classical");
            Categories.w("DIGITALMUSIC", "DigitalMusic");
            Categories.w("DVD", "DVD");
            Categories.w("ELECTRONICS", "Electronics");
            Categories.w("GOURMETFOOD", "GourmetFood");
            Categories.w("HEALTHPERSONALCARE", "HealthPersonalCare");
            Categories.w("HOMEGARDEN", "HomeGarden");
            Categories.w("INDUSTRIAL", "Industrial");
            Categories.w("JEWELRY", "Jewelry");
            Categories.w("KINDLESTORE", "KindleStore");
            Categories.w("KITCHEN", "Kitchen");
            Categories.w("MAGAZINES", "Magazines");
            Categories.w("MERCHANTS", "Merchants");
            Categories.w("MISCELLANEOUS", "Miscellaneous");
            Categories.w("MP3DOWNLOADS", "MP3Downloads");
            Categories.w("MUSIC", "Music");
            Categories.w("MUSICALINSTRUMENTS", "MusicalInstruments");
            Categories.w("MUSICTRACKS", "MusicTracks");
            Categories.w("OFFICEPRODUCTS", "OfficeProducts");
            Categories.w("OUTDOORLIVING", "OutdoorLiving");
            Categories.w("PCHARDWARE", "PCHardware");
            Categories.w("PETSUPPLIES", "PetSupplies");
            Categories.w("PHOTO", "Photo");
            Categories.w("SHOES", "Shoes");
            Categories.w("SILVERMERCHANTS", "SilverMerchants");
            Categories.w("SOFTWARE", "Software");
            Categories.w("SPORTINGGOODS", "SportingGoods");
            Categories.w("TOOLS", "Tools");
            Categories.w("TOYS", "Toys");
            Categories.w("UNBOXVIDEO", "UnboxVideo");
            Categories.w("VHS", "VHS");
            Categories.w("VIDEO", "Video");
            Categories.w("VIDEOGAMES", "VideoGames");
            Categories.w("WATCHES", "Watches");
            Categories.w("WIRELESS", "Wireless");
            Categories.w("WIRELESSACCESSORIES", "WirelessAccessories");
        }

        /// <summary>
        /// Does nothing unless StringUtil.Us(logFile) is false. Otherwise it makes two T calls with
        /// 3 as the first argument: one for the sent headers and request, one for the transferred
        /// headers and data, each prefixed by CR LF and a label. Any exception raised while reading
        /// the context or logging is caught and discarded, so a logging problem never reaches the
        /// caller.
        /// </summary>
        public static void LogTransfer(IRequestContext context, TransferMessage message) {
            try {
                string logFile = context.kZ("logfile");
                if (!StringUtil.Us(logFile)) {
                    string verbosity = context.kZ("verbosity");
                    // The message parts are read by name through message.d; "SentHeaders" and
                    // "TransferredRequest" form the request entry, and the next line uses the two
                    // "Transferred" parts for the response.
                    LogFactory.g(logFile).T(3, "\r\nRequest:" + message.d("SentHeaders") + "\r\n" + message.d("TransferredRequest"));
                    LogFactory.g(logFile).T(3, "\r\nResponse:" + message.d("TransferredHeaders") + "\r\n" + message.d("TransferredData"));
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// This instance field is built from the static fields. The static constructor has finished
        /// before any instance is created, so none of these entries is null. The order matches
        /// AllCategoriesList.
        /// </summary>
        public string[] CategoryValues = new string[] { AllCategory, ApparelCategory, AutomotiveCategory, BabyCategory, BeautyCategory, BooksCategory, ClassicalCategory, DigitalMusicCategory, DvdCategory, ElectronicsCategory, GourmetFoodCategory, HealthPersonalCareCategory, HomeGardenCategory, IndustrialCategory, JewelryCategory, KindleStoreCategory, KitchenCategory, MagazinesCategory, MerchantsCategory, MiscellaneousCategory, Mp3DownloadsCategory, MusicCategory, MusicalInstrumentsCategory, MusicTracksCategory, OfficeProductsCategory, OutdoorLivingCategory, PcHardwareCategory, PetSuppliesCategory, PhotoCategory, ShoesCategory, SilverMerchantsCategory, SoftwareCategory, SportingGoodsCategory, ToolsCategory, ToysCategory, UnboxVideoCategory, VhsCategory, VideoCategory, VideoGamesCategory, WatchesCategory, WirelessCategory, WirelessAccessoriesCategory };
        /// <summary>
        /// Starts as "ALL", the first entry of CategoryValues; a subclass can assign a different
        /// one.
        /// </summary>
        public string DefaultCategory = AllCategory;

        /// <summary>
        /// Starts null, and nothing in this class assigns it.
        /// </summary>
        internal NodeAccessor NodeAdapter = null;

        /// <summary>
        /// An absolute path: it selects Item elements directly under Items under an
        /// ItemSearchResponse root element, so a response with any other root matches nothing.
        /// </summary>
        internal string ItemXPath = "/ItemSearchResponse/Items/Item";

        protected AmazonProductSearch() { }
    }
}
