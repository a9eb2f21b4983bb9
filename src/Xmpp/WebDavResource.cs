/*
 * Implements a WebDAV client resource on top of a base HTTP engine. It keeps lock, depth, property
 * and namespace settings and turns them into request headers and XML bodies for LOCK, UNLOCK,
 * MKCOL, COPY, MOVE, DELETE, PROPFIND and PROPPATCH, which are sent through DoRequest. Most
 * operations follow the same order: PrepareRequest resets per-request engine state,
 * CreateRequestBuilder and AppendDepthHeader build the extra headers, then verb, URL and body are
 * set, and the verb is cleared in a finally block. For PROPFIND and PROPPATCH, SendDavRequest sets
 * parseMode so that OnTransfer feeds 2xx response text to the multistatus parser. Engine callbacks
 * are passed on to the owner when it implements IWebDavEvents.
 */
namespace Xmpp {
    using System;
    using System.Text;
    internal class WebDavResource : WebDavBase {
        /// <summary>
        /// Holds text that CreateRequestBuilder puts at the start of every extra header block. It
        /// is passed through BufferUtil.HeaderLine when set and reset to "" by ResetAllFields.
        /// </summary>
        private string baseUrl = "";

        /// <summary>
        /// Only SendCopyOrMove reads this, and only when it is non-empty, sending it as the request
        /// body. ResetAllFields sets it back to "".
        /// </summary>
        private string requestBody = "";

        /// <summary>
        /// Sent as an "If: (&lt;token&gt;)" header by LOCK, COPY and MOVE, and as a "Lock-Token:
        /// &lt;token&gt;" header by UNLOCK. When it is non-empty, LockResource sends no lockinfo
        /// body. A successful LOCK replaces it with the token the server returns.
        /// </summary>
        private string lockToken = "";

        /// <summary>
        /// "exclusive" and "shared" get the DAV prefix in the lock body, and any other value is
        /// written as given. A successful LOCK overwrites it with the scope from the response, or
        /// "" if the response has none.
        /// </summary>
        private string lockScope = "";

        /// <summary>
        /// Defaults to "write", and ResetAllFields restores that default. This is the only value
        /// BuildLockBody prefixes.
        /// </summary>
        private string lockType = "write";

        private string lockOwner = "";

        /// <summary>
        /// Kept in header form: "" means no Timeout header is sent, "Infinite" means no limit, and
        /// "Second-n" gives n seconds. After a LOCK it holds whatever text the server returned.
        /// </summary>
        private string lockTimeout = "";

        /// <summary>
        /// ListDirectory sets this to true just before its PROPFIND and back to false just after
        /// it.
        /// </summary>
        public bool suppressBody = false;

        /// <summary>
        /// Mapped by AppendDepthHeader: 0 sends no Depth header, and 1, 2 and 3 send Depth 0, 1 and
        /// infinity. Any other value also sends no header.
        /// </summary>
        private int depth = 0;

        /// <summary>
        /// Is 1 only while SendDavRequest's request runs, and the finally block there returns it to
        /// 0. OnTransfer passes response data to the parser only while it is 1.
        /// </summary>
        private int parseMode = 0;

        private DavMultiStatusParser multiStatusParser = null;

        /// <summary>
        /// NamespaceBinding entries. A binding whose prefix is "xmlns" declares the default
        /// namespace and is skipped by prefix lookups. SendDavRequest clears this list after the
        /// request body has been built.
        /// </summary>
        protected internal ObjectList namespaceDeclarations = new ObjectList();

        /// <summary>
        /// DavProperty slots, which can be null until EnsureProperty fills them. BuildPropFindBody
        /// and BuildPropertyUpdateBody read them, and SendDavRequest empties the list before each
        /// request.
        /// </summary>
        private ObjectList properties = new ObjectList();

        /// <summary>
        /// Filled by OnDirectoryEntry and cleared by ListDirectory before each listing.
        /// ResetAllFields does not clear it.
        /// </summary>
        private ObjectList directoryEntries = new ObjectList();

        /// <summary>
        /// -1 means no limit, 0 stores no directory entries, and n &gt; 0 stores at most n entries.
        /// Only the "MaxResources" option in GetConfigValue changes it.
        /// </summary>
        private int maxResources = -1;

        /// <summary>
        /// Only a true value adds "Overwrite: T" to COPY and MOVE. Without it, no Overwrite header
        /// is sent at all.
        /// </summary>
        private bool overwrite = false;

        /// <summary>
        /// Cleared whenever ApplyCredentials or SetCredentials attach a stream.
        /// </summary>
        protected internal string ifCondition = "";

        /// <summary>
        /// userName and password survive ResetAllFields, and PrepareRequest hands them back to the
        /// engine before every request.
        /// </summary>
        private string userName = "";

        private string password = "";

        private IWebDavEvents events = null;

