/*
 * Shared base for the Amazon operations. It holds the XML fragments that describe the namespace,
 * the common inputs and the full list of product outputs. It also holds the uppercase category
 * codes, kept as single strings, as one comma-joined list and as an array, plus a lookup table
 * filled once by the static constructor. Instance fields add a default category, a parser slot and
 * an XPath to the item nodes of a search response. The SimpleDB handlers call WriteTransferLog
 * after each request, both on success and in their catch blocks, to record the exchanged request
 * and response text.
 */
using System;
using System.Data.Odbc;
namespace App.Connectors.Amazon
{
	/// <summary>
	/// Abstract, so only subclasses are created; it extends OperationBase, which supplies the
	/// Inputs and Outputs tables and the Flush and SetOutput hooks that act on the context.
	/// </summary>
	abstract class AmazonOperationBase
		: OperationBase
	{
		/// <summary>
		/// Each SimpleDB handler's BuildDefinition puts this fragment right after its opening
		/// rsb:info tag, so every definition declares the 'amz' prefix the same way.
		/// </summary>
		public static string NamespaceXml = "<ns prefix='amz' name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
		public static string ServiceName = "amazon";
		/// <summary>
		/// The input fragments below use single-quoted attributes and &amp;apos; for apostrophes,
		/// so they can be joined into an rsb:info definition string without breaking its quoting.
		/// </summary>
		public static string AssociatesIdInput = "<input name='associatesid' desc='The Amazon Associates id to use.' source='amazon_associatesid' required='true' />";
		public static string PageInput = "<input name='page' desc='The results are presented in pages of 10 items each. The page attribute gets the desired page.' default='1'/>";
		/// <summary>
		/// Its values list 'FALSE,TRUE' uses the same comma-separated form as CategoryList below.
		/// </summary>
		public static string ReviewInput = "<input name='review' desc='Whether to include reviews. Reviews, at times are big, and can be optionally skipped.' values='FALSE,TRUE' default='FALSE'/>";
		public static string LocaleInput = "<input name='locale' desc='Amazon.com (us), Amazon.fr (fr), Amazon.ca (ca) Amazon.de (de), and Amazon.co.uk (uk).' default='us' />";
		/// <summary>
		/// The parts are string literals joined with +, so the compiler folds them into one
		/// constant; the padding inside each tag is only for layout. Names ending in '#' carry the
		/// same suffix that the SimpleDB handlers add to attribute values they emit, for example
		/// 'custreview#' or 'offerprice#'.
		/// </summary>
		public static string OutputDefinitions = "<output name='asin'             desc='Unique identifier assigned by Amazon.'/>" +
"<output name='binding'          desc='Typically but not always similar to the product category. For example, for books it may indicate hardcover vs. papperback.'/>" +
"<output name='brand'            desc='An item&apos;s brand.'/>" +
"<output name='custrating'       desc='Average customer&apos;s rating in their review where a rating of 5 is the best.'/>" +
"<output name='custreview#'      desc='Full text of the customer review.'/>" +
"<output name='custreviewsum#'   desc='Summary of the customer review.'/>" +
"<output name='custreviewasin#'  desc='ASIN of the product the customer reviewed.'/>" +
"<output name='custreviewrating#'    desc='The customer&apos;s rating of the item.'/>" +
"<output name='custreviewhelpful#'   desc='Number of helpful votes this review has received.'/>" +
"<output name='custreviewvotes#'     desc='Total number of votes this review has received.'/>" +
"<output name='custreviewdate#'      desc='Date of this review.'/>" +
"<output name='ean'              desc='European Article Number, which is a number that uniquely identifies an item.'/>" +
"<output name='edreview#'        desc='Editorial review.'/>" +
"<output name='itemheight'       desc='The height of the item.'/>" +
"<output name='itemheightunits'  desc='Units of the &apos;itemheight&apos; attribute.'/>" +
"<output name='itemlength'       desc='The length of the item.'/>" +
"<output name='itemlengthunits'  desc='Units of the &apos;itemlength&apos; attribute.'/>" +
"<output name='itemweight'       desc='The weight of the item.'/>" +
"<output name='itemweightunits'  desc='Units of the &apos;itemweight&apos; attribute.'/>" +
"<output name='itemwidth'        desc='The width of the item.'/>" +
"<output name='itemwidthunits'   desc='Units of the &apos;itemwidth&apos; attribute.'/>" +
"<output name='largeimg'         desc='Url to the large image of the product.'/>" +
"<output name='listprice'        desc='The list price for the item.'/>" +
"<output name='lownewprice'      desc='The lowest price for the item new.'/>" +
"<output name='lowusedprice'     desc='The lowest price for the item used.'/>" +
"<output name='lowcollprice'     desc='The lowest price for the item collectible.'/>" +
"<output name='lowrefurbprice'   desc='The lowest price for the item refurbished.'/>" +
"<output name='mediumimg'        desc='Url to the medium image of the product.'/>" +
"<output name='mpn'              desc='Manufacturer&apos;s part number.'/>" +
"<output name='numitems'         desc='Number of returned items.'/>" +
"<output name='numpages'         desc='Number of returned pages.'/>" +
"<output name='offercondition#'  desc='Condition of the item in this offer.'/>" +
"<output name='offermerchid#'    desc='Unique identifier for the merchant.'/>" +
"<output name='offermerchurl#'   desc='URL to the merchant&apos;s Amazon site.'/>" +
"<output name='offeravail#'      desc='How soon the item can be shipped.'/>" +
"<output name='offerlistingid#'  desc='A number that uniquely identifies an offer listing. This number represents a sales offer from a specific merchant.'/>" +
"<output name='offerprice#'      desc='Price the item is being offered for sale.'/>" +
"<output name='offersss#'        desc='Is the offered item available for Super Saver Shipping?'/>" +
"<output name='upc'              desc='Universal Product Code.'/>" +
"<output name='productgroup'     desc='The product category an item belongs to.'/>" +
"<output name='pkgheight'        desc='The height of the package.'/>" +
"<output name='pkgheightunits'   desc='Units of the &apos;pkgheight&apos; attribute.'/>" +
"<output name='pkglength'        desc='The length of the package.'/>" +
"<output name='pkglengthunits'   desc='Units of the &apos;pkglength&apos; attribute.'/>" +
"<output name='pkgweight'        desc='The weight of the package.'/>" +
"<output name='pkgweightunits'   desc='Units of the &apos;pkgweight&apos; attribute.'/>" +
"<output name='pkgwidth'         desc='The width of the package.'/>" +
"<output name='pkgwidthunits'    desc='Units of the &apos;pkgwidth&apos; attribute.'/>" +
"<output name='rank'             desc='Sales rank.'/>" +
"<output name='similarasin#'     desc='Amazon identifier for a similar product.'/>" +
"<output name='similartitle#'    desc='Title of a similar product.'/>" +
"<output name='smallimg'         desc='Url to the small image of the product.'/>" +
"<output name='title'            desc='Description or name of the product.'/>" +
"<output name='totalnew'         desc='Total # of offers for the item new.'/>" +
"<output name='totalused'        desc='Total # of offers for the item used.'/>" +
"<output name='totalcoll'        desc='Total # of offers for the item collectible.'/>" +
"<output name='totalrefurb'      desc='Total # of offers for the item refurbished.'/>" +
"<output name='totaloffers'      desc='Total # of offers for the item.'/>" +
"<output name='totalpages'       desc='Total # of pages of results for the search.'/>" +
"<output name='totalresults'     desc='Total # of results for the search.'/>" +
"<output name='url'              desc='URL to the product details at Amazon.'/>";
		/// <summary>
		/// Internal and static, so every subclass shares one instance. The static constructor
		/// creates it and passes k each uppercase code together with a mixed-case spelling, for
		/// example 'PCHARDWARE' with 'PCHardware'.
		/// </summary>
		internal static LookupTable CategoryNames;
		/// <summary>
		/// These 42 codes are repeated, in the same order, in CategoryList, in AllCategories and in
		/// the static constructor. A code added or removed here has to change in all four places to
		/// keep them matching.
		/// </summary>
		public static string CategoryAll = "ALL";
public static string CategoryApparel = "APPAREL";
public static string CategoryAutomotive = "AUTOMOTIVE";
public static string CategoryBaby = "BABY";
public static string CategoryBeauty = "BEAUTY";
public static string CategoryBooks = "BOOKS";
public static string CategoryClassical = "CLASSICAL";
public static string CategoryDigitalMusic = "DIGITALMUSIC";
public static string CategoryDvd = "DVD";
public static string CategoryElectronics = "ELECTRONICS";
public static string CategoryGourmetFood = "GOURMETFOOD";
public static string CategoryHealthPersonalCare = "HEALTHPERSONALCARE";
public static string CategoryHomeGarden = "HOMEGARDEN";
public static string CategoryIndustrial = "INDUSTRIAL";
public static string CategoryJewelry = "JEWELRY";
public static string CategoryKindleStore = "KINDLESTORE";
public static string CategoryKitchen = "KITCHEN";
public static string CategoryMagazines = "MAGAZINES";
public static string CategoryMerchants = "MERCHANTS";
public static string CategoryMiscellaneous = "MISCELLANEOUS";
public static string CategoryMp3Downloads = "MP3DOWNLOADS";
public static string CategoryMusic = "MUSIC";
public static string CategoryMusicalInstruments = "MUSICALINSTRUMENTS";
public static string CategoryMusicTracks = "MUSICTRACKS";
public static string CategoryOfficeProducts = "OFFICEPRODUCTS";
public static string CategoryOutdoorLiving = "OUTDOORLIVING";
public static string CategoryPcHardware = "PCHARDWARE";
public static string CategoryPetSupplies = "PETSUPPLIES";
public static string CategoryPhoto = "PHOTO";
public static string CategoryShoes = "SHOES";
public static string CategorySilverMerchants = "SILVERMERCHANTS";
public static string CategorySoftware = "SOFTWARE";
public static string CategorySportingGoods = "SPORTINGGOODS";
public static string CategoryTools = "TOOLS";
public static string CategoryToys = "TOYS";
public static string CategoryUnboxVideo = "UNBOXVIDEO";
public static string CategoryVhs = "VHS";
public static string CategoryVideo = "VIDEO";
public static string CategoryVideoGames = "VIDEOGAMES";
public static string CategoryWatches = "WATCHES";
public static string CategoryWireless = "WIRELESS";
public static string CategoryWirelessAccessories = "WIRELESSACCESSORIES";
/// <summary>
/// C# runs static field initializers in text order, so the codes above are already set when this
/// runs. Placed above them, every code would still be null and the result would be 41 bare commas.
/// As it stands, it yields 'ALL,APPAREL,...,WIRELESSACCESSORIES', which matches the comma-separated
/// values form used in input definitions.
/// </summary>
public static string CategoryList = CategoryAll + "," +
CategoryApparel + "," +
CategoryAutomotive + "," +
CategoryBaby + "," +
CategoryBeauty + "," +
CategoryBooks + "," +
CategoryClassical + "," +
CategoryDigitalMusic + "," +
CategoryDvd + "," +
CategoryElectronics + "," +
CategoryGourmetFood + "," +
CategoryHealthPersonalCare + "," +
CategoryHomeGarden + "," +
CategoryIndustrial + "," +
CategoryJewelry + "," +
CategoryKindleStore + "," +
CategoryKitchen + "," +
CategoryMagazines + "," +
CategoryMerchants + "," +
CategoryMiscellaneous + "," +
CategoryMp3Downloads + "," +
CategoryMusic + "," +
CategoryMusicalInstruments + "," +
CategoryMusicTracks + "," +
CategoryOfficeProducts + "," +
CategoryOutdoorLiving + "," +
CategoryPcHardware + "," +
CategoryPetSupplies + "," +
CategoryPhoto + "," +
CategoryShoes + "," +
CategorySilverMerchants + "," +
CategorySoftware + "," +
CategorySportingGoods + "," +
CategoryTools + "," +
CategoryToys + "," +
CategoryUnboxVideo + "," +
CategoryVhs + "," +
CategoryVideo + "," +
CategoryVideoGames + "," +
CategoryWatches + "," +
CategoryWireless + "," +
CategoryWirelessAccessories;
		/// <summary>
		/// An instance field, so each object builds its own array from the static codes when it is
		/// constructed; changing one object's array does not affect another's.
		/// </summary>
		public string[] AllCategories = new string[] { CategoryAll, CategoryApparel, CategoryAutomotive, CategoryBaby, CategoryBeauty, CategoryBooks, CategoryClassical, CategoryDigitalMusic, CategoryDvd, CategoryElectronics, CategoryGourmetFood, CategoryHealthPersonalCare, CategoryHomeGarden, CategoryIndustrial, CategoryJewelry, CategoryKindleStore, CategoryKitchen, CategoryMagazines, CategoryMerchants, CategoryMiscellaneous, CategoryMp3Downloads, CategoryMusic, CategoryMusicalInstruments, CategoryMusicTracks, CategoryOfficeProducts, CategoryOutdoorLiving, CategoryPcHardware, CategoryPetSupplies, CategoryPhoto, CategoryShoes, CategorySilverMerchants, CategorySoftware, CategorySportingGoods, CategoryTools, CategoryToys, CategoryUnboxVideo, CategoryVhs, CategoryVideo, CategoryVideoGames, CategoryWatches, CategoryWireless, CategoryWirelessAccessories };
		/// <summary>
		/// Starts as 'ALL', the first entry of CategoryList and AllCategories.
		/// </summary>
		public string DefaultCategory = CategoryAll;
		internal ValueReaderBase Parser = null;
		/// <summary>
		/// Absolute path from the ItemSearchResponse root down to each Item element.
		/// </summary>
		internal string ItemXPath = "/ItemSearchResponse/Items/Item";
		/// <summary>
		/// Runs once, before the first instance is created or a static member is used. By then the
		/// static field initializers above have already run, so the code strings exist when the
		/// table is filled.
		/// </summary>
		static AmazonOperationBase()
		{
			CategoryNames = new LookupTable();
			CategoryNames.k("ALL", "All");
			CategoryNames.k("APPAREL", "Apparel");
			CategoryNames.k("AUTOMOTIVE", "Automotive");
			CategoryNames.k("BABY", "Baby");
			CategoryNames.k("BEAUTY", "Beauty");
			CategoryNames.k("BOOKS", "Books");
			CategoryNames.k("CLASSICAL", "Classical");
			CategoryNames.k("DIGITALMUSIC", "DigitalMusic");
			CategoryNames.k("DVD", "DVD");
			CategoryNames.k("ELECTRONICS", "Electronics");
			CategoryNames.k("GOURMETFOOD", "GourmetFood");
			CategoryNames.k("HEALTHPERSONALCARE", "HealthPersonalCare");
			CategoryNames.k("HOMEGARDEN", "HomeGarden");
			CategoryNames.k("INDUSTRIAL", "Industrial");
			CategoryNames.k("JEWELRY", "Jewelry");
			CategoryNames.k("KINDLESTORE", "KindleStore");
			CategoryNames.k("KITCHEN", "Kitchen");
			CategoryNames.k("MAGAZINES", "Magazines");
			CategoryNames.k("MERCHANTS", "Merchants");
			CategoryNames.k("MISCELLANEOUS", "Miscellaneous");
			CategoryNames.k("MP3DOWNLOADS", "MP3Downloads");
			CategoryNames.k("MUSIC", "Music");
			CategoryNames.k("MUSICALINSTRUMENTS", "MusicalInstruments");
			CategoryNames.k("MUSICTRACKS", "MusicTracks");
			CategoryNames.k("OFFICEPRODUCTS", "OfficeProducts");
			CategoryNames.k("OUTDOORLIVING", "OutdoorLiving");
			CategoryNames.k("PCHARDWARE", "PCHardware");
			CategoryNames.k("PETSUPPLIES", "PetSupplies");
			CategoryNames.k("PHOTO", "Photo");
			CategoryNames.k("SHOES", "Shoes");
			CategoryNames.k("SILVERMERCHANTS", "SilverMerchants");
			CategoryNames.k("SOFTWARE", "Software");
			CategoryNames.k("SPORTINGGOODS", "SportingGoods");
			CategoryNames.k("TOOLS", "Tools");
			CategoryNames.k("TOYS", "Toys");
			CategoryNames.k("UNBOXVIDEO", "UnboxVideo");
			CategoryNames.k("VHS", "VHS");
			CategoryNames.k("VIDEO", "Video");
			CategoryNames.k("VIDEOGAMES", "VideoGames");
			CategoryNames.k("WATCHES", "Watches");
			CategoryNames.k("WIRELESS", "Wireless");
			CategoryNames.k("WIRELESSACCESSORIES", "WirelessAccessories");
		}
		/// <summary>
		/// The handlers call this right after their request returns, and again in their catch
		/// blocks before they throw ConnectorException. The whole body sits in a try with an empty
		/// catch, so an error while logging is swallowed and never replaces the request's own
		/// result or exception.
		/// </summary>
		public static void WriteTransferLog(ConnectorContext context, ServiceRequest request)
		{
			try
			{
				String log = context.AZ("logfile");
				// The branch runs only when XE returns false for the value AZ gives for 'logfile';
				// otherwise nothing is logged.
				if (!ConnectorUtil.XE(log))
				{
					String verb = context.AZ("verbosity");
					// Both calls pass 3 and one text made from four request values. The first text
					// joins 'SentHeaders' and 'TransferredRequest' after CRLF and 'Request:'; the
					// second joins 'TransferredHeaders' and 'TransferredData' after 'Response:'.
					// Each handler passes 'TransferredRequest=On' to qs before sending.
					LogManager.O(log).l(3, "\r\nRequest:" + request.qs("SentHeaders") + "\r\n" + request.qs("TransferredRequest"));
					LogManager.O(log).l(3, "\r\nResponse:" + request.qs("TransferredHeaders") + "\r\n" + request.qs("TransferredData"));
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
