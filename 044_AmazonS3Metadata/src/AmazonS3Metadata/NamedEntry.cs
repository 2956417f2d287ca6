/*
 * Declares a sealed EntryBase subclass that adds no members of its own.
 */
using AmazonS3Metadata;
using System.Web;
using System.Data.Common;
using System.ComponentModel.Design;

namespace AmazonS3Metadata {
    internal sealed class NamedEntry:EntryBase {
        /// <summary>
        /// Passes name and options unchanged to the base constructor.
        /// </summary>
        public NamedEntry(string name,MatchOptions options):base(name,options){
        }
    }
}
