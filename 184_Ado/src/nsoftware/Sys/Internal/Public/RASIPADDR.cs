/*
 * The four bytes of an IPv4 address in dotted order, with FirstOctet holding the leftmost number.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct RASIPADDR {
        
        public byte FirstOctet;
        
        public byte SecondOctet;
        
        public byte ThirdOctet;
        
        public byte FourthOctet;
    }
}
