/*
 * Builds MIME messages and the form-data parts that go into them. MimeMessage keeps a plain-text
 * body in the builder's part 0 and a separate list of added parts. On Send or Queue, Execute marks
 * the object busy under a lock on fc, then calls Prepare to assemble everything through a
 * MimeBuilder before the action runs. Its finally block then clears the prepared state, deletes
 * any temp file and frees the busy state. FormDataPart carries file, stream or byte content as a
 * form-data entity, while NamedFormField carries a named text value.
 */
namespace   Xmpp
{
    internal sealed class MimeMessage : IConnectionControl
    {
        #region Event handler/delegate
        /// <summary>
        /// Set only when the constructor's owner implements IFtpTransferEvents; every On/Fire
        /// method checks it for null, so without such an owner events are dropped.
        /// </summary>
        private IFtpTransferEvents events;
        #endregion

        #region FIELDS
        
        /// <summary>
        /// Command codes for Execute; currentCommand uses 0 for idle, which is why IsIdle compares
        /// against 0 and a cancel never marks the object busy.
        /// </summary>
        private const int CommandCancel = 0;
        private const int CommandSend = 1;

        private MimeBuilder builder;
        /// <summary>
        /// Read and written under lock(fc) in Execute; nonzero while a send or queue is in
        /// progress.
        /// </summary>
        private int currentCommand = 0;
        private string mimeHeader = "";
        /// <summary>
        /// True from the end of BuildBody until Execute's finally block; while set, AddTextPart,
        /// SetTextBody and BuildBody throw error 166.
        /// </summary>
        private bool prepared = false;
        /// <summary>
        /// Holds the encoded MIME output written in BuildBody; Execute deletes it and resets this
        /// to null afterwards.
        /// </summary>
        private FileHandle tempFile = null;
        /// <summary>
        /// Caller-added parts, copied into the builder behind the body part on every build.
        /// </summary>
        private ObjectList parts = new ObjectList();
        /// <summary>
        /// Encoding code that SetTextBody applies to body part 0, so changing it only affects later
        /// SetTextBody calls.
        /// </summary>
        private int textEncoding = 1;
        private bool overrideFilename = false;
        #endregion
        
        #region PUBLIC

        /**
         * Constructor.
         */
        public MimeMessage(object obj, object connObj): base(obj, connObj) 
        { 
            
            if (obj is IFtpTransferEvents)
            {
                this.events = (IFtpTransferEvents)obj;
            }
            
            // Part 0 is created here as the body part; if adding it throws, the exception is
            // swallowed and the builder starts with no parts.
            builder = new MimeBuilder(null, connObj);
            builder.SetLineLength(1000);
            try {builder.GetParts().Add(new MimeEntity());} catch (EngineException) {}

        } // MimeMessage
        
        /**
         * Destructor
         */
        public override void ReleaseResources(bool detach) 
        {
            // The builder is disposed before the base class releases its own resources.
            if (builder != null)
            {
                builder.Dispose();
            }
            base.ReleaseResources(detach);
        } // destructor

        /// <summary>
        /// A query returns the current value as text; a set stores the value and falls through to
        /// the final empty-string return. AttachmentType and AttachmentEncoding index into parts,
        /// so index 0 is the first added part, not the body. Unrecognised option names go to the
        /// base class.
        /// </summary>
        protected internal override string GetConfigValue(ClientOptions parameter) 
        {
            int attachmentIndex;
            if (parameter.Is("MessageTextEncoding")) 
            {
            if (parameter.IsQuery()) 
            {
            return "" + (textEncoding);
            } else 
            {
            textEncoding = parameter.GetIntValue();
            }
            } else if (parameter.Is("OverrideFilename")) 
            {
            if (parameter.IsQuery()) 
            {
            return "" + (GetOverrideFilename());
            } else 
            {
            SetOverrideFilename(parameter.GetBoolValue());
            }
            } else if (parameter.Is("AttachmentType")) 
            {
            attachmentIndex = parameter.GetIndex();
            if (parameter.IsQuery()) 
            {
            return ((MimePart)(parts.ItemAt(attachmentIndex))).GetContentType();
            } else 
            {
            ((MimePart)(parts.ItemAt(attachmentIndex))).SetContentType(parameter.GetValue());
            }
            } else if (parameter.Is("AttachmentEncoding")) 
            {
            attachmentIndex = parameter.GetIndex();
            if (parameter.IsQuery()) 
            {
            return "" + (((MimePart)(parts.ItemAt(attachmentIndex))).GetEncoding());
            } else 
            {
            ((MimePart)(parts.ItemAt(attachmentIndex))).SetEncoding(parameter.GetIntValue());
            }
            } else 
            {
            return base.GetConfigValue(parameter);
            }
            return "";


        }

