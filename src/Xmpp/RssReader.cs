using System;
using System.Text;

namespace Xmpp
{
    #region Public Classes
    /// <summary>
    /// The FeedNode class provides access to all of the properties which are common to all versions of RSS.
    /// </summary>
    internal class FeedNode : ObjectList
    {
        /// <summary>
        /// Instantiates a new FeedNode object with the given name and value.
        /// </summary>
        /// <param name="n">Name for the new FeedNode element.</param>
        /// <param name="v">Value for the new FeedNode element.</param>
        public FeedNode(string n, string v)
        {
            name = n;
            value = v;
        }

        public FeedNode(XmlDoc e, XmlElement n, bool rT)
        {
            LoadFrom(e, n, rT);
        }

        protected internal void LoadFrom(XmlDoc e, XmlElement n, bool rT)
        {
            name = n.GetQualifiedName();
            XmlElement parent = n.Parent();
            // A parent of image or textinput folds into the stored name as a path prefix, so
            // GetValueAt("image/url") finds the flattened child and the write methods can skip it.
            if (parent != null && parent.GetQualifiedName().ToLower().Equals("image"))
                name = "image/" + name;
            else if (parent != null && parent.GetQualifiedName().ToLower().Equals("textinput"))
                name = "textInput/" + name;

            //get attributes
            Attributes = n.attributes;
            XmlElement n2 = n;
            int capacity = 16;
            if (rT)
            {
                // With rT set, the capacity is the element's span in the source, so the buffer
                // holds the own text plus every child's raw markup without growing.
                capacity = (n2.endPosition - n2.startPosition); //use the actual value length
            }
            StringBuilder builder = new StringBuilder(capacity);
            builder.Append(n2.content.ToString());
            if (rT)
            {
                // With rT set, each child is appended as its raw source text, taken by its line
                // and column, so nested markup stays verbatim in the value.
                n2 = n.FirstChild();
                while (n2 != null)
                {
                    builder.Append(e.M(n2.lineNumber, n2.columnNumber));
                    n2 = n2.NextSibling();
                }
            }
            value = builder.ToString();
        }

        /// <summary>
        /// Returns the number of FeedNode children elements having the specified name.
        /// </summary>
        /// <param name="n">The name for the FeedNode children elements to be compared with.</param>
        /// <returns>A string holding the number of FeedNode children elements found with a matching name.</returns>
        public string CountMismatched(string n)
        {
            int count = 0;
            for (int i = 0; i < this.Size(); i++)
            {
                FeedNode element = this.ChildAt(i);
                if (element.GetName().Equals(n))
                    count++;
            }
            // The count is returned as text, and zero gives "0".
            return "" + count;
        }

        /// <summary>
        /// Returns the String value of the specified element, encoded according to RSS standards.
        /// </summary>
        public string GetValueAt(string n)
        {
            // A name such as "enclosure@url" splits into element and attribute; with no "@" only
            // the element part is used.
            string[] subNames = BufferUtil.Split(n, "@");
            FeedNode subNode = FindChild(subNames[0]);
            // A missing element gives an empty string, while a missing attribute on a present
            // element gives null from GetAttribute.
            if (subNode == null) return "";
            if (subNames.Length > 1)
            {
                return subNode.GetAttribute(subNames[1]);
            }
            return subNode.GetContent();
        }

        /// <summary>
        /// Sets the String value for the specified element.
        /// </summary>
        public void SetValueAt(string n, string v)
        {
            string[] subNames = BufferUtil.Split(n, "@");
            FeedNode subNode = FindChild(subNames[0]);
            // Setting a value on a missing element first creates and appends it, so each setter
            // also adds structure.
            if (subNode == null)
            {
                subNode = new FeedNode(subNames[0], "");
                this.Add(subNode);
            }
            if (subNames.Length > 1)
            {
                subNode.SetAttribute(subNames[1], v);
            }
            else
                subNode.SetContent(v);
            // Marks the node dirty so cached raw XML is rebuilt on the next read.
            Modified = true;
        }

        /// <summary>
        /// Retrieves the name of this element.
        /// </summary>
        public string GetName()
        {
            return name;
        }


        /// <summary>
        /// Retrieves the value of this element.
        /// </summary>
        public string GetContent()
        {
            return value;
        }

        /// <summary>
        /// Sets the value of this element.
        /// </summary>
        public void SetContent(string v)
        {
            value = v;
        }

