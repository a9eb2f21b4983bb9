/*
 * Drives an Atom publishing client over HTTP. It loads a feed or a single entry into ReadDocument,
 * exposes the feed as a FeedModel, and exposes the entries as an EntryList bound to the feed's XML
 * element. It sends entries or files with GET, POST or PUT, and every send method calls
 * ApplyHeaders first. ParseContent and ParseFeedEntries start from ResetState and end with
 * SetDirty(false), so bytes loaded by ParseContent come back unchanged from GetContent until a
 * dirty flag asks BuildContent to rebuild them. Connection and transfer callbacks are forwarded to
 * the owner when it implements IHttpRequestEvents.
 */
using System;
using System.Text;

namespace Xmpp {
	internal sealed class AtomFeedClient : WebDavBase {
		/// <summary>
		/// Namespace bindings that BuildContent writes onto the feed element; the loaders replace
		/// them with the document's own declarations, and a clone goes into the entry before a post
		/// or put.
		/// </summary>
		private ObjectList namespaces = new ObjectList();
		private FeedModel feed = new FeedModel();
		/// <summary>
		/// Entries of the current document; ResetState binds the list to the new feed root, and the
		/// loaders rebind it to the element read from the document.
		/// </summary>
		private EntryList entries = null;
		private EntryNode entry = new EntryNode();
		/// <summary>
		/// Last raw bytes loaded, received or built; GetContent returns them as they are unless a
		/// dirty flag calls for a rebuild.
		/// </summary>
		private byte[] content = IEngineAccess.X;
		protected internal XmlDoc ReadDocument = null;
		protected internal XmlDoc WriteDocument = null;
		private String filePath = "";
		private String slug = "";
		private String baseUri = "";
		private String contentType = "";
		/// <summary>
		/// Cap on how many entry elements the loaders keep, where -1 means no cap; it is read and
		/// set through the MaxEntries option.
		/// </summary>
		private int maxEntries = -1;
		private IHttpRequestEvents events = null;

		public AtomFeedClient(Object owner, Object context) : base(owner, context) {
			// Events are forwarded only when the owner itself implements the callback interface;
			// otherwise each On override does nothing beyond any base call.
			if (owner is IHttpRequestEvents)
				events = (IHttpRequestEvents) owner;

			SetMaxBodyLength(0);

			// Both documents must exist before ResetState, which resets and configures each of
			// them; an EngineException from that first reset is swallowed so construction still
			// completes.
			ReadDocument = new XmlDoc(this, context);
			WriteDocument = new XmlDoc(this, context);

			CharsetInfo.SetCharset("UTF-8");
			try {
				ResetState();
			}
			catch (EngineException) {
			}
		}
		
