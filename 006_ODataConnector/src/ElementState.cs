/*
 * Groups a key string, its text and an attribute list.
 */
using System;

namespace ODataConnector {
    internal sealed class ElementState {

        public String Key = "";
        public String Text = "";
        public NameValueList Attributes = new NameValueList();
    }
}