        /// <summary> Constructor. </summary>
        public WebDavResource(object owner, object context) : base(owner, context)
        {
            // The owner is also passed to the base constructor. Here it is used only when it
            // implements the event interface.
            if (owner is IWebDavEvents)
            {
                events = (IWebDavEvents)owner;
            }
            // A failure while resetting is swallowed, so construction always goes on to create the
            // parser.
            try
            {
                ResetState();
            }
            catch (EngineException)
            {
            }
            SetMaxBodyLength(0L);
            // The parser is created last and receives this resource and the same context object.
            multiStatusParser = new DavMultiStatusParser(this, context);
        }

        /// <summary>
        /// Disposes the parser before the base engine is released.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (multiStatusParser != null)
            {
                multiStatusParser.Dispose();
            }
            base.Dispose(disposing);
        }

        public void SetBaseUrl(string value)
        {
            baseUrl = BufferUtil.HeaderLine(value);
        }

        /// <summary>
        /// Sets the given text directly as the extra header block. It bypasses
        /// CreateRequestBuilder, so neither the base text nor the Cache-Control line is added.
        /// </summary>
        protected internal void SendText(string text)
        {
            SetOtherHeaders(text);
        }

        public string GetBaseUrl()
        {
            return baseUrl;
        }

        public void SetDepth(int value)
        {
            depth = value;
        }

        public int GetDepth()
        {
            return depth;
        }

        /// <summary>
        /// Example: with depth 2 this appends "Depth: 1\r\n". With depth 0, or any value outside 1
        /// to 3, nothing is appended, and the server then applies its own default.
        /// </summary>
        private void AppendDepthHeader(StringBuilder builder)
        {
            switch (depth)
            {
                case 1:
                    builder.Append("Depth: 0\r\n");
                    break;
                case 2:
                    builder.Append("Depth: 1\r\n");
                    break;
                case 3:
                    builder.Append("Depth: infinity\r\n");
                    break;
            }
        }

        public string GetUserName()
        {
            return userName;
        }

        public void SetUserName(string value)
        {
            userName = BufferUtil.NotNull(value);
        }

        public string GetPassword()
        {
            return password;
        }

        public void SetPassword(string value)
        {
            password = BufferUtil.NotNull(value);
        }

        public string GetIfCondition()
        {
            return ifCondition;
        }

        /// <summary>
        /// The assignment is made inside a lock statement. PutResource and GetResource pass this
        /// value to a base call before their request and pass "" afterwards.
        /// </summary>
        public void SetIfCondition(string value)
        {
            lock (fc)
            {
                ifCondition = BufferUtil.NotNull(value);
            }
        }

        /// <summary>
        /// Hands the stream to the base engine first. ifCondition is cleared only when a non-null
        /// stream was given.
        /// </summary>
        public void ApplyCredentials(MessageStream stream)
        {
            base.e(stream);
            if (stream != null)
            {
                ifCondition = "";
            }
        }

        /// <summary>
        /// ifCondition is cleared only if ix is non-null after the call. Unlike ApplyCredentials,
        /// the stream argument itself is not tested.
        /// </summary>
        public void SetCredentials(MessageStream stream)
        {
            I(stream);
            if (ix != null)
            {
                ifCondition = "";
            }
        }

        /// <summary> Specifies the lock token.  </summary>
        public void SetLockToken(string value)
        {
            // A null token becomes "", so the Length checks in the request builders never see
            // null.
            lockToken = value != null ? value : "";
        }

        public string GetLockToken()
        {
            return lockToken;
        }

        /// <summary> Specifies the lock scope for a LockResource operation.  </summary>
        public void SetLockScope(string value)
        {
            lockScope = value != null ? value : "";
        }

        public string GetLockScope()
        {
            return lockScope;
        }

        /// <summary> Specifies the lock type for a LockResource operation.  </summary>
        public void SetLockType(string value)
        {
            lockType = value != null ? value : "";
        }

        public string GetLockType()
        {
            return lockType;
        }

        /// <summary> Specifies the lock owner for a LockResource operation.  </summary>
        public void SetLockOwner(string value)
        {
            lockOwner = value != null ? value : "";
        }

        public string GetLockOwner()
        {
            return lockOwner;
        }

        /// <summary> Specifies the lock timeout for a LockResource operation.  </summary>
        public void SetTimeout(int seconds)
        {
            // Worked values: 0 gives "" (no Timeout header), -1 gives "Infinite", and 300 gives
            // "Second-300".
            lockTimeout = seconds == 0 ? "" : seconds == -1 ? "Infinite" : "Second-" + seconds;
        }

        /// <summary>
        /// Reverses SetTimeout, ignoring case. "Second-3600" returns 3600, "Infinite" returns -1,
        /// and any other text, including "", returns 0.
        /// </summary>
        public int GetTimeoutSeconds()
        {
            if (lockTimeout.ToLower().StartsWith("second-"))
            {
                // The number is parsed as Int64 and then cast to int, so a value beyond the int
                // range wraps. Text after the prefix that is not a number makes Int64.Parse throw.
                return (int)Int64.Parse(BufferUtil.Substring(lockTimeout, "second-".Length));
            }
            else
            {
                if (lockTimeout.ToLower().Equals("infinite"))
                {
                    return -1;
                }
            }
            return 0;
        }

