/*
 * Static registry of provider operations. The static constructor adds CanProcessQuery=false to
 * Settings and maps one operation name to GetFeedOperation in Operations. The other fields keep
 * their initial values.
 */
namespace rro150C {
    using System;
    using Wid;


    internal class ProviderOperations {
        public static bool Loaded = false;
        public static bool Initialized = false;
        public static string[] Names = null;
        public static string[] Aliases = null;
        public static WgN<string, Type> Operations = new WgN<string, Type>();
        public static WgN<string, Type> ExtraOperations = null;
        public static fl Settings = new fl();

        static ProviderOperations() {
            Settings.a("CanProcessQuery=false");
            Operations.J("MELMETRO.RSSPROVIDEROPS.GETFEED", typeof(GetFeedOperation));
        }
    }
}
