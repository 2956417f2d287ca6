namespace ProviderSettings {
    using System.Configuration;
    #if SupportsSpatialData
    using Microsoft.SqlServer.Types;
    #endif
    using System.Data.SqlTypes;
    using System.Security;
    using System.Security.Principal;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Windows.Forms;

    internal sealed class Point
    {
        public int X;
        public int Width;
    }
}