        public ObjectList GetNamespaces()
        {
            return namespaceDeclarations;
        }

        /// <summary>
        /// Adds a default-namespace binding for "DAV:" (prefix "xmlns") only when no binding for
        /// "DAV:" exists yet. Because that prefix is "xmlns", GetNamespacePrefix then returns ""
        /// and DAV elements are written without a prefix.
        /// </summary>
        protected internal virtual void EnsureDavNamespace()
        {
            for (int i = 0; i < namespaceDeclarations.Size(); i++)
            {
                NamespaceBinding binding = (NamespaceBinding)namespaceDeclarations.ItemAt(i);
                if ("DAV:".Equals(binding.GetUri()))
                {
                    return;
                }
            }
            namespaceDeclarations.Add(new NamespaceBinding("DAV:", "xmlns"));
        }

        /// <summary>
        /// Changes the list as a side effect, since EnsureDavNamespace may add a binding. Each
        /// binding's ToString is appended after a single space, ready to go inside an opening tag.
        /// </summary>
        protected internal string BuildNamespaceDeclarations()
        {
            StringBuilder builder = new StringBuilder();
            EnsureDavNamespace();
            // An EngineException while reading the list is swallowed, and the declarations built
            // so far are returned.
            try
            {
                for (int i = 0; i < namespaceDeclarations.Size(); i++)
                {
                    NamespaceBinding binding = (NamespaceBinding)namespaceDeclarations.GetItem(i);
                    builder.Append(" " + binding.ToString());
                }
            }
            catch (EngineException)
            {
            }
            return builder.ToString();
        }

        /// <summary>
        /// Through EnsureProperty, this throws 202 for an index outside the list and turns a null
        /// slot into an empty DavProperty, so the result is never null.
        /// </summary>
        public DavProperty GetProperty(int index)
        {
            EnsureProperty(index);
            return (DavProperty)properties.GetItem(index);
        }

        internal void EnsureProperty(int index)
        {
            if (!(index >= 0 && index < properties.Size()))
            {
                throw new EngineException(202, "Invalid DAVPropertyIndex.");
            }
            if (properties.GetItem(index) == null)
            {
                properties.SetItem(new DavProperty(), index);
            }
        }

        internal void ClearProperties()
        {
            properties.Clear();
        }

        /// <summary> If this collection is empty, a PROPFIND request will use the
        ///	"allprop" element, i.e. retrieve all the resource properties. Otherwise a
        ///	"prop" element is used to retrieve the properties which are specified in
        ///	this collection.  </summary>
        public ObjectList GetProperties()
        {
            return properties;
        }

        public int PropertyCount()
        {
            return properties.Size();
        }

        /// <summary>
        /// Shrinks by truncating with SetLength and grows by appending empty DavProperty objects.
        /// Example: with 2 slots and count 5, three new slots are added.
        /// </summary>
        internal void ResizeProperties(int count)
        {
            if (count <= properties.Size())
            {
                properties.SetLength(count);
            }
            else
            {
                for (int i = properties.Size(); i < count; i++)
                {
                    properties.AddItem(new DavProperty());
                }
            }
        }

        public ObjectList GetDirectoryEntries()
        {
            return directoryEntries;
        }

        /// <summary>
        /// Handles only "MaxResources". Setting it stores the integer and returns "", and querying
        /// it returns the current value as text, for example "-1". Every other option is passed to
        /// the base class.
        /// </summary>
        protected internal override string GetConfigValue(ClientOptions option)
        {
            if (option.Is("MaxResources"))
            {
                if (!option.IsQuery())
                {
                    maxResources = option.GetIntValue();
                    return "";
                }
                else
                {
                    return "" + maxResources;
                }
            }
            else
            {
                return base.GetConfigValue(option);
            }
        }

        /// <summary>
        /// The name comparison ignores case, and the first match wins. Calling GetProperty here
        /// also fills any null slots it passes.
        /// </summary>
        public int FindPropertyIndex(string name)
        {
            for (int i = 0; i < properties.Size(); i++)
            {
                if (BufferUtil.EqualsIgnoreCase(name, GetProperty(i).GetName()))
                {
                    return i;
                }
            }
            return -1;
        }

