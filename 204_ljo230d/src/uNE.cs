using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface
    uNE{DK XO();}}
