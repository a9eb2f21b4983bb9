/*
 * Runs the client side of an XMPP session over the base connection. Every outgoing stanza is built
 * as a string and goes through Send. Incoming bytes go from OnData to incomingParser, and
 * OnXmlElement loads each complete element into stanzaDoc and passes it to ParseFeatures,
 * HandlePresence, HandleMessage or HandleIq. Blocking requests use SendAndWait: ExpectResponse
 * records the reply wanted, and the caller calls eG() under lock fc until OnXmlElement matches
 * that reply and clears awaitingResponse. Connect runs a fixed chain (stream, authentication,
 * optional zlib, bind, session, roster, presence), and SASL success and compression each reset
 * state and reopen the stream. File transfers and HTML body splitting use the transfers list and
 * htmlDoc with the content callbacks at the end.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;

namespace Xmpp {

    internal sealed class XmppClient : IReplyProvider, IXmlContentEvents {
    #region Public Methods

        /// <summary>
        /// Takes parent as the event sink only when it implements IXmppEvents; otherwise events
        /// stays null, and every Notify and Fire wrapper below does nothing until SetEventSink
        /// supplies one. Of the four helpers, only incomingParser and htmlDoc get this instance as
        /// their first argument. An EngineException from Initialize is swallowed, so construction
        /// completes even if some defaults could not be applied.
        /// </summary>
        public XmppClient(object parent, object control) : base(parent, control) {
            if (parent is IXmppEvents) {
                events = (IXmppEvents)parent;
            }

            CharsetInfo.h("utf-8");
            CharsetInfo.C("utf-8");

            outgoingValidator = new XmppStreamHandler(null, control);
            outgoingValidator.f(false);
            incomingParser = new XmppStreamHandler(this, control);
            incomingParser.f(false);

            stanzaDoc = new XmlDoc(null, control);
            stanzaDoc.f(false);
            htmlDoc = new XmlDoc(this, control);
            htmlDoc.f(false);

            try {
                Initialize();
            }
            catch (EngineException) {}
        }
        
        /// <summary>
        /// Keeps the typed events reference in step with the sink given to the base class. A sink
        /// that does not implement IXmppEvents leaves the previous events value in place instead of
        /// clearing it.
        /// </summary>
        public override void SetEventSink(object sink) {
            if (sink is IXmppEvents) {
                events = (IXmppEvents)sink;
            }
            base.SetEventSink(sink);
        }

        /// <summary>
        /// Each helper is disposed only if it is not null, and the base disposal runs last.
        /// </summary>
        public override void Dispose(bool disposing) {
            if (outgoingValidator != null) outgoingValidator.Dispose();
            if (incomingParser != null) incomingParser.Dispose();

            if (stanzaDoc != null) stanzaDoc.Dispose();
            if (htmlDoc != null) htmlDoc.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Looks a registration field up in registrationFields by its exact name. With create true,
        /// a missing entry is added with an empty value, which is how SubmitRegistration can always
        /// fill username and password. With create false, a missing name returns null.
        /// </summary>
        public StringPair GetRosterEntry(string name, bool create) {
            StringPair entry = (StringPair)SyncHelper.O(registrationFields, name);
            if (entry == null && create) {
                entry = new StringPair(name, "");
                SyncHelper.Put(registrationFields, name, entry);
            }
            return entry;
        }

        /// <summary>
        /// Returns the field itself rather than a copy, so changes made by callers also change what
        /// SubmitRegistration sends.
        /// </summary>
        public System.Collections.Hashtable RosterTable() {
            return registrationFields;
        }

        public string AuthorizationIdentity() {
            return authorizationIdentity;
        }

        public void SetAuthorizationIdentity(string identity) {
            authorizationIdentity = identity;
        }

        public string LoginIdentity() {
            string identity = jid.User;
            string domain = "";
            if (serviceDomain.Length > 0) {
                domain = serviceDomain;
            } else if (!BufferUtil.EqualsIgnoreCase(serverOverride, ServerHostName())) {
                domain = serverOverride;
            } else if (!BufferUtil.EqualsIgnoreCase(this.serverName, DefaultServerName())) {
                domain = this.serverName;
            }
            if (domain.Length > 0) {
                identity = identity + "@" + domain;
            }
            return identity;
        }

        public string UserName() {
            return jid.User;
        }

        /// <summary>
        /// Throws 602 while NA() holds. Otherwise it rebuilds the whole jid from the new user,
        /// ServiceDomain() and Resource(), so the domain part becomes serviceDomain rather than the
        /// previous jid domain.
        /// </summary>
        public void ChangeUserName(string userName) {
            if (NA()) {
                throw new EngineException(602, "Cannot change User while connected.");
            }
            SetIdentity(userName, ServiceDomain(), Resource());
        }

        /// <summary>
        /// serverOverride takes priority over the jid domain. ToJid uses this value as the default
        /// domain for addresses.
        /// </summary>
        public string ServerAddress() {
            if (serverOverride.Length > 0) {
                return serverOverride;
            }
            return jid.Domain;
        }

        public void SetServerOverride(string value) {
            serverOverride = (value == null)? "" : value;
        }

        public string ServerHostName() {
            if (serverName.Length > 0) {
                return serverName;
            }
            return DefaultServerName();
        }

        /// <summary>
        /// An explicit call clears serverNameAutoSet, so a later SetServerHost will not wipe this
        /// value.
        /// </summary>
        public void SetServerName(string value) {
            serverName = (value == null)? "" : value;
            serverNameAutoSet = false;
        }

        public string ServiceDomain() {
            return serviceDomain;
        }

        public void SetServiceDomain(string value) {
            serviceDomain = (value == null)? "" : value;
        }

        public string Password() {
            return password;
        }

        public void SetPassword(string value) {
            password = value;
        }

        public string Resource() {
            return jid.Resource;
        }

        /// <summary>
        /// Unlike ChangeUserName, this passes ServerAddress() as the domain, so a set
        /// serverOverride replaces the jid domain here.
        /// </summary>
        public void ChangeResource(string resource) {
            if (NA()) {
                throw new EngineException(602, "Cannot change Resource while connected.");
            }
            SetIdentity(UserName(), ServerAddress(), resource);
        }

        /// <summary>
        /// Every outgoing address is resolved against ServerAddress(); the Jid constructor decides
        /// how a missing domain is filled in.
        /// </summary>
        public Jid ToJid(string address) {
            return new Jid(address, ServerAddress());
        }

        public string FullJid() {
            return jid.FullJid;
        }

        /// <summary>
        /// Reset runs before Parse so that no part of the previous identity survives. The bind
        /// reply handler calls this with the whole bound JID as user and empty domain and resource.
        /// </summary>
        public void SetIdentity(string user, string domain, string resource) {
            jid.Reset();
            jid.Parse(user, domain, resource);
        }

        public int PresenceCode() {
            return presenceCode;
        }

        /// <summary>
        /// code indexes PresenceDescriptions, so only 0 to 4 are valid. Any status text set earlier
        /// is replaced by that description.
        /// </summary>
        public void SetPresenceCode(int code) {
            SetPresence(code, PresenceDescriptions[code]);
        }

        
        /// <summary>
        /// Sends only while NA() holds and IgnorePresence is off. Going available sends a bare
        /// presence and then, through SetPresence, a second presence with show and status. Going
        /// unavailable sends the unavailable stanza only if available was already true. The flag is
        /// stored in every case, even when nothing is sent.
        /// </summary>
        public void SetAvailable(bool value) {
            if (NA() && !ignorePresence) {
                if (value) {
                    Send("<presence/>");
                    SetPresence(presenceCode, statusText);
                }
                else if (available) {
                    Send("<presence type='unavailable'/>");
                }
            }
            available = value;
        }

        public string StatusText() {
            return statusText;
        }

        public void SetStatusText(string value) {
            SetPresence(presenceCode, value);
        }

        /// <summary>
        /// This is a reference comparison: only the shared AllAuthMethods array prints as '*'. A
        /// filtered array holding every method prints as a joined list.
        /// </summary>
        public string AuthMethodList() {
            if (authMethods == AllAuthMethods) {
                return "*";
            }
            return BufferUtil.Join(authMethods, ",");
        }

        /// <summary>
        /// authMethods is assigned before the emptiness check, so after the 202 exception it holds
        /// the empty array.
        /// </summary>
        public void SetAuthMethodList(string value) {
            authMethods = FilterAuthMethods(value);
            if (authMethods.Length == 0) {
                string message = "Invalid argument: authentication method list contained no recognizable methods.";
                throw new EngineException(202, message);
            }
        }

        public string DefaultAuthMethodList() {
            return BufferUtil.Join(defaultAuthMethods, ",");
        }

        public void SetDefaultAuthMethods(string value) {
            defaultAuthMethods = FilterAuthMethods(value);
        }

        /// <summary>
        /// '*' returns AllAuthMethods itself. Otherwise each comma-separated entry is compared
        /// case-insensitively with AllAuthMethods, and the canonical spelling is kept in the
        /// caller's order. Unknown names are dropped and repeats are kept. Example:
        /// 'sasl/plain,foo,AuthIQ/Digest' yields SASL/PLAIN then AuthIQ/Digest.
        /// </summary>
        public static string[] FilterAuthMethods(string methods) {
            if (methods.Equals("*")) {
                return AllAuthMethods;
            }
            string[] requested = BufferUtil.Split(methods, ",", true, false);
            ObjectList supported = new ObjectList();
            for (int index = 0; index < requested.Length; index++) {
                string method = requested[index];
                for (int known = 0; known < AllAuthMethods.Length; known++) {
                    if (BufferUtil.EqualsIgnoreCase(method, AllAuthMethods[known])) {
                        supported.Add(AllAuthMethods[known]);
                    }
                }
            }
            return (string[])supported.ToArray(typeof(string));
        }

        public string DefaultServerName() {
            return Nw();
        }

        /// <summary>
        /// Passes the host to ef, then manages serverName automatically. The two listed hosts set
        /// serverName to the mapped domain and mark it as auto-set. Any other host clears
        /// serverName only if it was auto-set, so a value given through SetServerName survives host
        /// changes.
        /// </summary>
        public void SetServerHost(string host) {
            ef(host);  // hostname

            // talk.google.com and talkx.l.google.com map to the gmail.com domain
            if (BufferUtil.EqualsIgnoreCase(host, "talk.google.com") || BufferUtil.EqualsIgnoreCase(host, "talkx.l.google.com")) {
                SetServerName("gmail.com");
                // The flag must be set after SetServerName, because that call resets it to false.
                serverNameAutoSet = true;
            }
            else if (serverNameAutoSet) {
                SetServerName("");
                serverNameAutoSet = false;
            }
        }

        public int GetPort() {
            return Nr();
        }

        public void SetPort(int port) {
            eb(port);
        }

        public string OutgoingBuffer() {
            return outgoingBuffer.ToString();
        }

        /// <summary>
        /// The buffer is inserted as raw XML into the next message by SendMessage and cleared
        /// afterwards; null becomes empty.
        /// </summary>
        public void SetOutgoingBuffer(string value) {
            lock (fc) {
                outgoingBuffer.Length = 0;
                outgoingBuffer.Append((value == null)? "": value);
            }
        }

        public string Thread() {
            return thread;
        }

        public void SetThread(string value) {
            lock (fc) {
                thread = value;
            }
        }

        public string Subject() {
            return subject;
        }

        public void SetSubject(string value) {
            lock (fc) {
                subject = value;
            }
        }

        public int MessageTypeIndex() {
            return messageTypeIndex;
        }

        public void SetMessageTypeIndex(int value) {
            lock (fc) {
                messageTypeIndex = value;
            }
        }

        public string Body() {
            return body;
        }

        public void SetBody(string value) {
            body = value;
        }

        public string HtmlBody() {
            return htmlBody;
        }

        /// <summary>
        /// With ParseHTML on, new builders are created before htmlDoc.R so that the content
        /// callbacks below, which append to htmlBuilder and plainTextBuilder, start empty.
        /// Afterwards htmlBody and body are both replaced by what the builders hold, so an earlier
        /// SetBody value is lost. With ParseHTML off, the value is stored as given and body is left
        /// alone.
        /// </summary>
        public void SetHtmlBody(string value) {
            if (parseHtml) {
                htmlBuilder = new StringBuilder();
                plainTextBuilder = new StringBuilder();

                htmlDoc.R(value);

                htmlBody = htmlBuilder.ToString();
                body = plainTextBuilder.ToString();
            }
            else {
                htmlBody = value;
            }
        }

        public string LastReceivedBody() {
            return lastMessageXml;
        }

        public string DelayStamp() {
            return delayStamp;
        }
        
        public string LocalFilePath() {
            return localFile;
        }

        public void SetLocalFilePath(string value) {
            localFile = value;
        }

        public string SavePath() {
            return savePath;
        }

        public void SetSavePath(string value) {
            savePath = value;
        }

        /// <summary>
        /// Validates the index and fills an empty slot with a new PresenceInfo, so a valid index
        /// never returns null.
        /// </summary>
        public PresenceInfo GetBuddy(int index) {
            EnsureBuddy(index);
            return (PresenceInfo)buddies.GetItem(index);
        }

        private void SetBuddy(int index, PresenceInfo buddy) {
            EnsureBuddy(index);
            buddies.SetItem(buddy, index);
        }

        /// <summary>
        /// The index must be from 0 to Size()-1; an index outside that range throws 202 instead of
        /// growing the list.
        /// </summary>
        private void EnsureBuddy(int index) {
            if (index < 0 || index >= buddies.Size()) {
                throw new EngineException(202, "Invalid XMPPBuddyIndex.");
            }

            if (buddies.GetItem(index) == null) {
                buddies.SetItem(new PresenceInfo(this), index);
            }
        }

        public ObjectList BuddyList() {
            return buddies;
        }

        public int BuddyCount() {
            return buddies.Size();
        }

        /// <summary>
        /// Each option is either queried, which returns its current value as text, or set from the
        /// option's value, after which the method returns the empty string. Booleans are printed by
        /// string concatenation, so they read 'True' or 'False'. MessageXML,
        /// MessageDeliveryReceiptId and MessageDelayTimestamp only answer queries; setting them
        /// changes nothing. Unknown names go to the base class.
        /// </summary>
        protected internal override string GetConfigValue(ClientOptions option) {
            if (option.Is("MessageXML")) {
                if (option.IsQuery()) {
                    return LastReceivedBody();
                }
            } else if (option.Is("ParseHTML")) {
                if (option.IsQuery()) {
                    return "" + parseHtml;
                }
                parseHtml = option.GetBoolValue();
            } else if (option.Is("AuthorizationIdentity")) {
                if (option.IsQuery()) {
                    return AuthorizationIdentity();
                }
                SetAuthorizationIdentity(option.GetValue());
            } else if (option.Is("DefaultAuthMethods")) {
                if (option.IsQuery()) {
                    return DefaultAuthMethodList();
                }
                SetDefaultAuthMethods(option.GetValue());
            } else if (option.Is("IgnorePresence")) {
                if (option.IsQuery()) {
                    return "" + ignorePresence;
                }
                ignorePresence = option.GetBoolValue();
            } else if (option.Is("RetrieveRoster")) {
                if (option.IsQuery()) {
                    return "" + retrieveRoster;
                }
                retrieveRoster = option.GetBoolValue();
            } else if (option.Is("UseCompression")) {
                if (option.IsQuery()) {
                    return "" + useCompression;
                }
                useCompression = option.GetBoolValue();
            } else if (option.Is("SendSubscriptionResponse")) {
                if (option.IsQuery()) {
                    return "" + sendSubscriptionResponse;
                }
                sendSubscriptionResponse = option.GetBoolValue();
            } else if (option.Is("FireAsMessage")) {
                if (option.IsQuery()) {
                    // The stored form is wrapped in commas so HandleMessage can search for
                    // ',code,' without matching part of a longer code. Example: setting '404,503'
                    // stores ',404,503,'.
                    return ((fireAsMessageCodes.Length > 0)? BufferUtil.Substring(fireAsMessageCodes, 1, fireAsMessageCodes.Length - 1) : fireAsMessageCodes);
                }
                fireAsMessageCodes = "," + option.GetValue() + ",";
            } else if (option.Is("FacebookAccessToken") || option.Is("AccessToken")) {
                if (option.IsQuery()) return accessToken;
                accessToken = option.GetValue();
            } else if (option.Is("FacebookAppId") || option.Is("ClientId")) {
                if (option.IsQuery()) return clientId;
                clientId = option.GetValue();
            } else if (option.Is("EscapeNameAndGroup")) {
                if (option.IsQuery()) return "" + escapeNameAndGroup;
                escapeNameAndGroup = option.GetBoolValue();
            } else if (option.Is("Overwrite")) {
                if (option.IsQuery()) return "" + overwrite;
                overwrite = option.GetBoolValue();
            } else if (option.Is("BlockSize")) {
                if (option.IsQuery()) return "" + blockSize;
                blockSize = option.GetIntValue();
            } else if (option.Is("EnableMessageDeliveryReceipts")) {
                if (option.IsQuery()) return "" + deliveryReceipts;
                deliveryReceipts = option.GetBoolValue();
            } else if (option.Is("MessageDeliveryReceiptId")) {
                if (option.IsQuery()) return deliveryReceiptId;
            } else if (option.Is("MessageId")) {
                if (option.IsQuery()) return "" + messageCounter;
                messageCounter = option.GetIntValue();
            } else if (option.Is("MessageDelayTimestamp")) {
                if (option.IsQuery()) return DelayStamp();
            } else {
                return base.GetConfigValue(option);
            }
            return "";
        }

        /// <summary>
        /// Clearing the jid domain first means ChangeUserName rebuilds the domain only from
        /// ServiceDomain(). ChangeUserName throws if NA() already holds. If Connect fails, the
        /// partial session is torn down with Disconnect before the same exception is rethrown.
        /// </summary>
        public void Login(string user, string pass) {

            jid.Domain = "";
            ChangeUserName(user);
            SetPassword(pass);
            this.Z();
            try {
                Connect();
            }
            catch (EngineException ex) {
                Disconnect();
                throw ex;
            }
        }

        /// <summary>
        /// Sets the construction defaults: the resource name, keep-alive, port 5222, and an empty
        /// host, which also clears any auto-set serverName. ResetState runs last so the handlers
        /// and stanzaDoc start in their pre-handshake configuration.
        /// </summary>
        private void Initialize() {
            ChangeResource("IP*Works! XMPP Agent");
            SetKeepAlive(true);
            W(20);
            SetServerHost("");
            SetPort(5222);
            ResetState();
        }

        /// <summary>
        /// Returns all per-stream state to its pre-handshake values. It runs before every new
        /// stream header: the first connect, each restart after SASL success, and after
        /// compression. Feature flags, the server mechanism and compression lists, the stream id
        /// and the version must therefore be collected again from the new stream. iqCounter
        /// restarts at 0, so iq ids repeat across streams.
        /// </summary>
        private void ResetState() {
            incomingParser.Reset();
            incomingParser.SetBuildDom(false);
            incomingParser.SetValidate(true);
            outgoingValidator.Reset();
            outgoingValidator.SetBuildDom(false);
            outgoingValidator.SetValidate(true);

            stanzaDoc.Reset();
            stanzaDoc.SetCacheContent(true);
            stanzaDoc.SetBuildDom(true);

            streamId = "";
            streamVersion = 0;
            bindRequired = false;
            sessionRequired = false;
            skipMechanisms = false;
            featuresReceived = false;
            iqCounter = 0;
            lastId = "";
            it = "";
            awaitingResponse = false;
            streamOpen = false;
            streamStarted = false;

            serverAuthMethods.SetLength(0);
            compressionMethods.SetLength(0);
        }

        /// <summary>
        /// true always runs a full Connect; false calls es(false), and only while NA() holds.
        /// </summary>
        public void SetConnected(bool value) {
            if (value)
                Connect();
            else if (NA())
                es(false);
        }

        /// <summary>
        /// The whole login runs under lock fc, and the order matters. The features received in
        /// OpenStreams fill serverAuthMethods and compressionMethods, which Authenticate and
        /// NegotiateCompression read. SASL success and compression each reopen the stream, and
        /// bindRequired and sessionRequired are read from the features of the latest stream.
        /// base.Q() runs in finally whether or not a step threw.
        /// </summary>
        public void Connect() {
			lock (fc) {
				try {	
					ResetState();
					OnTrace(2, "Connecting to server.");
					a(true, true);
					OnTrace(2, "Opening XML streams.");
					OpenStreams();
					Authenticate();
					// compressionMethods comes from the most recent features, which after SASL
					// success are those of the authenticated stream.
					if (useCompression && compressionMethods.Size() > 0) {
						NegotiateCompression();
					}
					if (bindRequired) {
						OnTrace(2, "Binding resource.");
						BindResource();
					}
					if (sessionRequired) {
						OnTrace(2, "Initiating IM session.");
						StartSession();
					}
					if (retrieveRoster) {
						RequestRoster();
					}
					OnTrace(2, "Setting status to 'available'.");
					SetAvailable(true);
					OnTrace(2, "Login complete.");
				}
				finally {
					base.Q();
				}
			}
        }

        /// <summary>
        /// Does nothing unless a stream header was sent and NA() holds. Pending transfers are
        /// cancelled and unavailable presence is sent before the end tag. The finally block always
        /// calls a(false, false), keeps calling eG() until NA() is false, and then calls C(), even
        /// if a send failed.
        /// </summary>
        public void Disconnect() {
			lock (fc) {
				if (streamOpen && NA()) {
					try {
						this.Z();
						CancelTransfers();
						SetAvailable(false);
						CloseStreams();
					}
					finally {
						this.a(false, false);
						while (NA()){
							eG();
						}
						C();
					}
				}
			}
		}
		
		/// <summary>
		/// Sends the stream header addressed to ServerHostName() and then calls eG() under lock fc.
		/// The loop ends only when OnStreamStart has set streamStarted and featuresReceived has
		/// been set (by ParseFeatures, or at once for a pre-1.0 header), or when eG() throws.
		/// </summary>
		public void OpenStreams() {
			String header = "" + 
						"<?xml version='1.0'?>" + 
						"<stream:stream to='" + 
						ServerHostName() + 
						"' " + 
						"xmlns='jabber:client' " +
						"xmlns:stream='http://etherx.jabber.org/streams' " +
						"version='1.0'>";
			
			Send(header);
			streamOpen = true;
			lock (fc) {
				while (!streamStarted || !featuresReceived) {
					eG();
				}
			}
		}

		/// <summary>
		/// Validation is switched off on both handlers before the end tag is sent. The end tag
		/// still goes through the compressor, which is ended and dropped only afterwards. Clearing
		/// streamOpen makes a second call do nothing.
		/// </summary>
		public void CloseStreams() {
			if (streamOpen) {
				outgoingValidator.SetValidate(false);
				incomingParser.SetValidate(false);
				Send(StreamEnd);
				streamOpen = false;
				if (compressor != null) {
					compressor.End();
					compressor = null;
				}
			}
		}

		/// <summary>
		/// When NA() is false, opens a temporary stream to server, requests the registration form
		/// and disconnects in finally; when already connected, it reuses the session. The iq reply
		/// passes through HandleIq, which refills registrationFields via ParseRegistrationFields
		/// while SendAndWait is still waiting.
		/// </summary>
		public void RegisterAccount(string server) {
			lock (fc) {
				bool wasDisconnected = !NA();
				if (wasDisconnected) {
					ResetState();
					this.Z();
					SetServerHost(server);
					a(true, true);
					OpenStreams();
				}
				string request = "<iq type='get' id='" + NextId();
				// The to attribute is added only when serverName holds a value, either set
				// explicitly or through SetServerHost's mapping.
				if (serverName != null &&  serverName.Length > 0) {
					request = request + "' to='" + ServerHostName();
				}
				request = request + "'><query xmlns='jabber:iq:register'/></iq>";
				try {
					SendAndWait(request, "iq", "", false);
				}
				finally {
					if (wasDisconnected) {
						Disconnect();
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds registrationFields from the children of /iq/query, keyed by element name with
		/// each element's text as the value. instructions elements and x elements in jabber:x:data
		/// are skipped. Any EngineException raised while navigating is rethrown as 603 with the
		/// original message appended.
		/// </summary>
		private void ParseRegistrationFields() {
			try {
				registrationFields.Clear();
				stanzaDoc.SetXPath("/iq/query");

				int count = stanzaDoc.b().Size();
				// XPath child positions are 1-based, so the loop runs from 1 to count inclusive;
				// the same pattern recurs throughout this class.
				for (int index = 1; index <= count; index++) {
					stanzaDoc.SetXPath("/iq/query/[" + index + "]");
					string name = stanzaDoc.GetElementName();
					if (!BufferUtil.EqualsIgnoreCase(name, "instructions") && !IsElement("x", "jabber:x:data")) {
						SyncHelper.Put(registrationFields, name, new StringPair(name, stanzaDoc.GetElementText()));
					}
				}
			}
			catch (EngineException ex) {
				string message = "XML data is invalid: " + EngineException.T(ex);
				throw new EngineException(603, message);
			}
		}

		public void AddRosterRecord(string name, string value) {
			SyncHelper.Put(registrationFields, name, new StringPair(name, value));
		}

		/// <summary>
		/// Connection handling is the same as in RegisterAccount. Empty username and password
		/// fields are first filled from jid.User and the stored password. Then every field with a
		/// non-empty value becomes a child element of the register query, and fields still empty
		/// are left out.
		/// </summary>
		public void SubmitRegistration(string server) {
			lock (fc) {
				bool wasDisconnected = !NA();
				if (wasDisconnected) {
					ResetState();
					this.Z();
					SetServerHost(server);
					a(true, true);
					OpenStreams();
				}
				StringPair userField = GetRosterEntry("username", true);
				if (userField.GetValue().Length == 0) {
					userField.SetValue(jid.User);
				}
				StringPair passwordField = GetRosterEntry("password", true);
				if (passwordField.GetValue().Length == 0) {
					passwordField.SetValue(password);
				}
				StringBuilder fields = new StringBuilder();

				System.Collections.IEnumerator keys = SyncHelper.T(registrationFields);
				while (keys.MoveNext()) {
					StringPair field = (StringPair)SyncHelper.O(registrationFields, keys.Current);
					if (field.Value.Length > 0) {
                        fields.Append("<" + field.Name + ">" + field.Value + "</" + field.Name + ">");
					}
				}
				string request = "<iq type='set' to='" + ServerHostName() + "' id='" + NextId() + "'>" + 
							"<query xmlns='jabber:iq:register'>" + 
							fields.ToString() + 
							"</query></iq>";
				try {
					SendAndWait(request, "iq", "", false);
				}
				finally {
					if (wasDisconnected) {
						Disconnect();
					}
				}
			}
		}

		/// <summary>
		/// The wait is for a stream:error rather than an iq result. Because the shared StreamError
		/// arrays are passed, SendAndWait skips its disconnect check. ignoreDisconnect is true, and
		/// Disconnect follows whenever the wait returns normally.
		/// </summary>
		public void RemoveRegistration() {
			string request = "<iq " +
						"type='set' " +
						"id='" + NextId() + "'>" +
						"<query xmlns='jabber:iq:register'>" +
						"<remove/>" +
						"</query>" +
						"</iq>";
			SendAndWait(request, StreamErrorElements, StreamErrorNamespaces, true);
			Disconnect();
		}

		/// <summary>
		/// Takes two round trips: a get that lists the fields the server wants, then a set that
		/// answers each field in the server's order. The three checks reject servers offering
		/// neither method and flag combinations the server cannot satisfy, each with 607. In the
		/// loop, digest is written whenever allowDigest is true and the field is present; password
		/// is written only when allowDigest is false. Example: both flags true and the server
		/// offers both fields, so only digest is sent; the password element falls to the last
		/// branch and is echoed only if it had text.
		/// </summary>
		public void AuthenticateIq(bool allowDigest, bool allowPlaintext) {
			string query = "<iq type='get' id='" + NextId() + "'>" +
						"<query xmlns='jabber:iq:auth'>" +
						"<username>" + UserName() + "</username>" +
						"</query>" +
						"</iq>";
			SendRequest(query);

			stanzaDoc.SetXPath("/iq/query/");
			bool hasDigest = stanzaDoc.HasXPath("digest");
			bool hasPassword = stanzaDoc.HasXPath("password");
			if (!hasDigest && !hasPassword) {
				string message = "Cannot authenticate using known IQ authentication methods.";
				throw new EngineException(607, message);
			}
			if (!allowPlaintext && !hasDigest) {
				string message = "Cannot authenticate using digest IQ authentication.";
				throw new EngineException(607, message);
			}
			if (!allowDigest && !hasPassword) {
				string message = "Cannot authenticate using plaintext IQ authentication.";
				throw new EngineException(607, message);
			}
			// The query's children are counted once. Each visit below must end with '..' so that
			// the next '[index]' resolves against the query again.
			int fieldCount = stanzaDoc.b().Size();

			StringBuilder request = new StringBuilder();
			request.Append("<iq type='set' id='" + NextId() + "'>");
			request.Append("<query xmlns='jabber:iq:auth'>");
			for (int index = 1; index <= fieldCount; index++) {
				stanzaDoc.SetXPath("[" + index + "]");
				if (IsElement("resource")) {
					if (Resource().Length > 0) {
						request.Append("<resource>" + Resource() + "</resource>");
					}
					else {
						request.Append("<resource/>");
					}
				} else if (IsElement("username")) {
					request.Append("<username>" + UserName() + "</username>");
				} else if (IsElement("digest") && allowDigest) {
					request.Append("<digest>" + ComputeDigest() + "</digest>");
				} else if (IsElement("password") && !allowDigest) {
					request.Append("<password>" + Password() + "</password>");
				} else if (stanzaDoc.GetElementText().Length > 0) {
					string name = stanzaDoc.GetElementName();
					request.Append("<" + name + ">" + stanzaDoc.GetElementText() + "</" + name + ">");
				}
				stanzaDoc.SetXPath("..");
			}
			request.Append("</query>");
			request.Append("</iq>");
			SendRequest(request.ToString());
		}

		/// <summary>
		/// Runs one SASL exchange chosen by mechanism name, and the checks after the branches read
		/// whatever stanza stanzaDoc holds when the last wait ends. success resets state and
		/// reopens the stream so that new features arrive. failure throws 607, and any other stanza
		/// throws 604.
		/// </summary>
		private void AuthenticateSasl(string method) {
			OnTrace(2, "Authenticating using " + method + ".");
			if (BufferUtil.EqualsIgnoreCase(method, "SASL/PLAIN")) {
				SaslPlainAuth plain = new SaslPlainAuth();
				// SaslPlainAuth builds the credential from LoginIdentity(), the password and
				// authorizationIdentity, and it is encoded with BufferUtil.EncodeText before being
				// placed in the auth element.
				string credential = BufferUtil.EncodeText(1, 
				             plain.BuildCredential(LoginIdentity(), Password(), authorizationIdentity));
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + 
				  credential + 
				  "</auth>", SaslResultElements, SaslResultNamespaces, false);
			}
			else if (BufferUtil.EqualsIgnoreCase(method, "SASL/DIGEST-MD5")) {
				// The first wait is for a challenge, whose text feeds DigestAuth. The response has
				// its CRLFs removed so it stays one element text. The server may reply with
				// success, failure or a second challenge. A second challenge is parsed for rspAuth
				// and answered with an empty response before the final result is awaited.
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", 
				  "challenge", 
				  "urn:ietf:params:xml:ns:xmpp-sasl", 
				  false);
				DigestAuth digest = new DigestAuth();
				digest.SetWrapWidth(1);
				digest.SetDigestUri("xmpp/" + ServerHostName());
				digest.ParseChallenge(stanzaDoc.GetElementText());
				string credential = digest.BuildCredential(UserName(), Password(), authorizationIdentity);
				SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + 
				  credential.Replace("\r\n", "") + 
				  "</response>", 
				  DigestResponseElements, DigestResponseNamespaces, false);
				if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
					digest.ParseChallenge(stanzaDoc.GetElementText());
					rspAuth = digest.GetRspAuth();
					SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", SaslResultElements, SaslResultNamespaces, false);
				}
			 } else if (BufferUtil.EqualsIgnoreCase(method, "SASL/NTLM")) {
			 	// Loops for as long as the server sends challenges, building a new token with S
			 	// each round; a challenge of '=' is passed on as empty text. The loop ends when
			 	// the reply is success or failure.
			 	SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", 
				  "challenge", 
				  "urn:ietf:params:xml:ns:xmpp-sasl", 
				  false);
				while (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
					string challenge = stanzaDoc.GetElementText();
					if (challenge.Equals("="))
						challenge = "";
					string token = S("NTLM", UserName(), Password(), ServerHostName(), challenge);
					SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", 
					  NtlmResponseElements, NtlmResponseNamespaces, false);
				}
			 } else if (BufferUtil.EqualsIgnoreCase(method, "SASL/GSSAPI")) {
			 	// The target comes from V() in the base class and falls back to 'XMPP/' plus Nw()
			 	// when null or empty. After the first challenge, '=' is sent as the response. A
			 	// further challenge is answered with a token from E, built from the challenge text
			 	// and the user name.
			 	string target = base.V();
				if (target == null || target.Length == 0) target = "XMPP/" + Nw();
				string token = S("Kerberos", UserName(), Password(), target, "");

				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + token + "</auth>", 
				  "challenge", 
				  "urn:ietf:params:xml:ns:xmpp-sasl", 
				  false);
				if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
					SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", 
					  GssapiResponseElements, GssapiResponseNamespaces, false);
					if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
						token = E(stanzaDoc.GetElementText(), UserName());

						SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", 
						  GssapiResponseElements, GssapiResponseNamespaces, false);
					}
				}
			 } else if (BufferUtil.EqualsIgnoreCase(method, "SASL/X-FACEBOOK-PLATFORM")) {
				// The response is built in CalWriter from the decoded challenge text, followed by
				// access_token and api_key values taken from accessToken and clientId (set through
				// the AccessToken and ClientId options or their aliases). The result is encoded
				// with BufferUtil.EncodeText.
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", 
				  "challenge", 
				  "urn:ietf:params:xml:ns:xmpp-sasl", 
				  false);
				CalWriter writer = new CalWriter();
				writer.S(BufferUtil.DecodeText(1, stanzaDoc.GetElementText()));
				writer.n('&');
				writer.g('&');
				writer.d("access_token=");
				writer.d(BufferUtil.EncodeText(3, accessToken));
				writer.g('&');
				writer.d("api_key=");
				writer.d(BufferUtil.EncodeText(3, clientId));

				SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + 
				  BufferUtil.EncodeText(1, writer.h()) + 
				  "</response>", 
				  SaslResultElements, SaslResultNamespaces, false);
			} else if (BufferUtil.EqualsIgnoreCase(method, "SASL/X-MESSENGER-OAUTH2")) {
				// accessToken is placed in the auth element as stored, with no encoding applied
				// here.
				SendAndWait("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + 
				  accessToken + 
				  "</auth>", 
				  SaslResultElements, SaslResultNamespaces, false);
			} else if (BufferUtil.EqualsIgnoreCase(method, "SASL/EXTERNAL")) {
				// The auth text is LoginIdentity() encoded with BufferUtil.EncodeText.
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + 
				  BufferUtil.EncodeText(1, LoginIdentity()) + 
				  "</auth>", 
				  SaslResultElements, SaslResultNamespaces, false);
			}
			
			if (IsElement("failure", "urn:ietf:params:xml:ns:xmpp-sasl")) {
				throw new EngineException(607, "SASL authentication failed.");
			}

			if (IsElement("success", "urn:ietf:params:xml:ns:xmpp-sasl")) {
				OnTrace(2, "SASL authentication succeeded. Reopening XML streams.");
				ResetState();
				OpenStreams();
			}
			else {
				throw new EngineException(604, "Invalid server response during SASL authentication.");
			}
		}

		/// <summary>
		/// The outer loop walks authMethods in preference order and the inner loop checks whether
		/// the server listed that method. The first preferred method the server offers wins,
		/// whatever order the server used. Example: authMethods SASL/PLAIN then SASL/DIGEST-MD5,
		/// and the server offers DIGEST-MD5 then PLAIN, so PLAIN is used. After one attempt the
		/// method returns; a failure is not retried with the next method.
		/// </summary>
		private void Authenticate() {
			// authentication methods in order of our preference
			for (int preferred = 0; preferred < authMethods.Length; preferred++) {
				for (int offered = 0; offered < serverAuthMethods.Size(); offered++) {
					if (BufferUtil.EqualsIgnoreCase(authMethods[preferred], (string)serverAuthMethods.GetItem(offered))) {
						if (BufferUtil.EqualsIgnoreCase(authMethods[preferred], "SASL/DIGEST-MD5") || // These are the ones that we currently support
							BufferUtil.EqualsIgnoreCase(authMethods[preferred], "SASL/PLAIN") ||
							BufferUtil.EqualsIgnoreCase(authMethods[preferred], "SASL/NTLM") ||
							BufferUtil.EqualsIgnoreCase(authMethods[preferred], "SASL/GSSAPI") ||
							BufferUtil.EqualsIgnoreCase(authMethods[preferred], "SASL/X-FACEBOOK-PLATFORM") ||
							BufferUtil.EqualsIgnoreCase(authMethods[preferred], "SASL/X-MESSENGER-OAUTH2") ||
							BufferUtil.EqualsIgnoreCase(authMethods[preferred], "SASL/EXTERNAL"))
						{
							AuthenticateSasl(authMethods[preferred]);
						} else if (BufferUtil.EqualsIgnoreCase(authMethods[preferred], "AuthIQ/Digest") || BufferUtil.EqualsIgnoreCase(authMethods[preferred], "AuthIQ/Plaintext")) {
							// Only the IQ variant that matched is passed as true, so
							// AuthenticateIq cannot switch to the other one.
							AuthenticateIq(BufferUtil.EqualsIgnoreCase(authMethods[preferred], "AuthIQ/Digest"), BufferUtil.EqualsIgnoreCase(authMethods[preferred], "AuthIQ/Plaintext"));
						}
						return;
					}
				}
			}
			//if we are still here, none of the preferred authentication methods are supported by the server, just pick one and go with it.
			bool useDigest = false;
			bool usePlaintext = false;
			// These flags collect which IQ variants appear anywhere in authMethods, whether or not
			// the server listed them. If neither appears, 607 is thrown.
			for (int index = 0; index < authMethods.Length; index++) {
				if (BufferUtil.EqualsIgnoreCase(authMethods[index], "AuthIQ/Digest")) {
					useDigest = true;
				} else if (BufferUtil.EqualsIgnoreCase(authMethods[index], "AuthIQ/Plaintext")) {
					usePlaintext = true;
				}
			}
			if (!useDigest && !usePlaintext) { 
				string message = "Cannot authenticate using current AuthMethods.";
				throw new EngineException(607, message);
			}
			AuthenticateIq(useDigest, usePlaintext);
		}

        /// <summary>
        /// Only zlib is recognised. The compressor is installed before ResetState and OpenStreams,
        /// so the new stream header and all later sends are compressed, and OnData decompresses
        /// incoming bytes.
        /// </summary>
        private void NegotiateCompression() {
			//access compression methods in order of our preference
			for (int index = 0; index < compressionMethods.Size(); index++) {
				if (BufferUtil.EqualsIgnoreCase("zlib", (string)compressionMethods.GetItem(index))) {
					SendRequest("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");
					compressor = new ZlibCompressor();
					ResetState();
					OpenStreams();
				}
			}
		}

		/// <summary>
		/// Asks the server to bind Resource(), or to choose a resource when it is empty. The
		/// reply's bind/jid child is applied in HandleIq through SetIdentity, which replaces the
		/// whole jid.
		/// </summary>
		public void BindResource() {
			string header = "<iq type='set' id='" +
						 NextId() + "'>";
			string bind = "";
			string resource = Resource();
			if (resource.Length > 0) {
				bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>" +
					  resource +
					  "</resource></bind>";
			}
			else {
				bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
			}
			string footer = "</iq>";
			SendRequest(header + bind + footer);
        }

		public void StartSession() {
			String request = "<iq type='set' id ='" + NextId() +
				    "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";
			SendRequest(request);
		}


		/// <summary>
		/// The result arrives as an iq with a jabber:iq:roster query, and HandleRoster replaces
		/// buddies with its items.
		/// </summary>
		public void RequestRoster() {
			OnTrace(2, "Retrieving roster (buddy list).");
			string request = "<iq id='" + NextId() + "' type='get'>" +
				    "<query xmlns='jabber:iq:roster'/>" +
				    "</iq>";
			SendRequest(request);
		}

		/// <summary>
		/// Builds one message stanza from the staged thread, subject, body, htmlBody and
		/// outgoingBuffer. Thread, subject and body are escaped, while htmlBody and the buffer go
		/// in as raw XML. When NA() was false beforehand, a Connect is made for this message alone,
		/// followed by one eG() call and a Disconnect. Returns the generated id, 'XMPPMessage' plus
		/// the next message counter value.
		/// </summary>
		public string SendMessage(string to) {
			lock (fc) {
				bool wasDisconnected = !NA();
				string toAttribute = " to='" + ToJid(to).FullJid + "'";
				string fromAttribute = " from='" + FullJid() + "'";
				string typeAttribute = " type='" + MessageTypes[messageTypeIndex] + "'";
				string messageId = "XMPPMessage" + NextMessageId();
				string threadElement = "";
				string subjectElement = "";
				string bodyElement = "";
				string receiptElement = "";
				if (thread.Length > 0) {
					threadElement = "<thread>" + EscapeXml(thread) + "</thread>";
				}
				if (subject.Length > 0) {
					subjectElement = "<subject>" + EscapeXml(subject) + "</subject>";
				}
				if (body.Length > 0) {
					bodyElement = "<body>" + EscapeXml(body) + "</body>";
				}
				else if (htmlBody.Length > 0) {
					bodyElement = "<body/>";
				}
				if (deliveryReceipts) {
					receiptElement = "<request xmlns='urn:xmpp:receipts'/>";
				}
				string message = "<message" + 
							  toAttribute + 
							  fromAttribute + 
							  typeAttribute + 
							  " id='" + messageId + "'>" + 
							  threadElement + 
							  subjectElement + 
							  bodyElement + 
							  htmlBody + 
							  outgoingBuffer.ToString() + 
							  receiptElement + 
							  "</message>";
				// The staged parts are cleared before Send, so they are gone even if connecting or
				// sending throws.
				thread = (subject = (htmlBody = (body = "")));
				outgoingBuffer.Length = 0;
				if (wasDisconnected) {
					Connect();
				}
				Send(message);
				if (wasDisconnected) {
					eG();
					Disconnect();
				}
				return messageId;
			}
		}

		/// <summary>
		/// Passes data to Send unchanged, so it must be complete XML that outgoingValidator.R
		/// accepts.
		/// </summary>
		public void ReceiveNext(string data) {
			Send(data);
		}

		/// <summary>
		/// Reduces the address to its bare JID, grants the subscription, and then sends a plain
		/// directed presence to the same contact.
		/// </summary>
		public void AcceptSubscription(string from) {
			from = ToJid(from).BareJid;
			Send("<presence to='" + from + "' type='subscribed'/>");
			Send("<presence to='" + from + "'/>");
		}

		/// <summary>
		/// The subscription helpers all address the bare JID, so any resource in the argument is
		/// dropped.
		/// </summary>
		public void DenySubscription(string from) {
			Send("<presence to='" + ToJid(from).BareJid + "' type='unsubscribed'/>");
		}

		public void RequestSubscription(string to) {
			Send("<presence to='" + ToJid(to).BareJid + "' type='subscribe'/>");
		}

		public void CancelSubscription(string to) {
			Send("<presence to='" + ToJid(to).BareJid + "' type='unsubscribe'/>");
		}

		/// <summary>
		/// Writes one roster set, where PresenceInfo.Status is read as the comma-separated group
		/// list, Description as the name attribute and Show as the nickname attribute. These are
		/// escaped only when EscapeNameAndGroup is on. An empty name or nickname is left out.
		/// SendRequest waits for the iq result.
		/// </summary>
		public void SendRosterItem(PresenceInfo item) {
			StringBuilder groups = new StringBuilder();
			if (item.Status.Length > 0) {
				StringTokenizer tokenizer = new StringTokenizer(item.Status, ",");
				while (tokenizer.HasMoreTokens()) {
					string group = tokenizer.NextToken();
					if (escapeNameAndGroup) group = EscapeXml(group);
					groups.Append("<group>" + group + "</group>");
				}
			}
			string request = "<iq from='" + FullJid() + "' " +
						"type='set' " +
						"id='" + NextId() + "'>" +
						"<query xmlns='jabber:iq:roster'>" +
						"<item jid='" + item.Jid.BareJid + "'" +
						(item.Description.Length > 0 ? " name='" + (escapeNameAndGroup ? EscapeXml(item.Description) : item.Description) + "'" : "") +
						(item.Show.Length > 0 ? " nickname='" + (escapeNameAndGroup ? EscapeXml(item.Show) : item.Show) + "'" : "") +
						">" +
						groups.ToString() +
						"</item>" +
						"</query>" +
						"</iq>";
			SendRequest(request);
		}

		/// <summary>
		/// Linear search that compares each buddy with the target through PresenceInfo.Equals and
		/// returns the stored item, or null.
		/// </summary>
		private PresenceInfo FindBuddy(Jid target) {
			int index = 0;
			while (index < BuddyCount()) {
				if (GetBuddy(index).Equals(target))
					return GetBuddy(index);
				index++;
			}
			return null;
		}

		/// <summary>
		/// For an unknown contact, a PresenceInfo is built only to send the roster item and is not
		/// added to buddies here. Existing groups come first, then new ones, with duplicates
		/// dropped by exact string match. Example: current 'Friends,Work' plus 'Work,Family' gives
		/// 'Friends,Work,Family'.
		/// </summary>
		public void AddBuddy(string buddyJid, string name, string groups) {
			Jid target = ToJid(buddyJid);
			PresenceInfo buddy = FindBuddy(target);
			if (buddy == null) {
				buddy = new PresenceInfo(this);
				buddy.Jid = target;
				buddy.Description = name;
			}
			string[] currentGroups = BufferUtil.Split(buddy.GetStatus(), ",");
			string[] addedGroups = BufferUtil.Split(groups, ",");
			ObjectList merged = new ObjectList();
			for (int index = 0; index < currentGroups.Length; index++) {
				if (merged.IndexOf(currentGroups[index]) < 0) {
					merged.Add(currentGroups[index]);
				}
			}
			for (int index = 0; index < addedGroups.Length; index++) {
				if (merged.IndexOf(addedGroups[index]) < 0) {
					merged.Add(addedGroups[index]);
				}
			}
			buddy.Status = BufferUtil.Join((string[])merged.ToArray(typeof(string)), ",");
			SendRosterItem(buddy);
		}

		/// <summary>
		/// Unknown contacts are ignored. With groups null or empty, the whole contact is removed
		/// through a subscription='remove' item. Otherwise only the listed groups are taken out and
		/// the rest are sent again. Example: 'Friends,Work,Family' minus 'Work' gives
		/// 'Friends,Family'.
		/// </summary>
		public void RemoveBuddy(string buddyJid, string name, string groups) {
			Jid target = ToJid(buddyJid);
			PresenceInfo buddy = FindBuddy(target);
			if (buddy == null)
				return;
			if (groups == null || groups.Length == 0) {
				string request = "<iq from ='" + FullJid() + "' " +
							"type='set' " +
							"id='" + NextId() + "'>" +
							"<query xmlns='jabber:iq:roster'>" +
							"<item jid='" + target.BareJid + "' subscription='remove'/>" +
							"</query>" +
							"</iq>";
				SendRequest(request);
			}
			else {
				string[] currentGroups = BufferUtil.Split(buddy.GetStatus(), ",");
				string[] removedGroups = BufferUtil.Split(groups, ",");
				ObjectList remaining = new ObjectList();
				for (int index = 0; index < currentGroups.Length; index++) {
					if (remaining.IndexOf(currentGroups[index]) < 0) {
						remaining.Add(currentGroups[index]);
					}
				}
				for (int index = 0; index < removedGroups.Length; index++) {
					remaining.Remove(removedGroups[index]);
				}
				buddy.Status = BufferUtil.Join((string[])remaining.ToArray(typeof(string)), ",");
				SendRosterItem(buddy);
			}
		}

		/// <summary>
		/// Sends the register query with the current user name and the new password, and waits for
		/// the iq result through SendRequest.
		/// </summary>
		public void ChangePassword(string newPassword) {
			string request = "<iq from='" + FullJid() + "' " +
						"type='set' " +
						"id='" + NextId() + "'>" +
						"<query xmlns='jabber:iq:register'>" +
						"<username>" + jid.User + "</username>" +
						"<password>" + newPassword + "</password>" +
						"</query>" +
						"</iq>";
			SendRequest(request);
		}

		/// <summary>
		/// Stores code and status before the NA() check, so values set while not connected are sent
		/// later when Connect calls SetAvailable(true).
		/// </summary>
		public void SetPresence(int code, string status) {
			presenceCode = code;
			statusText = status;
			if (NA()) {
				SendPresence();
			}
		}

		/// <summary>
		/// Unlike the subscription helpers, the probe keeps the full JID with its resource.
		/// </summary>
		public void ProbePresence(string to) {
			Send("<presence type='probe' to='" + ToJid(to).FullJid + "'/>");
		}

		/// <summary>
		/// Starts an outgoing transfer: it opens the source, lets the application accept or rename
		/// it through NotifyStartTransfer, and then sends a stream-initiation offer that lists only
		/// IBB. Tag holds the iq id and Comment the session id, both from NextId(). The transfer
		/// joins transfers only after Send succeeds. The peer's answer is handled in
		/// HandleStreamInitiation, and the data blocks in SendNextBlock.
		/// </summary>
		public void SendFile(string to) {
			if ((localFile == null || localFile.Length <= 0) && sendStream == null) {
				throw new EngineException(610, "LocalFile and SendStream cannot both empty.");
			}
			string toAttribute = " to='" + ToJid(to).FullJid + "'";
			string fromAttribute = " from='" + FullJid() + "'";
			FileTransfer transfer = new FileTransfer(0);
			transfer.Tag = NextId();
			transfer.Comment = NextId();
			try {
				transfer.OpenInput(localFile, sendStream, sendStreamName);
			}
			catch (System.IO.IOException ex) {
				transfer.TryCloseStreams(hx);
				throw new EngineException(611, "Cannot send file: " + ex.Message);
			}

			// One-element arrays act as out parameters that the event handler can change.
			bool[] accept = new bool[1];
			accept[0] = true;
			string[] fileName = new string[1];
			fileName[0] = transfer.FileName;
			NotifyStartTransfer(transfer.BlockSize, transfer.Comment, to, fileName, transfer.LastModified, transfer.Total, accept);
			transfer.FileName = fileName[0];
			// A decline or an emptied file name ends the transfer through EndTransfer, which
			// reports it as failed. Only the empty-name case throws; a plain decline returns
			// without an error.
			if (!(accept[0] && transfer.FileName != null && transfer.FileName.Length > 0)) {
				EndTransfer(transfer, null, false, false);
				if (transfer.FileName == null || transfer.FileName.Length <= 0) {
					throw new EngineException(611, "Cannot send file: filename cannot be empty.");
				}
			}
			else {
				string fileElement = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";
				fileElement = fileElement + " name='" + EscapeXml(transfer.FileName) + "'";
				if (transfer.LastModified != null && transfer.LastModified.Length > 0) {
					fileElement = fileElement + " date='" + transfer.LastModified + "'";
				}
				fileElement = fileElement + " size='" + transfer.Total + "'/>";
				string request = "<iq type='set'" + 
							 " id='" + transfer.Tag + "'" +
							 toAttribute +
							 fromAttribute +
							 "><si xmlns='http://jabber.org/protocol/si' id='" + transfer.Comment + "' profile='http://jabber.org/protocol/si/profile/file-transfer'>" +
							 fileElement +
							 "<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='form'><field var='stream-method' type='list-single'><option><value>http://jabber.org/protocol/ibb</value></option></field></x></feature></si></iq>";
				try {
					Send(request);
					lock (fc) {
						transfers.Add(transfer);
					}
				}
				catch (EngineException ex) {
					EndTransfer(transfer, null, false, false);
					throw ex;
				}
			}
		}

		/// <summary>
		/// A non-null stream clears localFile, so only one source is set when SendFile calls
		/// OpenInput.
		/// </summary>
		public void SetFileStream(MessageStream stream, string name) {
			sendStream = stream;
			sendStreamName = name;
			if (sendStream != null)
				localFile = "";
		}

		public void SetReceiveStream(MessageStream stream) {
			receiveStream = stream;
        }

        /// <summary>
        /// Transfer streams are closed before the base Close runs.
        /// </summary>
        public override void Close() {
			CancelTransfers();
			base.Close();
		}

		/// <summary>
		/// Closes each transfer's streams without sending a close stanza or firing
		/// NotifyEndTransfer, then empties the list.
		/// </summary>
		private void CancelTransfers() {
			for (int index = 0; index < transfers.Size(); index++) {
				((FileTransfer)transfers.ItemAt(index)).TryCloseStreams(hx);
			}
			transfers.Clear();
		}
		
		/// <summary>
		/// Called before the request is sent, so even a reply that arrives at once is matched in
		/// OnXmlElement.
		/// </summary>
		private void ExpectResponse(string[] elements, string[] namespaces) {
			expectedElements = elements;
			expectedNamespaces = namespaces;
			awaitingResponse = true;
			this.Z();
		}
		
		/// <summary>
		/// Looks at the root of the last stanza: an iq of type error becomes an exception, while a
		/// result or a non-iq element returns normally.
		/// </summary>
		private void CheckIqError() {
			stanzaDoc.SetXPath("/");
			if (IsElement("iq")) {
				string type = stanzaDoc.N("type");
				if (BufferUtil.EqualsIgnoreCase(type, "result")) {
					return;
				}
				else if (BufferUtil.EqualsIgnoreCase(type, "error")) {
					ThrowStanzaError();
				}
			}
		}

		/// <summary>
		/// Increments iqCounter and stores the encoded value in lastId. OnXmlElement compares iq
		/// results against lastId when SendRequest waits with no expected elements, so any NextId
		/// or NextMessageId call between a send and its reply moves the expected id.
		/// </summary>
		private string NextId() {
			byte[] counter = BufferUtil.IntBytes(++iqCounter);
			return lastId = BufferUtil.ToText(BufferUtil.Encode(8, counter));
		}

		/// <summary>
		/// Uses the same scheme on messageCounter, which the MessageId option can read or set, and
		/// it also overwrites lastId.
		/// </summary>
		private string NextMessageId() {
			byte[] counter = BufferUtil.IntBytes(++messageCounter);
			return lastId = BufferUtil.ToText(BufferUtil.Encode(8, counter));
		}
		
		private void SendAndWait(string data, string element, string ns, bool ignoreDisconnect) {
			string[] elements = new string[1];
            elements[0] = element;
			string[] namespaces = new string[1];
			namespaces[0] = ns;
			SendAndWait(data, elements, namespaces, ignoreDisconnect);
		}
		
		/// <summary>
		/// Under lock fc, records the expected reply, sends the data, and calls eG() until
		/// OnXmlElement clears awaitingResponse or NA() turns false. If NA() is false afterwards,
		/// the last stanza decides the outcome. A stream:error goes to HandleStreamError and an iq
		/// error throws from CheckIqError. Otherwise 601 is thrown, or, with ignoreDisconnect,
		/// state is reset.
		/// </summary>
		private void SendAndWait(string data, string[] elements, string[] namespaces, bool ignoreDisconnect) {
			lock (fc) {
				ExpectResponse(elements, namespaces);
				Send(data);
				while (awaitingResponse && NA()) {
					eG();
				}
			}
			// This is reference equality, so only the shared StreamError arrays skip the check,
			// not arrays with the same content.
			if (!NA() && elements != StreamErrorElements && namespaces != StreamErrorNamespaces){ // server disconnected
				stanzaDoc.SetXPath("/");
				if (IsElement("stream:error")) HandleStreamError(true);
				else CheckIqError();
				if (ignoreDisconnect) {
					ResetState();
				}
				else {
					throw new EngineException(601, "Server disconnected.");
				}
			}
			C();
		}

		/// <summary>
		/// Empty expectations make OnXmlElement match any non-iq element at once, or an iq whose id
		/// equals lastId and whose type is result. An iq reply of type error is not a match.
		/// </summary>
		private void SendRequest(string data) {
			SendAndWait(data, NoElements, NoElements, false);
		}

		/// <summary>
		/// Each string is passed to outgoingValidator.R, which is reset in finally whatever
		/// happens; an exception from it stops the send. The data is traced, compressed when a
		/// compressor exists, and written only while NA() holds; otherwise nothing is written.
		/// </summary>
		private void Send(string data) {
            this.A();
			lock (fc) {
				try	{
					outgoingValidator.R(data);
				}
				finally	{
					outgoingValidator.Reset();
				}

				if (NA()) {
					OnTrace(0, data);
					it = "";
					if (compressor != null) {
						eD(compressor.Compress(CharsetInfo.e(data)));
					}
					else {
						eD(CharsetInfo.e(data));
					}
				}
			}
		}

		/// <summary>
		/// presenceCode indexes ShowValues, so code 0 sends show 'offline' and code 2 sends 'away'.
		/// The status text is escaped.
		/// </summary>
		private void SendPresence() {
			Send("<presence>" +
			   "<show>" + ShowValues[presenceCode] + "</show>" +
			   "<status>" + EscapeXml(statusText) + "</status>" + 
			   "</presence>");
		}
		
		/// <summary>
		/// The message is the name of the first child element, followed by ': ' and the text of a
		/// str:text child when there is one. An EngineException 600 is passed to d, then J is
		/// called with this.o. Example: a child see-other-host with text 'moved' gives
		/// 'see-other-host: moved'. With reset true, A() is called as well.
		/// </summary>
		private void HandleStreamError(bool reset) {
			int code = 600;
			string message = "XMPP protocol error.";
			stanzaDoc.SetXPath("/");
			if (stanzaDoc.b().Size() > 0) {
				stanzaDoc.SetXPath("[1]");
				message = stanzaDoc.GetElementName();
				stanzaDoc.SetXPath("..");
			}
			if (stanzaDoc.HasXPath("str:text")) {
				stanzaDoc.SetXPath("str:text");
				message = (message.Length > 0 ? message + ": " : "") + stanzaDoc.GetElementText();
				stanzaDoc.SetXPath("..");
			}
			d(new EngineException(code, message));
			J(this.o);
			if (reset) {
				this.A();
			}
		}

		private void ThrowStanzaError() {
			HandleStanzaError(true);
		}
		
		/// <summary>
		/// Reads the error child of the current element. A code attribute appends ' (code)';
		/// without one, a cancel error with exactly one child appends that child's qualified name.
		/// Then the text of the text child, or of the error element itself, is appended after ': ',
		/// or a period if it is empty. Example: code 404 and no text gives 'XMPP protocol error
		/// (404).'. Navigation failures become 603. throwError chooses between throwing and passing
		/// the error to J.
		/// </summary>
		private void HandleStanzaError(bool throwError) {
			string message = "XMPP protocol error";
			EngineException error = null;
			try {
				stanzaDoc.SetXPath("error");
				string code = stanzaDoc.N("code");
				string type = stanzaDoc.N("type");
				if (code.Length > 0) {
					message = message + " (" + code + ")";
				}
				else if (type.Equals("cancel") && stanzaDoc.GetChildCount() == 1) {
					XmlElement condition = (XmlElement)stanzaDoc.b().GetItem(0);
					message = message + " (" + condition.GetQualifiedName() + ")";
				}
				if (stanzaDoc.HasXPath("text")) {
					stanzaDoc.SetXPath("text");
				}
				string text = stanzaDoc.GetElementText();
				if (text.Length > 0) {
					message = message + ": " + text;
				}
				else {
					message = message + ".";
				}
				error = new EngineException(600, message);
			}
			catch (EngineException ex) {
				message = "XML data is invalid: " + EngineException.T(ex);
				error = new EngineException(ex, 603, message);
			}
			if (throwError) {
				throw error;
			}
			else {
				J(error);
			}
		}

		/// <summary>
		/// Only version 1.0 streams are read here, because OnStreamStart already filled the method
		/// list for older ones. SASL names get a 'SASL/' prefix so they compare with the entries in
		/// authMethods. A required starttls throws 605 when ih is false. featuresReceived is set
		/// last, which lets OpenStreams stop waiting.
		/// </summary>
		private void ParseFeatures() {
			if (streamVersion >= 1) {
				for (int index = 1; index <= stanzaDoc.b().Size(); index++) {
					stanzaDoc.SetXPath("[" + index + "]");
					if (IsElement("mechanisms", "urn:ietf:params:xml:ns:xmpp-sasl")) {
						// The inner loop stops early once skipMechanisms is set.
						for (int mechanism = 1; mechanism <= stanzaDoc.b().Size() && !skipMechanisms; mechanism++) {
							stanzaDoc.SetXPath("mechanism[" + mechanism + "]");
							serverAuthMethods.Add("SASL/" + stanzaDoc.GetElementText());
							stanzaDoc.SetXPath("..");
						}
					}
					else if (IsElement("auth", "jabber:iq:auth")) {
						serverAuthMethods.Add("AuthIQ/Plaintext");
						serverAuthMethods.Add("AuthIQ/Digest");
					}
					else if (IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind")) {
						bindRequired = true;
					}
					else if (IsElement("session", "urn:ietf:params:xml:ns:xmpp-session")) {
						sessionRequired = true;
					}
					else if (IsElement("starttls", "urn:ietf:params:xml:ns:xmpp-tls")) {
						if (stanzaDoc.HasXPath("required")) {
							if (!ih) {
								throw new EngineException(605, "TLS required but component is operating in plaintext mode.");
							}
						}
					}
					else if (IsElement("compression", "http://jabber.org/features/compress")) {
						for (int method = 1; method <= stanzaDoc.b().Size(); method++) {
							stanzaDoc.SetXPath("method[" + method + "]");
							compressionMethods.Add(stanzaDoc.GetElementText());
							stanzaDoc.SetXPath("..");
						}
					}
					stanzaDoc.SetXPath("..");
				}
			}
			featuresReceived = true;
		}

		private bool IsElement(string name) {
			return IsElement(name, "");
		}

		/// <summary>
		/// Compares the current stanzaDoc element by exact, case-sensitive name. An empty ns skips
		/// the namespace test, so the one-argument form matches any namespace.
		/// </summary>
		private bool IsElement(string name, string ns) {
			if (ns.Length > 0) {
				if (!stanzaDoc.GetElementNamespace().Equals(ns))
					return false;
			}
			return stanzaDoc.GetElementName().Equals(name);
		}

		private bool IsNamespace(string ns) {
			return stanzaDoc.GetElementNamespace().Equals(ns);
		}

		/// <summary>
		/// Error presences are reported through J without throwing. With SendSubscriptionResponse
		/// on, subscribe requests are answered at once, and accept starts false, so without a
		/// handler that sets it the request is denied. All other presences become NotifyPresence.
		/// </summary>
		private void HandlePresence() {
			string from = stanzaDoc.N("from");
			string to = stanzaDoc.N("to");
			string type = stanzaDoc.N("type");
			if (BufferUtil.EqualsIgnoreCase(type, "error")) {
				HandleStanzaError(false);
			}
			else if (sendSubscriptionResponse && BufferUtil.EqualsIgnoreCase(type, "subscribe")) {
				bool[] accept = new bool[1];
				NotifySubscriptionRequest(from, accept);
				if (accept[0]) {
					AcceptSubscription(from);
				}
				else {
					DenySubscription(from);
				}
			}
			else {
				// The starting code is 0 (offline) when any type attribute is present, and 1
				// (chat) for a plain presence; a show child overrides it. Example: a presence with
				// show 'away' and no status gives code 2 and 'Away.'. A status child that appears
				// after show replaces that text.
				int code = type.Length > 0? 0 : 1;
				string status = "";
				int count = stanzaDoc.b().Size();
				for (int index = 1; index <= count; index++) {
					stanzaDoc.SetXPath("[" + index + "]");
					string name = stanzaDoc.GetElementName();
					if (BufferUtil.EqualsIgnoreCase(name, "show")) {
						string show = stanzaDoc.GetElementText();
						for (int value = 0; value < ShowValues.Length; value++) {
							if (BufferUtil.EqualsIgnoreCase(show, ShowValues[value])) {
								code = value;
								if (status.Length == 0) {
									status = PresenceDescriptions[value];
								}
							}
						}
					}
					else if (BufferUtil.EqualsIgnoreCase(name, "status")) {
						status = stanzaDoc.GetElementText();
					}
					stanzaDoc.SetXPath("..");
				}
				if (status.Length == 0) {
					status = PresenceDescriptions[code];
				}
				NotifyPresence(from, code, status);
			}
		}

		/// <summary>
		/// An unknown type falls back to index 0, 'normal'. An error message fires FireError with
		/// its code, or 700 when the code is not a number, and is passed on as a message only when
		/// that code is listed in FireAsMessage. Known children fill subject, thread, body and
		/// html, delivery receipt children are handled when receipts are enabled, and any other
		/// children are concatenated as XML into the last argument.
		/// </summary>
		private void HandleMessage() {
			string from = stanzaDoc.N("from");
			string to = stanzaDoc.N("to");
			string id = stanzaDoc.N("id");
			string type = stanzaDoc.N("type");
			int typeIndex = 0;
			for (int index = 0; index < MessageTypes.Length; index++) {
				 if (BufferUtil.EqualsIgnoreCase(type, MessageTypes[index])) {
				 	typeIndex = index;
					break;
				}
			}
			string errorCode = "";
			if (typeIndex == 4) {
				stanzaDoc.SetXPath("error");
				int code = 700;
				try {
					code = int.Parse(stanzaDoc.N("code"));
				}
				catch (System.FormatException) {}
				string description = stanzaDoc.GetAllText();
				FireError(code, description);
				errorCode = "," + code + ",";
			}
			// Example: FireAsMessage '404' stores ',404,', and an error with code 404 builds
			// ',404,', which is found, so the message event fires as well.
			if (typeIndex != 4 || (errorCode.Length > 0 && fireAsMessageCodes.IndexOf(errorCode) >= 0)) {
				string messageSubject = "";
				string messageThread = "";
				string messageBody = "";
				string messageHtml = "";
				StringBuilder other = new StringBuilder();
				int count = stanzaDoc.b().Size();
				for (int index = 1; index <= count; index++) {
					// Each child is addressed by an absolute path because the previous iteration
					// can leave the cursor inside a child.
					stanzaDoc.SetXPath("/message/[" + index + "]");
					string name = stanzaDoc.GetElementName();
					if (BufferUtil.EqualsIgnoreCase(name, "body")) {
						messageBody = stanzaDoc.GetElementText();
					}
					else if (BufferUtil.EqualsIgnoreCase(name, "thread")) {
						messageThread = stanzaDoc.GetElementText();
					}
					else if (BufferUtil.EqualsIgnoreCase(name, "html")) {
						messageHtml = stanzaDoc.GetElementXml();
					}
					else if (BufferUtil.EqualsIgnoreCase(name, "subject")) {
						messageSubject = stanzaDoc.GetElementText();
					} else if (deliveryReceipts && IsElement("received", "urn:xmpp:receipts")) {
						deliveryReceiptId = stanzaDoc.N("id");
					} else if (deliveryReceipts && IsElement("request", "urn:xmpp:receipts")) {
						// send receipt:
						string receipt = "<message from='" + EscapeXml(to) + "' to='" + EscapeXml(from) + "' id='XMPPMessage" + NextMessageId() + "'><received xmlns='urn:xmpp:receipts' id='" + EscapeXml(id) + "'/></message>";
						// to and from are swapped, and the original message id is echoed inside
						// the received element.
						Send(receipt);
					}
					else if (IsElement("delay", "urn:xmpp:delay")) {
						delayStamp = stanzaDoc.N("stamp");
					} else {
						other.Append(stanzaDoc.GetElementXml());
					}
				}
				// lastMessageXml holds the raw stanza only while NotifyMessage runs, so the
				// MessageXML option returns it only from inside the handler. The receipt id and
				// delay stamp are cleared afterwards in the same way.
				lock(fc){
					lastMessageXml = it;
					NotifyMessage(id, from, typeIndex, messageSubject, messageThread, messageBody, messageHtml, other.ToString());
					lastMessageXml = "";
					deliveryReceiptId = "";
					delayStamp = "";
				}
			}
		}

		/// <summary>
		/// The application sees each iq first through NotifyIq and can claim it by setting handled.
		/// The first child of an unclaimed iq is dispatched by name and namespace, and replied
		/// marks branches that answered on their own. Any exception during dispatch turns a set
		/// with an id into an error reply and stops. Otherwise an unanswered result may drive an
		/// outgoing transfer, and an unanswered set with an id gets an empty result.
		/// </summary>
		private void HandleIq() {
			string id = "";
			string type = "";
			string from = "";
			id = stanzaDoc.N("id");
			type = stanzaDoc.N("type");
			from = stanzaDoc.N("from");
			bool[] handled = new bool[1];
			NotifyIq(it, id, from, type, handled);
			if (!handled[0]) {
				if (BufferUtil.EqualsIgnoreCase(type, "error")) {
					// Any transfer whose Tag equals this id is ended without a close stanza before
					// the error is thrown; a null lookup result is ignored by EndTransfer.
					EndTransfer(FindTransfer(id, false, -1), from, false, false, false);
					ThrowStanzaError();
				}
				bool replied = false;
				try	{
					if (stanzaDoc.b().Size() > 0) {
						stanzaDoc.SetXPath("[1]");
						if (IsElement("query", "jabber:iq:roster")) {
							HandleRoster(type);
						}
						else if (IsElement("query", "jabber:iq:register")) {
							ParseRegistrationFields();
						}
						else if (IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind")) {
							// The whole bound JID text is passed as the user argument, with empty
							// domain and resource.
							stanzaDoc.SetXPath("jid");
							SetIdentity(stanzaDoc.GetElementText(), "", "");
						}
						else if (IsElement("query", "http://jabber.org/protocol/disco#info")) {
							HandleDiscoInfo(id, type, from);
						}
						else if (IsElement("ping", "urn:xmpp:ping")) {
							replied = true;
							string response = "<iq from='" + 
							             FullJid() + 
							             "' to='" + 
							             (from.Length > 0 ? EscapeXml(from) : ServerHostName()) + 
							             "' id='" + 
							             EscapeXml(id) + 
							             "' type='result'/>";
							Send(response);
						}
						else if (IsElement("si", "http://jabber.org/protocol/si")) {
							replied = true;
							//start file transfer
							HandleStreamInitiation(id, type, from);
						}
						else if (IsNamespace("http://jabber.org/protocol/ibb")) {
							replied = true;
							HandleIbb(id, from);
						}
					}
				}
				catch (Exception) {
					if (BufferUtil.EqualsIgnoreCase(type, "set") && id.Length > 0) {
						string response = "<iq from='" + 
						               FullJid() + 
						               "' to='" + 
						               ServerHostName() + 
						               "' id='" + 
						               EscapeXml(id) + 
						               "' type='error'/>";
						Send(response);
					}
					return;
				}
				if (BufferUtil.EqualsIgnoreCase(type, "result")) {
					if (!replied) {
						 // Transfer results drive the sending loop. The open iq and each data iq
						 // carry the current Tag, so each result finds the transfer and sends
						 // exactly one more block.
						 FileTransfer transfer = FindTransfer(id, false, 0);
						 if (transfer != null) {
						 	SendNextBlock(transfer, from);
						 }
					}
				}
				else if (!replied && BufferUtil.EqualsIgnoreCase(type, "set") && id.Length > 0) {
					string response = "<iq from='" + 
					             FullJid() + 
					             "' to='" +
					             ServerHostName() + 
					             "' id='" + 
					             EscapeXml(id) + 
					             "' type='result'/>";
					Send(response);
				}
			}
		}

		/// <summary>
		/// Reads up to blockSize bytes. A positive count is reported to the application, which may
		/// cancel; otherwise it is sent as a data iq with a fresh Tag and the current ChunkCount as
		/// seq, and ChunkCount is incremented. A count of zero or less ends the transfer as a
		/// success with a close stanza. Example: if each read fills the buffer, a 10000-byte file
		/// with blockSize 4096 sends 4096, 4096 and 1808 bytes, and the fourth read ends the
		/// transfer.
		/// </summary>
		private void SendNextBlock(FileTransfer transfer, string to) {
			byte[] buffer = new byte[blockSize];
			try	{
				int count = transfer.ReadBytes(buffer);
				if (count > 0) {
					bool[] cancel = new bool[1];
					NotifyTransfer(transfer.BlockSize, transfer.Comment, transfer.FileName, transfer.BytesTransferred, transfer.GetProgress(), IEngineAccess.X, cancel);
					if (cancel[0]) {
						EndTransfer(transfer, to, false, true);
						return;
					}
					transfer.Tag = NextId();
					string request = "<iq from='" + 
					            FullJid() + 
					            "' to='" + 
					            (to.Length > 0 ? EscapeXml(to) : ServerHostName()) + 
					            "' id='" + 
					            transfer.Tag + 
					            "' type='set'>" +
					            "<data xmlns='http://jabber.org/protocol/ibb' sid='" + transfer.Comment + "' seq='" + transfer.ChunkCount + "'>" + 
					            BufferUtil.ToText(BufferUtil.Encode(1, BufferUtil.CopyRange(buffer, 0, count))) + 
					            "</data>" + 
					            "</iq>";
					transfer.ChunkCount++;
					Send(request);
				}
				else {
					EndTransfer(transfer, to, true, true);
				}
			}
			catch (System.IO.IOException ex) {
				EndTransfer(transfer, to, false, true);
				FireError(611, "Read file error: " + EngineException.T(ex));
			}
		}

		/// <summary>
		/// Finds the incoming transfer (kind 1) by its sid. open opens the output, data reports
		/// progress and writes the decoded bytes, and close ends the transfer as a success. Each
		/// failure path sends an iq error and returns; otherwise a result acknowledges the stanza.
		/// An unknown sid fires 612 and sends item-not-found.
		/// </summary>
		private void HandleIbb(string id, string from) {
			if (from == null || from.Length <= 0) from = ServerHostName();
			FileTransfer transfer = FindTransfer(stanzaDoc.N("sid"), true, 1);
			if (transfer == null) {
				FireError(612, "XMPP file transfer protocol error: Unknown file transfer session.");
				SendIqError(id, from, "item-not-found");
			}
			else {
				if (IsElement("open")) {
					try	{
						transfer.OpenOutput(savePath, receiveStream, overwrite);
					}
					catch (EngineException ex) {
						SendIqError(id, from, "not-acceptable");
						EndTransfer(transfer, from, false, false);
						FireError(ex.e(), ex.f());
						return;
					}
				}
				else if (IsElement("data")) {
					byte[] data = BufferUtil.FromBase64(stanzaDoc.GetElementText());
					bool[] cancel = new bool[1];
					// Progress already counts this block before it is written. The raw bytes go to
					// the event only when transfer.Output is null; otherwise IEngineAccess.X is
					// passed.
					NotifyTransfer(transfer.BlockSize, transfer.Comment, transfer.FileName, transfer.BytesTransferred + data.Length, transfer.GetPercent(transfer.BytesTransferred + data.Length), transfer.Output == null ? data : IEngineAccess.X, cancel);
					if (cancel[0]) {
						SendIqError(id, from, "not-acceptable");
						EndTransfer(transfer, from, false, false);
						return;
					}
					try	{
						transfer.WriteBytes(data);
					}
					catch (System.IO.IOException ex) {
						SendIqError(id, from, "not-acceptable");
						EndTransfer(transfer, from, false, false);
						FireError(611, "Write file error: " + EngineException.T(ex));
						return;
					}
				}
				else if (IsElement("close")) {
					EndTransfer(transfer, from, true, true);
				}
				string response = "<iq from='" + 
				            FullJid() + 
				            "' to='" + 
				            EscapeXml(from) + 
				            "' id='" + 
				            EscapeXml(id) + 
				            "' type='result'/>";
				Send(response);
			}
		}

		private void EndTransfer(FileTransfer transfer, string to, bool success, bool throwOnError) {
			EndTransfer(transfer, to, success, throwOnError, true);
		}

		/// <summary>
		/// A null transfer is ignored. A close stanza is sent only when IsClosed is true and
		/// sendClose is set, and IsClosed is cleared first, so a second call sends nothing; send
		/// errors are swallowed. NotifyEndTransfer always fires in finally and reports success only
		/// when success held, closing did not fail, and BytesTransferred reached Total. Example:
		/// Total 10000 with 8192 transferred reports false. The transfer is then removed from
		/// transfers under lock fc.
		/// </summary>
		private void EndTransfer(FileTransfer transfer, string to, bool success, bool throwOnError, bool sendClose) {
			if (transfer != null) {
				try	{
					if (transfer.IsClosed) {
						transfer.IsClosed = false;
						transfer.Tag = NextId();
						if (sendClose) {
							string request = "<iq from='" + 
							            FullJid() + 
							            "' to='" + 
							            (to.Length > 0 ? EscapeXml(to) : ServerHostName()) + 
							            "' id='" + 
							            transfer.Tag + 
							            "' type='set'>" + 
							            "<close xmlns='http://jabber.org/protocol/ibb' sid='" + EscapeXml(transfer.Comment) + "'/></iq>";
							Send(request);
						}
					}
				}
				catch (EngineException) {
				}
				try	{
					try	{
						transfer.CloseStreams(hx);
					}
					catch (System.IO.IOException ex) {
						success = false;
						if (throwOnError) throw new EngineException(ex);
					}
				}
				finally	{
					NotifyEndTransfer(transfer.BlockSize, transfer.Comment, transfer.FileName, success && !(transfer.BytesTransferred < transfer.Total));
					lock (fc) {
						if (transfers.Contains(transfer)) {
							transfers.RemoveItem(transfer);
						}
					}
				}
			}
		}

		/// <summary>
		/// bySession false matches Tag, the iq id; true matches Comment, the session id. kind -1
		/// accepts any transfer, otherwise BlockSize must equal kind. The first match in list order
		/// wins.
		/// </summary>
		private FileTransfer FindTransfer(string id, bool bySession, int kind) {
			for (int index = 0; index < transfers.Size(); index++) {
				FileTransfer transfer = (FileTransfer)transfers.ItemAt(index);
				if ((!bySession && transfer.Tag.Equals(id)) && (kind == -1 || transfer.BlockSize == kind))
					return transfer;
				if ((bySession && transfer.Comment.Equals(id)) && (kind == -1 || transfer.BlockSize == kind))
					return transfer;
			}
			return null;
		}

		/// <summary>
		/// A set is an incoming offer. The new transfer takes the si id as session, the file
		/// attributes, and the iq id as Tag; offers without a file element or an IBB option are
		/// refused, and then the application may accept or rename. Acceptance answers with IBB and
		/// adds the transfer to transfers. A result is the peer's answer to an offer from SendFile
		/// and leads to an open with blockSize.
		/// </summary>
		private void HandleStreamInitiation(string id, string type, string from) {
			if (from == null || from.Length <= 0) {
				from = ServerHostName();
			}
			FileTransfer transfer = null;
			string response = "";
			if (BufferUtil.EqualsIgnoreCase(type, "set")) {
				transfer = new FileTransfer(1);
				transfer.Comment = stanzaDoc.N("id");
				if (!stanzaDoc.TrySetXPath("/iq/si/file")) {
					SendIqError(id, from, "");
				} else {
					transfer.FileName = stanzaDoc.N("name");
					transfer.LastModified = stanzaDoc.N("date");
					transfer.Tag = id;
					transfer.Total = BufferUtil.ParseLong(stanzaDoc.N("size"));
					if (!stanzaDoc.TrySetXPath("/iq/si/feature/x/field")) {
						FireError(611, "XMPP file transfer protocol error: Miss field element.");
						SendIqError(id, from, "");
					}
					else if (stanzaDoc.GetElementXml().IndexOf("http://jabber.org/protocol/ibb") < 0) {
						FireError(611, "XMPP file transfer protocol error: Cannot found IBB protocol.");
						SendIqError(id, from, "service-unavailable");
					}
					else {
						string[] fileName = new string[1];
						fileName[0] = transfer.FileName;
						bool[] accept = new bool[1];
						accept[0] = true;
						NotifyStartTransfer(transfer.BlockSize, transfer.Comment, from, fileName, transfer.LastModified, transfer.Total, accept);
						transfer.FileName = fileName[0];
						if (!(accept[0] && transfer.FileName != null && transfer.FileName.Length > 0)) {
							SendIqError(id, from, "not-acceptable");
							EndTransfer(transfer, from, false, false);
							if (!(transfer.FileName != null && transfer.FileName.Length > 0)) {
								throw new EngineException(611, "Cannot send file: filename cannot be empty.");
							}
						}
						else {
							response = "<iq type='result'" +
										 " id='" + EscapeXml(id) + "'" +
										 " to='" + EscapeXml(from) + "'" +
										 " from='" + FullJid() + "'><si xmlns='http://jabber.org/protocol/si'>" +
										 "<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='submit'><field var='stream-method'><value>http://jabber.org/protocol/ibb</value></field></x></feature></si></iq>";
							 Send(response);
							 lock (fc) {
								 transfers.Add(transfer);
							 }
						}
					}
				}
			}
			else if (BufferUtil.EqualsIgnoreCase(type, "result")) {
                transfer = FindTransfer(id, false, 0);
				if (transfer == null) {
					FireError(612, "XMPP file transfer protocol error: Unknown file transfer session.");
					SendIqError(id, from, "item-not-found");
				}
				else {
					// The peer's answer must name IBB in its feature field; otherwise it is
					// refused with service-unavailable and the transfer is ended.
					if (!(stanzaDoc.TrySetXPath("/iq/si/feature/x/field") &&
						stanzaDoc.GetElementXml().IndexOf("http://jabber.org/protocol/ibb") >= 0)) {
						SendIqError(id, from, "service-unavailable");
						FireError(611, "Unsupported file transfer protocol.");
						EndTransfer(transfer, from, false, true);
					}
					else {
						transfer.Tag = NextId();
						response = "<iq type='set'" +
									" id='" + transfer.Tag + "'" +
									" to='" + EscapeXml(from) + "'" +
									" from='" + FullJid() + "'><open xmlns='http://jabber.org/protocol/ibb' sid='" + transfer.Comment + "' block-size='" + blockSize + "'/></iq>";
						Send(response);
						// Setting IsClosed here is what later lets EndTransfer send a close stanza
						// for this transfer.
						transfer.IsClosed = true;
					}
				}
			}
		}

		/// <summary>
		/// id and target are always escaped. An empty or null condition gives an error iq with no
		/// error child.
		/// </summary>
		private void SendIqError(string id, string to, string condition) {
			string response = "<iq from='" + FullJid() + "' to='" + EscapeXml(to) + "' id='" + EscapeXml(id) + "' type='error'>";
			if (condition != null && condition.Length > 0) {
				response += "<error type='cancel'><";
				response += condition;
				response += " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
			}
			response += "</iq>";
			Send(response);
		}

		/// <summary>
		/// Answers only get requests, listing disco#info, file transfer, IBB and jingle, plus
		/// receipts when they are enabled. No reply is sent here for other types; HandleIq then
		/// sends an empty result for an unanswered set.
		/// </summary>
		private void HandleDiscoInfo(string id, string type, string from) {
			if (BufferUtil.EqualsIgnoreCase(type, "get")) {
				string response = "<iq type='result' id='" + EscapeXml(id) + "' to='" + (from.Length > 0 ? EscapeXml(from) : ServerHostName()) + "' from='" + FullJid() + "'><query xmlns='http://jabber.org/protocol/disco#info'><feature var='http://jabber.org/protocol/disco#info'/><feature var='http://jabber.org/protocol/si/profile/file-transfer'/><feature var='http://jabber.org/protocol/ibb'/><feature var='urn:xmpp:jingle:1'/>";
				if (deliveryReceipts) {
					response += "<feature var='urn:xmpp:receipts'/>";
				}
				response += "</query></iq>";
				Send(response);
			}
		}

		/// <summary>
		/// A result is the full roster and replaces buddies in item order, while a set is a push
		/// handled item by item through UpdateBuddy. NotifySync fires after either, and also for
		/// other types where nothing changed. An item that fails to parse throws out of the loop,
		/// so later items are not processed.
		/// </summary>
		private void HandleRoster(string type) {
			int count = stanzaDoc.b().Size();
			if (BufferUtil.EqualsIgnoreCase(type, "result")) {
				buddies.Clear();
			}
			for (int index = 0; index < count; index++) {
				PresenceInfo item = ParseRosterItem(index);
				if (BufferUtil.EqualsIgnoreCase(type, "result")) {
					buddies.Add(item);
				}
				else if (BufferUtil.EqualsIgnoreCase(type, "set")) {
					UpdateBuddy(item);
				}
			}
			NotifySync();
		}

		/// <summary>
		/// The caller passes a 0-based index, which is turned into the 1-based XPath position.
		/// Priority becomes the index of the subscription value in SubscriptionTypes and is left
		/// unchanged when nothing matches. Group texts are joined with commas into Status. Example:
		/// subscription 'both' with groups Friends and Work gives Priority 3 and Status
		/// 'Friends,Work'. Any child other than group throws 603.
		/// </summary>
		private PresenceInfo ParseRosterItem(int index) {
			PresenceInfo item = new PresenceInfo(this);
			stanzaDoc.SetXPath("[" + ++index + "]");
			if (!IsElement("item")) {
				string message = "XML data is invalid: expected \"item\" tag but found \"" + stanzaDoc.GetElementName() + "\".";
				throw new EngineException(603, message);
			}
			item.Jid = ToJid(stanzaDoc.N("jid"));
			item.Description = stanzaDoc.N("name");
			item.Hint = stanzaDoc.N("ask");
			item.Show = stanzaDoc.N("nickname");
			string subscription = stanzaDoc.N("subscription");
			for (int type = 0; type < SubscriptionTypes.Length; type++) {
				if (BufferUtil.EqualsIgnoreCase(subscription, SubscriptionTypes[type])) {
					item.Priority = type;
				}
			}
			int groupCount = stanzaDoc.b().Size();
			for (int group = 1; group <= groupCount; group++) {
				stanzaDoc.SetXPath("[" + group + "]");
				if (!IsElement("group")) {
					string message = "XML data is invalid: expected \"group\" tag but found \"" + stanzaDoc.GetElementName() + "\".";
					throw new EngineException(603, message);
				}
				item.Status = item.Status + (group > 1 ? "," : "") + stanzaDoc.GetElementText();
				stanzaDoc.SetXPath("..");
			}
			stanzaDoc.SetXPath("..");
			return item;
		}

		/// <summary>
		/// index equals BuddyCount() when no entry matched. Priority 4 is 'remove' in
		/// SubscriptionTypes: an existing entry is overwritten, announced through NotifyBuddyUpdate
		/// and then deleted, while an unknown one is ignored. Any other subscription appends a
		/// placeholder for a new contact, stores the item, and announces its index.
		/// </summary>
		private void UpdateBuddy(PresenceInfo item) {
			int index = 0;
			while (index < BuddyCount()) {
				if (GetBuddy(index).Equals(item))
					break;
				++index;
			}
			if (item.Priority != 4) {
				if (index == BuddyCount()) {
					buddies.Add(new PresenceInfo(this));
				}
				SetBuddy(index, item);
				NotifyBuddyUpdate(index);
			}
			else {
				if (index == buddies.Size()) {
					return;
				}
				SetBuddy(index, item);
				NotifyBuddyUpdate(index);
				buddies.RemoveAtIndex(index);
			}
		}

		/// <summary>
		/// Combines streamId from the current stream header with the password and applies two
		/// BufferUtil.Encode steps. It relies on OnStreamStart having captured the id of the
		/// current stream.
		/// </summary>
		private string ComputeDigest() {
			byte[] data = BufferUtil.ToBytes(streamId + password);
			data = BufferUtil.Encode(7, data);
			data = BufferUtil.Encode(8, data);
			return BufferUtil.ToText(data);
		}

		/// <summary>
		/// Bytes are decompressed before they reach incomingParser, and an EngineException is
		/// passed to d instead of propagating out of the data callback.
		/// </summary>
		public override void OnData(byte[] data, bool urgent) {
			try {
                if (compressor != null) {
                    data = compressor.Decompress(data, 0, data.Length);
                }
				incomingParser.R(CharsetInfo.w(data));
			}
			catch (EngineException ex) {
				d(ex);
			}
		}
		
		/// <summary>
		/// Captures the stream id that ComputeDigest uses. Any version other than '1.0' means no
		/// features are awaited: both IQ methods are assumed to be offered, and featuresReceived is
		/// set at once so OpenStreams can return.
		/// </summary>
		public void OnStreamStart(string data) {
			OnTrace(1, data);
			streamId = incomingParser.N("id");
			string version = incomingParser.N("version");
			if (version.Equals("1.0")) {
				streamVersion = 1;
			}
			else {
				serverAuthMethods.Add("AuthIQ/Plaintext");
				serverAuthMethods.Add("AuthIQ/Digest");
				featuresReceived = true;
			}
			streamStarted = true;
		}

		/// <summary>
		/// CloseStreams sends an end tag in reply only if streamOpen is still set.
		/// </summary>
		public void OnStreamEnd(string data) {
			OnTrace(1, data);
			CloseStreams();
		}
		
		/// <summary>
		/// Receives each complete top-level element; it is stored in it, traced, and loaded into
		/// stanzaDoc. While awaitingResponse is set, the element is matched first, and dispatch
		/// then runs whether or not it matched, so a reply is both handled and releases the waiter.
		/// Handler exceptions go to d when the element was the awaited reply and to J otherwise. A
		/// match clears the expectation, and SyncHelper.p(fc) runs last.
		/// </summary>
		public void OnXmlElement(string element) {
			it = element;
			OnTrace(1, element);
			stanzaDoc.g(element, true);
			string name = stanzaDoc.GetElementName();
			string rootName = stanzaDoc.GetElementPrefix();
			string ns = stanzaDoc.GetElementNamespace();
			bool matched = false;
			if (awaitingResponse) {
				if ((expectedElements != null && expectedElements.Length > 0) || (expectedNamespaces != null && expectedNamespaces.Length > 0)) {
					// Pairs are compared index by index, so expectedElements must be at least as
					// long as expectedNamespaces. Names and namespaces compare case-insensitively.
					// Example: success in the urn:ietf:params:xml:ns:xmpp-sasl namespace matches
					// index 0 of SaslResultElements.
					for (int index = 0; index < expectedNamespaces.Length && !matched; index++) {
						if (BufferUtil.EqualsIgnoreCase(ns, expectedNamespaces[index])) {
							matched = BufferUtil.EqualsIgnoreCase(name, expectedElements[index]);
						}
					}
				}
				else {
					stanzaDoc.SetXPath("/");
					if (IsElement("iq")) {
						string id = stanzaDoc.N("id");
						string type = stanzaDoc.N("type");
						matched = BufferUtil.EqualsIgnoreCase(id, lastId) && BufferUtil.EqualsIgnoreCase(type, "result");
					}
					else {
						matched = true;
					}
				}
			}
			try {
				if (BufferUtil.EqualsIgnoreCase(name, "stream:features")) {
					ParseFeatures();
				}
				else if (BufferUtil.EqualsIgnoreCase(name, "presence")) {
					HandlePresence();
				}
				else if (BufferUtil.EqualsIgnoreCase(name, "message")) {
					HandleMessage();
				}
				else if (BufferUtil.EqualsIgnoreCase(name, "iq")) {
					HandleIq();
				}
				else if (BufferUtil.EqualsIgnoreCase(name, "stream:error") && matched) {
					HandleStreamError(false);
				}
				else if (BufferUtil.EqualsIgnoreCase(rootName, "stream:stream")) {
					string message = "XML data is invalid: encountered unknown root element tag \"" + stanzaDoc.GetElementName() + "\".";
					d(new EngineException(603, message));
				}			
			}
			catch (EngineException ex) {
				if (matched) {
					d(ex);
				}
				else {
					J(ex);
				}
			}
			if (awaitingResponse && matched) {
				expectedElements = (expectedNamespaces = null);
				awaitingResponse = false;
			}
			SyncHelper.p(fc);
		}

		// Event sinks
		
		public void NotifyBuddyUpdate(int index) {
			if (events != null) {
				events.FireBuddyUpdate(index);
			}
		}

		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
			if (events != null) {
				events.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		
		public override void OnConnected(int statusCode, string description) {
            if (events != null) {
                events.FireConnected(statusCode, description);
            }
		}
		
		/// <summary>
		/// Ends and drops the compressor, even when no event sink is set, so the next connection
		/// starts uncompressed.
		/// </summary>
		public override void OnDisconnected(int statusCode, string description) {
            if (compressor != null) {
                compressor.End();
                compressor = null;
            }
            if (events != null) {
                events.FireDisconnected(statusCode, description);
            }
		}

		public override void OnReadyToSend() {
			if (events != null) {
				events.FireReadyToSend();
			}
		}

		public override void FireError(int code, string description) {
			if (events != null) {
				events.FireError(code, description);
			}
		}
		
		/// <summary>
		/// from is split into user, domain and resource through Jid before firing; the presence and
		/// transfer wrappers below do the same.
		/// </summary>
		public void NotifyMessage(string id, string from, int type, string subject, string thread, string body, string html, string other) {
			if (events != null) {
				Jid sender = new Jid(from);
				events.FireMessageIn(id, sender.User, sender.Domain, sender.Resource, type, subject, thread, body, html, other);
			}
		}

		public void NotifyIq(string iq, string id, string from, string type, bool[] handled) {
			if (events != null) {
				events.FireIQ(iq, id, from, type, handled);
			}
		}

		public override void OnTrace(int direction, string data) {
			if (events != null) {
				events.FirePITrail(direction, data);
			}
		}

		public void NotifySync() {
			if (events != null) {
				events.FireSync();
			}
		}

		public void NotifyPresence(string from, int code, string status) {
			if (events != null) {
				Jid sender = new Jid(from);
				events.FirePresence(sender.User, sender.Domain, sender.Resource, code, status);
			}
		}

		/// <summary>
		/// Only user and domain are passed. The handler sets accept[0] to approve, and leaving it
		/// false denies.
		/// </summary>
		public void NotifySubscriptionRequest(string from, bool[] accept) {
			if (events != null) {
				Jid sender = new Jid(from);
				events.FireSubscriptionRequest(sender.User, sender.Domain, accept);
			}
		}

		public void NotifyStartTransfer(int direction, string transferId, string peer, string[] fileName, string fileDate, long fileSize, bool[] accept) {
			if (events != null) {
				Jid sender = new Jid(peer);
				events.FireStartTransfer(direction, transferId, sender.User, sender.Domain, sender.Resource, fileName, fileDate, fileSize, accept);
			}
		}

		public void NotifyTransfer(int direction, string transferId, string fileName, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) {
			if (events != null) {
				events.FireTransfer(direction, transferId, fileName, bytesTransferred, percentDone, text, cancel);
			}
		}

		public void NotifyEndTransfer(int direction, string transferId, string fileName, bool success) {
			if (events != null) {
				events.FireEndTransfer(direction, transferId, fileName, success);
			}
		}

		/// <summary>
		/// Replaces the five XML special characters with entity references and passes other
		/// characters through. Example: a&lt;b &amp; 'c' becomes a&amp;lt;b &amp;amp;
		/// &amp;apos;c&amp;apos;. A null text throws NullReferenceException.
		/// </summary>
		private string EscapeXml(string text) {
			StringBuilder escaped = new StringBuilder();
			for (int index = 0; index < text.Length; index++) {
				char c = text[index];
				switch (c) {
					case '<':
						escaped.Append("&lt;");
						break;
					case '>':
						escaped.Append("&gt;");
						break;
					case '\'':
						escaped.Append("&apos;");
						break;
					case '"':
						escaped.Append("&quot;");
						break;
					case '&':
						escaped.Append("&amp;");
						break;
					default:
						escaped.Append(c);
						break;
				}
			}
			return escaped.ToString();
		}

		/// <summary>
		/// Both helpers do nothing while the builder is null, which is the case until SetHtmlBody
		/// first creates the builders.
		/// </summary>
		private static void AppendText(StringBuilder builder, string text)
			{ if (builder != null) { builder.Append(text); } }
		private static void AppendChar(StringBuilder builder, char c)
			{ if (builder != null) { builder.Append(c); } }

		/// <summary>
		/// Characters 1 to 5 are the placeholders FireEvalEntity puts in place of lt, gt, amp, nbsp
		/// and quot; they become entities again in htmlBuilder and literal characters in plain
		/// text. Outside PRE, runs of whitespace collapse to one space in plain text, while
		/// htmlBuilder keeps them. lastWasSpace is seeded from the last character of body. Example:
		/// '  a\n\nb' after a non-space gives ' a b'.
		/// </summary>
		public void FireCharacters(byte[] text) {
			bool lastWasSpace = false;
			if (body.Length > 0) {
				char last = body[body.Length - 1];
				if (last == ' ' || last == '\n') {
					lastWasSpace = true;
				}
			}
			for (int index = 0; index < text.Length; index++) {
				char c = (char)text[index];
				switch (c) {
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						AppendChar(htmlBuilder, c);		
						if (inPre) {
							AppendChar(plainTextBuilder, c);
						}
						else if (!lastWasSpace) {
							AppendChar(plainTextBuilder, ' ');
						}
						lastWasSpace = true;
						break;
					case '\u0001':
						AppendChar(plainTextBuilder, '<');
						lastWasSpace = false;
						AppendText(htmlBuilder, "&lt;");
						break;
					case '\u0002':
						AppendChar(plainTextBuilder, '>');
						lastWasSpace = false;
						AppendText(htmlBuilder, "&gt;");
						break;
					case '\u0003':
						AppendChar(plainTextBuilder, '&');
						lastWasSpace = false;
						AppendText(htmlBuilder, "&amp;");
						break;
					case '\u0004':
						AppendChar(plainTextBuilder, ' ');
						lastWasSpace = true;
						AppendText(htmlBuilder, "&nbsp;");
						break;
					case '\u0005':
						AppendChar(plainTextBuilder, '"');
						lastWasSpace = false;
						AppendText(htmlBuilder, "&quot;");
						break;
					default:
						AppendChar(plainTextBuilder, c);
						lastWasSpace = false;
						AppendChar(htmlBuilder, c);
						break;
				}
			}
		}

        public void FireStartPrefixMapping(string prefix, string uri)
		{}

        public void FireEndPrefixMapping(string prefix) 
		{}

        /// <summary>
        /// Plain text gets at most one space, added only when body is non-empty and does not
        /// already end in a space or newline; htmlBuilder keeps the whitespace as given.
        /// </summary>
        public void FireIgnorableWhitespace(string text) {
			if (body.Length > 0) {
				char last = body[body.Length - 1];
				if (last != ' ' && last != '\n') {
					AppendChar(plainTextBuilder, ' ');
				}
			}
			AppendText(htmlBuilder, text);
        }

		/// <summary>
		/// Maps the five entities to the characters 1 to 5, so FireCharacters and FireStartElement
		/// can tell them apart from literal text and write them back out. Any other entity leaves
		/// value[0] unchanged.
		/// </summary>
		public void FireEvalEntity(string entity, string[] value) {
			if (BufferUtil.EqualsIgnoreCase(entity, "lt")) {
				value[0] = "" + 
                           '\u0001';
			}
			else if (BufferUtil.EqualsIgnoreCase(entity, "gt")) {
				value[0] = "" + 
                           '\u0002';
			}
			else if (BufferUtil.EqualsIgnoreCase(entity, "amp")) {
				value[0] = "" + 
                           '\u0003';
			}
			else if (BufferUtil.EqualsIgnoreCase(entity, "nbsp")) {
				value[0] = "" + 
                           '\u0004';
			}
			else if (BufferUtil.EqualsIgnoreCase(entity, "quot")) {
				value[0] = "" + 
                           '\u0005';
			}
		}

        /// <summary>
        /// Writes the start tag and each NamedXmlAttribute read from htmlDoc.D into htmlBuilder,
        /// turning placeholders back into entities. P adds a blank line to plain text; BR, LI, DT,
        /// DD, UL, the headings, DIV, OL and TR add one line break; TD, TH, LI, DT and DD also add
        /// a two-space indent. PRE sets inPre until its end tag.
        /// </summary>
        public void FireStartElement(string ns, string element, string qualifiedName, bool isEmpty) {
            AppendText(htmlBuilder, "<" + qualifiedName);
            if (BufferUtil.EqualsIgnoreCase(qualifiedName, "PRE")) inPre = true;
            for (int index = 0; index < htmlDoc.D.Size(); index++) {
                NamedXmlAttribute attribute = (NamedXmlAttribute)htmlDoc.D.GetItem(index);
                string name = attribute.GetName();
                string value = attribute.GetValue();
                AppendText(htmlBuilder, " " + name);
                if (value.Length > 0) {
                    // Single quotes are used when a double quote appears after the first
                    // character. Example: say "hi" has a quote at position 4, so it is written as
                    // ='say "hi"'.
                    char quote = value.IndexOf("\"") > 0 ? '\'' : '"';
                    AppendText(htmlBuilder, "=" + quote);
                    char[] chars = value.ToCharArray();
                    for (int position = 0; position < chars.Length; position++) {
                        switch (chars[position]) {
                            case '\u0001':
                                AppendText(htmlBuilder, "&lt;");
                                break;
                            case '\u0002':
                                AppendText(htmlBuilder, "&gt;");
                                break;
                            case '\u0003':
                                AppendText(htmlBuilder, "&amp;");
                                break;
                            case '\u0004':
                                AppendText(htmlBuilder, "&nbsp;");
                                break;
                            case '\u0005':
                                AppendText(htmlBuilder, "&quot;");
                                break;
                            default:
                                AppendChar(htmlBuilder, chars[position]);
                                break;
                        }
                    }
                    AppendChar(htmlBuilder, quote);
                }
            }
            AppendText(htmlBuilder, ">");
            // Example: LI adds '\r\n' here and then '  ' below, so each list item starts on a new
            // indented line.
            if (BufferUtil.EqualsIgnoreCase(qualifiedName, "P")) {
                AppendText(plainTextBuilder, "\r\n\r\n");
            }
            else if (BufferUtil.EqualsIgnoreCase(qualifiedName, "BR") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "LI") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "DT") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "DD") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "UL") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "H1") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "H2") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "H3") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "H4") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "H5") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "H6") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "H7") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "H8") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "H9") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "DIV") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "OL") ||
                     BufferUtil.EqualsIgnoreCase(qualifiedName, "TR")) {
                AppendText(plainTextBuilder, "\r\n");
            }
            if (BufferUtil.EqualsIgnoreCase(qualifiedName, "TD") ||
                BufferUtil.EqualsIgnoreCase(qualifiedName, "TH") ||
                BufferUtil.EqualsIgnoreCase(qualifiedName, "LI") ||
                BufferUtil.EqualsIgnoreCase(qualifiedName, "DT") ||
                BufferUtil.EqualsIgnoreCase(qualifiedName, "DD")) {
                AppendText(plainTextBuilder, "  ");
            }
        }

		/// <summary>
		/// Writes the end tag to htmlBuilder only; plain text gets no line break at element ends.
		/// </summary>
		public void FireEndElement(string ns, string element, string qualifiedName, bool isEmpty) { 
			if (BufferUtil.EqualsIgnoreCase(qualifiedName, "PRE")) inPre = false;
			AppendText(htmlBuilder, "</" + qualifiedName + ">");
		}

		/// <summary>
		/// Processing instructions, comments, special sections and declarations are copied into the
		/// HTML output only, never into plain text.
		/// </summary>
		public void FirePI(string text) 
		{ 
			AppendText(htmlBuilder, "<?" + text + ">"); 
		}

		public void FireComment(string text) 
		{ AppendText(htmlBuilder, "<!--" + text + "-->"); }

		public void FireSpecialSection(string sectionId, string text)
		{ AppendText(htmlBuilder, "<![ " + sectionId + " [" + text + "]]>"); }

		public void FireMeta(string text) 
		{ AppendText(htmlBuilder, "<!" + text + ">"); }

    #endregion



    #region Private Fields

        /// <summary>
        /// The end tag sent by CloseStreams.
        /// </summary>
        private static string StreamEnd = "</stream:stream>";
        private static byte[] StreamEndBytes = BufferUtil.ToBytes(StreamEnd);

        /// <summary>
        /// outgoingValidator gets a null first argument and handles each string in Send;
        /// incomingParser gets this instance and receives the bytes from OnData.
        /// </summary>
        private XmppStreamHandler outgoingValidator = null;
        private XmppStreamHandler incomingParser = null;

        /// <summary>
        /// stanzaDoc holds the latest incoming element with DOM building on, and every handler
        /// navigates it by XPath; htmlDoc is used only by SetHtmlBody.
        /// </summary>
        private XmlDoc stanzaDoc = null;
        private XmlDoc htmlDoc = null;

        /// <summary>
        /// streamOpen records that our header was sent. streamStarted and featuresReceived are the
        /// two conditions OpenStreams waits for.
        /// </summary>
        private bool streamOpen = false;
        private bool streamStarted = false;

        private int streamVersion = 0;

        /// <summary>
        /// Set from stream:features, read by Connect, and cleared by ResetState for each new
        /// stream.
        /// </summary>
        private bool bindRequired = false;
        private bool sessionRequired = false;
        private bool skipMechanisms = false;
        /// <summary>
        /// When true, SetAvailable sends nothing.
        /// </summary>
        private bool ignorePresence = false;

        private bool retrieveRoster = true;

        private bool useCompression = false;

        /// <summary>
        /// The empty expectation used by SendRequest, which makes OnXmlElement fall back to
        /// matching on lastId.
        /// </summary>
        private static string[] NoElements = new string[0];

        /// <summary>
        /// The local identity: UserName, Resource and FullJid all read from it.
        /// </summary>
        private Jid jid = new Jid("", "", "");

        /// <summary>
        /// Each Elements array pairs index by index with its Namespaces array in OnXmlElement.
        /// </summary>
        private static string[] DigestResponseElements = new string[]{"success", "challenge", "failure"};
        private static string[] DigestResponseNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};
        private static string[] SaslResultElements = new string[]{"success", "failure"};
        private static string[] SaslResultNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};
        private static string[] NtlmResponseElements = new string[]{"success", "challenge", "failure"};
        private static string[] NtlmResponseNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};
        private static string[] GssapiResponseElements = new string[]{"success", "challenge", "failure"};
        private static string[] GssapiResponseNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};
        /// <summary>
        /// SendAndWait compares these two arrays by reference, so they must be passed as these
        /// exact instances.
        /// </summary>
        private static string[] StreamErrorElements = new string[]{"stream:error"};
        private static string[] StreamErrorNamespaces = new string[]{"http://etherx.jabber.org/streams"};

        private string authorizationIdentity = "";
        private string serverOverride = "";

        private string serverName = "";
        /// <summary>
        /// True only while serverName holds the value that SetServerHost mapped from the host.
        /// </summary>
        private bool serverNameAutoSet = false;

        private string serviceDomain = "";

        private string password = "";
        private string rspAuth = "";
        private string streamId = "";

        /// <summary>
        /// Both arrays are indexed by presence code 0 to 4 and must stay aligned.
        /// </summary>
        private static string[] ShowValues = new string[]{"offline", "chat", "away", "xa", "dnd"};
        private static string[] PresenceDescriptions = new string[]{"Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb."};
        private int presenceCode = 1;
        private string statusText = PresenceDescriptions[1];

        private bool available = false;

        /// <summary>
        /// When authMethods is this array, the order here is the preference order Authenticate
        /// uses.
        /// </summary>
        private static string[] AllAuthMethods = new string[]{"SASL/DIGEST-MD5", "AuthIQ/Digest", "SASL/PLAIN", "AuthIQ/Plaintext", "SASL/NTLM", "SASL/GSSAPI", "SASL/X-FACEBOOK-PLATFORM", "SASL/X-MESSENGER-OAUTH2", "SASL/EXTERNAL"};
        private string[] authMethods = AllAuthMethods;
        /// <summary>
        /// Read and written only through the DefaultAuthMethods option.
        /// </summary>
        private string[] defaultAuthMethods = new string[]{"AuthIQ/Digest", "AuthIQ/Plaintext"};
        /// <summary>
        /// Filled from features, or by OnStreamStart for pre-1.0 streams, and emptied by
        /// ResetState.
        /// </summary>
        private ObjectList serverAuthMethods = new ObjectList();
        private ObjectList compressionMethods = new ObjectList();

        /// <summary>
        /// The index becomes PresenceInfo.Priority in ParseRosterItem, and index 4 ('remove')
        /// triggers deletion in UpdateBuddy.
        /// </summary>
        internal static string[] SubscriptionTypes = new string[]{"none", "to", "from", "both", "remove"};
        /// <summary>
        /// Holds the registration form fields keyed by element name; GetRosterEntry, RosterTable
        /// and AddRosterRecord all work on it.
        /// </summary>
        private System.Collections.Hashtable registrationFields = new System.Collections.Hashtable();
        private ObjectList buddies = new ObjectList();

        /// <summary>
        /// Staged message parts that SendMessage consumes and clears.
        /// </summary>
        private StringBuilder outgoingBuffer = new StringBuilder();
        private string thread = "";
        private string subject = "";
        private string body = "";
        private string htmlBody = "";
        private string lastMessageXml = "";
        private string delayStamp = "";

        /// <summary>
        /// Index 4, 'error', is the type HandleMessage treats specially.
        /// </summary>
        private static string[] MessageTypes = new string[]{"normal", "chat", "groupchat", "headline", "error"};
        /// <summary>
        /// Stay null until SetHtmlBody runs with ParseHTML on.
        /// </summary>
        private StringBuilder plainTextBuilder = null;
        private StringBuilder htmlBuilder = null;
        private bool parseHtml = false;
        private bool inPre = false;  // inside a PRE element

        /// <summary>
        /// Stored with a leading and trailing comma so a substring search for ',code,' matches
        /// whole codes only.
        /// </summary>
        private string fireAsMessageCodes = "";
        private int messageTypeIndex = 0;
        /// <summary>
        /// ResetState sets iqCounter back to 0 on each stream, but not messageCounter.
        /// </summary>
        private int iqCounter = 0;
        private int messageCounter = 0;
        /// <summary>
        /// The id from the most recent NextId or NextMessageId call.
        /// </summary>
        private string lastId = "";

        private bool featuresReceived = false;
        /// <summary>
        /// Set by ExpectResponse and cleared in OnXmlElement on a match; SendAndWait loops while it
        /// is true.
        /// </summary>
        private bool awaitingResponse = false;
        private string[] expectedElements = null;
        private string[] expectedNamespaces = null;
        private bool sendSubscriptionResponse = true;
        private ZlibCompressor compressor = null; // zlib stream
        private IXmppEvents events = null;

        private string accessToken = "";
        private string clientId = "";

        private bool escapeNameAndGroup = true;

        private string localFile = "";
        private string savePath = "";
        private MessageStream sendStream = null;
        private string sendStreamName = "";
        private MessageStream receiveStream = null;
        private bool overwrite = false;

        /// <summary>
        /// Transfers in progress. An entry is added after an offer is sent or accepted and removed
        /// by EndTransfer or CancelTransfers.
        /// </summary>
        private ObjectList transfers = new ObjectList();
        /// <summary>
        /// Bytes per outgoing data block, also sent as block-size in the open stanza.
        /// </summary>
        private int blockSize = 4096;

        /// <summary>
        /// When on, sent messages request receipts, incoming requests are answered, and incoming
        /// receipt ids are recorded.
        /// </summary>
        private bool deliveryReceipts = false;
        private string deliveryReceiptId = "";
    #endregion
    }
}