        public void SetProperty(string name, string value)
        {
            // An existing property with the same name, ignoring case, is reused before any free
            // slot is looked for.
            int index = this.FindPropertyIndex(name);
            int candidate;
            if (index == -1)
            {
                // Each slot is checked in turn. The loop stops at the first unnamed slot that has
                // empty content.
                for (candidate = 0; candidate < properties.Size(); candidate++)
                {
                    if (!BufferUtil.EqualsIgnoreCase("", GetProperty(candidate).GetName()))
                    {
                        continue;
                    }
                    if (GetProperty(candidate).GetContent().Equals(""))
                    {
                        index = candidate;
                        break;
                    }
                }
            }
            // No match and no free slot were found, so a new property is added under the "DAV:"
            // namespace.
            if (index == -1)
            {
                properties.AddItem(new DavProperty("DAV:", name, 0, "", value, ""));
            }
            else
            {
                // A reused slot takes the caller's spelling of the name as well as the new
                // content.
                GetProperty(index).SetName(name);
                GetProperty(index).SetContent(value);
            }
        }

        /// <summary>
        /// Duplicates are not checked. Example: AddNamespace("D", "DAV:") makes GetNamespacePrefix
        /// return "D:", so bodies start with "&lt;D:propfind".
        /// </summary>
        public void AddNamespace(string prefix, string uri)
        {
            namespaceDeclarations.Add(new NamespaceBinding(uri, prefix));
        }

        /// <summary>
        /// Unlike FindPropertyIndex, the name must match exactly, including case. A name that is
        /// not present throws 472 instead of returning a default.
        /// </summary>
        public string GetPropertyValue(string name)
        {
            for (int i = 0; i < properties.Size(); i++)
            {
                if (GetProperty(i).GetName().Equals(name))
                {
                    return GetProperty(i).GetContent();
                }
            }
            throw new EngineException(472, "No such property: " + name + ".");
        }

        public void ResetState()
        {
            ResetAllFields();
        }

        /// <summary>
        /// Resets only request and lock settings. Credentials, maxResources, directoryEntries and
        /// the event sink are kept. lockType goes back to "write", not "".
        /// </summary>
        protected internal void ResetAllFields()
        {
            base.l();
            lockTimeout = "";
            lockOwner = "";
            lockType = "write";
            lockScope = "";
            lockToken = "";
            requestBody = "";
            baseUrl = "";
            ifCondition = "";
            depth = 0;
            overwrite = false;
            properties.Clear();
            namespaceDeclarations.Clear();
        }

        /// <summary> Initiates a LOCK operation. LockResource can be used to lock (new or
        ///	existing) resources.  </summary>
        public void LockResource(string url)
        {
            // Header order is the base text, then Depth, then Timeout, then If. The Timeout and If
            // lines are added only when those fields are non-empty.
            StringBuilder headers = CreateRequestBuilder();
            AppendDepthHeader(headers);
            if (lockTimeout.Length > 0)
            {
                headers.Append("Timeout: ").Append(lockTimeout).Append("\r\n");
            }
            if (lockToken.Length > 0)
            {
                headers.Append("If: (<").Append(lockToken).Append(">)\r\n");
            }
            PrepareRequest();
            SetUrl(url);
            SetVerb("LOCK");
            SetOtherHeaders(headers.ToString());
            // With a lock token already set, the request is sent without a body, so the server
            // works from the If header alone.
            if (lockToken.Length == 0)
            {
                SetPostData(BufferUtil.ToBytes(BuildLockBody()));
            }
            // The finally block clears the verb and the post data even when the request throws, so
            // a later request does not inherit them.
            try
            {
                DoRequest(2);
            }
            finally
            {
                SetVerb("");
                SetPostData(IEngineAccess.X);
            }
            // Only a 200 or 201 status is parsed. Any other status raises 9999, including other
            // 2xx codes.
            string status = StatusCodeOf(GetStatusLine());
            if (status == "200" || status == "201")
            {
                // The response body is parsed as XML. Each lock field below takes the matching
                // activelock value, or "" when that path is missing.
                XmlDoc doc = new XmlDoc(null, fc);
                doc.g(CharsetInfo.w(GetResponseBody()), true);
                // The "[1]" step picks the first child of locktype, and the field stores that
                // child's local name, such as "write".
                if (doc.HasXPath("/prop/lockdiscovery/activelock/locktype/[1]"))
                {
                    doc.SetXPath("/prop/lockdiscovery/activelock/locktype/[1]");
                    lockType = doc.GetElementLocalName();
                }
                else
                {
                    lockType = "";
                }
                if (doc.HasXPath("/prop/lockdiscovery/activelock/lockscope/[1]"))
                {
                    doc.SetXPath("/prop/lockdiscovery/activelock/lockscope/[1]");
                    lockScope = doc.GetElementLocalName();
                }
                else
                {
                    lockScope = "";
                }
                if (doc.HasXPath("/prop/lockdiscovery/activelock/owner/href"))
                {
                    doc.SetXPath("/prop/lockdiscovery/activelock/owner/href");
                    lockOwner = doc.GetElementText();
                }
                else
                {
                    lockOwner = "";
                }
                if (doc.HasXPath("/prop/lockdiscovery/activelock/timeout"))
                {
                    doc.SetXPath("/prop/lockdiscovery/activelock/timeout");
                    // The server's timeout text, for example "Second-3600", is stored unchanged,
                    // so GetTimeoutSeconds can read it back.
                    lockTimeout = doc.GetElementText();
                }
                else
                {
                    lockTimeout = "";
                }
                // Only a missing lock token is an error. Any other missing element just leaves its
                // field empty.
                if (doc.HasXPath("/prop/lockdiscovery/activelock/locktoken/href"))
                {
                    doc.SetXPath("/prop/lockdiscovery/activelock/locktoken/href");
                    lockToken = doc.GetElementText();
                }
                else
                {
                    throw new EngineException(476, "Server did not return a locktokens value.");
                }
            }
            else
            {
                throw new EngineException(9999, "Unknown server response: " + GetStatusLine() + ".");
            }
        }

