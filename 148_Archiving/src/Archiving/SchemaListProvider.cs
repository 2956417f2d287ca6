/*
 * Exposes two schema lookups that run through numbered method slots registered on first use. Both
 * public methods call EnsureMethodsRegistered and then WR with the matching slot. Both turn any
 * exception into a warning through bpu, when bpu is set, and return an empty list or null.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Security;
using System.Windows.Forms;

namespace Archiving {
    internal partial class SchemaListProvider : SchemaProviderBase, ISchemaLister {
        public ItemList2<string> ListSchemas() {
            ItemList2<string> result;
            try {
                this.EnsureMethodsRegistered();
                object obj = this.WR(0, new object[0]);
                // Any other result, including null, yields an empty list rather than an error.
                if (obj is List<string>) {
                    List<string> source = (List<string>)obj;
                    result = new ItemList2<string>(source);
                } else {
                    result = new ItemList2<string>();
                }
            } catch (Exception ex) {
                if (this.bpu != null) {
                    this.bpu.dd(3, LogEntry.MetaSchema.WithDetail("ListSchemas"), MessageTemplates.Format("Warning: {0}", new object[]
                    {
                        StringUtil.Bl(ex)
                    }), new object[0]);
                }
                result = new ItemList2<string>();
            }
            return result;
        }

        public string GetSchema(string key) {
            string result;
            try {
                this.EnsureMethodsRegistered();
                // A result that is not a string makes the cast throw, and the catch turns that
                // into null.
                result = (string)this.WR(1, new object[]
                {
                    key
                });
            } catch (Exception ex) {
                if (this.bpu != null) {
                    this.bpu.dd(3, LogEntry.MetaSchema.WithDetail("GetSchema"), MessageTemplates.Format("Warning: {0}", new object[]
                    {
                        StringUtil.Bl(ex)
                    }), new object[0]);
                }
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Double-checked: the unlocked read of m skips the lock once registration is done, and the
        /// second check under bpv lets only the first thread register. Slot numbers 0 and 1 must
        /// match those passed to WR.
        /// </summary>
        private void EnsureMethodsRegistered() {
            if (this.m) {
                return;
            }
            lock (this.bpv) {
                if (!this.m) {
                    this.m = true;
                    this.dk(0, "listSchemas", new Type[0]);
                    this.dk(1, "getSchema", new Type[]
                    {
                        typeof(string)
                    });
                }
            }
        }
    }
}
