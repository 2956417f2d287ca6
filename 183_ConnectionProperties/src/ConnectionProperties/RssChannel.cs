using System;

namespace ConnectionProperties
{
    // RSS Channel Class
    internal sealed class RssChannel : RssElement
    {
        // C: Default constructor.
        public RssChannel() : this("", "")
        {
        }
        
        // C: Constructor with title and description.
        public RssChannel(string ti, string u) : base("channel", "")
        {
            // Reset runs first so the default generator and docs children exist before the title
            // and description are added.
            Reset();
            
            // Set after Reset, which clears the flag, so a new channel always counts as changed.
            IsModified = true; // mark channel as set by default
            
            SetTitle(ti);
            SetValue(u);
        }

        // Method: Reset.  Resets all member variables to their default values.
        public override void Reset()
        {
            base.Reset();
            
            // Reset puts the default generator back each time, so clearing the channel never
            // leaves it without one.
            SetGenerator("IPWorks Version 8.0 RSS Component");
            SetDocs("http://backend.userland.com/rss2");
        }
        
        public string GetGenerator()
        {
            string r = GetPathValue("generator");
            return r;
        }

        public string GetImageDescription()
        {
            string r = GetPathValue("image/description");
            return r; 
        }

        public string GetImageHeight()
        {
            string r = GetPathValue("image/height");
            return r; 
        }

        public string GetImageLink()
        {
            string r = GetPathValue("image/link");
            return r; 
        }

        public string GetImageTitle()
        {
            string r = GetPathValue("image/title");
            return r; 
        }

        public string GetImageUrl()
        {
            string r = GetPathValue("image/url");
            return r; 
        }

        public string GetImageWidth()
        {
            string r = GetPathValue("image/width");
            return r; 
        }
        
        public string GetTextInputDescription()
        {
            string r = GetPathValue("textInput/description");
            return r; 
        }

        public string GetTextInputLink()
        {
            string r = GetPathValue("textInput/link");
            return r; 
        }

        /// <summary>
        /// This hides the base GetValue and returns the textInput name, not the node's own text;
        /// calls through an RssElement reference still reach the base method.
        /// </summary>
        public string GetValue()
        {
            string r = GetPathValue("textInput/name");
            return r; 
        }

        /// <summary>
        /// This hides the base GetElementName and returns the textInput title; the base name
        /// lookups in FindChild and CountMatching are not affected.
        /// </summary>
        public string GetElementName()
        {
            string r = GetPathValue("textInput/title");
            return r; 
        }
        
        /// <summary>
        /// Writes to the "description" child rather than the node text, so the channel's own value
        /// stays "" and its tag is only non-empty through children.
        /// </summary>
        public void SetValue(string val)
        {
            SetPathValue("description", val);
        }
        
        public void SetDocs(string val)
        {
            SetPathValue("docs", val);
        }
        
        public void SetGenerator(string val)
        {
            SetPathValue("generator", val);
        }
        
        public void SetTitle(string val)
        {
            SetPathValue("title", val);
        }
        
        // Method: Append image metadata to string builder sb.
        public void WriteImage(TextBuilder sb)
        {
            // image metadata is only included if title, url and link are set
            if (!(GetImageTitle().Length == 0 || GetImageUrl().Length == 0 || this.GetImageLink().Length == 0))
            {
                // These values are escaped before they are added to the markup.
                sb.YIA("<image>\r\n<title>" + Escape(GetImageTitle(), false) + "</title>\r\n");
                sb.YIA("<url>" + Escape(GetImageUrl(), false) + "</url>\r\n");
                sb.YIA("<link>" + Escape(this.GetImageLink(), false) + "</link>\r\n");

                if (GetImageDescription().Length > 0)
                    sb.YIA("<description>" + Escape(GetImageDescription(), false) + "</description>\r\n");

                if (GetImageHeight().Length > 0)
                    sb.YIA("<height>" + Escape(GetImageHeight(), false) + "</height>\r\n");

                if (GetImageWidth().Length > 0)
                    sb.YIA("<width>" + Escape(GetImageWidth(), false) + "</width>\r\n");
                
                sb.YIA("</image>\r\n");
            }
        }

        // Method: Append textInput metadata to string builder sb.
        public void WriteTextInput(TextBuilder sb)
        {
            // textinput metadata is only included if all properties are set.
            if (!(GetTextInputDescription().Length == 0 || GetTextInputLink().Length == 0 || GetValue().Length == 0 || GetElementName().Length == 0))
            {
                sb.YIA("<textinput>\r\n<description>" + 
                    Escape(GetTextInputDescription(), false) + "</description>\r\n");
                sb.YIA("<link>" + Escape(GetTextInputLink(), false) + "</link>\r\n");
                sb.YIA("<name>" + Escape(GetValue(), false) + "</name>\r\n");
                sb.YIA("<title>" + Escape(GetElementName(), false) + "</title>\r\n</textinput>\r\n");
            }
        }

        // Constructor for Clone: no default children.
        private RssChannel(bool empty) : base("channel", "")
        {
            IsModified = true;
        }

        // Method: Clone RSS Node
        public override Object Clone()
        {
            // Starts from an empty channel, so the cloned children are its only children.
            RssChannel n = new RssChannel(true);
            
            for (int i = 0; i < this.v(); i++)
            {
                if (s(i) is System.ICloneable)
                    n.Add(((RssElement)s(i)).Clone());
                else
                    n.Add(s(i));
            }

            return n;
        }
    }
}