        /// <summary> Initiates an UNLOCK operation. UnlockResource is used to remove locks on
        ///	resources.  </summary>
        public void UnlockResource(string url)
        {
            // Sends the stored token in angle brackets. No status check follows, so the outcome is
            // known only from the engine's status line.
            StringBuilder headers = CreateRequestBuilder();
            if (lockToken.Length > 0)
            {
                headers.Append("Lock-Token: <").Append(lockToken).Append(">\r\n");
            }
            PrepareRequest();
            SetOtherHeaders(headers.ToString());
            SetUrl(url);
            SetVerb("UNLOCK");
            try
            {
                DoRequest(2);
            }
            finally
            {
                SetVerb("");
            }
        }

        /// <summary> Initiates an MKCOL operation. MkCol creates a new collection
        ///	(directory) in the resource store.  </summary>
        public void CreateCollection(string url)
        {
            PrepareRequest();
            SetOtherHeaders(CreateRequestBuilder().ToString());
            SetUrl(url);
            SetVerb("MKCOL");
            try
            {
                DoRequest(2);
            }
            finally
            {
                SetVerb("");
            }
            // A 207 Multi-Status reply means part of the operation failed, so it is raised as
            // error 471. No other status is checked here.
            if (StatusCodeOf(GetStatusLine()).Equals("207"))
            {
                throw new EngineException(471, "Server error: " + GetStatusLine());
            }
        }

        /// <summary>
        /// The if-condition is passed to the base call only for this request, and "" is passed in
        /// the finally block even if the request throws.
        /// </summary>
        public void PutResource(string url)
        {
            try
            {
                PrepareRequest();
                this.x(ifCondition);
                SetOtherHeaders(CreateRequestBuilder().ToString());
                SetUrl(url);
                DoRequest(1);
            }
            finally
            {
                this.x("");
            }
        }

        /// <summary>
        /// The given bytes are used as post data for SendPost, and the post data is reset
        /// afterwards whether or not the send succeeds.
        /// </summary>
        public void PutData(string url, byte[] data)
        {
            PrepareRequest();
            SetPostData(data);
            SetOtherHeaders(CreateRequestBuilder().ToString());
            try
            {
                base.SendPost(url);
            }
            finally
            {
                SetPostData(IEngineAccess.X);
            }
        }

        /// <summary>
        /// Follows the same pattern as PutResource: the if-condition is set for one base send and
        /// then cleared in finally.
        /// </summary>
        public void GetResource(string url)
        {
            try
            {
                PrepareRequest();
                T(ifCondition);
                SetOtherHeaders(CreateRequestBuilder().ToString());
                base.SendPut(url);
            }
            finally
            {
                T("");
            }
        }

        /// <summary> Initiates a COPY operation. This method can be used to copy resources
        ///	within a collection and from one collection to another.  </summary>
        public void CopyResource(string source, string destination)
        {
            SendCopyOrMove("COPY", source, destination);
        }

        /// <summary> Initiates a MOVE operation. The resource at the specified source URL
        ///	will be moved to the location specified in the Destination URL.  </summary>
        public void MoveResource(string source, string destination)
        {
            SendCopyOrMove("MOVE", source, destination);
        }

        /// <summary> Initiates a DELETE operation.  </summary>
        public void DeleteResource(string url)
        {
            PrepareRequest();
            SetOtherHeaders(CreateRequestBuilder().ToString());
            SetUrl(url);
            SetVerb("DELETE");
            try
            {
                DoRequest(2);
            }
            finally
            {
                SetVerb("");
            }
            // As with MKCOL, a 207 reply is turned into error 471 after the verb has been cleared.
            if (StatusCodeOf(GetStatusLine()).Equals("207"))
            {
                throw new EngineException(471, "Server error: " + GetStatusLine());
            }
        }

        /// <summary> Initiates a PROPFIND operation, and retrieves the property names for a
        ///	resource.  </summary>
        public void ListPropertyNames(string url)
        {
            // The prefix is read before BuildNamespaceDeclarations adds any DAV binding. With an
            // empty namespace list, the prefix is therefore "" and the default binding is
            // declared.
            string prefix = GetNamespacePrefix();
            string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                        "<" + prefix + "propfind" + BuildNamespaceDeclarations() + "><" + prefix + "propname/></" + prefix + "propfind>";
            SendDavRequest(url, "PROPFIND", body);
        }

