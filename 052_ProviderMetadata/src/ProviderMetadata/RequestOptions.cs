/*
 * Holds labels, flags and numbers for a request and records changes through a dirty flag. Every
 * setter marks the object dirty, and a new instance starts dirty and enabled with all other flags
 * false and numbers zero. SetOverridden records that an override was applied and forwards its
 * value to SetHidden. Clone returns a memberwise copy.
 */
namespace ProviderMetadata
{
    #pragma warning disable

    using System;

    internal class RequestOptions : System.ICloneable
    {
        public RequestOptions()
        {
            // A fresh instance already counts as changed; enabled is the only flag that starts
            // true.
            dirty = true;
            active = false;
            priority = 0;
            locked = false;
            published = false;
            enabled = true;
            hidden = false;
            level = 0;
            overridden = false;
        }

        public bool IsDirty()
        {
            bool command = dirty;
            return command;
        }

        public string GetPrimaryLabel()
        {
            string command = primaryLabel.K();
            return command;
        }

        public string GetSecondaryLabel()
        {
            string command = secondaryLabel.K();
            return command;
        }

        public bool IsActive()
        {
            bool command = active;
            return command;
        }

        public string GetTag()
        {
            string command = tag.K();
            return command;
        }

        public bool IsLocked()
        {
            bool command = locked;
            return command;
        }

        public string GetUrl()
        {
            string command = url.K();
            return command;
        }

        public bool IsPublished()
        {
            bool command = published;
            return command;
        }

        public bool IsHidden()
        {
            bool command = hidden;
            return command;
        }

        public int GetLevel()
        {
            int command = level;
            return command;
        }

        public bool HasOverride()
        {
            bool command = overridden;
            return command;
        }

        public void SetPrimaryLabel(string value)
        {
            // Each setter sets dirty before storing, so even storing the same value again marks
            // the object dirty.
            dirty = true;
            primaryLabel.e(value);
        }

        public void SetSecondaryLabel(string value)
        {
            dirty = true;
            secondaryLabel.e(value);
        }

        public void SetPriority(int value)
        {
            dirty = true;
            priority = value;
        }

        public void SetTag(string value)
        {
            dirty = true;
            tag.e(value);
        }

        public void SetLocked(bool value)
        {
            dirty = true;
            locked = value;
        }

        public void SetPublished(bool value)
        {
            dirty = true;
            published = value;
        }

        public void SetHidden(bool value)
        {
            dirty = true;
            hidden = value;
        }

        public void SetOverridden(bool value)
        {
            // overridden becomes true whatever value is passed, and value only decides hidden:
            // SetOverridden(false) leaves overridden true, hidden false and dirty true through
            // SetHidden.
            overridden = true;
            SetHidden(value);
        }

        public void SetEnabled(bool value)
        {
            dirty = true;
            enabled = value;
        }

        public void SetLevel(int value)
        {
            dirty = true;
            level = value;
        }

        public void SetDescription(string value)
        {
            dirty = true;
            description.e(value);
        }

        public object Clone()
        {
            // MemberwiseClone copies the fields themselves, so the TextBuffer fields are not
            // cloned and dirty is copied as it stands.
            object command = MemberwiseClone();
            return command;
        }

        /// <summary>
        /// Set by the constructor and by every setter; no method here sets it back to false.
        /// </summary>
        private bool dirty;
        private ProviderMetadata.TextBuffer primaryLabel = new ProviderMetadata.TextBuffer();
        private ProviderMetadata.TextBuffer secondaryLabel = new ProviderMetadata.TextBuffer();
        private bool active;
        private ProviderMetadata.TextBuffer tag = new ProviderMetadata.TextBuffer();
        private int priority;
        private bool locked;
        private ProviderMetadata.TextBuffer url = new ProviderMetadata.TextBuffer();
        private bool published;
        private bool enabled;
        private ProviderMetadata.TextBuffer description = new ProviderMetadata.TextBuffer();
        private bool hidden;
        private int level;
        private bool overridden;
    }
}
