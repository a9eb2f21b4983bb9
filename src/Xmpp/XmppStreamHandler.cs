/*
 * Watches parser events for an XMPP stream, keeping the raw characters seen and a nesting depth,
 * and hands text slices to the XmppClient: the stream opening, each complete top-level child
 * element, and the stream close. With no client, nothing is buffered or reported.
 */
using System.Text;
namespace Xmpp {
internal sealed class XmppStreamHandler : XmlDoc {
	private XmppClient client = null;
	private int depth = 0;
	private StringBuilder buffer = null;
	public XmppStreamHandler(XmppClient client, object context) : base(null, context) {
		SetCacheContent(false);
		this.client = client;
		if (client != null) {
			buffer = new StringBuilder();
		}
	}
protected internal override void OnChar(char ch) {
		if (buffer != null) {
			buffer.Append(ch);
		}
		base.OnChar(ch);
		this.A();
	}
public override void Reset() {
		depth = 0;
		if (buffer != null) {
			buffer.Length = 0;
		}
		base.Reset();
	}
private string TakeText() {
		string text = buffer.ToString();
		buffer.Length = 0;
		return text;
	}
public override void OnStartElement(string uri, string localName, string qName, bool flag) {
		string message;
		if (client != null) {
			if (depth == 0) {
				// The outermost element must be stream in the jabber streams namespace; any other
				// root creates an error with code 603.
				if (!BufferUtil.EqualsIgnoreCase(localName, "stream") || !BufferUtil.EqualsIgnoreCase(uri, "http://etherx.jabber.org/streams")) {
					message = "XML data is invalid: expected \"stream\" open tag but found \"" + localName + "\".";
					d(new EngineException(603, message));
				}
				client.OnStreamStart(TakeText());
			}
			depth++;
		}
	}
public override void OnEndElement(string uri, string localName, string qName, bool flag) {
		string message;
		if (client != null) {
			depth--;
			if (depth == 0) {
				if (!BufferUtil.EqualsIgnoreCase(localName, "stream") || !BufferUtil.EqualsIgnoreCase(uri, "http://etherx.jabber.org/streams")) {
					message = "XML data is invalid: expected \"stream\" close tag but found \"" + localName + "\".";
					d(new EngineException(603, message));
				}
				client.OnStreamEnd(TakeText());
			}
			else if (depth == 1) {
				client.OnXmlElement(TakeText());
			}
		}
	}
}
}