        /// <summary> Initiates a PROPFIND operation, and retrieves the resource's properties.
        ///	All the resource's properties are retrieved when no properties are
        ///	specified.  </summary>
        public void FindProperties(string url)
        {
            // The body is built before SendDavRequest clears properties and namespaces, so those
            // settings apply to this one request only.
            SendDavRequest(url, "PROPFIND", BuildPropFindBody());
        }

        /// <summary> Initiates a PROPPATCH operation, used to set or remove resource
        ///	properties.  </summary>
        public void PatchProperties(string url)
        {
            // BuildPropertyUpdateBody throws 477 before anything is sent when no property has an
            // operation.
            SendDavRequest(url, "PROPPATCH", BuildPropertyUpdateBody());
        }

        /// <summary> Initiates a PROPFIND operation to explore a resource hierarchy.  </summary>
        public void ListDirectory(string url)
        {
            // Old entries are cleared so the list holds only this listing. An empty body is sent,
            // and the request depth comes from the depth field.
            suppressBody = true;
            directoryEntries.Clear();
            SendDavRequest(url, "PROPFIND", "");
            suppressBody = false;
        }

        /// <summary>
        /// Starts from the base text. A "Cache-Control: no-cache" line is added when a value read
        /// from the connection settings is non-empty.
        /// </summary>
        protected internal StringBuilder CreateRequestBuilder()
        {
            StringBuilder builder = new StringBuilder(baseUrl);
            if (GetConnectionSettings().Gi().Length > 0)
            {
                builder.Append("Cache-Control: no-cache\r\n");
            }
            return builder;
        }

        private void SendCopyOrMove(string method, string source, string destination)
        {
            // Header order is the base text, Destination, Depth, Overwrite, then If.
            StringBuilder headers = CreateRequestBuilder();
            headers.Append("Destination: ").Append(destination).Append("\r\n");
            AppendDepthHeader(headers);
            if (overwrite)
            {
                headers.Append("Overwrite: ").Append("T").Append("\r\n");
            }
            if (lockToken.Length > 0)
            {
                headers.Append("If: (<").Append(lockToken).Append(">)\r\n");
            }
            if (requestBody.Length > 0)
            {
                SetPostData(BufferUtil.ToBytes(requestBody));
            }
            PrepareRequest();
            SetVerb(method);
            SetUrl(source);
            SetOtherHeaders(headers.ToString());
            try
            {
                DoRequest(2);
            }
            finally
            {
                SetVerb("");
            }
            // A 207 reply after COPY or MOVE is raised as error 471.
            if (StatusCodeOf(GetStatusLine()).Equals("207"))
            {
                throw new EngineException(471, "Server error: " + GetStatusLine());
            }
        }

        /// <summary>
        /// Indexed by a property's priority: 1 writes a set block and 2 writes a remove block.
        /// Index 0 is never read, because BuildPropertyUpdateBody skips priority 0.
        /// </summary>
        private static string[] patchOperations = { "", "set", "remove" };

        /// <summary>
        /// Example with prefix "", scope "exclusive", type "write" and owner "a": "&lt;lockinfo
        /// ...&gt;&lt;lockscope&gt;&lt;exclusive/&gt;&lt;/lockscope&gt;&lt;locktype&gt;&lt;write/&gt;&lt;/locktype&gt;&lt;owner&gt;&lt;href&gt;a&lt;/href&gt;&lt;/owner&gt;&lt;/lockinfo&gt;".
        /// An empty scope or type leaves out its element, but the owner element is always written.
        /// </summary>
        private string BuildLockBody()
        {
            StringBuilder builder = new StringBuilder();
            string prefix = GetNamespacePrefix();
            string element;
            builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>").Append("<" + prefix + "lockinfo" + BuildNamespaceDeclarations() + ">");
            if (lockScope.Length > 0)
            {
                element = lockScope;
                // Only the standard scope names get the DAV prefix. Other values are written as
                // given, so they must carry their own prefix if they need one.
                if (element.Equals("exclusive") || element.Equals("shared"))
                {
                    element = prefix + element;
                }
                builder.Append("<" + prefix + "lockscope>").Append("<").Append(element).Append("/>").Append("</" + prefix + "lockscope>");
            }
            if (lockType.Length > 0)
            {
                element = lockType;
                if (element.Equals("write"))
                {
                    element = prefix + element;
                }
                builder.Append("<" + prefix + "locktype>").Append("<").Append(element).Append("/>").Append("</" + prefix + "locktype>");
            }
            builder.Append("<" + prefix + "owner>").Append("<" + prefix + "href>").Append(lockOwner).Append("</" + prefix + "href>").Append("</" + prefix + "owner>");
            builder.Append("</" + prefix + "lockinfo>");
            return builder.ToString();
        }

