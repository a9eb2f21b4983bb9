/*
 * Keeps an Atom feed as an XML element tree and maps simple paths onto it. EntryList is an
 * ObjectList whose add, insert and remove calls also change the entry children of its owner
 * element, with list positions offset from the first entry child. FeedModel resolves
 * slash-separated paths with an optional @attribute, plus an optional [n] index when writing,
 * against its feed root; writing an empty value removes the path and prunes parents left empty.
 * The title, subtitle and rights properties pair a stored int with a type attribute, and WriteTo
 * serializes the tree with feed metadata ahead of the entries.
 */
using System;
using System.Text;

namespace Xmpp {
	internal sealed class EntryList : ObjectList, System.ICloneable {
		// Manages the entries of a feed

		internal XmlElement OwnerNode; // the element holding the entries

		/// <summary>
		/// The owner is the element whose children get changed; the list starts empty even when the
		/// owner already has entry children.
		/// </summary>
		internal EntryList(XmlElement owner) {
			OwnerNode = owner;
		}

		/// <summary>
		/// Returns the child position of the first element named entry, or 0 when there is none:
		/// children [title, id, entry, entry] give 2, while [title, id] give 0, so inserts then go
		/// in front of title.
		/// </summary>
		private int FirstEntryIndex() {
			int index = 0;
			int count = OwnerNode.GetChildCount();
            for (; index < count && !OwnerNode.GetChildAt(index).GetQualifiedName().Equals("entry"); ++index) ;
            return index == count ? 0 : index;
		}

		/// <summary>
		/// List index n maps to child position first-entry + n, so with the first entry at 2, index
		/// 1 lands at child 3; this holds only while the entry children sit next to each other.
		/// </summary>
		internal override void InsertItemAt(int index, Object item) {
			int start = FirstEntryIndex();
			OwnerNode.InsertAt(((EntryNode) item).A(), start + index);
			base.InsertItemAt(index, item);
		}

		/// <summary>
		/// Appends at the very end of the owner's children, after any non-entry children that
		/// follow the entries.
		/// </summary>
		public override int Add(Object item) {
			OwnerNode.AppendChild(((EntryNode) item).A());
			return base.Add(item);
		}

		public void AddWithoutSync(Object item) {
			// adds to the list only; the element tree is left as it is
			base.Add(item);
		}

		/// <summary>
		/// Removes children named entry one at a time until none is found, including any that were
		/// never in the list, then empties the list.
		/// </summary>
		public override void Clear() {
            while(OwnerNode.FindChild("entry") != null) OwnerNode.RemoveChildNamed("entry");
            base.Clear();
        }

		/// <summary>
		/// Removes the entry's own element from the owner, wherever it sits.
		/// </summary>
		internal override bool RemoveItem(Object item) {
			OwnerNode.RemoveChild(((EntryNode) item).A());
			return base.RemoveItem(item);
		}

		/// <summary>
		/// Uses the same offset as InsertItemAt, so index 0 removes the child at the first entry
		/// position; the tree is changed before the list.
		/// </summary>
		internal override void RemoveAtIndex(int index) {
			int start = FirstEntryIndex();
			OwnerNode.RemoveAt(start + index);
			base.RemoveAtIndex(index);
		}

		internal override void InsertAt(Object item, int index) {
			int start = FirstEntryIndex();
			OwnerNode.InsertAt(((EntryNode) item).A(), start + index);
			base.InsertAt(item, index);
		}
	}
	/// <summary>
	/// Holds one feed element tree; every getter and setter resolves its path relative to root, so
	/// SetRoot swaps the tree that all of them use.
	/// </summary>
	internal sealed class FeedModel : SettingsBase {
		
        /// <summary>
        /// Exact, case-sensitive name match; returns the first hit or null.
        /// </summary>
        protected internal NamedXmlAttribute FindAttribute(ObjectList attributes, String name) {
			// find the *first* attribute whose name matches name
			for (int i = 0; i < attributes.Size(); i++) {
				if(((NamedXmlAttribute) attributes.GetItem(i)).GetName().Equals(name))
					return (NamedXmlAttribute) attributes.GetItem(i);
			}

			return null;
		}

