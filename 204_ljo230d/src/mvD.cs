using System.Runtime.InteropServices;using IL4374;namespace ljo230d {internal interface mvD{byte[]IC();}}
