/*
 * Saves and loads a tree of XML elements in a compact binary form, builds and queries that tree,
 * and writes XML text as a stream. DocumentFileWriter walks an element tree depth first and writes
 * length-prefixed records behind a two-byte signature, and DocumentReader reads them back in the
 * same order into new XmlElement nodes. XmlElement keeps its children as a doubly linked list and
 * resolves slash-separated paths with index, attribute and last() predicates. QualifiedName2 and
 * NamespaceBinding hold name and prefix-to-URI data for both the tree and the writer.
 * XmlTextWriter tracks open elements on a stack and uses a small state machine to decide when a
 * start tag must be closed, indented or rejected.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Text;

namespace Xmpp
{
  //entities

  internal sealed class DocumentFileWriter
  {
    /// <summary>
    /// Record layout, repeated depth first for every element: qualified name, namespace, content
    /// text, attribute count, each attribute as prefixed name, namespace and value, then child
    /// count and each child in list order. Strings are an int byte length followed by the bytes,
    /// and a null or empty string is just a length of 0. The reader reads 4 bytes for each int, so
    /// BufferUtil.IntBytes must produce 4 bytes. Any failure, including in the open, is wrapped in
    /// EngineException. The stream is still closed in finally, and close errors are ignored so they
    /// cannot hide the first exception.
    /// </summary>
    public void SaveToFile( XmlDoc document,  string path) {MessageStream stream = null; try {stream = (MessageStream) FileHandle.OpenStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);WriteSignature(stream);XmlElement root = document.RootElement;WriteElement(stream, root);} catch (Exception e) {throw new EngineException(e);} finally {if (stream != null) {try {stream.Close();} catch (IOException) {}}}}private void WriteSignature(MessageStream stream) {byte[] signature = new byte[] { 7, 2 }; stream.Write(signature, 0, signature.Length);}private void WriteElement(MessageStream stream,  XmlElement element) {WriteString(stream, element.GetQualifiedName());WriteString(stream, element.GetNamespace());WriteString(stream, element.content.ToString());WriteInt(stream, element.attributes.Size());int index = 0;while (index < element.attributes.Size() ) {NamedXmlAttribute attribute = (NamedXmlAttribute) element.attributes.ItemAt(index);WriteAttribute(stream, attribute);index++;}WriteInt(stream, element.CountChildren());XmlElement child = element.FirstChild();while (child != null ) {WriteElement(stream, child);child = child.NextSibling();}}private void WriteAttribute(MessageStream stream,  NamedXmlAttribute attribute) {string prefix = attribute.GetPrefix();if (! ((prefix == (object) null) || (prefix.Length <= 0)))WriteString(stream, prefix + ":" + attribute.GetName()); else WriteString(stream, attribute.GetName());WriteString(stream, attribute.GetNamespace());WriteString(stream, attribute.GetValue());}private void WriteString(MessageStream stream,  string value) {if ((value == (object) null) || (value.Length == 0)) {WriteInt(stream, 0);} else {byte[] bytes = BufferUtil.ToBytes(value);WriteInt(stream, bytes.Length);stream.Write(bytes, 0, bytes.Length);}}private void WriteInt(MessageStream stream, int value) {byte[] bytes = BufferUtil.IntBytes(value);stream.Write(bytes, 0, bytes.Length);}
  }
  /// <summary>
  /// Reads the format that DocumentFileWriter produces. The namespaces list and the 4-byte int
  /// buffer are instance state, so one reader instance must not be used by two reads at the same
  /// time, and bindings collected in one read remain for the next.
  /// </summary>
  internal sealed class DocumentReader
  {
    /// <summary>
    /// A file opened by LoadFromFile is always closed because closeStream is true. ReadDocument
    /// checks the 7,2 signature before it clears the document, so a file with a bad signature
    /// leaves the document untouched. ReadElement reads fields in the writer's order: name,
    /// namespace, text, attributes, then the child count and that many children recursively. Every
    /// element it builds gets the same reader-wide namespaces list. ResolveName splits only at a
    /// colon after the first character, so "x:item" gives prefix "x", while ":item" keeps an empty
    /// prefix. RegisterNamespace adds each distinct prefix and URI pair once.
    /// </summary>
    public void LoadFromFile( XmlDoc document,  string path) {MessageStream stream = null; try {stream = (MessageStream) FileHandle.OpenStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);} catch (Exception e) {throw new EngineException(e);}ReadDocument(document, stream, true);}public void ReadDocument( XmlDoc document,  MessageStream stream, bool closeStream) {try {CheckSignature(stream);document.Reset();document.SetBuildDom(true);document.RootElement = ReadElement(stream, document, null);} catch (Exception e) {throw new EngineException(e);} finally {if (!(!closeStream || (stream == null))) {try {stream.Close();} catch (IOException) {}}}}private void CheckSignature(MessageStream stream) {byte[] signature = new byte[2];int count = stream.Read(signature, 0, signature.Length);bool valid = count == signature.Length;if (!valid) throw new EngineException(204, "Invalid signature found in file");valid = (signature[0] == 7) && (signature[1] == 2);if (!valid) throw new EngineException(204, "Invalid signature found in file");}private XmlElement ReadElement(MessageStream stream,  XmlDoc document, XmlElement parent) {string qualifiedName = this.ReadString(stream);string namespaceUri = this.ReadString(stream);QualifiedName2 name = ResolveName(document, qualifiedName, namespaceUri);string text = this.ReadString(stream);ObjectList attributes = ReadAttributes(stream, document);XmlElement element = new XmlElement(parent, name, attributes, this.namespaces, 0, 0);element.content.Append(text);int childCount = ReadInt(stream);int index = 0;while (index < childCount ) {XmlElement child = ReadElement(stream, document, element);element.AppendChild(child);index++;}return element;}private ObjectList ReadAttributes(MessageStream stream,  XmlDoc document) {int count = ReadInt(stream);ObjectList attributes = new ObjectList(count);int index = 0;while (index < count ) {attributes.Add(ReadAttribute(stream, document));index++;}return attributes;}private NamedXmlAttribute ReadAttribute(MessageStream stream,  XmlDoc document) {string qualifiedName = this.ReadString(stream);string namespaceUri = this.ReadString(stream);QualifiedName2 name = ResolveName(document, qualifiedName, namespaceUri);string value = this.ReadString(stream);return new NamedXmlAttribute(name.LocalName, name.Namespace, name.Prefix, value);}private string ReadString(MessageStream stream) {int length = ReadInt(stream);if (length == 0) return "";byte[] bytes = new byte[length];length = stream.Read(bytes, 0, length);return BufferUtil.ToText(bytes, 0, length);}private QualifiedName2 ResolveName(XmlDoc document,  string qualifiedName,  string namespaceUri) {string localName = qualifiedName;int colon = qualifiedName.IndexOf(':');string prefix = "";if (colon > 0) {prefix = BufferUtil.Substring(qualifiedName, 0, colon);localName = BufferUtil.Substring(qualifiedName, colon + 1);}RegisterNamespace(prefix, namespaceUri);return document.d(qualifiedName, prefix, localName, namespaceUri);}private void RegisterNamespace(string prefix,  string namespaceUri) {int index = 0;while (index < this.namespaces.Size() ) {NamespaceBinding binding = (NamespaceBinding) this.namespaces.ItemAt(index);bool different = !prefix.Equals(binding.GetPrefix()) || !namespaceUri.Equals(binding.GetUri());if (!different) return;index++;}this.namespaces.Add(new NamespaceBinding(namespaceUri, prefix));}private int ReadInt(MessageStream stream) {stream.Read(this.intBuffer, 0, 4);return BufferUtil.ReadInt(this.intBuffer, 0, 4);}private byte[] intBuffer = new byte[4];private ObjectList namespaces = new ObjectList();}internal sealed class XmlElement : SettingsBase
  {
    /// <summary>
    /// Tree links: each node points to its parent, its neighbours, and the ends of its own child
    /// list, so appends and removals take constant time.
    /// </summary>
    private XmlElement parent;
    private XmlElement previousSibling;
    private XmlElement nextSibling;
    private XmlElement firstChild;
    private XmlElement lastChild;
    
    /// <summary>
    /// NamespaceBinding entries searched by LookupNamespace before it moves on to the parent.
    /// </summary>
    internal ObjectList namespaces;
    internal ObjectList attributes;
    internal int startPosition;
    internal int endPosition;
    internal int lineNumber;
    internal int columnNumber;
    
    /// <summary>
    /// Kept in step with the links by InsertAfter and RemoveChild. ResolvePath checks a numeric
    /// index against it.
    /// </summary>
    private int childCount;
    /// <summary>
    /// False when the name object came from the caller and may be held elsewhere. Setters go
    /// through GetOwnedName, which copies it first so a rename does not reach the other holders.
    /// </summary>
    private bool ownsName;
    private QualifiedName2 name;
    /// <summary>
    /// Text content, which the binary writer stores and the reader restores as one string.
    /// </summary>
    internal StringBuilder content = new StringBuilder(16);
    
    //constructors
    public XmlElement () {namespaces = new ObjectList();attributes = new ObjectList();name = new QualifiedName2();ownsName = true;}public XmlElement ( XmlElement parent,  string namespaceUri,  string qualifiedName,  string prefix,  string localName,  ObjectList attributes,  ObjectList namespaces,int startPosition,  int lineNumber)
    {this.parent=parent;
      this.name=new QualifiedName2(prefix, localName, namespaceUri, qualifiedName);
      this.ownsName = true;
      this.attributes=attributes;
      this.namespaces=namespaces;
      this.startPosition=startPosition;
      this.lineNumber=lineNumber;}	internal XmlElement ( XmlElement parent,  QualifiedName2 name,  ObjectList attributes,  ObjectList namespaces,  int startPosition,  int lineNumber)
    {this.parent=parent;
      this.name=name;
      this.ownsName=false;
      this.attributes=attributes;
      this.namespaces=namespaces;
      this.startPosition=startPosition;
      this.lineNumber=lineNumber;}
    //properties
    public string GetQualifiedName() {
	  return name.FullName; 
	}
    public string GetNamespace() {
      return name.Namespace; 
	}
    /// <summary>
    /// Copies a shared name first, so other elements that use the same QualifiedName2 keep their
    /// namespace.
    /// </summary>
    public void SetNamespace( string namespaceUri) {
      GetOwnedName().Namespace = namespaceUri;
    }
    public string GetPrefix() {
      return name.Prefix;
    }
    public string GetLocalName() {
      return name.LocalName; 
	}
    public void SetLocalName( string localName) {
      GetOwnedName().SetLocalName(localName);
    }
    /// <summary>
    /// Built recursively from the root, for example root "a" with child "b:c" gives "/a/b:c".
    /// </summary>
    public string GetPath() {
      string path = "";
      if (parent != null) {
        path = parent.GetPath();
      }
      return path + "/" + this.GetQualifiedName();
    }
    
    //methods
    public int GetChildCount() {
	  return this.childCount;
	}
    
    public XmlElement FirstChild() {
	  return this.firstChild;
	}
    
    public XmlElement NextSibling() {
	  return this.nextSibling;
	}
    
    public XmlElement Parent() {
	  return this.parent;
	}
    
    /// <summary>
    /// Copy-on-write: it makes a private copy the first time a shared name is about to change, and
    /// after that returns the same object.
    /// </summary>
    internal QualifiedName2 GetOwnedName() {if (name == null || !ownsName) {name = new QualifiedName2(name);ownsName = true;}return name;}
    
    /// <summary>
    /// Replaces the name with a new owned object whose FullName comes from the prefix and local
    /// name.
    /// </summary>
    public void SetName( string prefix,  string localName,  string namespaceUri) {name = new QualifiedName2(prefix, localName, namespaceUri);ownsName = true;}
    
    public int CountChildren() {
	  return this.childCount;
	}
    /// <summary>
    /// Returns a new list, so adding or removing children later does not change a list that was
    /// already returned.
    /// </summary>
    public ObjectList GetChildren() {
      ObjectList list = new ObjectList(this.childCount);
      for (XmlElement child=this.firstChild;child != null;child=child.nextSibling)
	    list.Add(child);
	  return list;
    }
    
    /// <summary>
    /// Matches a binding by either its prefix or its URI and always returns the URI. If this node
    /// has no match, the search goes up to the parent, and an empty string means nothing matched up
    /// to the root. For example, a prefix "x" bound on the grandparent resolves here too.
    /// </summary>
    public string LookupNamespace(string prefixOrUri) {
      int index = 0;
      while (index < this.namespaces.Size() ) {
        NamespaceBinding binding = (NamespaceBinding) this.namespaces.ItemAt(index);
        if ((binding.GetPrefix().Equals(prefixOrUri)) || (binding.GetUri().Equals(prefixOrUri)))return binding.GetUri();
        index++;
      }
      if (parent != null)return parent.LookupNamespace(prefixOrUri);
      return "";
    }
    
    /// <summary>
    /// Each step is resolved against the children of the current node, so "a/b[2]" finds child a
    /// and then its second b child.
    /// </summary>
    public XmlElement SelectNode( string path) {
      return SelectPath(new StringTokenizer(path, "/"));
    }
    
    public XmlElement SelectPath( StringTokenizer path) {
      return ResolvePath(path, false);
    }
    
    /// <summary>
    /// Consumes one path step and then recurses into the chosen node for the rest. When matchSelf
    /// is true, the step and its predicate are tested against this node itself and not its
    /// children, and this node is returned if they pass. A null result means no match, an unbound
    /// prefix or an unsupported predicate.
    /// </summary>
    public XmlElement ResolvePath( StringTokenizer path, bool matchSelf) {
      XmlElement node = null;
      string step = path.NextToken();
      int pos = 0, end = 0;
      string predicate = "", uri, attrName, attrValue;
      char openQuote, closeQuote;
      string offsetText;

      //locate child with explicit node number or matching prefix:name in step
      if (step.Equals(".")) {
        node = this;
      } else if (step.Equals("..")) {
        node = parent;
      }else {
        
        //node number, if specified
        if ((pos = step.IndexOf("[")) > -1) {
          end = step.IndexOf("]", pos);
          predicate = BufferUtil.Substring(step, pos + 1, end).Trim();
          step = BufferUtil.Substring(step, 0, pos).Trim();
        }

        //namespace prefix, if specified
        if ((pos = step.IndexOf(":")) != -1) {
          uri = this.LookupNamespace(BufferUtil.Substring(step, 0, pos).Trim());
          if (uri.Length == 0) {
            return null;
          }
          if (!uri.EndsWith("/")) {
            uri += "/";
          }
          step = uri + BufferUtil.Substring(step, pos + 1).Trim();
        }

        //if name given, check this node's name
        if ((step.Length > 0) && (matchSelf) && !(MatchesName(step))) {
          return null;
        }

        //node number, if specified
        if ((predicate.Length > 0) && (firstChild != null)) {
          //by index
          if (IsNumeric(predicate)) {
            // The index is 1-based and is first checked against the total child count, then
            // counted only over children whose names match. With children a,b,a,b, "b[2]" reaches
            // the fourth child. If there are too few matching children the loop ends with node
            // null.
            pos = ParseNumber(predicate);
            if ((pos < 1) || (pos > childCount ))
			  return null;

            if (matchSelf) {
			  if (pos != 1)
			    return null;
			}
            else {
              node=firstChild;
              while (node != null ) {
                if ((node.MatchesName(step)) && ((--pos == 0)) ) break;
                node = node.nextSibling;
              }
            }
          }

          //by attribute
          else if (predicate.StartsWith("@")) {
            attrName = "";
            attrValue = "";
            if ((pos = predicate.IndexOf("=", 1)) > 1) {
              attrName = BufferUtil.Substring(predicate, 1, pos).Trim();
              pos++;
              end = predicate.Length - 1;
              if (((openQuote = predicate[end]) == '"') || (openQuote == '\'')) while (predicate[pos] == openQuote) pos++;
              if (((closeQuote = predicate[end]) == '"') || (closeQuote == '\'')) while (predicate[end] == closeQuote) end--;
              attrValue = BufferUtil.Substring(predicate, pos, end + 1).Trim();
            } else attrName = BufferUtil.Substring(predicate, 1).Trim();

            if (matchSelf) {
              node=this;
              if ((!node.HasAttributeWithValue(attrName, attrValue)) ) return null;
            }else {
              node=firstChild;
              while (node != null ) {
                if ((node.MatchesName(step)) && (node.HasAttributeWithValue(attrName, attrValue)) ) break;
                node = node.nextSibling;
              }
            }
          }

          //by index from end
          else if (predicate.StartsWith("last()")) {
            end = 0;
            if ((pos = predicate.IndexOf("-")) > -1) {
              offsetText = BufferUtil.Substring(predicate, pos + 1).Trim();
              if (IsNumeric(offsetText))
			    end = ParseNumber(offsetText);
              else return null;
            }

            node = this.lastChild;
            while (node != null ) {
              if ((node.MatchesName(step))) {
                 if ((end == 0))
				 break;
				 end--;
              }
              node = node.previousSibling;
            }
          }

          //bad syntax
          else return null;
        }else {
          // Without a predicate the first child with a matching name wins. An empty step or "*"
          // selects the first child.
          if (matchSelf == false) {
            node=firstChild;
            while (node != null ) {
              if ((node.MatchesName(step))) break;
              node=node.nextSibling;
            }
          }
        }
      }
      // In self mode the node found is always this one, because every failed test has already
      // returned null above.
      if (matchSelf)node = this;
      // The remaining steps are always resolved against children, so only the first step can test
      // the starting node.
      if (path.HasMoreTokens() && (node != null))return node.ResolvePath(path, false);
      return node;
    }
    
    /// <summary>
    /// An empty string and "*" match any name, and other values use the case-insensitive comparison
    /// in QualifiedName2.
    /// </summary>
    public bool MatchesName( string value) {
      if ((value.Length == 0) || (value.Equals("*")))
		return true;
      return this.name.MatchesName(value);
    }
    
    /// <summary>
    /// An empty string counts as numeric. ParseNumber then gives 0, which the 1-based index check
    /// rejects.
    /// </summary>
    private static bool IsNumeric( string value) {
      int index = 0;
      while (index < value.Length ) {
        bool isDigit = Char.IsDigit(value[index]);
        if (!isDigit) {
		  return false;
		}
        index++;
      }
      return true;
    }
    
    /// <summary>
    /// Accumulates decimal digits, for example "12" gives 1*10+2 = 12.
    /// </summary>
    private static int ParseNumber( string value) {
      int result = 0;
      for (int index=0 ; index < value.Length ; index++)
        result = (result * 10) + (value[index] - 48);
      return result;
    }
    
    /// <summary>
    /// "x:id" requires the attribute prefix to be "x", and a bare "id" accepts any prefix. The name
    /// and value must match exactly, with case counted, and the first match returns true.
    /// </summary>
    public bool HasAttributeWithValue( string attrName,  string attrValue) {
      string prefix = "";
      int colon = attrName.IndexOf(":");
      if (colon >= 0) {
        prefix = BufferUtil.Substring(attrName, 0, colon);
        attrName = BufferUtil.Substring(attrName, colon + 1);
      }

      int index = 0;
      while (index < this.attributes.Size() ) {
        NamedXmlAttribute attribute = (NamedXmlAttribute) this.attributes.GetItem(index);
        if ((prefix.Length <= 0) || ((attribute.GetPrefix().Equals(prefix)))) {
          if ( attribute.GetName().Equals(attrName) && attribute.GetValue().Equals(attrValue))
				return true;
        }
        index++;
      }
      
      return false;
    }
    
    /// <summary>
    /// Setting the parent here is what later allows RemoveChild to accept this element.
    /// </summary>
    public void AppendChild( XmlElement element) {
      element.parent = this;
      this.InsertAfter(this.lastChild, element);
    }
    
    /// <summary>
    /// The count goes up before the element is linked in. An empty list or a null anchor puts the
    /// element at the front.
    /// </summary>
    private void InsertAfter( XmlElement anchor,  XmlElement element) {
      this.childCount++;

      //no siblings
      if ((this.firstChild == null) || (this.lastChild == null) || (anchor == null)) {
        this.InsertFirst(element);
      }else {
        XmlElement next = anchor.nextSibling;
        anchor.nextSibling = element;
        element.previousSibling = anchor;
        element.nextSibling = next;
        if (next == null) {
		  this.lastChild = element;
		}
      }
    }
    
    /// <summary>
    /// With no children the element becomes both the first and last child. Otherwise it is placed
    /// in front of the current first child.
    /// </summary>
    private void InsertFirst( XmlElement element) {
      //element is first child
      XmlElement first = this.firstChild;
      if (first == null) {
        this.lastChild = this.firstChild = element;
        element.nextSibling = element.previousSibling = null;
      }else {
        element.nextSibling = this.firstChild;
        this.firstChild.previousSibling = element;
        this.firstChild = element;
      }
    }
    
    /// <summary>
    /// The path is resolved from this node, but RemoveChild unlinks only direct children, so a
    /// match deeper in the tree is left in place.
    /// </summary>
    public void RemoveChildNamed( string path) {
      XmlElement child = this.SelectNode(path);
      if (child != null) this.RemoveChild(child);
    }
    
    /// <summary>
    /// Unlinks the element from its siblings and fixes firstChild or lastChild when the element was
    /// at an end of the list.
    /// </summary>
    public void RemoveChild( XmlElement element) {
      if (element.parent != this)return;//not this parent's child
      this.childCount--;
      XmlElement previous = element.previousSibling;
      XmlElement next = element.nextSibling;
      if (previous == null) {
        this.firstChild = next;
      }else {
        previous.nextSibling = next;
      }
      if (next == null) {
        this.lastChild = previous;
      }else {
        next.previousSibling = previous;
      }
    }
    
    /// <summary>
    /// Uses a 0-based index, and an index past the end does nothing.
    /// </summary>
    public void RemoveAt(int index) {
      XmlElement child = this.GetChildAt(index);
      if (child != null) this.RemoveChild(child);
    }
    
    /// <summary>
    /// Only direct children are searched, using the same name rules as MatchesName, and the first
    /// match is returned.
    /// </summary>
    public XmlElement FindChild( string value) {
      XmlElement child = this.firstChild;
      while (child != null ) {
        if (child.MatchesName(value)) return child;
        child = child.nextSibling;
      }
      return null;
    }
    
    /// <summary>
    /// 0-based, so index 2 gives the third child. Past the end gives null, and zero or a negative
    /// index gives the first child.
    /// </summary>
    public XmlElement GetChildAt(int index) {
      XmlElement child = this.firstChild;
      for (; index-->0 && child != null ;child=child.nextSibling);
      return child;
    }
    
    /// <summary>
    /// Places the element after the child at the given index. An index past the end gives a null
    /// anchor, so the element goes to the front.
    /// </summary>
    public void InsertAfterIndex( XmlElement element,  int index) {
      XmlElement anchor = this.GetChildAt(index);
      element.parent = this;
      this.InsertAfter(anchor, element);
    }
    
    /// <summary>
    /// Index 0 puts the element at the front, and index k puts it after child k-1, so it becomes
    /// child k when k is within range.
    /// </summary>
    public void InsertAt( XmlElement element,  int index) {
      element.parent = this;
      this.InsertAfter(index > 0 ? this.GetChildAt(index - 1) : null, element);
    }
    
    public string GetContent() {
      return content.ToString();
    }
    
    /// <summary>
    /// Replaces the text by emptying the same builder and appending, so the StringBuilder object
    /// stays the same.
    /// </summary>
    public void SetContent( string value) {
      this.content.Length = 0;
      this.content.Append(value);
    }
    /// <summary>
    /// MemberwiseClone copies field references, so the clone shares its parent, siblings, children,
    /// lists, name object and content builder with the original.
    /// </summary>
    public override Object Clone()
        {
          return MemberwiseClone();
        }
  }
  /// <summary>
  /// A prefix-to-URI pair. XmlTextWriter uses the written flag so each declaration is emitted only
  /// once per element.
  /// </summary>
  internal sealed class NamespaceBinding : SettingsBase
  {
    private string uri;//nsURI
    private string prefix;//nsPrefix
    private bool written;
    //constructors
    public NamespaceBinding () : this("", ""){}
    public NamespaceBinding ( string uri,  string prefix) {
      this.uri = uri;
      this.prefix = prefix;
    }
    //properties
    public string GetUri() {
      return this.uri;
    }
    public string GetPrefix() {
      return this.prefix;
    }
    public bool IsWritten() {
      return this.written;
    }
    public void SetUri( string value) {
      this.uri = value;
    }
    public void SetPrefix( string value) {
      this.prefix = value;
    }
    public void SetWritten( bool value) {
      this.written = value;
    }
    
    //methods
    public override bool Equals(Object obj) {
      if (obj is string) {
        string text = (string) obj;
        if (text.IndexOf(":") > 0) 
		  return (prefix + ":" + text).Equals(prefix + ":" + uri);
		return text.Equals(uri);
      }
      else
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode ();
    }

    /// <summary>
    /// Formats a declaration, for example prefix "x" and URI "urn:a" give xmlns:x="urn:a". A prefix
    /// of "xmlns" gives just xmlns="...".
    /// </summary>
    public override String ToString()
    {
      StringBuilder builder = new StringBuilder();
      builder.Append("xmlns");
      if (!prefix.Equals("xmlns")) builder.Append(":" + prefix);
      builder.Append("=\"" + uri + "\"");
      return builder.ToString();
    }
    public override Object Clone()
    {
      return MemberwiseClone();
    }
    /// <summary>
    /// Case-insensitive, so URIs that differ only in letter case count as the same namespace here.
    /// </summary>
    public bool MatchesUri( string value) {
      return BufferUtil.EqualsIgnoreCase(this.uri, value);
    }
  }
  /// <summary>
  /// A mutable name whose public fields can be set directly. SetPrefix and SetLocalName rebuild
  /// FullName, but direct field writes and the four-argument constructor do not.
  /// </summary>
  internal sealed class QualifiedName2
  {
    public string LocalName;
    public string Prefix;//nsPrefix
    public string Namespace;//nsURI
    public string FullName;//prefix:localName
    //constructors
    public QualifiedName2 () {
      this.LocalName = "";
      Prefix = "";
      Namespace = "";
      FullName = "";
    }
    public QualifiedName2( string localName) {
      this.LocalName = localName;
      this.Prefix = "";
      this.Namespace = "";
      this.FullName = localName;
    }
    /// <summary>
    /// FullName is derived here through SetPrefix, for example "x" and "item" give "x:item".
    /// </summary>
    public QualifiedName2( string prefix,  string localName,  string namespaceUri) {
      this.LocalName = localName;
      this.Namespace = namespaceUri;
      this.SetPrefix(prefix);
    }
    public QualifiedName2( string prefix,  string localName,  string namespaceUri,  string fullName) {
      this.LocalName = localName;
      this.Prefix = prefix;
      this.Namespace = namespaceUri;
      this.FullName = fullName;
    }
    public QualifiedName2( QualifiedName2 other) {
      this.LocalName = other.LocalName;
      this.Prefix = other.Prefix;
      this.Namespace = other.Namespace;
      this.FullName = other.FullName;
    }
    //methods
    public string BuildPath() {
      string path = this.LocalName;
      if (!((this.Namespace.Length <= 0) || (this.Namespace.EndsWith("/")))) {
        path = "/" + path;
      }
      path = this.Namespace + path;
      return path;
    }
    public void SetPrefix( string prefix) {
      this.Prefix = prefix;
      if (this.Prefix.Length > 0) {
        this.FullName = this.Prefix + ":" + this.LocalName;
      }else {
        this.FullName = this.LocalName;
      }
    }
    /// <summary>
    /// Re-applies the current prefix so that FullName follows the new local name.
    /// </summary>
    public void SetLocalName( string localName) {
      this.LocalName = localName;
      this.SetPrefix(this.Prefix);
    }
    /// <summary>
    /// True if the value matches, with case ignored, the full name, the local name or the namespace
    /// path. So "item", "x:item" and "urn:a/item" all match the same element.
    /// </summary>
    public bool MatchesName( string value) {
      return (BufferUtil.EqualsIgnoreCase(this.FullName, value) || BufferUtil.EqualsIgnoreCase(this.LocalName, value) || BufferUtil.EqualsIgnoreCase(value, this.BuildPath()));
    }
  }
  /// <summary>
  /// Writes XML text one call at a time to a file, to a caller's stream, or to an in-memory buffer
  /// when neither is set. Start tags stay open until the next call shows whether attributes,
  /// content or an empty-element close follows. Namespace declarations are collected on the open
  /// element's stack entry and emitted when the tag closes.
  /// </summary>
  internal sealed class XmlTextWriter : ITimeoutProvider
  {
    /// <summary>
    /// Set only when the owner implements IFailureEvents. FireError forwards to it and otherwise
    /// does nothing.
    /// </summary>
    private IFailureEvents failureEvents;
    
    private string filePath = "";
    private string indentString = "\t";
    private string newLineString = "\r\n";

    /// <summary>
    /// outputStream is the stream the caller supplied. activeStream is the one actually being
    /// written, and PrepareWrite fills it in on the first write.
    /// </summary>
    private MessageStream outputStream = null;
    private MessageStream activeStream = null;
    /// <summary>
    /// Applies only to a caller's stream, because a stream opened from filePath is always closed.
    /// </summary>
    private bool closeStream = true;
    private bool closeActiveStream = true;
    /// <summary>
    /// Receives all bytes when no file or stream is active. GetBufferedBytes returns it, and
    /// CloseAll keeps it.
    /// </summary>
    private ByteBuffer buffer = new ByteBuffer();
    private ObjectStack elementStack = new ObjectStack();
    /// <summary>
    /// Codes for the last write: 0 nothing yet, 1 start element, 2 end element, 3 attribute, 4
    /// text, 5 comment, 6 CDATA, 7 declaration, 8 raw text.
    /// </summary>
    private int lastState = 0;
    private int depth = 0;
    private char quoteChar = '\"';
    /// <summary>
    /// Stays false until the first bytes go to the current target, which keeps a newline and indent
    /// out of the very start of the output.
    /// </summary>
    private bool hasOutput = false;
    
    public XmlTextWriter (object owner, object container) : base(container) {
      if (owner is IFailureEvents)this.failureEvents = (IFailureEvents) owner;
      this.Q("utf-8");
    }
    public string GetFilePath() {
	  return this.filePath;
	}
    /// <summary>
    /// A file path and a caller's stream rule each other out. Setting one clears the other, and the
    /// change takes effect only once no stream is active, for example after Reset or CloseAll.
    /// </summary>
    public void SetFilePath( string value) {
      this.filePath = (value != null)?value:"";
	  if (this.filePath.Length > 0) this.outputStream = null;
	}
    public string GetIndentString() {
	  return this.indentString;
	}
    public void SetIndentString( string value) {
      this.indentString = (value != null)?value:"";
	}
    public string GetNewLineString() {
	  return this.newLineString;
	}
    public void SetNewLineString( string value) {
      this.newLineString = (value != null)?value:"";
	}
    public bool GetCloseStream() {
	  return this.closeStream;
	}
    public void SetCloseStream( bool value) {
      this.closeStream = value;
	}
    public char GetQuoteChar() {
	  return this.quoteChar;
	}
    public void SetQuoteChar( char value) {
      this.quoteChar = value;
	}
    public byte[] GetBufferedBytes() {
      return this.buffer.ToArray();
	}
    
    /// <summary>
    /// Handles two options and passes others to the base class. When IsQuery is false, the current
    /// value is returned as text. Otherwise the option's value is stored and an empty string
    /// returned, with QuoteChar taking the first character.
    /// </summary>
    protected internal override string GetConfigValue( ClientOptions option) {
      if (option.Is("CloseStream")) {
	    if (!option.IsQuery())
	      return "" + this.GetCloseStream();
        this.SetCloseStream(option.GetBoolValue());
      }else if (option.Is("QuoteChar")) {
        if (!option.IsQuery())
		  return "" + this.GetQuoteChar();
        this.SetQuoteChar(option.GetValue()[0]);
      }else {
		return base.GetConfigValue(option);
	  }
      return "";
	}

    /// <summary>
    /// Close errors are ignored here. Because CloseOutput drops the caller's stream,
    /// SetOutputStream must be called again before more output goes anywhere but the file or the
    /// buffer.
    /// </summary>
    public void Reset() {
      try {
        this.CloseOutput();
      }catch (EngineException) {}
      this.buffer.Clear();
      this.elementStack.Clear();
      this.lastState = 0;
      this.depth = 0;
      this.hasOutput = false;
    }
    /// <summary>
    /// Ends every open element first, then closes the output even if an end failed, and rethrows
    /// the first error afterwards.
    /// </summary>
    public void CloseAll() {
      EngineException error = null;
      try {
        while (this.elementStack.GetCount() > 0) {
          this.WriteEndElement();
        }
      }catch (EngineException e) {
        error = e;
      }
      this.CloseOutput();
      this.elementStack.Clear();
      this.lastState = 0;
      this.depth = 0;
      if (error != null) throw error;
    }
    public void SetOutputStream( MessageStream stream) {
      this.outputStream = stream;
      if (this.outputStream != null) this.filePath = "";
    }
    /// <summary>
    /// The name is checked before any state changes. The outermost element gets an empty-prefix,
    /// empty-URI binding already marked written, so a later lookup of that pair finds it and no
    /// xmlns="" is emitted. The entry is pushed before the lookup, and a missing binding is added
    /// for output when the tag closes. For example, "x:a" with "urn:a" at the root writes "&lt;x:a"
    /// and later xmlns:x="urn:a".
    /// </summary>
    public void WriteStartElement( string name, string namespaceUri) {
      string[] localName = new string[1];
      string[] prefix = new string[1];
      this.SplitName(name, prefix, localName);
      this.PrepareWrite(1);
      QualifiedName entry = new QualifiedName(prefix[0], localName[0], namespaceUri);
      if (this.elementStack.IsEmpty()) entry.AddAttribute("", "").SetWritten(true);
      this.elementStack.Push(entry);
      if (this.FindBinding(prefix[0], namespaceUri, true) == null)entry.AddAttribute(prefix[0], namespaceUri);
      this.WriteRaw("<" + name);
    }
    /// <summary>
    /// The entry is popped only after PrepareWrite, because PrepareWrite reads the top entry to
    /// write the end tag.
    /// </summary>
    public void WriteEndElement() {
      this.PrepareWrite(2);
      this.elementStack.Pop();
    }
    public void WriteElementString( string name,  string namespaceUri,  string value) {
      this.WriteStartElement(name, namespaceUri);
      this.WriteString(value);
      this.WriteEndElement();
    }
    /// <summary>
    /// Allowed only directly after a start tag or another attribute. Names with the "xml" prefix
    /// are written as they are. xmlns and xmlns:p are only recorded on the element, unless already
    /// bound, and are emitted when the tag closes. Other attributes are written now, and a prefix
    /// or namespace given with them is recorded as a binding.
    /// </summary>
    public void WriteAttributeString( string name,  string namespaceUri,  string value) {
      string[] prefix = new string[1];
      string[] localName = new string[1];
      this.SplitName(name, prefix, localName);
      this.PrepareWrite(3);

      if (this.IsXmlPrefix(prefix[0], localName[0])) {
        this.WriteRaw(" " + name + "=");
        this.WriteQuoted(value);
      }else if (this.IsNamespaceDeclaration(prefix, localName)) {
        if (this.FindBinding(localName[0], value, true) == null) 
		  ((QualifiedName) this.elementStack.Peek()).AddAttribute(localName[0], value);
      }else {
        this.WriteRaw(" " + name + "=");
        this.WriteQuoted(value);
        if(!(this.IsNullOrEmpty(prefix[0]) && this.IsNullOrEmpty(namespaceUri))) {
          if (this.IsNullOrEmpty(prefix[0]))
		    prefix[0] = ((QualifiedName) this.elementStack.Peek()).Namespace;
          if (this.FindBinding(prefix[0], namespaceUri, false) == null) 
		    ((QualifiedName) this.elementStack.Peek()).AddAttribute(prefix[0], namespaceUri);
        }
      }
    }
    /// <summary>
    /// Null or empty text writes nothing and leaves the state unchanged, so an open start tag stays
    /// open.
    /// </summary>
    public void WriteString( string text) {
      if (!(text == (object) null || text.Length <= 0)) {
        this.PrepareWrite(4);
        this.WriteText(text, true);
      }
    }
    /// <summary>
    /// Not escaped, and unlike WriteString it is accepted before any element is open.
    /// </summary>
    public void WriteRawText( string text) {
      if (!(text == (object) null || text.Length <= 0)) {
        this.PrepareWrite(8);
        this.WriteText(text, false);
      }
    }
    /// <summary>
    /// The comment body is escaped, so markup characters in it show up as entities.
    /// </summary>
    public void WriteComment( string text) {
      if (!(text == (object) null || text.Length <= 0)) {
        this.PrepareWrite(5);
        this.WriteRaw("<!-- ");
        this.WriteText(text, true);
        this.WriteRaw(" -->");
      }
    }
    /// <summary>
    /// The text goes in unescaped between the CDATA markers.
    /// </summary>
    public void WriteCData( string text) {
      if (!(text == (object) null || text.Length <= 0)) {
        this.PrepareWrite(6);
        this.WriteText("<![CDATA[" + text + "]]>", false);
      }
    }
    /// <summary>
    /// Allowed only before any output or right after an end element. The encoding name is the
    /// WebName of the encoding that TextDecoder.Get returns.
    /// </summary>
    public void WriteStartDocument( string version,  bool includeEncoding,  bool standalone) {
      this.PrepareWrite(7);
      this.WriteRaw("<?xml version=");
      this.WriteQuoted(version);
      if (includeEncoding) {
        this.WriteRaw(" encoding=");
        this.WriteQuoted(TextDecoder.Get(CharsetInfo.N()).WebName);
      }
      if (standalone) {
        this.WriteRaw(" standalone=");
        this.WriteQuoted("yes");
      }
      this.WriteRaw("?>");
    }
    
    //other methods
    private bool IsNullOrEmpty( string value) {
      return (value == (object) null) || value.Length == 0;
    }
    /// <summary>
    /// Results come back through one-element arrays. "a:b" gives prefix "a" and local name "b". A
    /// leading colon, as in ":a", fails because valid stays false, and "a:b:c" fails because the
    /// local name still contains a colon.
    /// </summary>
    private void SplitName( string name,  string[] prefix,  string[] localName) {
      prefix[0] = "";
      localName[0] = name;
      bool valid = false;
      int colon = name.IndexOf(':');
      if (colon > 0) {
        prefix[0] = BufferUtil.Substring(name, 0, colon);
        localName[0] = BufferUtil.Substring(name, colon + 1);
        valid = this.IsValidName(prefix[0]);
        valid = valid && this.IsValidName(localName[0]);
      }else if (colon < 0) {
        valid = this.IsValidName(localName[0]);
      }
      if (!valid) throw new EngineException(402, "Invalid XML name: \"" + name + "\".");
    }
    /// <summary>
    /// The first character must be an ASCII letter or an underscore. After it, letters, digits,
    /// '-', '.' and one further listed character are accepted.
    /// </summary>
    private bool IsValidName( string name) {
      if (name.Length == 0)
		return false;
      if (!this.IsNameStartChar(name[0]))
		return false;
      int index = 1;
      while (index < name.Length ) {
        char ch = name[index];
        if (this.IsNameStartChar(ch)) {
        }else if (((ch == '-') || (ch == '.')))
		  ;
		else if (((ch >= '0') && (ch <= '9')))
		  ;
		else if ((ch == 183))
		  ;
		else if (Char.IsLetter(ch))
		  ;
		else {
		  return false;
		}
        index++;
      }
      return true;
    }
    private bool IsNameStartChar( char ch) {
      if (((ch >= 'A') && (ch <= 'Z'))) return true;
      if (((ch >= 'a') && (ch <= 'z'))) return true;
      if ((ch == '_')) return true;
      return false;
    }
    /// <summary>
    /// Clears the local name for a bare xmlns, so the caller records it as the default namespace
    /// with an empty prefix.
    /// </summary>
    private bool IsNamespaceDeclaration( string[] prefix,  string[] localName) {
      if (prefix[0].Equals("xmlns"))
		return true;
      if ((prefix[0].Length == 0) && localName[0].Equals("xmlns")) {
        localName[0] = "";
        return true;
      }
      return false;
    }
    private bool IsXmlPrefix( string prefix,  string localName) {
      if (prefix.Equals("xml")) return true;
      return false;
    }
    /// <summary>
    /// Opens the target lazily, a file path before a caller's stream, and then applies the rules
    /// for the state being entered. A pending start tag, with last state 1 or 3, is closed before
    /// new content. An end right after a start gives " /&gt;" and not a separate end tag. Text,
    /// CDATA and raw text set IsRequired on the element, which turns off indentation inside it so
    /// mixed content is not changed.
    /// </summary>
    private void PrepareWrite( int state) {
      if (this.activeStream == null) {
        if (filePath.Length > 0) {
          try {
            this.activeStream = (MessageStream)new DelegatingStream(new FileWriteStream(filePath));
            this.closeActiveStream = true;
            this.hasOutput = false;
          }catch (IOException) {
            string message = "Cannot open file \"" + filePath + "\".";
            throw new EngineException(306, message);
          }
        }else if (outputStream != null) {
          this.activeStream = outputStream;
          this.closeActiveStream = closeStream;
          this.hasOutput = false;
        }
      }
      QualifiedName current = this.elementStack.IsEmpty() ? null : (QualifiedName) this.elementStack.Peek();
      switch (state) {
      case 1 :
        if (this.lastState == 1 || this.lastState == 3) {
          this.CloseStartTag(false);
        }
        this.WriteIndent();
        this.depth++;
        break;
      // The depth goes down before the indent, so the end tag lines up with its start tag.
      case 2 :
        if (this.elementStack.IsEmpty()) throw new EngineException(401, "No elements are currently open.");
        if (this.lastState == 1 || (this.lastState == 3)) {
          this.CloseStartTag(true);
          this.depth--;
        }else {
          this.depth--;
          this.WriteIndent();
          this.WriteRaw("</" + current.GetQualifiedName() + ">");
        }
        break;
      case 4 :
        if (this.elementStack.IsEmpty()) throw new EngineException(401, "Can\'t write content text here.");
        if (this.lastState == 1 || (this.lastState == 3)) {
          this.CloseStartTag(false);
        }
        current.IsRequired = true;
        break;
      case 3 :
        if (!((this.lastState == 1) || (this.lastState == 3))) 
		  throw new EngineException(401, "Attributes cannot be written at this time.");
        break;
      case 5 :
        if (this.lastState == 1 || (this.lastState == 3)) {
          this.CloseStartTag(false);
        }
        this.WriteIndent();
        break;
      case 6 :
        if (this.lastState == 1 || (this.lastState == 3)) {
          this.CloseStartTag(false);
        }
        current.IsRequired = true;
        break;
      // The declaration cannot come inside an open start tag or after content, only at the start
      // or after an end element.
      case 7 :
        if (!((this.lastState == 0) || (this.lastState == 2))) 
		  throw new EngineException(401, "Cannot write an XML declaration at this time.");
        break;
      case 8 :
        if (this.lastState == 1 || (this.lastState == 3)) {
          this.CloseStartTag(false);
        }
        if (current != null)
          current.IsRequired = true;
        break;
      default :
		break;
      }
      this.lastState = state;
    }
    /// <summary>
    /// Writes each declaration that is not yet written for the innermost element and marks it
    /// written, so a second call does not repeat it.
    /// </summary>
    private void CloseStartTag( bool empty) {
      QualifiedName entry = (QualifiedName) this.elementStack.Peek();
      int index = 0;
      while (index < entry.Attributes.Size() ) {
        NamespaceBinding binding = (NamespaceBinding) entry.Attributes.ItemAt(index);
        if (!binding.IsWritten()) {
          binding.SetWritten(true);
          this.WriteRaw(" xmlns");
          if (binding.GetPrefix().Length > 0) {
            this.WriteRaw(":" + binding.GetPrefix());
          }
          this.WriteRaw("=");
          this.WriteQuoted(binding.GetUri());
        }
        index++;
      }
      this.WriteRaw(empty?" />":">");
    }
    /// <summary>
    /// The first stack entry that binds the prefix decides the result. The same URI, with case
    /// ignored, returns that binding. A different URI returns null so that a new declaration is
    /// made, but only at index 0 or when remapping is allowed, and otherwise it throws 401. No
    /// entry at all also returns null.
    /// </summary>
    private NamespaceBinding FindBinding( string prefix,  string namespaceUri,  bool allowRemap) {
      int index = 0;
      string message;
      while (index < this.elementStack.GetCount() ) {
        QualifiedName entry = (QualifiedName) this.elementStack.PeekAt(index);
        NamespaceBinding binding = entry.FindAttribute(prefix);
        if (binding != null) {
          if (binding.MatchesUri(namespaceUri)) {
		    return binding;
		  }
          if (!((index == 0) || (allowRemap))) {
            message = "The prefix \"" + prefix + "\" cannot be mapped to namespace \"" + namespaceUri + "\" because it has already been mapped to \"" + binding.GetUri() + "\".";
            throw new EngineException(401, message);
          }
          return null;
        }
        index++;
      }
      return null;
    }
    /// <summary>
    /// Writes a newline and one indent string per level of depth. It writes nothing before the
    /// first output or inside an element that already holds text.
    /// </summary>
    private void WriteIndent() {
      QualifiedName entry;
      if (!this.hasOutput) return;
      if (!this.elementStack.IsEmpty()) {
        entry = (QualifiedName) this.elementStack.Peek();
        if (entry.IsRequired) {
          return;
        }
      }
      if (this.newLineString.Length > 0) {
        this.WriteRaw(this.newLineString);
      }
      if (this.indentString.Length > 0) {
        int level = 0;
        while (level < depth ) {
          this.WriteRaw(this.indentString);
          level++;
        }
      }
    }
    /// <summary>
    /// Escape turns both " and ' into entities, so with either of them as the quote character a
    /// value cannot end the attribute early.
    /// </summary>
    private void WriteQuoted( string value) {
      this.WriteRaw("" + this.quoteChar + this.Escape(value) + this.quoteChar);
    }

    private void WriteRaw( string text) {
      this.WriteText(text, false);
    }
    /// <summary>
    /// Null or empty text is ignored. Other text is escaped if asked, converted to bytes and passed
    /// to WriteBytes.
    /// </summary>
    private void WriteText( string text,  bool escape) {
      if (!(text == (object) null || text.Length <= 0)) {
        string output = escape?this.Escape(text):text;
        this.WriteBytes(CharsetInfo.e(output));
      }
    }
    /// <summary>
    /// IO errors from the stream are wrapped in EngineException. Without an active stream the bytes
    /// are added to the buffer.
    /// </summary>
    private void WriteBytes( byte[] bytes) {
      hasOutput = true;
      if (activeStream != null) {
        try {
          this.activeStream.Write(bytes, 0, bytes.Length);
        }catch (IOException e) {
          throw new EngineException(e);
        }
      }else
        this.buffer.Append(bytes);
    }
    /// <summary>
    /// Closes only when the active stream was opened here or closeStream allowed it, but it always
    /// drops both stream references.
    /// </summary>
    private void CloseOutput() {
      if (!(
        !this.closeActiveStream || this.activeStream == null
      ))
        try {
          this.activeStream.Close();
        }catch (IOException) {}
      this.outputStream = this.activeStream = null;
      this.hasOutput = false;
    }    
    /// <summary>
    /// The ampersand is replaced first so the entities added after it are not escaped twice, for
    /// example "a&lt;b" becomes "a&amp;lt;b".
    /// </summary>
    private string Escape( string text) {
      text = text.Replace("&", "&amp;");
      text = text.Replace("<", "&lt;");
      text = text.Replace(">", "&gt;");
      text = text.Replace("\"", "&quot;");
      text = text.Replace("\'", "&apos;");
      return text;
    }
    
    //no error handling here, just pass it on
    public override void FireError(int code, string description)
    {
      //no error handling here; just pass it on
      if (this.failureEvents != null) this.failureEvents.FireError(code, description);
    }
  }
}