		/// <summary>
		/// The type fields in this class hold 0 for text, 1 for html and 2 for xhtml, matching
		/// TypeName and ParseType.
		/// </summary>
		private int contentKind = 0; //text type

		// the type of the rights text
		private int rightsType = 0; //text type

		// the type of the subtitle text
		private int subtitleType = 0; //text type

		// the type of the title text
		private int titleType = 0; // text type

		// the feed element
		private XmlElement root = null;

		// true if the content may have changed and should be re-allocated
		public bool IsDirty = false;

		/// <summary>
		/// A new model starts with a detached element named feed, so paths can be set before any
		/// document is loaded.
		/// </summary>
		public FeedModel() {
			root = new XmlElement();
			root.SetLocalName("feed");
		}

		public void SetRoot(XmlElement element) {
			this.root = element;
		}

		public XmlElement GetRoot() {
			return root;
		}

        /// <summary>
        /// Splits "title@type" into element "title" and attribute "type", looks only at a direct
        /// child of root, and returns -1 when either is missing so that callers fall back to the
        /// stored field.
        /// </summary>
        private int GetTypeAttribute(String path) {
			XmlElement element = root;
			String name = "";

			name = BufferUtil.Substring(path, path.IndexOf('@') + 1);
			path = BufferUtil.Substring(path, 0, path.IndexOf('@'));
           	element = element.FindChild(path);
			if(element == null || FindAttribute(element.attributes, name) == null) {
				return -1;
			}

			return this.ParseType(FindAttribute(element.attributes, name).GetValue());
		}
		
        protected internal String GetElementText(String path) {
			String[] parts = BufferUtil.Split(path, "/");

			// the current element
			XmlElement element = root;
			String name = "";
			// Walks the segments from root. A segment with an @ after its first character names an
			// attribute, and that name stays set for the final lookup. "author/name" returns the
			// name element's text, "category@label" returns the label attribute of the first
			// category, and any missing step returns "".
			for(int i = 0; i < parts.Length; i++) {
				// for every path part
				String part = parts[i];
				// separate the attribute name from the element path
				StringTokenizer tokenizer;
				int at = part.IndexOf('@');
				if(at > 0) {
					// When the @ follows [ it is part of a predicate: only a second @ splits off
					// the attribute, and the remaining path is resolved with ResolvePath instead
					// of FindChild.
					if(BufferUtil.Substring(part, at-1, at).Equals("[")) {
						if(part.IndexOf('@', at+1) > at) {
							at = part.IndexOf('@', at+1);
							name = BufferUtil.Substring(part, at+1);
							part = BufferUtil.Substring(part, 0, at);
							tokenizer = new StringTokenizer(part, "/");
							if(tokenizer.HasMoreTokens() && element != null) {
								element = element.ResolvePath(tokenizer, false);
							}
						}
					}
					else {
						name = BufferUtil.Substring(part, at+1);
						part = BufferUtil.Substring(part, 0, at);
						element = element.FindChild(part);
					}
				}
				else {
					element = element.FindChild(part);
				}
				
				if(element == null) {
					return "";
				}
			}

			// Get the text
			if(name.Length > 0) {
				// attribute
				if(FindAttribute(element.attributes, name) == null) {
					return "";
				}
				return FindAttribute(element.attributes, name).GetValue();
			}
			else {
				// no attribute
				return element.GetContent();
			}
		}

        public String GetAuthorEmail() {
			return this.GetElementText("author/email");
		}

        public String GetAuthorName() {
			return this.GetElementText("author/name");
		}

        public String GetAuthorUri() {
			return this.GetElementText("author/uri");
		}

        public String GetCategoryLabel() {
			return this.GetElementText("category@label");
		}

        public String GetCategoryScheme() {
			return this.GetElementText("category@scheme");
		}

        public String GetCategoryTerm() {
			return this.GetElementText("category@term");
		}

        public String GetContributorEmail() {
			return this.GetElementText("contributor/email");
		}

