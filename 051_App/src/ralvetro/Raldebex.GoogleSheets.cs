/*
 * Holds one namespace URI with its prefix, compares it against plain URI strings, and builds a
 * text form ending in the quoted URI.
 */
using System;
using System.Data.Common;
using System.Xml.Xsl;
namespace ralvetro {
    internal sealed class NamespaceDeclaration:mUV {
        private string namespaceUri;
        private string prefix;
        /// <summary>
        /// The parameterless form sets both fields to empty strings, so neither is null.
        /// </summary>
        public NamespaceDeclaration():this("",""){
        }
        public NamespaceDeclaration(string uri,string declaredPrefix){
            namespaceUri=uri;prefix=declaredPrefix;
        }
        public string GetNamespaceUri(){
            string result=namespaceUri;return result;
        }public string GetPrefix(){
            string result=prefix;return result;
        }
        public override bool Equals(object other){
            string text;bool equal;bool notString=!(other is string);if (!notString){
            // For a string, both branches compare it to namespaceUri only, because the shared
            // prefix+":" cancels out; "a:b" matches only when namespaceUri is "a:b". Non-strings
            // defer to the base class.
            text=(string)other;notString=text.IndexOf(':')<=0;if (!notString){
            equal=(prefix+":"+text).Equals(prefix+":"+namespaceUri);}else {
            equal=text.Equals(namespaceUri);}}else {equal=base.Equals(other);}return equal;
        }public override int GetHashCode(){
        int hash=base.GetHashCode();return hash;
        }public override string ToString(){
            // When prefix is "xmlns", the ":prefix" piece is skipped.
            mXR builder=new mXR();builder.fV("");string text;bool isDefault=prefix.Equals("xmlns");if (!isDefault){
            builder.fV(":"+prefix);}builder.fV("=\""+namespaceUri+"\"");text=builder.ToString();return text;
        }public override object Clone(){
        object copy=MemberwiseClone();return copy;}}
}
