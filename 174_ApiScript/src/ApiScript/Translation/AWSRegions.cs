/*
 * Keeps a static table of region descriptors and answers whether a given domain belongs to any of
 * them. Each descriptor pairs a region code, an upper-case name and a service domain. The static
 * constructor fills Regions once, before the class is first used, and IsKnownEndpoint then walks
 * that list. DefaultRegion is the same object as the second list entry, so it is matched like any
 * other entry.
 */
namespace ApiScript.Translation
{
    internal class RegionRegistry
    {
        /// <summary>
        /// The same instance is added to Regions as its second entry. It is shared with the list,
        /// not copied.
        /// </summary>
        public static RegionDescriptor DefaultRegion;
        public static ChunkList<RegionDescriptor> Regions;

        /// <summary>
        /// A C# static constructor runs once, before any static member is first accessed. Entries
        /// are added in a fixed order, and this class does not change the list afterwards.
        /// </summary>
        static RegionRegistry()
        {
            DefaultRegion = new RegionDescriptor("us-east-1", "NORTHERNVIRGINIA", "amazonaws.com");
            Regions = new ChunkList<RegionDescriptor>();
            // Only five distinct domains occur: amazonaws.com, amazonaws.com.cn for the cn-
            // regions, c2s.ic.gov, sc2s.sgov.gov and cloud.adc-e.uk. Codes may repeat, as
            // ap-northeast-3 does under two names, but IsKnownEndpoint compares domains only.
            Regions.Add(new RegionDescriptor("us-east-2", "OHIO", "amazonaws.com"));
            Regions.Add(DefaultRegion);
            Regions.Add(new RegionDescriptor("external-1", "NORTHERNVIRGINIA", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("us-west-1", "NORTHERNCALIFORNIA", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("us-west-2", "OREGON", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("af-south-1", "CAPETOWN", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-east-1", "HONGKONG", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-south-2", "HYDERABAD", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-southeast-3", "JAKARTA", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-southeast-5", "MALAYSIA", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-southeast-4", "MELBOURNE", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-south-1", "MUMBAI", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-northeast-3", "OSAKA-LOCAL", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-northeast-3", "OSAKA", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-northeast-2", "SEOUL", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-southeast-1", "SINGAPORE", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-southeast-2", "SYDNEY", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ap-northeast-1", "TOKYO", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ca-central-1", "CENTRAL", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("ca-west-1", "CALGARY", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("eu-central-1", "FRANKFURT", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("eu-west-1", "IRELAND", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("eu-west-2", "LONDON", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("eu-south-1", "MILAN", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("eu-west-3", "PARIS", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("eu-south-2", "SPAIN", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("eu-north-1", "STOCKHOLM", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("eu-central-2", "ZURICH", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("il-central-1", "TELAVIV", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("me-south-1", "BAHRAIN", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("me-central-1", "UAE", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("sa-east-1", "SAOPAULO", "amazonaws.com"));            
            Regions.Add(new RegionDescriptor("us-gov-east-1", "GOVCLOUDEAST", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("us-gov-west-1", "GOVCLOUDWEST", "amazonaws.com"));
            Regions.Add(new RegionDescriptor("cn-north-1", "BEIJING", "amazonaws.com.cn"));
            Regions.Add(new RegionDescriptor("cn-northwest-1", "NINGXIA", "amazonaws.com.cn"));
            Regions.Add(new RegionDescriptor("us-iso-east-1", "ISOLATEDUSEAST", "c2s.ic.gov"));
            Regions.Add(new RegionDescriptor("us-isob-east-1", "ISOLATEDUSEASTB", "sc2s.sgov.gov"));
            Regions.Add(new RegionDescriptor("us-iso-west-1", "ISOLATEDUSWEST", "c2s.ic.gov"));
            Regions.Add(new RegionDescriptor("eu-isoe-west-1", "ISOLATEDEUWEST", "cloud.adc-e.uk"));
        }

        /// <summary>
        /// The private constructor prevents instances, so the class is used only through its static
        /// members.
        /// </summary>
        private RegionRegistry()
        {
        }

        /// <summary>
        /// Returns true when the domain matches the domain of at least one entry under
        /// StringHelper.qy with its third argument true. For example, "amazonaws.com.cn" can match
        /// the BEIJING or NINGXIA entry. When StringHelper.JJ is true for the input, the list is
        /// not searched and the result is false.
        /// </summary>
        public static bool IsKnownEndpoint(string domain)
        {
            if (!StringHelper.JJ(domain))
            {
                // The using block disposes the enumerator even when the loop leaves early through
                // return.
                using (NodeEnumerator<RegionDescriptor> enumerator = Regions.h())
                {
                    while (enumerator.MoveNext())
                    {
                        RegionDescriptor region = enumerator.get_Current();
                        // The loop stops at the first match, so entry order affects only how soon
                        // it ends, not the result.
                        if (StringHelper.qy(domain, region.GetDomain(), true))
                            return true;
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Holds one region; every field is readonly and set once in the constructor.
    /// </summary>
    internal class RegionDescriptor
    {
        private readonly string code;
        private readonly string name;
        private readonly string domain;
        private readonly string host;
        public RegionDescriptor(string code, string name, string domain)
        {
            this.code = code;
            this.name = name;
            this.domain = domain;
            // The host is built eagerly as code + "." + domain. For example, "us-east-2" and
            // "amazonaws.com" give "us-east-2.amazonaws.com".
            this.host = code + "." + domain;
        }
        /// <summary>
        /// Returns the domain exactly as it was passed to the constructor, with no normalising.
        /// </summary>
        public string GetDomain()
        {
            string result = this.domain;
            return result;
        }
    }
}