        public String GetContributorName() {
			return this.GetElementText("contributor/name");
		}

        public String GetContributorUri() {
			return this.GetElementText("contributor/uri");
		}

        public String GetGenerator() {
			return this.GetElementText("generator");
		}

        public String GetIcon() {
			return this.GetElementText("icon");
		}

        public String GetId() {
			return this.GetElementText("id");
		}

        public String GetLinkHref() {
			return this.GetElementText("link@href");
		}

        public String GetLinkHreflang() {
			return this.GetElementText("link@hreflang");
		}

        public String GetLinkLength() {
			return this.GetElementText("link@length");
		}

        public String GetLinkRel() {
			return this.GetElementText("link@rel");
		}

        public String GetLinkTitle() {
			return this.GetElementText("link@title");
		}

        public String GetLinkType() {
			return this.GetElementText("link@type");
		}

        public String GetLogo() {
			return this.GetElementText("logo");
		}

        public String GetRights() {
			return this.GetElementText("rights");
		}

        /// <summary>
        /// The type attribute in the tree wins; without a rights element or type attribute, the
        /// value last given to SetRightsType is returned, 0 by default.
        /// </summary>
        public int GetRightsType() {
			int type = this.GetTypeAttribute("rights@type");
			if(type == -1) {
				return this.rightsType;
			}

			return type;
		}

        public String GetSubtitle() {
			return this.GetElementText("subtitle");
		}

        public int GetSubtitleType() {
			int type = this.GetTypeAttribute("subtitle@type");
			if(type == -1) {
				return this.subtitleType;
			}
			return type;
		}

        public String GetTitle() {
			return this.GetElementText("title");
		}

        public int GetTitleType() {
			int type = this.GetTypeAttribute("title@type");
			if(type == -1) {
				return this.titleType;
			}
			return type;
		}

		public String GetUpdated() {
			return this.GetElementText("updated");
		}

		public void SetAuthorEmail(String value) {
			this.SetPathValue("author/email", value);
		}

		public void SetAuthorName(String value) {
			this.SetPathValue("author/name", value);
		}

		public void SetAuthorUri(String value) {
			this.SetPathValue("author/uri", value);
		}

		public void SetCategoryLabel(String value) {
			this.SetPathValue("category@label", value);
		}

		public void SetCategoryScheme(String value) {
			this.SetPathValue("category@scheme", value);
		}

		public void SetCategoryTerm(String value) {
			this.SetPathValue("category@term", value);
		}

		public void SetContributorEmail(String value) {
			this.SetPathValue("contributor/email", value);
		}

		public void SetContributorName(String value) {
			this.SetPathValue("contributor/name", value);
		}

		public void SetContributorUri(String value) {
			this.SetPathValue("contributor/uri", value);
		}

		public void SetGenerator(String value) {
			this.SetPathValue("generator", value);
		}

		public void SetIcon(String value) {
			this.SetPathValue("icon", value);
		}

		public void SetId(String value) {
			this.SetPathValue("id", value);
		}

		public void SetLinkHref(String value) {
			this.SetPathValue("link@href", value);
		}

		public void SetLinkHreflang(String value) {
			this.SetPathValue("link@hreflang", value);
		}

		public void SetLinkLength(String value) {
			this.SetPathValue("link@length", value);
		}

		public void SetLinkRel(String value) {
			this.SetPathValue("link@rel", value);
		}

		public void SetLinkTitle(String value) {
			this.SetPathValue("link@title", value);
		}

		public void SetLinkType(String value) {
			this.SetPathValue("link@type", value);
		}

		public void SetLogo(String value) {
			this.SetPathValue("logo", value);
		}

		/// <summary>
		/// Sets the text first, then writes the type attribute from GetRightsType; an empty value
		/// removes the rights element together with its type.
		/// </summary>
		public void SetRights(String value) {
			this.SetPathValue("rights", value);
			SetTypeAttribute("rights@type", GetRightsType(), value.Length == 0);
		}