        /// <summary>
        /// Adds a part that has the given id and empty remaining fields; refused while a build is
        /// prepared.
        /// </summary>
        public void AddTextPart(string id) 
        {
            if (prepared) 
            {
            throw new EngineException(166, "Busy performing current action.");
            }
            AddPart(new MimePart(id, "", null, ""));


        }

        public override void Send() 
        {
            // Going through Execute ensures the body is built before the delegate runs and that
            // temp state is cleaned up afterwards.
            this.Execute(CommandSend, delegate { yy(3); });


        }

        /// <summary>Builds the message as Send does and writes it to a new ".queued" file in dir.</summary>
        public new string Queue(string dir) 
        {
            string path = null;
            // The delegate assigns path inside Execute, after Prepare has built the body into its
            // temp file.
            this.Execute(CommandSend, delegate { path = base.Queue(dir); });
            return path;
        }

        public void Cancel() 
        {
            // Cancel neither takes the lock nor sets currentCommand; Execute just calls Interrupt,
            // so it works while a send is running.
            this.Execute(CommandCancel, null);


        }

        public bool IsIdle() 
        {
            return currentCommand == 0;


        }

        #endregion

        #region PROTECTED

        protected internal override void Reset() {
            // Clears only the added parts; the builder's body part keeps its text.
            if (parts != null) parts.Clear();
            base.Reset();
           
        } // mre_trig

        protected internal bool IsReady() 
        {
            return true;
        }

        protected internal void Prepare() 
        {
            // The prepared flag makes this build at most once per Execute call.
            if(!prepared)BuildBody(IsReady());
        }

        /// <summary>
        /// Rebuilds the builder's part list, writes the MIME output and sets the message text and
        /// headers that GetEncodedContent and the base class use.
        /// </summary>
        private void BuildBody(bool encode) 
        {
            if (prepared) 
            {
            throw new EngineException(166, "Busy performing current action.");
            }
            // Keeps only the body part so parts from an earlier build are not appended twice.
            builder.KeepParts(1);
            ObjectList attachments = builder.GetParts();
            
            for (int i_ = 0; i_ < GetPartCount(); i_++)
            {
            MimePart attachment = (MimePart)(parts.ItemAt(i_));
            if (overrideFilename) 
            {
            // When overrideFilename is set, each part's attachment file name is replaced by its name
            // before it is added to the builder.
            attachment.SetAttachmentFileName(attachment.GetName());
            }
            attachments.Add(attachment);
            }
            // With at least one part, a MIME preamble replaces the message text and the builder's
            // headers are saved; with none, the body text is sent as plain message text.
            if (GetPartCount() > 0) 
            {
            if (encode) 
            {
            // The encoded output goes to a fresh temp file whose path is handed to base.T; Execute
            // deletes it afterwards.
            tempFile = FileHandle.CreateTemp("ipw", "tmp");
            builder.SetOutputFile(BufferUtil.ToBytes(tempFile.GetPath()));
            builder.RunAction(3);
            mimeHeader = builder.GetHeaders();
            SetMessageText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
            base.T(tempFile.GetPath());
            } else 
            {
            // Without encoding, the built result is decoded and appended inline after the
            // preamble.
            builder.Build();
            mimeHeader = builder.GetHeaders();
            SetMessageText("\r\nThis is a message encoded in MIME format.\r\n\r\n" + BufferUtil.ToText(builder.GetResult(), CharsetInfo.N()));
            }
            } else 
            {
            // No MIME headers are added, and base.T receives an empty path because no temp file
            // exists.
            mimeHeader = "";
            SetMessageText(GetBodyText());
            base.T("");
            }
            prepared = true;
        }

        /// <summary>
        /// Only CommandSend is serialized; a second send while busy throws error 166 instead of
        /// waiting.
        /// </summary>
        private void Execute(int command, System.Action action) 
        {
            if (command == CommandCancel) 
            {
            Interrupt();
            } else if (command == CommandSend) 
            {
            lock(fc) 
            {
            if (currentCommand != 0) 
            {
            throw new EngineException(166, "Busy performing current action.");
            }
            C();
            currentCommand = command;
            }
            try 
            {
            this.Prepare();
            action();
            }finally 
            {
            // Runs even if Prepare or the action throws, so a failed send leaves the object idle
            // and ready to rebuild.
            prepared = false;
            if (tempFile != null) 
            {
            try 
            {
            tempFile.Delete();
            } catch (System.Exception) 
            {
            // A failed delete goes to J rather than being thrown, so it cannot replace an
            // exception already leaving the try block.
            J(new EngineException(304, "Could not delete temporary file \"" + tempFile.GetName() + "\"."));
            }
            tempFile = null;
            }
               
            lock(fc) 
            {
            currentCommand = 0;
            }
            }
            }


        }