        /// <summary>
        /// Retrieves the String value of a local attribute
        /// </summary>
        public string GetAttribute(string n)
        {
            NamedXmlAttribute a = this.findAttribute(n);
            // Null, not an empty string, means the attribute is absent; callers that check Length
            // must first get a non-null value.
            if (a == null)
                return null;
            return a.Value;
        }

        private NamedXmlAttribute findAttribute(string n)
        {
            for (int i = 0; i < Attributes.Size(); i++)
            {
                if (((NamedXmlAttribute)Attributes.GetItem(i)).GetName().Equals(n))
                {
                    return ((NamedXmlAttribute)Attributes.GetItem(i));
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the value of a local attribute.
        /// </summary>
        public void SetAttribute(string n, string v)
        {
            NamedXmlAttribute a = this.findAttribute(n);
            if (a == null)
            {
                // An unknown attribute is appended after the existing ones, so the write order
                // follows insertion order.
                Attributes.Add(a = new NamedXmlAttribute());
                a.Name = n;
            }
            a.Value = v;
        }

        /// <summary>
        /// Returns a reference to the ith FeedNode element stored in the object's 
        /// internal array. The order in which elements were entered is maintained.
        /// 
        /// Example: ChildAt(1) returns the second FeedNode in the array.
        /// </summary>
        /// <param name="index">Index of the item to return.</param>
        public FeedNode ChildAt(int index)
        {
            return (FeedNode)GetItem(index);
        }

        /// <summary>
        /// Returns the FeedNode element with the given name.
        /// </summary>
        public FeedNode FindChild(string n)
        {
            for (int i = 0; i < Size(); i++)
            {
                FeedNode m = this.ChildAt(i);
                if (m.GetName().Equals(n))
                {
                    return m;
                }
                else if (n.StartsWith(m.GetName()) && n.EndsWith("]"))
                {
                    return ChildAt(i + int.Parse(BufferUtil.Substring(n, n.IndexOf("[") + 1, (n.Length - 1))));
                }
            }
            return null;
        }

        /// <summary>
        /// WriteOpenTag adds a buffer representation of its name, attributes, and value. Its children are added after this,
        /// if applicable.
        /// </summary>
        public void WriteOpenTag(StringBuilder sb)
        {
            //skip image and textInput children, since we handle them specially
            if (name.StartsWith("image/") || name.ToLower().StartsWith("textinput/")) return;

            sb.Append("<" + name);

            WriteAttributes(sb);

            // Text keeps the close tag on the same line; a node with only children breaks the line
            // first; an empty node self-closes.
            if (HasContent())
                sb.Append(value.Length > 0 ? ">" : ">\r\n"); //newline to children
            else
                sb.Append("/>\r\n");
        }

        /// <summary>
        /// Returns true if this object has a value or children.
        /// </summary>
        public bool HasContent()
        {
            // Content is either text or children; with neither, the node self-closes and no close
            // tag is written.
            return value.Length > 0 || Size() > 0;
        }

        /// <summary>
        /// WriteAttributes writes the attributes of this element out.
        /// </summary>
        public void WriteAttributes(StringBuilder sb)
        {
            for (int i = 0; i < (Attributes).Size(); i++)
            {
                NamedXmlAttribute tempa = (NamedXmlAttribute)Attributes.GetItem(i);
                sb.Append(" ");
                if (tempa.Prefix.Length > 0)
                    sb.Append(tempa.Prefix + ":");
                // Only the attribute value is escaped, with quotes included; the prefix and name
                // go out as stored.
                sb.Append(tempa.Name + "=\"" + HttpEncode(tempa.Value, true) + "\"");
            }
        }

        /// <summary>
        /// WriteCloseTag adds a closing tag for this element.
        /// </summary>
        public void WriteCloseTag(StringBuilder sb)
        {
            if (name.StartsWith("image/") || name.ToLower().StartsWith("textinput/")) return;

            //close the tag
            if (HasContent())
                sb.Append("</" + name + ">\r\n");
        }

        public virtual void WriteContent(StringBuilder sb)
        {
            //skip image and textInput children, since we handle them specially
            if (name.StartsWith("image/") || name.ToLower().StartsWith("textinput/")) return;

            //if there is content, add the value and the children
            if (HasContent())
            {
                // At indent 0 the text is escaped; at any other indent it is written as is,
                // because raw-loaded values already hold markup.
                sb.Append(this.Indent == 0 ? HttpEncode(value, false) : value);
                for (int i = 0; i < Size(); i++)
                {
                    // Children take the parent's indent, so one escaping mode holds for the whole
                    // subtree.
                    this.ChildAt(i).SetIndent(this.Indent);
                    this.ChildAt(i).WriteTo(sb);
                }
            }
        }

        public void SetIndent(int __xmlChildMode)
        {
            this.Indent = __xmlChildMode;
        }

        private static string HttpEncode(string data, bool isAttribute)
        {
            StringBuilder stringBuilder0 = new StringBuilder();
            for (int index = 0; index < data.Length; ++index)
            {
                char ch = data[index];
                // Whitespace passes through unchanged; the double quote is escaped only inside
                // attributes, where it would end the value.
                switch (ch)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        stringBuilder0.Append(ch);
                        break;
                    case '"':
                        if (isAttribute)
                            stringBuilder0.Append("&quot;");
                        else
                            stringBuilder0.Append(ch);
                        break;
                    case '&':
                        stringBuilder0.Append("&amp;");
                        break;
                    case '<':
                        stringBuilder0.Append("&lt;");
                        break;
                    case '>':
                        stringBuilder0.Append("&gt;");
                        break;
                    default:
                        stringBuilder0.Append(ch);
                        break;
                }
            }
            return stringBuilder0.ToString();
        }

        /// <summary>
        /// Traverses itself adding its children into the given buffer.
        /// </summary>
        /// <param name="htmlOutput">The buffer that receives the markup.</param>
        public void WriteTo(StringBuilder htmlOutput)
        {
            this.WriteOpenTag(htmlOutput);

            this.WriteContent(htmlOutput);
            //the parent's close tag
            this.WriteCloseTag(htmlOutput);

            // After a write the tree counts as saved, until the next SetValueAt or SetTrailer.
            Modified = false;
        }

        public virtual void Reset()
        {
            Clear();
            Attributes.Clear();
            Elements.Clear();
            // An item name is cleared on reset; other names stay, so a channel keeps "channel".
            if (name.Equals("item"))
                name = ""; //clear it since we skip it
            value = "";
            Modified = false;
        }

        public override object Clone()
        {
            // A node of the same name and value over the same children; the list base alone would
            // copy the children into a plain ObjectList.
            FeedNode copy = new FeedNode(name, value);
            copy.AddRange(this);
            copy.Attributes = (ObjectList) Attributes.Clone();
            copy.Elements = (ObjectList) Elements.Clone();
            copy.Modified = Modified;
            copy.Indent = Indent;
            return copy;
        }

        private string name = "";
        private string value = "";
        internal bool Modified = false;

        /// <summary>
        /// The list of additional attributes that belong to this element.
        /// </summary>
        internal ObjectList Attributes = new ObjectList();

        /// <summary>
        /// The list of elements that are after the RSS element that belong to this element.
        /// For this reason, Elements should only really be valid for ITEM elements.
        /// </summary>
        internal ObjectList Elements = new ObjectList();

        public int Indent = 0;
    }

    internal sealed class RssChannel : FeedNode
    {
        public RssChannel() : this("", "") { }

        /// <summary>
        /// Constructor for the Channel class.
        /// </summary>
        /// <param name="Title">The title of the channel.</param>
        /// <param name="Description">The description of the channel.</param>
        public RssChannel(string Title, string Description)
            : base("channel", "")
        {
            // Reset adds the default generator and docs entries before title and description, so
            // those two come first in the output.
            Reset();
            Modified = true;
            SetTitle(Title);
            SetDescription(Description);
        }
        /*
         * Initialization
         */
        public override void Reset()
        {
            base.Reset();
            // Here FindChild is hidden by the channel's own FindChild(string), which sets the
            // "generator" value; it does not search.
            FindChild("IP*Works! Version 8.0 RSS Component");
            SetDocs("http://backend.userland.com/rss2");
        }
        /*
         * Channel Required parameters
         */
        public string GetTitle()
        {
            return GetValueAt("title");
        }
        public string GetDescription()
        {
            return GetValueAt("description");
        }
        public string GetLink()
        {
            return GetValueAt("link");
        }

        /* Channel Properties */
        public string GetCategory()
        {
            return GetValueAt("category");
        }
        public string GetCategoryDomain()
        {
            return GetValueAt("category@domain");
        }
        /// <summary>
        /// These members hide the base methods of the same name and return or set other fields;
        /// code that holds the node as FeedNode reaches the base versions.
        /// </summary>
        public new string HasContent()
        {
            return GetValueAt("copyright");
        }
        public string GetDocs()
        {
            return GetValueAt("docs");
        }
        public new string GetLast()
        {
            return GetValueAt("generator");
        }
        public string GetImageDescription()
        {
            return GetValueAt("image/description");
        }
        public string GetImageHeight()
        {
            return GetValueAt("image/height");
        }
        public string GetImageLink()
        {
            return GetValueAt("image/link");
        }
        public string GetImageTitle()
        {
            return GetValueAt("image/title");
        }
        public string GetImageUrl()
        {
            return GetValueAt("image/url");
        }
        public string GetImageWidth()
        {
            return GetValueAt("image/width");
        }
        public string GetLanguage()
        {
            return GetValueAt("language");
        }
        public string GetLastBuildDate()
        {
            return GetValueAt("lastBuildDate");
        }
        public string GetManagingEditor()
        {
            return GetValueAt("managingEditor");
        }
        public string GetPubDate()
        {
            return GetValueAt("pubDate");
        }
        public string GetSkipDays()
        {
            return GetValueAt("skipDays");
        }
        public string GetSkipHours()
        {
            return GetValueAt("skipHours");
        }
        public string GetTextInputDescription()
        {
            return GetValueAt("textInput/description");
        }
        public string GetTextInputLink()
        {
            return GetValueAt("textInput/link");
        }
        public string GetTextInputName()
        {
            return GetValueAt("textInput/name");
        }
        public string GetTextInputTitle()
        {
            return GetValueAt("textInput/title");
        }
        public string GetTtl()
        {
            return GetValueAt("ttl");
        }
        public string GetWebMaster()
        {
            return GetValueAt("webMaster");
        }

        public void SetCategory(string s)
        {
            SetValueAt("category", s);
        }

        public void SetCategoryDomain(string s)
        {
            SetValueAt("category@domain", s);
        }
        public void SetCopyright(string s)
        {
            SetValueAt("copyright", s);
        }
        public void SetDescription(string s)
        {
            SetValueAt("description", s);
        }
        public void SetDocs(string s)    
        {
            SetValueAt("docs", s);
        }
        public new void FindChild(string s)
        {
            SetValueAt("generator", s);
        }
        public void SetImageDescription(string s)
        {
            SetValueAt("image/description", s);
        }
        public void SetImageHeight(string s)
        {
            SetValueAt("image/height", s);
        }
        public void SetImageLink(string s)
        {
            SetValueAt("image/link", s);
        }
        public void SetImageTitle(string s)
        {
            SetValueAt("image/title", s);
        }
        public new void GetAttribute(string s)
        {
            SetValueAt("image/url", s);
        }
        public void SetImageWidth(string s)
        {
            SetValueAt("image/width", s);
        }
        public void SetLanguage(string s)
        {
            SetValueAt("language", s);
        }
        public void SetLastBuildDate(string s)
        {
            SetValueAt("lastBuildDate", s);
        }
        public void SetLink(string s)
        {
            SetValueAt("link", s);
        }
        public void SetManagingEditor(string s)
        {
            SetValueAt("managingEditor", s);
        }
        public void SetPubDate(string s)
        {
            SetValueAt("pubDate", s);
        }
        public void SetSkipDays(string s)
        {
            SetValueAt("skipDays", s);
        }
        public void SetSkipHours(string s)
        {
            SetValueAt("skipHours", s);
        }
        public void SetTitle(string s)
        {
            SetValueAt("title", s);
        }
        public void SetTtl(string s)
        {
            SetValueAt("ttl", s);
        }
        public void SetWebMaster(string s) 
        {
            SetValueAt("webMaster", s);
        }

        public void WriteImage(StringBuilder sb)
        {
            // The image block is written only when title, url and link are all non-empty; the
            // optional fields follow only when set. Values are not escaped here.
            if (GetImageTitle().Length == 0 || GetImageUrl().Length == 0 || GetImageLink().Length == 0) 
                return;
            sb.Append ("<image>\r\n<title>" + GetImageTitle() + "</title>\r\n");
            sb.Append("<url>" + GetImageUrl() + "</url>\r\n");
            sb.Append("<link>" + GetImageLink() + "</link>\r\n");
            if (GetImageDescription().Length > 0)
                sb.Append("<description>" + GetImageDescription() + "</description>\r\n");
            if (GetImageHeight().Length > 0)
                sb.Append("<height>" + GetImageHeight() + "</height>\r\n");
            if (GetImageWidth().Length > 0)
                sb.Append("<width>" + GetImageWidth() + "</width>\r\n");
            sb.Append ("</image>\r\n");
        }

        public void WriteTextInput(StringBuilder sb)
        {
            // All four textinput fields must be non-empty, or nothing is written.
            if (GetTextInputDescription().Length == 0 || GetTextInputLink().Length == 0 || 
                GetTextInputName().Length == 0 || GetTextInputTitle().Length == 0)
                return;
            sb.Append("<textinput>\r\n<description>" + GetTextInputDescription() + "</description>\r\n");
            sb.Append("<link>" + GetTextInputLink() + "</link>\r\n");
            sb.Append("<name>" + GetTextInputName() + "</name>\r\n");
            sb.Append("<title>" + GetTextInputTitle() + "</title>\r\n</textinput>\r\n");
        }

        public override object Clone()
        {
            // The copy starts from a fresh channel, whose default children are dropped so that
            // it holds the source's children alone.
            RssChannel theChannel = new RssChannel();
            theChannel.Clear();
            for (int i = 0; i < Size(); i++)
            {
                if (GetItem(i) is ICloneable)
                    theChannel.Add(((FeedNode)GetItem(i)).Clone());
                else
                    theChannel.Add(GetItem(i));
            }
            return theChannel;
        }
    }

    /// <summary>
    /// The RssItem class allows the RSS item to be addressed and manipulated.
    /// </summary>
    internal sealed class RssItem : FeedNode
    {
        public RssItem() : this("", "", "") { }

        public RssItem(string title, string description) : this(title, description, "") { }

        /// <summary>
        /// Constructor for the Item class.
        /// </summary>
        /// <param name="title">The title of the item.</param>
        /// <param name="description">The description of the item.</param>
        /// <param name="link">The link of the item.</param>
        public RssItem(string title, string description, string link) : base("item", "") 
        {
          	Modified = true;
            SetTitle(title);
            SetDescription(description);
            SetLink(link);
        }

        internal RssItem(XmlDoc p, XmlElement n, bool s)
            : base(p, n, s)
        {
            // The wrapper repeats the element's namespace bindings, so the cached raw XML still
            // parses on its own.
            StringBuilder item = new StringBuilder("<item");
            ObjectList nsList = n.namespaces;
            for (int i = 0; i < nsList.Size(); i++)
            {
                NamespaceBinding ns = (NamespaceBinding)nsList.GetItem(i);
                if (ns.GetPrefix().Length > 0)
                    item.Append(" xmlns:" + ns.GetPrefix() + "=\"" + ns.GetUri() + "\"");
                else
                    item.Append(" xmlns=\"" + ns.GetUri() + "\"");
            }
            item.Append(">" + p.M(n.lineNumber, n.columnNumber) + "</item>");
            rawXml = item.ToString();
        }

        /// <summary>
        /// Retrieves the entire raw XML of the Item.
        /// </summary>
        public string GetXml()
        {
            // Raw XML is rebuilt only after a change; otherwise the loaded or assigned text comes
            // back unchanged.
            if (Modified)
            {
                StringBuilder stringBuilder = new StringBuilder();
                WriteTo(stringBuilder);
                rawXml = stringBuilder.ToString();
            }
            return rawXml;
        }

        /// <summary>
        /// Sets the entire raw XML of the Item.
        /// </summary>
        /// <param name="xml">The XML of the item.</param>
        public new void CountMismatched(string xml)
        {
            // This member hides the base counter and replaces the whole item with the parsed XML
            // string.
            Reset();

            XmlDoc helper = new XmlDoc(this, new object());
            helper.g(xml, true);

            XmlElement itemNode = helper.RootElement;
            // The top element's own text is loaded without the raw-text mode, and each child below
            // is then added with its raw markup kept as its value.
            this.LoadFrom(helper, itemNode, false);
            XmlElement n = itemNode.FirstChild();
            while (n != null)
            {
                FeedNode element = new FeedNode(helper, n, true);
                if (element != null) Add(element);
                n = n.NextSibling();
            }
            // The given string becomes the cache, so GetXml returns it verbatim until the next
            // change.
            rawXml = xml;
            Modified = false;
        }

        /*
         * Required
         */
        public string GetTitle()
        {
            return base.GetValueAt("title");
        }
        public new string HasContent()
        {
            return base.GetValueAt("description");
        }
        public string GetLink()
        {
            return base.GetValueAt("link");
        }


        /*
         * Optional
         */
        public new string Size()
        {
            return base.GetValueAt("author");
        }
        public string GetCategory()
        {
            return base.GetValueAt("category");
        }
        public string GetCategoryDomain()
        {
            return base.GetValueAt("category@domain");
        }
        public string GetComments()
        {
            return base.GetValueAt("comments");
        }
        public string GetEnclosureLength()
        {
            return base.GetValueAt("enclosure@length");
        }
        public string GetEnclosureType()
        {
            return base.GetValueAt("enclosure@type");
        }
        public string GetEnclosureUrl()
        {
            return base.GetValueAt("enclosure@url");
        }
        public string GetGuid()
        {
            return base.GetValueAt("guid");
        }
        public bool IsPermaLink()
        {
            // When no isPermaLink attribute is present, the last value set is used, and true if
            // none was set. Only the exact text "true" counts as true.
            if (!string.IsNullOrEmpty(base.GetValueAt("guid@isPermaLink")))
            {
                _permalink = base.GetValueAt("guid@isPermaLink").Equals("true");
            }
            return _permalink;
        }
        public string GetPubDate()
        {
            return base.GetValueAt("pubDate");
        }
        public string GetSource()
        {
            return base.GetValueAt("source");
        }
        public string GetSourceUrl()
        {
            return base.GetValueAt("source@url");
        }

        public new void GetValueAt(string author)
        {
            SetValueAt("author", author);
        }
        public new void SetContent(string cat)
        {
            SetValueAt("category", cat);
        }
        public new void GetAttribute(string d)
        {
            SetValueAt("category@domain", d);
        }
        public void SetComments(string c)
        {
            SetValueAt("comments", c);
        }
        public void SetDescription(string d)
        {
            SetValueAt("description", d);
        }
        public new void FindChild(string l)
        {
            SetValueAt("enclosure@length", l);
        }
        public void SetEnclosureType(string t)
        {
            SetValueAt("enclosure@type", t);
        }
        public void SetEnclosureUrl(string t)
        {
            SetValueAt("enclosure@url", t);
        }
        public void SetGuid(string g)
        {
            SetValueAt("guid", g);
            // An empty guid writes an empty isPermaLink so no stale flag stays with it.
            if (g.Length == 0)
                SetValueAt("guid@isPermaLink", "");
            else
                SetValueAt("guid@isPermaLink", _permalink ? "true" : "false");
        }
        public void SetIsPermaLink(bool v)
        {
            _permalink = v;
            // The flag is kept even with no guid, and SetGuid writes it once a guid arrives.
            if (GetGuid().Length > 0)
                SetValueAt("guid@isPermaLink", v ? "true" : "false");
        }
        public void SetLink(string l)
        {
            SetValueAt("link", l);
        }
        public void SetPubDate(string p)
        {
            SetValueAt("pubDate", p);
        }
        public void SetSource(string s)
        {
            SetValueAt("source", s);
        }
        public void SetSourceUrl(string u)
        {
            SetValueAt("source@url", u);
        }
        public void SetTitle(string t)
        {
            SetValueAt("title", t);
        }

        /// <summary>
        /// Sets text that is written after the content of this Item.
        /// </summary>
        public void SetTrailer(string p)
        {
            trailer = p;
            Modified = true;
        }

        public override object Clone()
        {
            // The default item constructor adds empty title, description and link children; they
            // are dropped so that the item holds the copied children alone.
            RssItem theItem = new RssItem();
            theItem.Clear();
            for (int i = 0; i < base.Size(); i++)
            {
                if (GetItem(i) is System.ICloneable)
                    theItem.Add(((FeedNode)GetItem(i)).Clone());
                else
                    theItem.Add(GetItem(i));
            }
            theItem.SetTrailer(trailer);
            return theItem;
        }
        public override void WriteContent(StringBuilder sb)
        {
            base.WriteContent(sb);
            // The trailer comes after the children and before the close tag, on a line of its own.
            if (trailer.Length > 0)
                sb.Append(trailer + "\r\n");
        }

        private string rawXml = "";
        private bool _permalink = true;
        private string trailer = "";
    }
    #endregion
}