		/// <summary>
		/// The field is always stored, but the attribute is written only if a rights element
		/// exists; a type set first is applied when SetRights later reads it back through
		/// GetRightsType.
		/// </summary>
		public void SetRightsType(int value) {
			this.rightsType = value;
			SetTypeAttribute("rights@type", value, false);
		}

		public void SetSubtitle(String value) {
			this.SetPathValue("subtitle", value);
			SetTypeAttribute("subtitle@type", GetSubtitleType(), value.Length == 0);
		}

		public void SetSubtitleType(int value) {
			this.subtitleType = value;
			SetTypeAttribute("subtitle@type", value, false);
		}

		/// <summary>
		/// With titleType 2 and value "Hi", the tree ends up with a title element holding Hi and
		/// carrying type="xhtml".
		/// </summary>
		public void SetTitle(String value) {
			this.SetPathValue("title", value);
			SetTypeAttribute("title@type", GetTitleType(), value.Length == 0);
		}

		public void SetTitleType(int value) {
			this.titleType = value;
			SetTypeAttribute("title@type", value, false);
		}

		public void SetUpdated(String value) {
			this.SetPathValue("updated", value);
		}

		/// <summary>
		/// Works only on a direct child of root. With isRemoved, the child named by the path is
		/// removed first, and the attribute is then written only if an element of that name is
		/// still found. A type outside 0 to 2 writes an empty attribute value.
		/// </summary>
		private void SetTypeAttribute(String path, int type, bool isRemoved) {
			XmlElement element = root;
			String name = "";

			name = BufferUtil.Substring(path, path.IndexOf('@') + 1);
			path = BufferUtil.Substring(path, 0, path.IndexOf('@'));
			if(isRemoved) {
				// remove the element, including its type
				if(root.FindChild(path) != null) {
					root.RemoveChildNamed(path);
				}
			}
			if(element.FindChild(path) != null) {
				element = element.FindChild(path);
			}
			else {
				return;
			}

			NamedXmlAttribute attribute = null;
			attribute = FindAttribute(element.attributes, name);
            if (attribute == null) {
                attribute = new NamedXmlAttribute(name, "", "", TypeName(type));
                element.attributes.Add(attribute);
            }
            else attribute.Value = TypeName(type);
        }

        public void SetPathValue(String path, String value) {
			if(value.Length == 0) {
				// Remove tag when value is "" (the empty string)
				this.RemovePath(path);
				return;
			}

			// Missing segments are created along the way: "author/email" on an empty feed appends
			// author, then email inside it, and sets email's text, while "category@term" creates
			// category and sets its term attribute.
			String[] parts = BufferUtil.Split(path, "/");

			// start at the feed element
			XmlElement element = root;

			String name = "";
			for(int i = 0; i < parts.Length; i++) {
				// for every path part
				String part = parts[i];

				// separate the attribute name from the element name
				if(part.IndexOf('@') > 0) {
					name = BufferUtil.Substring(part, part.IndexOf('@') + 1);
					part = BufferUtil.Substring(part, 0, part.IndexOf('@'));
				}

				// FindIndexedChild is tried first, so an indexed segment like link[2] selects or
				// creates the second link; for a plain name it returns null when no such child
				// exists, and the child is then created below.
				if(this.FindIndexedChild(part, element) != null) {
					// is it there?
					element = this.FindIndexedChild(part, element);
					continue;
				}

				// add the element if it is not there
				XmlElement child = new XmlElement();
				// The new child is fetched back by name; since no child of that name existed,
				// FindChild returns the one just appended.
				child.SetName("", part, "http://www.w3.org/2005/Atom/");
				element.AppendChild(child);
				element = element.FindChild(part);
			}

			// set the value
			if(name.Length > 0) {
				// edit or create the attribute
				NamedXmlAttribute attribute = null;
				attribute = FindAttribute(element.attributes, name);
                if (attribute == null) {
                    attribute = new NamedXmlAttribute(name, "", "", value);
                    element.attributes.Add(attribute);
                }
                else attribute.Value = value;
            }
			else {
				element.SetContent(value);
			}
		}

