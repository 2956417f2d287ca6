/*
 * Credential field flags: 1 for user name, 2 for password, 4 for domain; all three together make
 * 7.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal enum RASCREDMASK {
        
        RASCM_UserName = 1,
        
        RASCM_Password = 2,
        
        RASCM_Domain = 4,
    }
}
