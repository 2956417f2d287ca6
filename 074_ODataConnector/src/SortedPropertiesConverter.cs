/*
 * Controls the order in which an expandable object's connection properties appear in a property
 * grid. When the grid hosting the editor is in alphabetical mode, the properties are returned as
 * TypeDescriptor gives them. In every other case, including when no grid is found, they are sorted
 * by a fixed list of names.
 */
using System;
using System.ComponentModel;

namespace ODataConnector
{
    internal class SortedPropertiesConverter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
            System.Windows.Forms.Control editorControl = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
            PropertyDescriptorCollection result;
            // notInGrid is true unless the editor service object is a Control whose parent is a
            // PropertyGrid. For example, a null service goes straight to the fixed sort, and so
            // does a grid in categorized mode.
            bool notInGrid = !(!(editorControl == null) && (editorControl.Parent is System.Windows.Forms.PropertyGrid));
            if (!notInGrid)
            {
                // A grid sorted alphabetically gets the collection unsorted.
                notInGrid = !(((System.Windows.Forms.PropertyGrid)editorControl.Parent).PropertySort == System.Windows.Forms.PropertySort.Alphabetical);
                if (!notInGrid)
                {
                    result = properties;
                    return result;
                }
            }
            PropertyDescriptorCollection source = properties;
            // The array size must equal the number of names set below. Adding a name means raising
            // 54 as well, or the new index throws IndexOutOfRangeException.
            string[] order = new string[54];
            order[0] = "Url";
            order[1] = "AuthScheme";
            order[2] = "OAuthClientId";
            order[3] = "OAuthClientSecret";
            order[4] = "OAuthVersion";
            order[5] = "OAuthAccessTokenURL";
            order[6] = "OAuthAuthorizationURL";
            order[7] = "OAuthCallbackURL";
            order[8] = "OAuthParams";
            order[9] = "AutoCache";
            order[10] = "CacheConnection";
            order[11] = "CacheLocation";
            order[12] = "CacheMetadata";
            order[13] = "CacheProvider";
            order[14] = "Offline";
            order[15] = "QueryCache";
            order[16] = "FirewallPassword";
            order[17] = "FirewallPort";
            order[18] = "FirewallServer";
            order[19] = "FirewallType";
            order[20] = "FirewallUser";
            order[21] = "Logfile";
            order[22] = "MaxLogFileSize";
            order[23] = "Verbosity";
            order[24] = "ContinueOnError";
            order[25] = "CustomHeaders";
            order[26] = "CustomUrlParams";
            order[27] = "DataFormat";
            order[28] = "KerberosSPN";
            order[29] = "ODataVersion";
            order[30] = "IncludeDualTable";
            order[31] = "LimitKeySize";
            order[32] = "MapToInt";
            order[33] = "MapToLongVarchar";
            order[34] = "MapToWVarchar";
            order[35] = "MaximumColumnSize";
            order[36] = "Other";
            order[37] = "PseudoColumns";
            order[38] = "Readonly";
            order[39] = "RTK";
            order[40] = "SSLServerCert";
            order[41] = "Timeout";
            order[42] = "UpperCaseIdentifiers";
            order[43] = "UseEtags";
            order[44] = "UseIdUrl";
            order[45] = "ProxyAuthScheme";
            order[46] = "ProxyAutoDetect";
            order[47] = "ProxyPassword";
            order[48] = "ProxyPort";
            order[49] = "ProxyServer";
            order[50] = "ProxySSLType";
            order[51] = "ProxyUser";
            order[52] = "Location";
            order[53] = "Tables";
            // Sort returns a new collection. Properties named in the array come first, in array
            // order, and the rest follow alphabetically. Names with no matching property are
            // ignored.
            result = source.Sort(order);
            return result;
        }
    }
}