        /// <summary>
        /// Follows each segment with FindChild and stops quietly at the first one missing. For an
        /// attribute path only that attribute is dropped first; for a text path the leaf itself is
        /// pruned below.
        /// </summary>
        private void RemovePath(String path) {
			String[] parts = BufferUtil.Split(path, "/");

			// start at the feed element
			XmlElement element = root;

			String name = "";
			for(int i = 0; i < parts.Length; i++) {
				// the current path part
				String part = parts[i];
				if (part.IndexOf('@') > 0) {
					name = BufferUtil.Substring(part, part.IndexOf('@') + 1);
					part = BufferUtil.Substring(part, 0, part.IndexOf('@'));
				}

				// is it there?
                if (element.FindChild(part) == null)
                    return;
                element = element.FindChild(part);
			}

			if (name.Length > 0) {
				NamedXmlAttribute attribute = null;
				attribute = FindAttribute(element.attributes, name);
				if (attribute == null)
					return;
				element.attributes.Remove(attribute);
			}

			// walk back up the path and remove elements that are now empty
			for (int i = parts.Length - 1; i >= 0; i--) {
                if (element.GetChildCount() == 0 && element.attributes.Size() == 0) {
                    XmlElement empty = element;
                    element = element.Parent();
                    element.RemoveChild(empty);
                }
                else
                    return;
            }
		}

		/// <summary>
		/// Indexes are 1-based and count only children matching the name. If there are too few,
		/// elements are appended until the index exists and the last one is returned: "link[3]"
		/// with one link adds two and returns the second new one. "link[0]" matches nothing,
		/// creates nothing and returns null, and a non-numeric index makes int.Parse throw.
		/// </summary>
		private XmlElement FindIndexedChild(String part, XmlElement parent) {
            // Parse out the bracket index
            if (part.IndexOf('[') > -1) {
                String name = BufferUtil.Substring(part, 0, part.IndexOf('['));
                int count = 1;
                int index = int.Parse(BufferUtil.Substring(part, part.IndexOf('[') + 1, part.Length - 1));
                bool done = false;
                for (int i = 0; i < parent.GetChildCount(); ++i) {
                    XmlElement child = parent.GetChildAt(i);
                    if (child.MatchesName(name)) {
                        if (count == index) {
                            done = true;
                            parent = child;
                            break;
                        }
                        else
                            count++;
                    }
                }
                // Elements appended here get an empty namespace, unlike those created in
                // SetPathValue.
                if (!done) {
                    XmlElement created = null;
                    for (; count <= index; ++count) {
                        created = new XmlElement();
                        created.SetName("", name, "");
                        parent.AppendChild(created);
                    }
                    parent = created;
                }
            }
            else
                parent = parent.FindChild(part);
            return parent;
        }

        /// <summary>
        /// Makes two passes over the root, writing all non-entry children first and then the entry
        /// children, so feed metadata precedes the entries whatever the tree order.
        /// </summary>
        public void WriteTo(ByteBuffer buffer) {
			WriteElements(root, buffer, "\t", false);
			WriteElements(root, buffer, "\t", true);
		}

		/// <summary>
		/// The entriesPass filter applies only to children of root; deeper levels write every
		/// child, one tab further in per level.
		/// </summary>
		private void WriteElements(XmlElement parent, ByteBuffer buffer, String indent, bool entriesPass) {
			for (int i = 0; i < parent.GetChildCount(); i++) {

				// the current element to convert to a string
				XmlElement child = parent.GetChildAt(i);

				// at feed level the non-entry elements are written first
				if (parent == root && !entriesPass && BufferUtil.EqualsIgnoreCase("entry", child.GetQualifiedName())) {
					continue;
				}
				// and the entries afterwards, in their order
				if (parent == root && entriesPass && !BufferUtil.EqualsIgnoreCase("entry", child.GetQualifiedName())) {
					continue;
				}

				// open the element
				buffer.AppendText("\r\n" + indent + "<" + child.GetQualifiedName());

                for (int n = 0; n < child.attributes.Size(); n++) {
                    NamedXmlAttribute attribute = (NamedXmlAttribute)child.attributes.GetItem(n);
                    // A prefixed attribute is written as prefix:name.
                    String name = attribute.GetPrefix().Length > 0 ? attribute.GetPrefix() + ":" + attribute.GetName() : attribute.GetName();
                    buffer.AppendText(" " + name + "=\"" + Escape(attribute.GetValue(), true) + "\"");
                }

				// an element without children and text is written as an empty element
				if (child.GetChildCount() == 0 && child.GetContent().Length == 0) {
					buffer.AppendText("/>");
				}
				else {
					buffer.AppendText(">");

					if (child.GetChildCount() > 0) {
						WriteElements(child, buffer, indent + "\t", entriesPass); // recursive
						buffer.AppendText("\r\n" + indent + "</" + child.GetQualifiedName() + ">");
					} else if (child.GetContent().Length > 0) {
						// the data is then in {text,html,xhtml}
						this.WriteContent(child, buffer);
						buffer.AppendText("</" + child.GetQualifiedName() + ">");
					}
				}
			}
		}

