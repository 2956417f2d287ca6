namespace ruo240C
{
    using System;
    using System.Data.Common;
    using System.Data.SqlTypes;
    using System.ComponentModel.Design;
    
    
    internal class ProviderMgr
    {
        /// <summary>
        /// This array and OLEDBClasses are parallel, 8 entries each, so an entry added to one must
        /// go at the same position in the other. Example: "CloudHub" matches index 1, which gives
        /// "datahubh" and then C.I.
        /// </summary>
        public static readonly string[] PROVIDER_IDS = {"ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt"};
        
        private static readonly string[] OLEDBClasses = {"ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt"};
        
        public static sW GetProvider(string id)
        {
            int index = -1;
            for(int i=0; i<PROVIDER_IDS.Length; i++)
            {
                // A null id makes Equals return false every time, so GetProvider returns null.
                if(PROVIDER_IDS[i].Equals(id, StringComparison.CurrentCultureIgnoreCase))
                {
                    index = i;
                    break;
                }
            }
            if(index == -1) 
            {
                return null;
            }
            
            P oledb = GetFactory(OLEDBClasses[index]);
            if(oledb == null)
            {
                return null;
            }
            
            return new sW(oledb);
        }
        
        private static P GetFactory(string name)
        {
            if ("ado".Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return x.I;
            }
            
            if ("datahubh".Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return C.I;
            }
            
            if ("odatah".Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return B.I;
            }
            
            if ("synch".Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return ak.I;
            }
            
            if ("connector".Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return vH.I;
            }
            
            if ("xls".Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return vv.I;
            }
            
            if ("rssis".Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return vG.I;
            }
            
            if ("bt".Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return vK.I;
            }
            
            return null;
        }
    }
}
