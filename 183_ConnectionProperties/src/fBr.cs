using System.Security; 
using System.Collections.Generic; namespace eo160p{internal interface fBr{bool pp( );bool pc( );}}
