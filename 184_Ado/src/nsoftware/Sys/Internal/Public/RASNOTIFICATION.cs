/*
 * Bit flags choosing which RAS connection events are notified, one bit per event.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal enum RASNOTIFICATION {
        
        RASCN_Connection = 1,
        
        RASCN_Disconnection = 2,
        
        RASCN_BandwidthAdded = 4,
        
        RASCN_BandwidthRemoved = 8,
        
        /// <summary>
        /// 15 is 1 | 2 | 4 | 8, which sets every flag above at once.
        /// </summary>
        RASCN_All = 15,
    }
}