        public override string GetEncodedContent() 
        {
            // mimeHeader is empty when the message has no added parts, leaving the base content
            // unchanged.
            return base.GetEncodedContent() + mimeHeader;


        }

        #endregion
    
        #region PUBLIC

        public ObjectList GetParts() 
        {
            // Returns the live list, so changes made by callers show up in the next build.
            return parts;


        }

        public int GetPartCount() 
        {
            return parts.Size();


        }

        public bool GetOverrideFilename() 
        {
            return overrideFilename;


        }

        public void SetOverrideFilename(bool overrideFilename) 
        {
            this.overrideFilename = overrideFilename;


        }

        public void AddPart(MimePart attachment) 
        {
            parts.Add(attachment);


        }

        public string GetBodyText() 
        {
            try 
            {
            // Decodes part 0 with CharsetInfo.N(); any builder error, such as the body part being
            // missing, yields an empty string.
            return BufferUtil.ToText(builder.GetPartData(0), CharsetInfo.N());
            } catch (EngineException) 
            {
            return "";
            }


        }

        /// <summary>
        /// When CharsetInfo.N() equals ISO-2022-JP ignoring case, encoding 0 is forced and
        /// textEncoding is ignored. With any other nonempty value, a charset parameter is added and
        /// textEncoding is used. With an empty value, only textEncoding is set. Null text stores
        /// IEngineAccess.X.
        /// </summary>
        public void SetTextBody(string text) 
        {
            if (prepared) 
            {
            throw new EngineException(166, "Busy performing current action.");
            }
            
            string localCharset = "ISO-2022-JP";
            if(BufferUtil.EqualsIgnoreCase(localCharset,CharsetInfo.N())) 
            {
            builder.SetPartEncoding(0,0);
            builder.SetPartParameters(0,"charset=\"" + CharsetInfo.N() + "\"");
            } else if(CharsetInfo.N().Length>0) 
            {
            builder.SetPartParameters(0,"charset=\"" + CharsetInfo.N() + "\"");
            builder.SetPartEncoding(0,textEncoding);
            } else 
            {
            builder.SetPartEncoding(0,textEncoding);         
            }
            builder.SetPartContentType(0,"text/plain");
            builder.SetPartData(0,text == null? IEngineAccess.X : CharsetInfo.e(text));


        }

        #endregion
     
        #region Event handler/delegate firing methods
        /// <summary>
        /// The eventID argument is not passed on to the listener.
        /// </summary>
        public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string eventID) 
        {
            
            // Invoke the ConnectionStatus event.
            if (this.events != null)
                this.events.FireConnectionStatus(connectionEvent, statusCode, description);
            
        } // fireConnectionStatus
        
        public override void OnPITrail(int direction, string message) 
        {
            
            // Invoke the PITrail event.
            if (this.events != null)
                this.events.FirePITrail(direction, message);
            
        } // firePITrail
        
        public override void OnStartTransfer(int direction) 
        {
            
            // Invoke the StartTransfer event.
            if (this.events != null)
                this.events.FireStartTransfer(direction);
            
        } // fireStartTransfer
        
        public override void OnTransfer(int direction, long bytesTransferred, byte[] text) 
        {
            
            // Invoke the Transfer event.
            if (this.events != null)
                this.events.FireTransfer(direction, bytesTransferred, je[direction].M(bytesTransferred));
            
        } // fireTransfer
        
        public override void OnEndTransfer(int direction) 
        {
            
            // Invoke the EndTransfer event.
            if (this.events != null)
                this.events.FireEndTransfer(direction);
            
        } // fireEndTransfer
        
        public override void FireError(int errorCode, string description) 
        {
            
            // Invoke the Error event.
            if (this.events != null)
                    this.events.FireError(errorCode, description);
            
        } // fireError
        
