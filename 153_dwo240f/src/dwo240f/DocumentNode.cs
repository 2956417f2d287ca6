/*
 * Holds a mutable tree node with a name, attribute collection, parent link and ordered child list.
 * AddChild sets a mixed-children flag when a new child's name differs from the one before it, but
 * only on nodes that have a parent. Reset detaches the parent and empties the children, but keeps
 * name, attributes and the flag.
 */
namespace dwo240f {
    using System;
    using System.Data.Common;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;

    internal sealed class DocumentNode {
        private string name = "";

        private JAL attributes = new JAL();

        private DocumentNode parent = null;

        private JAM<DocumentNode> children = new JAM<DocumentNode>();

        private bool mixedChildren = false;

        public DocumentNode() {
        }

        public string GetName() {
            return this.name;
        }

        public void SetName(string value) {
            this.name = value;
        }

        public DocumentNode GetParent() {
            return this.parent;
        }

        public void SetParent(DocumentNode value) {
            this.parent = value;
        }

        public JAM<DocumentNode> GetChildren() {
            return this.children;
        }

        public void AddChild(DocumentNode value) {
            // Roots skip the check. Once set, the flag stays on, since nothing here clears it.
            if ((this.parent != null && !this.mixedChildren)) {
                int count = this.GetChildren().TA();
                // Only the most recent child is compared, so the first child never sets the flag.
                // For example, adding children named A, A, then B sets it on B.
                if ((count > 0 && !(this.GetChildren().Pk(count - 1).GetName().Equals(value.GetName())))) {
                    this.SetMixedChildren(true);
                }
            }

            this.children.Add(value);
        }

        public JAL GetAttributes() {
            return this.attributes;
        }

        public void SetMixedChildren(bool value) {
            this.mixedChildren = value;
        }

        public bool HasMixedChildren() {
            return this.mixedChildren;
        }

        public void Reset() {
            this.parent = null;
            this.children.Clear();
        }
    }
}