		public override void Dispose(bool disposing) {
			if(ReadDocument != null) {
				ReadDocument.Dispose();
			}
			if(ReadDocument != null) {
				WriteDocument.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Starts over with an empty feed whose detached root backs the new entry list, clears the
		/// namespaces and the content, and sets both documents to build a DOM in the Atom
		/// namespace.
		/// </summary>
		public void ResetState() {
			feed = new FeedModel();
			entries = new EntryList(feed.GetRoot());
			entry = new EntryNode();
			content = IEngineAccess.X;
			namespaces.Clear();
			ReadDocument.Reset();
			ReadDocument.SetBuildDom(true);
			WriteDocument.Reset();
			WriteDocument.SetBuildDom(true);
			ReadDocument.Config("http://www.w3.org/2005/Atom");
			WriteDocument.Config("http://www.w3.org/2005/Atom");
		}

		/// <summary>
		/// Passes the data through BufferUtil.Copy before ParseContent, which keeps the result in
		/// content.
		/// </summary>
		public void ParseBytes(byte[] data) {
			ParseContent(BufferUtil.Copy(data));
		}

		public byte[] GetContent() {
			// returns the data stream

			if (NeedsRebuild()) {
			    try {
				    BuildContent();
			    }
			    catch(EngineException e1) {
				    content = CharsetInfo.e(e1.f());
			    }
			}

			return content;
		}

		/// <summary>
		/// True when the feed's IsDirty is set or any entry in the list has its u flag set;
		/// SetDirty sets and clears both together.
		/// </summary>
		private bool NeedsRebuild() {
			// determines if the stream needs to be redone

			if (feed.IsDirty)
				return true;

			for (int i = 0; i < entries.Size(); i++){
				if (((EntryNode) entries.GetItem(i)).u)
					return true;
			}

			return false;
		}

		private void SetDirty(bool mustRedo) {
			// Sets redo flag in streams; used after writing stream
			feed.IsDirty = mustRedo;
			for (int i = 0; i < entries.Size(); i++)
				((EntryNode) entries.GetItem(i)).u = mustRedo;
		}

		public ObjectList GetNamespaces() {
			return namespaces;
		}

		public FeedModel GetFeed() {
			return feed;
		}

		/// <summary>
		/// Marking the new feed dirty makes the next GetContent rebuild from it instead of
		/// returning the previous content.
		/// </summary>
		public void SetFeed(FeedModel value) {
			feed = value;
			feed.IsDirty = true;
		}

		public void SetContentType(String value) {
			this.contentType = value;
		}

		public String GetContentType() {
			return this.contentType;
		}

		public ObjectList GetEntryList() {
			return this.entries;
		}

		/// <summary>
		/// The value passes through BufferUtil.HeaderLine and becomes the start of the extra header
		/// text built by ApplyHeaders.
		/// </summary>
		public void SetBaseUri(String value) {
			baseUri = BufferUtil.HeaderLine(value);
		}

		public String GetBaseUri() {
			return baseUri;
		}

		public String GetSlug() {
			return slug;
		}

		public void SetSlug(String value) {
			slug = value;
		}

		public EntryNode GetEntry() {
			return entry;
		}

		public void SetEntry(EntryNode value) {
			entry = value;
		}

		public String GetFilePath() {
			return filePath;
		}

		public void SetFilePath(String value) {
			filePath = value;
		}
		
		/// <summary>
		/// Handles only MaxEntries: a query returns the cap as text, for example "-1" when unset,
		/// while a set stores the integer and returns ""; every other option goes to the base
		/// class.
		/// </summary>
		protected internal override String GetConfigValue(ClientOptions option) {
			if(option.Is("MaxEntries")) {
				if(option.IsQuery())
					return "" + maxEntries;
				else
					maxEntries = option.GetIntValue();
			}
			else {
				return base.GetConfigValue(option);
			}
			
			return "";
		}

		public void AddNamespace(String prefix, String uri) {
			namespaces.Add(new NamespaceBinding(uri, prefix));
		}

		/// <summary>
		/// Applies the shared headers and the configured content type and sets the post data to
		/// IEngineAccess.X before J(url); unlike the other send methods it leaves content and the
		/// entries untouched.
		/// </summary>
		public void PublishEntry(String url) {
			ApplyHeaders();
			SetRequestContentType(this.contentType);
			SetPostData(IEngineAccess.X);
			J(url);
		}

		/// <summary>
		/// Starts from the base URI text and adds a Slug line ending in CRLF when a slug is set;
		/// for slug "my-post" the text gains "Slug: my-post\r\n". The result goes to
		/// SetOtherHeaders before each request.
		/// </summary>
		private void ApplyHeaders() {
			StringBuilder headers = new StringBuilder(baseUri);
			if (slug.Length > 0) {
				headers.Append("Slug: " + slug + "\r\n");
			}
			SetOtherHeaders(headers.ToString());
		}

		public String GetPropertyValue(String path) {
			// When ReadDocument has no root element yet, the feed's own root is used for the
			// lookup.
			if(ReadDocument.RootElement == null)
				ReadDocument.RootElement = feed.GetRoot();
			
			// Absolute paths must start at /feed/ or /entry/; relative paths pass through
			// unchecked.
			if(path.StartsWith("/")) {
				if(!(path.StartsWith("/feed/") || path.StartsWith("/entry/"))) {
					throw new EngineException(501, "Invalid property name");
				}
			}
			
			String attributeName = "";
			// Splits a trailing @name off the path, ignoring an @ at position 0. When the first @
			// follows [ it belongs to a predicate, so only a second @ marks the attribute:
			// "/feed/link[@rel='self']@href" gives path "/feed/link[@rel='self']" and attribute
			// "href", while "/feed/link@href" splits at its only @.
			if(path.IndexOf('@') > 0) {
				int i = path.IndexOf('@');
				if(BufferUtil.Substring(path, i-1, i).Equals("[")) {
					if(path.IndexOf('@', i+1) > i) {
						i = path.IndexOf('@', i+1);
						attributeName = BufferUtil.Substring(path, i+1);
						path = BufferUtil.Substring(path, 0, i);
					}
				}
				else {
					attributeName = BufferUtil.Substring(path, i+1);
					path = BufferUtil.Substring(path, 0, i);
				}
			}
			
			// Any failure to select the path is reported as the same 501 error used for bad names.
			try {
				ReadDocument.SetXPath(path);
			}
			catch(Exception) {
				throw new EngineException(501, "Invalid property name");
			}

			String value = "";
			if (attributeName.Length > 0)
			{
				// A named attribute that the selected element lacks is an error, not an empty
				// value.
				NamedXmlAttribute attribute = FindAttribute(ReadDocument.D, attributeName);
				if (attribute == null)
				{
					throw new EngineException(501, "Invalid property name");
				}
				value = attribute.GetValue();
			}
			else value = ReadDocument.GetElementText();

			// Returns the document to its root so the next lookup starts from a known position;
			// this runs only when the lookup succeeded.
			ReadDocument.SetXPath("/");

			return value;
		}

		/// <summary>
		/// Exact, case-sensitive match on the attribute name; returns null when nothing matches,
		/// including for an empty list.
		/// </summary>
		private NamedXmlAttribute FindAttribute(ObjectList attributes, String name) {
			// find the *first* attribute whose name matches name
			for (int i = 0; i < attributes.Size(); i++) {
				if(((NamedXmlAttribute) attributes.GetItem(i)).GetName().Equals(name))
					return (NamedXmlAttribute) attributes.GetItem(i);
			}

			return null;
		}

		/// <summary>
		/// Fetches the URL with GET and keeps the raw reply in content. The reply is parsed into
		/// the feed and entries only when a response header named content-type, in any case, has a
		/// y() value equal to application/atom+xml ignoring case.
		/// </summary>
		public void ParseEntryContent(String url) {
			ApplyHeaders();
			SetRequestContentType(this.contentType);
			SendGet(url);
			content = GetResponseBody();

			for (int i = 0; i < nn.Size(); i++) {
				HeaderEntry header = (HeaderEntry) nn.GetItem(i);
				if (header != null && BufferUtil.EqualsIgnoreCase(header.GetName(), "content-type")) {
					if (BufferUtil.EqualsIgnoreCase(header.y(), "application/atom+xml")) {
						ParseContent(GetResponseBody());
					}
				}
			}
		}

		/// <summary>
		/// Picks the request content type in this order: an explicit contentType, then the
		/// extension of an existing file, then the Atom default when no file path is set.
		/// Extensions are lowercased, so "Photo.PNG" yields image/png; an extension outside the
		/// list sets no type, and a path without a dot is used whole as the extension.
		/// </summary>
		private void SetContentTypeFromFile() {
			if (this.contentType.Length > 0) {
				SetRequestContentType(this.contentType);
			}
			else if (filePath.Length > 0 && new FileHandle(filePath).Exists()) {
				String extension = BufferUtil.Substring(filePath, filePath.LastIndexOf('.') + 1).ToLower();
				if (extension.Equals("htm"))
					SetRequestContentType("text/html");
				else if (extension.Equals("txt"))
					SetRequestContentType("text/plain");
				else if (extension.Equals("jpg"))
					SetRequestContentType("image/jpg");
				else if (extension.Equals("gif"))
					SetRequestContentType("image/gif");
				else if (extension.Equals("bmp"))
					SetRequestContentType("image/bmp");
				else if (extension.Equals("png"))
					SetRequestContentType("image/png");
				else if (extension.Equals("exe"))
					SetRequestContentType("application/stream");
			}
			else if (filePath.Length > 0)
				SetRequestContentType(this.contentType);
			else{
				//default type
				SetRequestContentType("application/atom+xml");
			}
		}

		/// <summary>
		/// Posts either the file at filePath or, when no path is set, the current entry serialized
		/// with the feed's namespaces. A missing file raises error 303 before anything is sent. In
		/// entry mode the reply is parsed into WriteDocument and becomes both the current entry and
		/// the only member of the entry list. In both modes content ends up holding the reply body.
		/// </summary>
		public void SaveToPath(String url) {
			ApplyHeaders();
			SetContentTypeFromFile();

			if(filePath.Length > 0) {
				if(!new FileHandle(filePath).Exists()) {
					throw new EngineException(303, "Cannot find file \"" + filePath + "\".");
				}

				T(filePath);
				SetPostData(IEngineAccess.X);
				SendPost(url);
				T("");
			}
			else {
				// The Atom namespace is added first, so the cloned bindings handed to the entry
				// include it.
				EnsureAtomNamespace();
				entry.I((ObjectList) namespaces.Clone());
				ByteBuffer buffer = new ByteBuffer();
				entry.IS(buffer);
				SetPostData(buffer.ToArray());
				SendPost(url);

				WriteDocument.R(CharsetInfo.w(GetResponseBody()));

				// Two separate EntryNode objects are built from the reply's root: one becomes the
				// current entry and the other the only list item, after Clear has removed the
				// entry elements from the list's owner element.
				this.entry = new EntryNode(WriteDocument.RootElement, WriteDocument.RootElement.Parent(), -1, WriteDocument.GetAllText());
				entries.Clear();
				entries.Add(new EntryNode(WriteDocument.RootElement, WriteDocument.RootElement.Parent(), -1, WriteDocument.GetAllText()));
			}

			this.content = GetResponseBody();
		}

		/// <summary>
		/// Same steps as SaveToPath with PUT in place of POST, including error 303 for a missing
		/// file and replacing the entry and the list with the reply.
		/// </summary>
		public void PublishStream(String url) {
			ApplyHeaders();
			SetContentTypeFromFile();

			if (filePath.Length > 0) {
				if(!new FileHandle(filePath).Exists()) {
					throw new EngineException(303, "Cannot find file \"" + filePath + "\".");
				}

				T(filePath);
				SetPostData(IEngineAccess.X);
				SendPut(url);
				T("");
			} else {
				EnsureAtomNamespace();
				entry.I((ObjectList) namespaces.Clone());
				ByteBuffer buffer = new ByteBuffer();
				entry.IS(buffer);
				SetPostData(buffer.ToArray());
				SendPut(url);
				WriteDocument.R(CharsetInfo.w(GetResponseBody()));
				this.entry = new EntryNode(WriteDocument.RootElement, WriteDocument.RootElement.Parent(), -1, WriteDocument.GetAllText());
				entries.Clear();
				entries.Add(new EntryNode(WriteDocument.RootElement, WriteDocument.RootElement.Parent(), -1, WriteDocument.GetAllText()));
			}

			this.content = GetResponseBody();
		}

		/// <summary>
		/// Absolute names must begin with /feed/, which is stripped, so "/feed/author/name" becomes
		/// "author/name" for FeedModel.SetPathValue; an empty value removes that path from the
		/// feed.
		/// </summary>
		public void SetFeedProperty(String name, String value) {
			if(name.StartsWith("/")) {
				if(!name.StartsWith("/feed/")) {
					throw new EngineException(501, "Invalid property name");
				}
				name = BufferUtil.Substring(name, "/feed/".Length);
			}
			feed.SetPathValue(name, value);
		}

		public void WriteToFile(String path) {
			// gets the data and writes it to the file
			BuildContent();

			// BuildContent has just cleared the dirty flags, so GetContent returns the freshly
			// built bytes without building again; only an IOException is turned into error 304.
			try {
				MessageStream stream = (MessageStream)new DelegatingStream(new FileWriteStream(path));
				stream.Write(GetContent());
				stream.Close();
			}
			catch (System.IO.IOException) {
				throw new EngineException(304, "Can't write to file \"" + path + "\".");
			}
		}

		public void ParseFeedEntries(String path) {
			// resets the object and loads in an atom feed.
			ResetState();
			SetDirty(false);

			ReadDocument.z(path);
			// Namespaces are read at the document root before the selection moves to /feed, whose
			// element becomes the feed root and the owner of the entry list.
			ReadDocument.SetXPath("/");
			namespaces = ReadDocument.GetNamespaces();
			ReadDocument.SetXPath("/feed");
			feed.SetRoot(ReadDocument.RootElement);

			this.entries = new EntryList(ReadDocument.RootElement);
			XmlElement element = ReadDocument.RootElement.FirstChild();
			// The counter i counts every child, not just entries, so each EntryNode receives its
			// position among all children of feed. With maxEntries 2 and five entries, only the
			// first two are kept. AddWithoutSync is used because these elements already sit in the
			// tree.
			for (int i = 0; element != null; element = element.NextSibling(), i++) {
				if (BufferUtil.EqualsIgnoreCase("entry", element.GetQualifiedName())) {
					if (maxEntries != -1 && entries.Size() >= maxEntries)
						break;
					entries.AddWithoutSync(new EntryNode(element, ReadDocument.RootElement, i, ""));
				}
			}
			SetDirty(false);
		}

		/// <summary>
		/// Unlike ParseEntryContent, this always parses the reply to the GET, whatever its content
		/// type, and a document without a feed or entry root raises an EngineException.
		/// </summary>
		public void PublishText(String url) {
			ApplyHeaders();
			SetRequestContentType(this.contentType);
			SendGet(url);
			content = GetResponseBody();
			ParseContent(content);
		}

		protected internal void ParseContent(byte[] data) {
			// takes feed element as input
			ResetState();
			content = data;
			// A leading Utf8Bom sequence is skipped before the bytes become text, but content
			// still keeps the bytes as given, prefix included.
			if(ByteBuffer.StartsWith(data, Utf8Bom))
				LoadFromXml(CharsetInfo.v(data, Utf8Bom.Length, data.Length - Utf8Bom.Length));
			else
				LoadFromXml(CharsetInfo.w(data));
		}

		private void LoadFromXml(String xml) {
			SetDirty(false);
			ReadDocument.R(xml);
			ReadDocument.SetXPath("/");
			namespaces = ReadDocument.GetNamespaces();
			// A document whose root is entry becomes a one-item list owned by that entry element,
			// and the feed stays the empty one made by ResetState.
			if (ReadDocument.GetElementName().Equals("entry")) {
				ReadDocument.SetXPath("/entry");
				entries = new EntryList(ReadDocument.RootElement);
				entries.AddWithoutSync(new EntryNode(ReadDocument.RootElement, ReadDocument.RootElement, 0, ""));
			}
			else {
				// Any other document must contain a feed element; failing to select /feed raises
				// an EngineException.
				try {
					ReadDocument.SetXPath("/feed");
				}
				catch(Exception) {
					throw new EngineException("Invalid feed: feed element not found.");
				}
				feed.SetRoot(ReadDocument.RootElement);

				this.entries = new EntryList(ReadDocument.RootElement);
				XmlElement element = ReadDocument.RootElement.FirstChild();
				for (int i = 0; element != null; element = element.NextSibling(), i++) {
					if (BufferUtil.EqualsIgnoreCase("entry", element.GetQualifiedName())) {
						if (maxEntries != -1 && entries.Size() >= maxEntries)
							break;
						entries.AddWithoutSync(new EntryNode(element, ReadDocument.RootElement, i, ""));
					}
				}
			}
			SetDirty(false);
		}

		/// <summary>
		/// The Atom namespace counts as declared when any binding has its URI or has the prefix
		/// "xmlns"; otherwise it is added with that prefix, which BuildContent writes as a plain
		/// xmlns attribute.
		/// </summary>
		private void EnsureAtomNamespace() {
			for (int i = 0; i < namespaces.Size(); i++) {
				NamespaceBinding binding = (NamespaceBinding) namespaces.ItemAt(i);
				if("http://www.w3.org/2005/Atom".Equals(binding.GetUri()) || XmlnsPrefix.Equals(binding.GetPrefix()))
					return; // the namespace is already declared
			}
			namespaces.Add(new NamespaceBinding("http://www.w3.org/2005/Atom", XmlnsPrefix));
		}

		/// <summary>
		/// Writes the XML declaration, the feed start tag with one xmlns attribute per binding,
		/// then the feed's child elements and the closing tag, and finally clears every dirty flag.
		/// </summary>
		private void BuildContent() {
			ByteBuffer buffer = new ByteBuffer();
			buffer.SetText("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");
			EnsureAtomNamespace();
			for(int i = 0; i < this.namespaces.Size(); i++) {
				NamespaceBinding binding = (NamespaceBinding) this.namespaces.ItemAt(i);
				buffer.AppendText(" xmlns");
				// An empty prefix or "xmlns" gives a default declaration; a binding with prefix
				// "media" and URI "urn:x" is written as xmlns:media="urn:x".
				if(binding.GetPrefix().Length > 0 && !binding.GetPrefix().Equals(XmlnsPrefix)) {
					buffer.AppendText(":");
					buffer.AppendText(binding.GetPrefix());
				}
				buffer.AppendText("=\"");
				buffer.AppendText(binding.GetUri());
				buffer.AppendText("\"");
			}
			buffer.AppendText(">");
			feed.WriteTo(buffer);
			buffer.AppendText("\r\n</feed>");

			content = buffer.ToArray();
			SetDirty(false);
		}

		public override void OnConnected(int connectionId, String host) {
			if(events != null) events.FireConnected(connectionId, host);
		}

		public override void OnConnectionStatus(String connectionEvent, int statusCode, String description, String extra) {
			if(events != null) {
				events.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public override void OnDisconnected(int connectionId, String reason) {
			// The base class handles the disconnect before the owner is told.
			base.OnDisconnected(connectionId, reason);
			
			if(events != null) {
				events.FireDisconnected(connectionId, reason);
			}
		}

		public override void OnStartTransfer(int connectionId) {
			if(events != null) {
				events.FireStartTransfer(connectionId);
			}
		}

		public override void OnTransfer(int connectionId, long bytesTransferred, byte[] data) {
			if(events != null) {
				events.FireTransfer(connectionId, bytesTransferred, je[connectionId].M(bytesTransferred), data);
			}
		}

		public override void OnEndTransfer(int connectionId) {
			if(events != null) {
				events.FireEndTransfer(connectionId);
			}
		}

		public override void FireError(int connectionId, String description) {
			if(events != null) {
				events.FireError(connectionId, description);
			}
		}

		public override void OnHeader(String field, String value) {
			if(events != null) {
				events.FireHeader(field, value);
			}
		}

		public override void OnRedirect(String location, bool[] accept) {
			if(events != null) {
				events.FireRedirect(location, accept);
			}
		}

		public override void OnSetCookie(String domain, String name, String value, String path, String expires, bool secure) {
			if(events != null) {
				events.FireSetCookie(domain, name, value, path, expires, secure);
			}
		}

		public override void OnStatus(String httpVersion, int statusCode, String description) {
			if(events != null) {
				events.FireStatus(httpVersion, statusCode, description);
			}
		}

		private static byte[] Utf8Bom = new byte[]{239, 187, 191};
		/// <summary>
		/// Prefix that EnsureAtomNamespace gives the default Atom binding and that BuildContent
		/// writes without a colon or prefix.
		/// </summary>
		private static String XmlnsPrefix = "xmlns";
	}
}