        #endregion
    }

	/// <summary>
	/// A form-data part whose content comes from a file name, a caller's stream or a byte array.
	/// </summary>
	internal sealed class FormDataPart : MimeEntity {
		#region FIELDS
		private ByteStreamContent byteContent = null;
		private string contentId = "";
		#endregion
		#region PUBLIC

		/**
		 * Public default constructor
		 */
		public FormDataPart() : this("", "", null, null) {
		}
		
		/**
		 * Public constructor for creating a file field.
		*/ 
		public FormDataPart (string name, string filename)
		: this(name, filename, null, null)
		{
			;
		}	

		public FormDataPart (string name, MessageStream stream)
		: this(name, "", stream, null)
		{
		}
		
		public FormDataPart (string name, byte[] data)
		: this(name, "", null, data)
		{
		}
		
		/// <summary>
		/// filename and name must not be null because their Length is read; empty strings leave
		/// them unset. Non-empty bytes take precedence over a stream when both are given.
		/// </summary>
		public FormDataPart (string name, string filename, MessageStream stream, byte[] data) {
			// Set the filename, or None
			if (filename.Length > 0) {
			this.SetFileName(filename);
			}
			
			// Set the name
			if (name.Length > 0){
			SetName(name);
			}
			// Set the contents of the attachment
			if (data != null && data.Length > 0) {
			SetContent(data);
			} else if (stream != null) {
			SetInputStream(stream);
			}
			
			// Set the content disposition of the attachment
			this.SetDisposition("form-data");
		}

		/// <summary>
		/// Returns an empty transfer encoding, unlike the base entity.
		/// </summary>
		protected internal override string GetTransferEncoding() {
			return "";
		}
		
		public string GetHeaders() {
			return this.GetPartHeaders();
		}

		public MessageStream GetInputStream() {
			if (byteContent == null) {
				return GetStream();
			}
			{
				return null;
			}
		}

		public void SetFileName(string arg) {
			this.SetFile(arg);
			
			// Only the final file name from the path is passed to h, while SetFile receives the full
			// argument.
			FileHandle f = new FileHandle(arg);
			SetAttachmentFileName(f.GetName());
			this.SetDisposition("form-data");
		}

		public void SetInputStream(MessageStream arg) 
		{
			SetStream(arg);
		}

		public void SetContent(byte[] arg)
		{
			SetContentRange(arg, 0, arg != null ? arg.Length : 0);
		}

		/// <summary>
		/// Any earlier byte content is closed first; null data or len 0 then leaves no byte
		/// content, but a stream set through SetInputStream stays in place.
		/// </summary>
		public void SetContentRange(byte[] data, int index, int len) 
		{
			ReleaseStream();
			
			if (data != null && len > 0) {
				// For data of 10 bytes, index 2 and len 5, the stream covers bytes 2 through 6.
				byteContent = new ByteStreamContent(data, index, len);
				SetStream(byteContent);
			}
		}
		#endregion

		#region PROTECTED

		
		/// <summary>
		/// Close errors are ignored, so releasing always clears the reference.
		/// </summary>
		private void ReleaseStream() {
			if (byteContent != null) {
				try {
					byteContent.Close();
				} catch (System.Exception) {
				}
				byteContent = null;
			}	
			
		}
		
		public string GetContentId() {
			return contentId;
		}
		
		public void SetContentId(string arg) {
			// Null is normalized to an empty string, so GetContentId never returns null.
			if (arg == null) {
				contentId = "";
			}
			else contentId = arg;		
		}
		
		#endregion

		public override object Clone() {
			// MemberwiseClone is shallow, so clones share the same byteContent stream.
			return MemberwiseClone();
		}

	}


	/// <summary>
	/// A form-data entity that carries a name and a text value instead of file or stream content.
	/// </summary>
	internal sealed class NamedFormField : MimeEntity {

		private string fieldValue;
		internal static char[] TrimCharacters;
		#region PUBLIC

		/**
		 * Default constructor
		 */
		public NamedFormField() : this("", "") {
		}
		private bool quoted = false;
		
		public NamedFormField (string name, string value) {
			SetName(name);
			SetFieldValue(value);
			this.SetDisposition("form-data");
		}

		protected internal override string GetTransferEncoding() {
			return "";
		}

		/// <summary>
		///  Read. The value of this attachment.
		/// </summary>
		public string GetFieldValue() {
			return fieldValue;
		}

		/// <summary>
		///  Write. The value of this attachment.
		/// </summary>
		public void SetFieldValue(string newvalue) {
			fieldValue = newvalue;
		}


		public string GetFormVarContentType() {
			return GetContentType();
		} 

		public void SetFormVarContentType(string b) {
			// quoted becomes true exactly when the new content type is null or empty.
			this.quoted = BufferUtil.IsNullOrEmpty(b);
			base.SetContentType(b);
			// Setting a content type clears W each time.
			W.Clear();
		}
		
		public bool IsQuoted() {
			return this.quoted;
		}
		
		#endregion 

		public override object Clone() {
			// Shallow copy; the clone shares the base entity's reference fields.
			return MemberwiseClone();
		}
	}
}