		// writes the text content of an element
		private void WriteContent(XmlElement element, ByteBuffer buffer) {
			// without a type attribute the content is written as text
			if(FindAttribute(element.attributes, "type") == null) {
				buffer.AppendText(Escape(element.GetContent(), false));
				return;
			}

			String type = FindAttribute(element.attributes, "type").GetValue();

			// act depending on the type of the content
			switch(this.ParseType(type)) {
			// Text and html are both escaped, so html markup goes out as escaped characters.
			case 0: // text
			case 1: // html
				buffer.AppendText(Escape(element.GetContent(), false));
				break;
			// Xhtml is written unescaped and wrapped in an xhtml div unless "div" appears before
			// the first ">": "<p>hi</p>" is wrapped, but "<div>hi</div>" is not.
			case 2: // xhtml
				String text = element.GetContent();
				if (text.IndexOf("div") < 0 || text.IndexOf(">") < text.IndexOf("div"))
					text = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + text + "</div>";
				buffer.AppendText(text);
				break;
			default:
				buffer.AppendText(Escape(element.GetContent(), false));
				break;
			}
		}

		/// <summary>
		/// Replaces &lt;, &gt; and &amp; everywhere, and " only inside attribute values; for an
		/// attribute, a&lt;b &amp; "c" becomes a&amp;lt;b &amp;amp; &amp;quot;c&amp;quot;. Other
		/// characters, apostrophes included, pass through.
		/// </summary>
		private static String Escape(String text, bool isAttributeValue) {

			StringBuilder builder = new StringBuilder();

			int index = 0;
			for (; index < text.Length; index++) {
				char c = text[index];

				switch(c) {
				case '<':
				    builder.Append("&lt;");
				    break;
				case '>':
				    builder.Append("&gt;");
				    break;
				case '&':
				    builder.Append("&amp;");
				    break;
				case '"':
				    if(isAttributeValue)
				    	builder.Append("&quot;");
				    else
				    	builder.Append(c);
				    break;
				default:
				    builder.Append(c);
				    break;
				}
			}

			return builder.ToString();
		}
		
		/// <summary>
		/// Inverse of ParseType for 0 to 2; any other number maps to "".
		/// </summary>
		private String TypeName(int type) {
			switch(type) {
			case 0 :
				return "text";
			case 1 :
				return "html";
			case 2 :
				return "xhtml";
			default:
				return "";
			}
		}
		
		/// <summary>
		/// Case-insensitive, so "XHTML" gives 2; "text", an empty string or any unrecognized string
		/// gives 0.
		/// </summary>
		private int ParseType(String type) {
			// returns the type of the type string
			if(BufferUtil.EqualsIgnoreCase(type, "html")) return 1; //html
			if(BufferUtil.EqualsIgnoreCase(type, "xhtml")) return 2; //xhtml
			return 0; //text
		}

		/// <summary>
		/// MemberwiseClone shares the root element, so a change made through the clone's paths also
		/// shows in the original tree.
		/// </summary>
		public override Object Clone() {
			// simple shallow clone (copies references)
			Object clone = MemberwiseClone();

			return clone;
		}
	}
}