        /// <summary>
        /// Bindings with the "xmlns" prefix or an empty prefix are ignored. When several bindings
        /// qualify, the last one wins, because the loop does not stop at a match. Example: bindings
        /// D and E for "DAV:" give "E:".
        /// </summary>
        protected internal virtual string GetNamespacePrefix()
        {
            string prefix = "";
            for (int i = 0; i < namespaceDeclarations.Size(); i++)
            {
                NamespaceBinding binding = (NamespaceBinding)namespaceDeclarations.ItemAt(i);
                if (binding.GetUri().Equals("DAV:") && binding.GetPrefix().Length > 0 && !binding.GetPrefix().Equals("xmlns"))
                {
                    prefix = ((NamespaceBinding)namespaceDeclarations.ItemAt(i)).GetPrefix() + ":";
                }
            }
            return prefix;
        }

        /// <summary>
        /// An empty property list asks for all properties. Otherwise each property becomes an empty
        /// element, for example "&lt;getetag/&gt;", under prop.
        /// </summary>
        private string BuildPropFindBody()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            string prefix = GetNamespacePrefix();
            builder.Append("<" + prefix + "propfind" + BuildNamespaceDeclarations() + ">");
            if (properties.Size() == 0)
            {
                builder.Append("<" + prefix + "allprop/>");
            }
            else
            {
                builder.Append("<" + prefix + "prop>");
                for (int i = 0; i < properties.Size(); i++)
                {
                    DavProperty property = GetProperty(i);
                    // A property with its own namespace uses that namespace's declared prefix, or
                    // no prefix if none is found. A property without a namespace uses the DAV
                    // prefix.
                    builder.Append("<").Append(property.GetXmlNamespace().Length > 0 ? PrefixForNamespace(property.GetXmlNamespace()) : prefix).Append(property.GetName() + "/>");
                }
                builder.Append("</" + prefix + "prop>");
            }
            builder.Append("</" + prefix + "propfind>");
            return builder.ToString();
        }

        /// <summary>
        /// Returns the first non-default prefix bound to the URI, with ":" added. It returns ""
        /// when the URI is bound only as the default namespace or not bound at all.
        /// </summary>
        private string PrefixForNamespace(string uri)
        {
            for (int i = 0; i < namespaceDeclarations.Size(); i++)
            {
                NamespaceBinding binding = (NamespaceBinding)namespaceDeclarations.ItemAt(i);
                if (binding.GetUri().Equals(uri) && !binding.GetPrefix().Equals("xmlns"))
                {
                    return binding.GetPrefix() + ":";
                }
            }
            return "";
        }

        /// <summary>
        /// Example with prefix "": priority 1, name "displayname" and content "Doc" give
        /// "&lt;set&gt;&lt;prop&gt;&lt;displayname&gt;Doc&lt;/displayname&gt;&lt;/prop&gt;&lt;/set&gt;".
        /// Priority 2 with empty content gives
        /// "&lt;remove&gt;&lt;prop&gt;&lt;displayname/&gt;&lt;/prop&gt;&lt;/remove&gt;".
        /// </summary>
        private string BuildPropertyUpdateBody()
        {
            StringBuilder builder = new StringBuilder();
            string prefix = GetNamespacePrefix();
            builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>").Append("<" + prefix + "propertyupdate" + BuildNamespaceDeclarations() + ">");
            bool hasOperation = false;
            for (int i = 0; i < properties.Size(); i++)
            {
                int operation = GetProperty(i).GetPriority();
                if (operation == 0)
                {
                    continue;
                }
                else
                {
                    hasOperation = true;
                }
                DavProperty property = GetProperty(i);
                builder.Append("<" + prefix + patchOperations[operation] + ">")
                .Append("<" + prefix + "prop>")
                .Append("<").Append(property.GetXmlNamespace().Length > 0 ? PrefixForNamespace(property.GetXmlNamespace()) : prefix).Append(property.GetName());
                if (property.GetContent().Length > 0)
                {
                    builder.Append(">" + property.GetContent() + "</").Append(property.GetXmlNamespace().Length > 0 ? PrefixForNamespace(property.GetXmlNamespace()) : prefix).Append(property.GetName() + ">");
                }
                else
                {
                    builder.Append("/>");
                }
                builder.Append("</" + prefix + "prop>").Append("</" + prefix + patchOperations[operation] + ">");
            }
            // Raised when the list is empty or every priority is 0, so PROPPATCH is never sent
            // without an operation.
            if (!hasOperation)
            {
                throw new EngineException(477, "PatchProperties cannot be performed when no property operations are specified.");
            }
            builder.Append("</" + prefix + "propertyupdate>");
            return builder.ToString();
        }

        protected internal void SendDavRequest(string url, string method, string body)
        {
            // PrepareRequest runs first because it resets the engine, and the headers, content
            // type, verb, URL and body set next must survive it.
            PrepareRequest();
            StringBuilder headers = CreateRequestBuilder();
            AppendDepthHeader(headers);
            SetOtherHeaders(headers.ToString());
            SetRequestContentType("text/xml; charset=\"utf-8\"");
            SetVerb(method);
            SetUrl(url);
            SetPostData(BufferUtil.ToBytes(body));
            parseMode = 1;
            // Properties and namespaces are emptied only after the caller has built the body,
            // which leaves room for the results of this request.
            properties.SetLength(0);
            namespaceDeclarations.Clear();
            multiStatusParser.Reset();
            try
            {
                DoRequest(2);
            }
            finally
            {
                // Post data, verb and parseMode are reset even when DoRequest throws, so later
                // transfers are not parsed as multistatus data.
                SetPostData(IEngineAccess.X);
                SetVerb("");
                parseMode = 0;
            }
        }

        /// <summary>
        /// The base reset wipes per-request state. The charset and a clone of the connection
        /// settings are saved first and restored afterwards, together with the credentials.
        /// </summary>
        protected internal void PrepareRequest()
        {
            ConnectionSettings settings = null;
            string saved = GetCharset();
            try
            {
                // If cloning fails, settings stays null and the settings left by the base reset
                // are kept.
                settings = (ConnectionSettings)GetConnectionSettings().Clone();
            }
            catch (Exception)
            {
            }
            base.l();
            this.Q(saved);
            yZ(userName);
            KB(password);
            if (settings != null)
            {
                SetConnectionSettings(settings);
            }
        }

        public override void OnTransfer(int direction, long bytesTransferred, byte[] data)
        {
            if (events != null)
            {
                events.FireTransfer(direction, bytesTransferred, je[direction].M(bytesTransferred), data);
                try
                {
                    // Only incoming data (direction 1) is parsed, and only during a SendDavRequest
                    // call with a 2xx status. Each chunk is turned into text and passed to the
                    // parser as it arrives.
                    if (direction == 1 && parseMode == 1 && StatusCodeOf(GetStatusLine()).StartsWith("2"))
                    {
                        try
                        {
                            String text = BufferUtil.ToText(data);
                            multiStatusParser.R(text);
                        }
                        catch (EngineException exception)
                        {
                            // A parser error is handed to J instead of being thrown out of the
                            // transfer callback.
                            J(exception);
                        }
                    }
                }
                catch (EngineException)
                {
                }
            }
        }

        public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra)
        {
            if (events != null)
            {
                events.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }

        public override void OnConnected(int statusCode, string description)
        {
            if (events != null)
            {
                events.FireConnected(statusCode, description);
            }
        }

        /// <summary>
        /// The base class handles the disconnect before the owner is told about it.
        /// </summary>
        public override void OnDisconnected(int statusCode, string description)
        {
            base.OnDisconnected(statusCode, description);
            if (events != null)
            {
                events.FireDisconnected(statusCode, description);
            }
        }

        /// <summary>
        /// Headers are passed on only while o is null. The same rule applies to cookies in
        /// OnSetCookie.
        /// </summary>
        public override void OnHeader(string field, string value)
        {
            if (events != null && this.o == null)
            {
                events.FireHeader(field, value);
            }
        }

        public override void OnRedirect(string location, bool[] accept)
        {
            if (events != null)
            {
                events.FireRedirect(location, accept);
            }
        }

        public override void OnStatus(string httpVersion, int statusCode, string description)
        {
            if (events != null)
            {
                events.FireStatus(httpVersion, statusCode, description);
            }
        }

        public override void OnStartTransfer(int direction)
        {
            if (events != null)
            {
                events.FireStartTransfer(direction);
            }
        }

        public override void OnEndTransfer(int direction)
        {
            if (events != null)
            {
                events.FireEndTransfer(direction);
            }
        }

        public override void FireError(int errorCode, string description)
        {
            if (events != null)
            {
                events.FireError(errorCode, description);
            }
        }

        public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure)
        {
            if (events != null && this.o == null)
            {
                events.FireSetCookie(name, value, expires, domain, path, secure);
            }
        }

        public void OnResourceProperties(string resourceUri, string resourceProperties)
        {
            if (events != null)
            {
                events.FireResourceProperties(resourceUri, resourceProperties);
            }
        }

        /// <summary>
        /// Example with maxResources 2: the third entry is not stored but is still reported to the
        /// owner. A cap of 0, or any negative value other than -1, stores no entries.
        /// </summary>
        public virtual void OnDirectoryEntry(string resourceUri, string displayName, string contentLanguage, string contentLength, string contentType, string lastModified)
        {
            if (maxResources == -1 || (maxResources > 0 && directoryEntries.Size() < maxResources))
            {
                XmlQualifiedName entry = new XmlQualifiedName(resourceUri, displayName, contentLanguage, contentLength, contentType, lastModified);
                directoryEntries.AddItem(entry);
            }
            // The event fires for every entry, whether or not it was stored.
            if (events != null)
            {
                events.FireDirList(resourceUri, displayName, contentLanguage, contentLength, contentType, lastModified);
            }
        }
    }
}
