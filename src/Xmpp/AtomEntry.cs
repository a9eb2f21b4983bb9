/*
 * Wraps one Atom entry element from an OData feed. It reads the entry's links, edit link, ETag and
 * data-service properties from that element only when first asked for, and it can write the entry
 * back out as Atom XML. The properties, links, editLink and etag fields are caches. GetLinks fills
 * editLink and etag while it builds the link list, which is why the ETag and edit-link getters go
 * through it. SetXml and Update clear caches so the next read parses the element again. WriteEntry
 * fills the caches itself, then sorts the properties by path so that OpenPropertyElements can nest
 * path segments they share.
 */
using System;

// A class to represent an entry obtained from an OData feed.
namespace Xmpp
{
	internal sealed class AtomEntry : EntryNode
	{
		private ObjectList properties = null;
		/// <summary>
		/// Holds only the links whose rel starts with the schemas prefix; edit and edit-media links
		/// go into editLink and etag instead.
		/// </summary>
		private ObjectList links = null;
		private String editLink = null;
		private String etag = null;
		/// <summary>
		/// Put in front of every property's full path by CollectProperties; only the element
		/// constructor sets it.
		/// </summary>
		private String entryPath = null;
		internal AtomEntry() : base()
		{
		}
		internal AtomEntry(XmlElement entryElement, XmlElement rootElement, int index, String name, String path) : base(entryElement, rootElement, index, name)
		{
			entryPath = path;
		}
		public String GetETag()
		{
			// The empty string marks the ETag as looked up. GetLinks only fills an empty etag, so
			// a value given to SetETag before the first scan is kept.
			if (etag == null)
			{
				etag = "";
				GetLinks();
			}
			return etag;
		}
		public void SetETag(String value)
		{
			etag = value;
		}
		public void SetId(String value) { UpdateNode("id", value); }
		public void SetSummary(String value) { UpdateNode("summary", value); }
		public void SetTitle(String value) { UpdateNode("title", value); }
		public void SetCategory(String value) { UpdateNode("category@term", value); }
		public String GetUpdated() { return Get("updated"); }
		// The entry as an XML document.
		public String GetXml()
		{
			ByteBuffer buffer = new ByteBuffer();
			IS(buffer);
			return buffer.GetText();
		}
		public String GetEditLink()
		{
			if (editLink == null)
			{
				// Set to "" before scanning, so an entry without an edit link returns "" rather
				// than null.
				editLink = "";
				GetLinks();
			}
			return editLink;
		}
		public override void SetXml(String xml)
		{
			base.SetXml(xml);
			// The parsed property and link caches, with the edit link, are cleared so that the next
			// access parses the new XML. The ETag stays: it is the server's version of the entry.
			properties = null;
			links = null;
			editLink = null;
		}
		public String GetAuthor(int part)
		{
			// Part 0 is the combined form, 1 is the name and 2 is the email; any other part gives
			// "". For example, name N with email E gives "N <E>", an empty name gives " <E>", and
			// an empty email gives "N".
			if (part == 0)
			{
				String author = "";
				String name = GetAuthorName();
				String email = GetAuthorEmail();
				if (!DataServiceClient.IsNullOrEmpty(name))
				{
					author += name;
				}
				if (!DataServiceClient.IsNullOrEmpty(email))
				{
					author += " <";
					author += email;
					author += ">";
				}
				return author;
			}
			else if (part == 1)
			{
				return GetAuthorName();
			}
			else if (part == 2)
			{
				return GetAuthorEmail();
			}
			return "";
		}
		public void SetAuthor(int part, String value)
		{
			if (part == 0)
			{
				// Part 0 reads back the form that GetAuthor(0) builds, and value must not be null.
				// If " <" or ">" is missing, the whole text becomes the name and the email is
				// cleared. Otherwise the name is the text before " <", and the email starts just
				// after it and is bounded by the position of ">".
				int start = value.IndexOf(" <");
				int end = value.IndexOf(">");
				if (start == -1 || end == -1)
				{
					SetAuthorName(value);
					SetAuthorEmail("");
				}
				else
				{
					SetAuthorName(BufferUtil.Substring(value, 0, start));
					SetAuthorEmail(BufferUtil.Substring(value, start + 2, end));
				}
			}
			else if (part == 1)
			{
				SetAuthorName(value);
			}
			else if (part == 2)
			{
				SetAuthorEmail(value);
			}
		}
		public ObjectList GetLinks()
		{
			if (links == null)
			{
				links = new ObjectList();
				if (element != null)
				{
					for (XmlElement child = element.FirstChild(); child != null; child = child.NextSibling())
					{
						if (DataServiceClient.EqualsIgnoreCase("link", child.GetLocalName()))
						{
							String rel = GetAttributeValue(child, "rel");
							String href = GetAttributeValue(child, "href");
							// GetAttributeValue returns "" for a missing attribute, so a link
							// without rel matches none of the branches below.
							if (rel != null)
							{
                                if (rel.StartsWith("http://schemas.microsoft.com"))
								{
									links.Add(new AtomLink(GetAttributeValue(child, "title"), href, rel));
								}
								else if (rel.Equals("edit"))
								{
									editLink = href;
									// The first edit or edit-media link with a non-empty etag sets
									// the ETag; later ones are ignored, and so is any link once
									// etag is already set.
									if (!DataServiceClient.IsNullOrEmpty(GetAttributeValue(child, "etag")) && DataServiceClient.IsNullOrEmpty(etag))
									{
										etag = GetAttributeValue(child, "etag");
									}
								}
								else if (rel.Equals("edit-media") && !DataServiceClient.IsNullOrEmpty(GetAttributeValue(child, "etag")) && DataServiceClient.IsNullOrEmpty(etag))
								{
									etag = GetAttributeValue(child, "etag");
								}
							}
						}
					}
				}
			}
			return links;
		}
		public byte[] WriteEntry(ObjectList namespaces, bool includeLinks)
		{
			XmlTextWriter writer = new XmlTextWriter(null, new Object());
			writer.SetIndentString(" ");
			// With no bindings given, Atom becomes the default namespace and the two data-service
			// namespaces get the prefixes d and m; an empty list passed in is filled in place.
			if (namespaces == null || namespaces.Size() <= 0)
			{
				if (namespaces == null)
					namespaces = new ObjectList();
				namespaces.Add(new NamespaceBinding("http://www.w3.org/2005/Atom", ""));
				namespaces.Add(new NamespaceBinding("http://schemas.microsoft.com/ado/2007/08/dataservices", "d"));
				namespaces.Add(new NamespaceBinding("http://schemas.microsoft.com/ado/2007/08/dataservices/metadata", "m"));
			}
			String atomPrefix = "";
			String dataPrefix = "";
			String metadataPrefix = "";
			writer.WriteStartDocument("1.0", true, true);
			// A missing namespace is set to Atom on the entry's own element, so the entry changes,
			// not just the output.
			if (DataServiceClient.IsNullOrEmpty(element.GetNamespace()))
				element.SetNamespace("http://www.w3.org/2005/Atom");
			writer.WriteStartElement(element.GetQualifiedName(), element.GetNamespace());
			// Every binding becomes an xmlns attribute on the root. The prefix of each of the
			// three known URIs is kept for the element names below, and the last matching binding
			// wins.
			for (int i = 0; i < namespaces.Size(); i++)
			{
				NamespaceBinding binding = (NamespaceBinding) namespaces.ItemAt(i);
				String attributeName = "xmlns";
				if (!DataServiceClient.IsNullOrEmpty(binding.GetPrefix()))
				{
					attributeName = attributeName + ":" + binding.GetPrefix();
				}
				writer.WriteAttributeString(attributeName, "", binding.GetUri());
				if (DataServiceClient.EqualsIgnoreCase(binding.GetUri(), "http://www.w3.org/2005/Atom"))
				{
					atomPrefix = binding.GetPrefix();
				}
				else if (DataServiceClient.EqualsIgnoreCase(binding.GetUri(), "http://schemas.microsoft.com/ado/2007/08/dataservices"))
				{
					dataPrefix = binding.GetPrefix();
				}
				else if (DataServiceClient.EqualsIgnoreCase(binding.GetUri(), "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata"))
				{
					metadataPrefix = binding.GetPrefix();
				}
			}
			// A colon is added here only to a non-empty prefix, so d becomes "d:" and names are
			// written as "d:Name", while an empty prefix leaves names unqualified.
			if (!DataServiceClient.IsNullOrEmpty(atomPrefix))
				atomPrefix += ":";
			if (!DataServiceClient.IsNullOrEmpty(dataPrefix))
				dataPrefix += ":";
			if (!DataServiceClient.IsNullOrEmpty(metadataPrefix))
				metadataPrefix += ":";
			String text = GetId();
			if (!DataServiceClient.IsNullOrEmpty(text))
			{
				writer.WriteElementString(atomPrefix + "id", "http://www.w3.org/2005/Atom", text);
			}
			// Title and author are always written, even when empty; id, summary, email and
			// category are written only when non-empty.
			writer.WriteStartElement(atomPrefix + "title", "http://www.w3.org/2005/Atom");
			writer.WriteAttributeString("type", "http://www.w3.org/2005/Atom", "text");
			writer.WriteString(GetTitle());
			writer.WriteEndElement();
			text = GetSummary();
			if (!DataServiceClient.IsNullOrEmpty(text))
			{
				writer.WriteStartElement(atomPrefix + "summary", "http://www.w3.org/2005/Atom");
				writer.WriteAttributeString("type", "http://www.w3.org/2005/Atom", "text");
				writer.WriteString(text);
				writer.WriteEndElement();
			}
			text = GetAuthorEmail();
			writer.WriteStartElement(atomPrefix + "author", "http://www.w3.org/2005/Atom");
			writer.WriteElementString(atomPrefix + "name", "http://www.w3.org/2005/Atom", GetAuthorName());
			if (!DataServiceClient.IsNullOrEmpty(text))
			{
				writer.WriteElementString(atomPrefix + "email", "http://www.w3.org/2005/Atom", text);
			}
			writer.WriteEndElement();
			if (includeLinks)
			{
				// Fills the links cache that the loop reads. The cache holds only the
				// schema-prefixed links, so the edit link is not written back.
				GetLinks();
				for (int i = 0; i < links.Size(); i++)
				{
					AtomLink link = (AtomLink) links.ItemAt(i);
					writer.WriteStartElement(atomPrefix + "link", "http://www.w3.org/2005/Atom");
					writer.WriteAttributeString("rel", "http://www.w3.org/2005/Atom", link.Rel());
					writer.WriteAttributeString("title", "http://www.w3.org/2005/Atom", link.Title());
					writer.WriteAttributeString("href", "http://www.w3.org/2005/Atom", link.Href());
					writer.WriteAttributeString("type", "http://www.w3.org/2005/Atom", "application/atom+xml;type=entry");
					writer.WriteEndElement();
				}
			}
			text = this.GetCategory();
			if (!DataServiceClient.IsNullOrEmpty(text))
			{
				writer.WriteStartElement(atomPrefix + "category", "http://www.w3.org/2005/Atom");
				writer.WriteAttributeString("term", "http://www.w3.org/2005/Atom", text);
				writer.WriteAttributeString("scheme", "http://www.w3.org/2005/Atom", "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme");
				writer.WriteEndElement();
			}
			writer.WriteStartElement(atomPrefix + "content", "http://www.w3.org/2005/Atom");
			writer.WriteAttributeString("type", "http://www.w3.org/2005/Atom", "application/xml");
			// The three closing calls at the end close properties, content and the entry, in that
			// order.
			writer.WriteStartElement(metadataPrefix + "properties", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata");
			GetProperties();
			if (properties.Size() > 0)
			{
				SortProperties(properties);
				ObjectList openElements = new ObjectList();
				for (int i = 0; i < properties.Size(); i++)
				{
					EntryProperty property = (EntryProperty) properties.ItemAt(i);
					// The element for the property's last segment is left open, so the type and
					// null attributes below land on it before its text.
					OpenPropertyElements(writer, dataPrefix, property.GetPath(), openElements);
					if (!DataServiceClient.IsNullOrEmpty(property.GetEdmType()))
					{
						writer.WriteAttributeString(metadataPrefix + "type", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata", property.GetEdmType());
					}
					if (property.IsNull())
					{
						writer.WriteAttributeString(metadataPrefix + "null", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata", "true");
					}
					else
					{
						writer.WriteString(property.GetValue());
					}
				}
				for (; openElements.Size() > 0; )
				{
					writer.WriteEndElement();
					openElements.RemoveAtIndex(openElements.Size() - 1);
				}
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			return writer.GetBufferedBytes();
		}
		private void OpenPropertyElements(XmlTextWriter writer, String prefix, String path, ObjectList openElements)
		{
			// Keeps the open elements that match the path's leading segments (compared
			// case-insensitively), closes the rest and opens the remaining segments. Example: with
			// [Address, City] open, path "Address/Zip" gives n = 1, so City is closed and Zip is
			// opened, leaving [Address, Zip]. A path equal to the open stack opens nothing new.
			if (DataServiceClient.IsNullOrEmpty(path))
			{
				throw new EngineException(906, "Name cannot be empty.");
			}
			String[] parts = BufferUtil.Split(path, "/");
			int n;
			for (n = 0; n < openElements.Size() && n < parts.Length; n++)
			{
				if (!(DataServiceClient.EqualsIgnoreCase(parts[n], (String) openElements.ItemAt(n))))
				{
					break;
				}
			}
			for (; openElements.Size() > n; )
			{
				writer.WriteEndElement();
				openElements.RemoveAtIndex(openElements.Size() - 1);
			}
			for (; n < parts.Length; n++)
			{
				writer.WriteStartElement(prefix + parts[n], "http://schemas.microsoft.com/ado/2007/08/dataservices");
				openElements.Add(parts[n]);
			}
		}
		private void SortProperties(ObjectList list)
		{
			// Bubble sort by path: each pass moves the smallest remaining path forward to position
			// n by removing and inserting it. A pass with no swap ends the sort, and equal paths
			// keep their order. String.CompareTo compares by the current culture. For example,
			// "Name", "Address/Zip", "Address/City" come out as "Address/City", "Address/Zip",
			// "Name".
			if (list == null || list.Size() <= 1)
				return;
			int last = list.Size() - 1;
			bool swapped = false;
			for (int n = 0; n < last; n++)
			{
				swapped = false;
				for (int o = last; o > n; o--)
				{
					String current = ((EntryProperty) list.ItemAt(o)).GetPath();
					String previous = ((EntryProperty) list.ItemAt(o - 1)).GetPath();
					if (current.CompareTo(previous) < 0)
					{
						Object item = list.ItemAt(o);
						list.RemoveAtIndex(o);
						list.InsertAt(item, o - 1);
						swapped = true;
					}
				}
				if (swapped == false)
					break;
			}
		}
		public void Update(String name, String value)
		{
			// Clearing properties makes the next GetProperties parse the changed element again;
			// the links, edit link and ETag stay cached.
			UpdateNode(name, value);
			properties = null;
		}
		public ObjectList GetProperties()
		{
			// Returns null while there is no element. The scan stops at the first match: a content
			// child when GetFormat() is 3, or a properties child directly under the entry. A
			// content child in any other format is passed over.
			if (properties == null && element != null)
			{
				properties = new ObjectList();
				if (element != null)
				{
					for (XmlElement child = element.FirstChild(); child != null; child = child.NextSibling())
					{
						if (DataServiceClient.EqualsIgnoreCase("content", child.GetLocalName()) && GetFormat() == 3)
						{
							CollectProperties(child.FindChild("properties"), "", "/content/properties/");
							break;
						}
						if (DataServiceClient.EqualsIgnoreCase("properties", child.GetLocalName()))
						{
							CollectProperties(child, "", "/properties/");
							break;
						}
					}
				}
			}
			return properties;
		}
		private void CollectProperties(XmlElement parent, String path, String xpathPrefix)
		{
			if (parent == null)
				return;
			// Gives a non-empty path a trailing slash, so child names are added as segments:
			// "Address" plus "City" gives "Address/City".
			if (!(DataServiceClient.IsNullOrEmpty(path)) && !(path.EndsWith("/"))) path += "/";
			for (XmlElement child = parent.FirstChild(); child != null; child = child.NextSibling())
			{
				// An element with children only adds a path segment and is not stored itself; an
				// element without children, even an empty one, becomes a property.
				if (child.CountChildren() > 0)
				{
					CollectProperties(child, path + child.GetLocalName(), xpathPrefix);
				}
				else
				{
					EntryProperty property = new EntryProperty();
					property.SetPath(path + child.GetLocalName());
					property.SetEdmType(GetAttributeValue(child, "type"));
					property.SetNull(DataServiceClient.EqualsIgnoreCase(GetAttributeValue(child, "null"), "true"));
					property.SetValue(child.GetContent());
					property.SetAttributes(GetAttributesText(child));
					// Example: entryPath P, prefix "/content/properties/", path "Address/" and
					// child City give "P/content/properties/Address/City".
					property.SetFullPath(entryPath + xpathPrefix + path + child.GetLocalName());
					properties.Add(property);
				}
			}
		}
		private String GetAttributeValue(XmlElement node, String name)
		{
			NamedXmlAttribute attribute = FindAttribute(node.attributes, name);
			if (attribute == null) return "";
			return attribute.GetValue();
		}
		private String GetAttributesText(XmlElement node)
		{
			// Joins name="value" pairs with spaces; Trim removes the trailing space.
			String text = "";
			for (int i = 0; i < node.attributes.Size(); i++)
			{
				NamedXmlAttribute attribute = (NamedXmlAttribute) node.attributes.GetItem(i);
				text = text + attribute.GetName() + "=\"" + attribute.GetValue() + "\" ";
			}
			return text.Trim();
		}
	}
	// Type that is returned in the link collections
	internal sealed class AtomLink : SettingsBase
	{
		private String title = null;
		private String href = null;
		private String rel = null;
		public AtomLink() : base()
		{
		}
		public AtomLink (String title, String href, String rel)
		{
			this.title = title;
			this.href = href;
			this.rel = rel;
		}
		public String Href()
		{
			return href;
		}
		public String Title()
		{
			return title;
		}
		public String Rel()
		{
			return rel;
		}
		public override Object Clone()
		{
			return MemberwiseClone();
		}
	}
	// Type that encapsulates the metadata of a single item of metadata for an OData entry.
	internal sealed class EntryProperty : SettingsBase
	{
		private String attributes = null;
		private String path = null;
		private String value = null;
		/// <summary>
		/// The property path behind the entry path and the properties element's XPath; it can only
		/// be set from inside the assembly.
		/// </summary>
		private String fullPath = null;
		private bool isNull = false;
		private String edmType = null;
		public EntryProperty() : base()
		{
		}
		public EntryProperty (String path, String value)
		{
			SetPath(path);
			SetValue(value);
		}
		public String GetAttributes()
		{
			return attributes;
		}
		public void SetAttributes(String text)
		{
			attributes = text;
		}
		public String GetPath()
		{
			return path;
		}
		public void SetPath(String text)
		{
			path = text;
		}
		public String GetValue()
		{
			return value;
		}
		public void SetValue(String text)
		{
			value = text;
			// Empty or null text marks the property as null; a later SetNull call overrides this.
			isNull = DataServiceClient.IsNullOrEmpty(text);
		}
		public String GetFullPath()
		{
			return fullPath;
		}
		internal void SetFullPath(String text)
		{
			fullPath = text;
		}
		public bool IsNull()
		{
			return isNull;
		}
		public void SetNull(bool flag)
		{
			isNull = flag;
			// Setting the flag clears the value to ""; clearing it leaves the value unchanged.
			if (flag) value = "";
		}
		public String GetEdmType()
		{
			return edmType;
		}
		public void SetEdmType(String text)
		{
			edmType = text;
		}
		/// <summary>
		/// Makes a shallow copy; the fields are strings and a bool, so the copy shares no mutable
		/// state.
		/// </summary>
		public override Object Clone()
		{
			return MemberwiseClone();
		}
	}
}
