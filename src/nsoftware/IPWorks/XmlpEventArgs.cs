/*
 * Holds the exception type and the event-argument types for a streaming XML parse: element start
 * and end, prefix mappings, character data, comments, processing instructions, special sections,
 * whitespace, meta text, entities and errors. Their data is set through internal fields, so
 * handlers get read-only values. EvalEntity's Value is the one exception, because handlers can
 * assign it. Only Characters keeps raw bytes, and it decodes them with Charset.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Xmpp;


namespace nsoftware.IPWorks
{
	/// <summary>
	/// This type follows the same pattern as IPWorksWhoisException: an internal constructor wraps
	/// EngineException, and GetObjectData only defers to the base class.
	/// </summary>
	[Serializable()]
    public class IPWorksXmlpException : IPWorksException
	{
		public IPWorksXmlpException() : base() { }
		public IPWorksXmlpException(string msg) : base(msg) { }
		public IPWorksXmlpException(string msg, Exception e) : base(msg, e) { }
	    protected IPWorksXmlpException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { base.GetObjectData(info, context);}
		internal IPWorksXmlpException(EngineException e) : base(e) { }
	}

	public class XmlpCharactersEventArgs : EventArgs
	{
		internal string Charset = null;
		/// <summary>
		/// TextB returns the stored array itself, so changes a handler makes to it show up in later
		/// reads of TextB and Text.
		/// </summary>
		public byte[] TextB
		{ get { return _TextB; } }
		internal byte[] _TextB = null;
		/// <summary>
		/// Text decodes TextB with Charset on each read, so every call builds a new string.
		/// </summary>
		public string Text
		{ get { return TextDecoder.Decode(TextB, Charset); } }
		public XmlpCharactersEventArgs()
		{
		}
	}

	public class XmlpCommentEventArgs : EventArgs
	{
		internal string Charset = null;
		public string Text
		{ get { return _Text; } }
		internal string _Text = null;
		public XmlpCommentEventArgs()
		{
		}
	}

	public class XmlpEndElementEventArgs : EventArgs
	{
		internal string Charset = null;
		public string Namespace
		{ get { return _Namespace; } }
		internal string _Namespace = null;
		public string Element
		{ get { return _Element; } }
		internal string _Element = null;
		public string QName
		{ get { return _QName; } }
		internal string _QName = null;
		/// <summary>
		/// IsEmpty stays false unless the raising code sets _IsEmpty.
		/// </summary>
		public bool IsEmpty
		{ get { return _IsEmpty; } }
		internal bool _IsEmpty = false;
		public XmlpEndElementEventArgs()
		{
		}
	}

	public class XmlpEndPrefixMappingEventArgs : EventArgs
	{
		internal string Charset = null;
		public string Prefix
		{ get { return _Prefix; } }
		internal string _Prefix = null;
		public XmlpEndPrefixMappingEventArgs()
		{
		}
	}

	public class XmlpErrorEventArgs : EventArgs
	{
		internal string Charset = null;
		public int ErrorCode
		{ get { return _ErrorCode; } }
		internal int _ErrorCode = 0;
		public string Description
		{ get { return _Description; } }
		internal string _Description = null;
		public XmlpErrorEventArgs()
		{
		}
	}

	public class XmlpEvalEntityEventArgs : EventArgs
	{
		internal string Charset = null;
		public string Entity
		{ get { return _Entity; } }
		internal string _Entity = null;
		/// <summary>
		/// This is the only public setter among these args types, so a handler can leave a value
		/// for the entity on the args object.
		/// </summary>
		public string Value
		{ get { return _Value; } set {_Value = value; } }
		internal string _Value = null;
		public XmlpEvalEntityEventArgs()
		{
		}
	}

	public class XmlpIgnorableWhitespaceEventArgs : EventArgs
	{
		internal string Charset = null;
		public string Text
		{ get { return _Text; } }
		internal string _Text = null;
		public XmlpIgnorableWhitespaceEventArgs()
		{
		}
	}

	public class XmlpMetaEventArgs : EventArgs
	{
		internal string Charset = null;
		public string Text
		{ get { return _Text; } }
		internal string _Text = null;
		public XmlpMetaEventArgs()
		{
		}
	}

	public class XmlpPIEventArgs : EventArgs
	{
		internal string Charset = null;
		public string Text
		{ get { return _Text; } }
		internal string _Text = null;
		public XmlpPIEventArgs()
		{
		}
	}

	public class XmlpSpecialSectionEventArgs : EventArgs
	{
		internal string Charset = null;
		public string SectionId
		{ get { return _SectionId; } }
		internal string _SectionId = null;
		public string Text
		{ get { return _Text; } }
		internal string _Text = null;
		public XmlpSpecialSectionEventArgs()
		{
		}
	}

	/// <summary>
	/// This class has the same shape as XmlpEndElementEventArgs: namespace, local element name,
	/// qualified name and the IsEmpty flag.
	/// </summary>
	public class XmlpStartElementEventArgs : EventArgs
	{
		internal string Charset = null;
		public string Namespace
		{ get { return _Namespace; } }
		internal string _Namespace = null;
		public string Element
		{ get { return _Element; } }
		internal string _Element = null;
		public string QName
		{ get { return _QName; } }
		internal string _QName = null;
		public bool IsEmpty
		{ get { return _IsEmpty; } }
		internal bool _IsEmpty = false;
		public XmlpStartElementEventArgs()
		{
		}
	}

	/// <summary>
	/// This class carries both the prefix and its URI, while the end-mapping args carry only the
	/// prefix.
	/// </summary>
	public class XmlpStartPrefixMappingEventArgs : EventArgs
	{
		internal string Charset = null;
		public string Prefix
		{ get { return _Prefix; } }
		internal string _Prefix = null;
		public string URI
		{ get { return _URI; } }
		internal string _URI = null;
		public XmlpStartPrefixMappingEventArgs()
		{
		}
	}
}
