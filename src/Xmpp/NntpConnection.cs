/*
 * Drives an NNTP news client on top of the base engine. Each public operation maps to an action
 * number that PerformAction runs, opening a connection first when needed, sending the command
 * through SendCommand and, for multi-line replies, handing control to ReceiveData. ReceiveData
 * sets receiveState and pumps input until OnData, which parses each incoming line by that state,
 * sets it back to 0 on the terminating line. Parsed headers, group lines, overview rows and search
 * hits go both into ObjectLists and out through the INewsGroupEvents sink. Only one action runs at
 * a time, and the article fields are cleared before each fetch because header values are appended
 * to them.
 */
using System;
using System.Text;

namespace Xmpp {
internal sealed class NntpConnection : IReplyProvider {
	/// <summary>
	/// Running count of body bytes in the current receive, reset by ReceiveData.
	/// </summary>
	private int transferredBytes = 0;
	/// <summary>
	/// Action number that PerformAction is running, 0 when idle; starting another action while this
	/// is nonzero fails with error 187.
	/// </summary>
	private int currentAction = 0;
	/// <summary>
	/// Parser state read by OnData: 0 passes data to the base class, 1 headers, 2 body start, 3
	/// body, 4 group lines, 5 overview lines, 6 search lines. ReceiveData loops until OnData sets
	/// it back to 0.
	/// </summary>
	private int receiveState = 0;
	/// <summary>
	/// Most body lines kept in bodyText; 0 keeps all.
	/// </summary>
	private int bodyLineLimit = 0;
	/// <summary>
	/// Width passed when building posted header lines; it is exposed as the MaxHeaderLength option
	/// and is never negative.
	/// </summary>
	private int wrapWidth = 80;
	/// <summary>
	/// Kept as long; the int getters return -1 for values above int.MaxValue, while GetConfigValue
	/// returns the full value.
	/// </summary>
	private long firstArticle = 0;
	private long lastArticle = 0;
	private long articleCount = 0;
	private int bodyLineCount = 0;
	/// <summary>
	/// These and the overview and search values below hold the parsed line only while its event
	/// fires, so a handler can read the full 64-bit numbers through GetConfigValue; each is reset
	/// to 0 after the line.
	/// </summary>
	private long groupListFirst = 0;
	private long groupListLast = 0;
	private long overviewArticleNumber = 0;
	private long overviewArticleSize = 0;
	private long overviewArticleLines = 0;
	private long searchArticleNumber = 0;
	/// <summary>
	/// OnData appends header values to these fields with +=, so they must be cleared before each
	/// fetch.
	/// </summary>
	private string from = "";
	private string replyTo = "";
	private string subject = "";
	private string newsgroups = "";
	private string references = "";
	private string organization = "";
	private string extraHeaders = "";
	private string rawCommand = "";
	StringBuilder articleText = null;
	ByteBuffer bodyText = null;
	private string userName = "";
	private string password = "";
	private string currentGroup = "";
	private string articleSelector = "";
	private string lastHeaderName = "";
	private string newGroupsDate = "000101 000000";
	private string overviewRange = "-";
	private string xpatHeader = "";
	private string xpatPattern = "";
	private string xpatRange = "";
	/// <summary>
	/// Collects the chunks of one list line until a chunk marks the end of the line.
	/// </summary>
	ByteBuffer lineBuffer = new ByteBuffer();
	/// <summary>
	/// True when the next body chunk starts a new line, so only a '.' at line start counts as a
	/// terminator or as stuffing.
	/// </summary>
	private bool atLineStart = true;
	private string dateHeader = "";
	private string messageIdHeader = "";
	private INewsGroupEvents events = null;
	ObjectList headerList = new ObjectList();
	ObjectList overviewList = new ObjectList();
	ObjectList groupList = new ObjectList();
	/// <summary>
	/// Caps on stored list entries: -1 means no cap and 0 stores none; events still fire for every
	/// entry.
	/// </summary>
	private int headerLimit = -1;
	private int articleInfoLimit = -1;
	private int groupInfoLimit = -1;

	public NntpConnection(Object owner, Object callback) : base(owner, callback) {
		// The event sink is taken from owner only if owner implements INewsGroupEvents.
		if (owner is INewsGroupEvents) {
			events = (INewsGroupEvents) owner;
		}
		
		try {
			SetInBufferSize(5000);
			// The port is 563 when ih is true and 119 otherwise; an EngineException while setting
			// it is swallowed so construction continues.
			eb(ih ? 563 : 119);
        } catch (EngineException) {
        }
		
		eY(IEngineAccess.l);
		ClearArticleFields();
	}
	
	/// <summary>
	/// A target that is not INewsGroupEvents leaves the previous sink in place, but the base class
	/// still receives it.
	/// </summary>
	override public void SetEventSink(Object target) {
		if (target is INewsGroupEvents) {
			events = (INewsGroupEvents) target;
		}
		base.SetEventSink(target);
	}

	/// <summary>
	/// The four settable options are read on query and written otherwise, falling through to the
	/// empty return after a write. The other named options are read-only and return their long
	/// values whether or not the option is a query. Unknown names go to the base class.
	/// </summary>
	override protected internal string GetConfigValue(ClientOptions option) {
		if (option.Is("MaxHeaderLength")) {
			if (option.IsQuery()) {
				return "" + GetWrapWidth();
			} else {
				SetWrapWidth(option.GetIntValue());
			}
		} else if (option.Is("ArticleInfoLimit")) {
			if (option.IsQuery()) {
				return "" + articleInfoLimit;
			} else {
				articleInfoLimit = option.GetIntValue();
			}
		} else if (option.Is("GroupInfoLimit")) {
			if (option.IsQuery()) {
				return "" + groupInfoLimit;
			} else {
				groupInfoLimit = option.GetIntValue();
			}
		} else if (option.Is("HeaderLimit")) {
			if (option.IsQuery()) {
				return "" + headerLimit;
			} else {
				headerLimit = option.GetIntValue();
			}
		} else if (option.Is("ArticleCount")) {
			return "" + articleCount;
		} else if (option.Is("FirstArticle")) {
			return "" + firstArticle;
		} else if (option.Is("LastArticle")) {
			return "" + lastArticle;
		} else if (option.Is("GroupListFirstArticle")) {
			return "" + groupListFirst;
		} else if (option.Is("GroupListLastArticle")) {
			return "" + groupListLast;
		} else if (option.Is("GroupOverviewArticleNumber")) {
			return "" + overviewArticleNumber;
		} else if (option.Is("GroupOverviewArticleSize")) {
			return "" + overviewArticleSize;
		} else if (option.Is("GroupOverviewArticleLines")) {
			return "" + overviewArticleLines;
		} else if (option.Is("GroupSearchArticleNumber")) {
			return "" + searchArticleNumber;
		} else {
			return base.GetConfigValue(option);
		}
		return "";
	}
	
	public void Connect() {
		RunAction(1);
	}
	
	public void Disconnect() {
		RunAction(2);
	}

	public void GetArticle() {
		RunAction(6);
	}

	public void GetBody() {
		RunAction(8);
	}

	public void GetHead() {
		RunAction(7);
	}

	public void GetOverview() {
		RunAction(5);
	}

	public void SearchHeaders() {
		RunAction(11);
	}
	
	public void ListGroups() {
		RunAction(3);
	}

	public void ListNewGroups() {
		RunAction(4);
	}

	public String EncodeText(String text) {
		return TextCodec.D(text);
	}
	
	public void PostArticle() {
		RunAction(9);
	}
	
	/// <summary>
	/// Action 10 only clears the article fields, yet, like every action other than 1 and 2, it
	/// first opens a connection when NA() returns false.
	/// </summary>
	public void Reset() {
		RunAction(10);
	}

	public void AttachStream(MessageStream stream) {
		f(stream);
		if (ix != null) localFile = "";
	}
	
	/// <summary>
	/// Checks the reply held in it. A reply whose fourth character is '-', or one starting with
	/// '1', keeps the loop going through r(). One starting with '2' or '3' returns. Anything else,
	/// including an empty reply, throws error 181 with the reply text. Example: '200 ready' returns
	/// and '480 denied' throws.
	/// </summary>
	private void SendCommand(String command) {
		if ((object) command != null) {
			// The password is masked so it never reaches trace handlers.
			OnTrace(0, command.StartsWith("AUTHINFO PASS ", StringComparison.Ordinal) ? "AUTHINFO PASS ****" : command);
		}
		P(command, "\r\n");
		bool failed = false;
		while (true) {
			OnTrace(1, it);
			int length = it.Length;
			if (length <= 3 || it[3] != '-') {
				if (length > 0) {
					switch (it[0]) {
					case '1': {
						break;
					}
					case '2' :
					case '3' : {
						return;
					}
					default: {
						failed = true;
						break;
					}
					}
				} else {
					failed = true;
				}
			}
			if (failed) {
				throw new EngineException(181, "NNTP protocol error. " + it + ".");
			}
			r();
		}
	}
	
	/// <summary>
	/// Clears the list that the target state fills, then runs eG() until OnData resets receiveState
	/// to 0; error 32000 is thrown if NA() returns false before that.
	/// </summary>
	private void ReceiveData(int state) {
		switch (state) {
		case 1: {
			headerList.Clear();
			break;
		}
		case 4: {
			groupList.Clear();
			break;
		}
		case 5: {
			overviewList.Clear();
			break;
		}
		}
		
		transferredBytes = 0;
		lineBuffer.Clear();
		// Under the sync root, so no line reaches OnData between the state change and the replay.
		lock (fc) { receiveState = state; en(true); }
		do {
			if (!NA()) {
				throw new EngineException(32000, "Connection closed.");
			}
			eG();
		} while (receiveState != 0);
		en(false);
	}
	
	/// <summary>
	/// Resets per-message fields only. Credentials, currentGroup, articleSelector, ranges, wrap
	/// width and limits are kept, and articleText and bodyText stay null until
	/// PrepareArticleBuffers allocates them.
	/// </summary>
	private void ClearArticleFields() {
		lastHeaderName = "";
		xpatRange = "";
		xpatPattern = "";
		xpatHeader = "";
		rawCommand = "";
		u = "";
		extraHeaders = "";
		organization = "";
		references = "";
		newsgroups = "";
		subject = "";
		messageIdHeader = "";
		dateHeader = "";
		replyTo = "";
		from = "";
		articleText = null;
		bodyText = null;
		bodyLineCount = 0;
	}
	
	/// <summary>
	/// Does nothing when NA() returns true. SendCommand(null) writes no trace but still requires a
	/// 2xx or 3xx reply, and AUTHINFO is sent only for non-empty credentials. On any failure the
	/// connection is forced down, a second failure there is ignored, and the first exception is
	/// rethrown.
	/// </summary>
	private void OpenConnection() {
		if (!NA()) {
			OnTrace(2, "Connecting to news server.");
			w();
			try {
				SendCommand(null);
				if (userName.Length > 0) SendCommand("AUTHINFO USER " + userName);
				if (password.Length > 0) SendCommand("AUTHINFO PASS " + password);
			} catch (EngineException e) {
				try {
					ForceDisconnect();
				} catch (EngineException ) { 
				}
				throw e;
			}
		}
	}
	
	/// <summary>
	/// The finally makes es(false) run even when QUIT gets an error reply.
	/// </summary>
	private void ForceDisconnect() {
		if (NA()) {
			try {
				OnTrace(2, "Forcing disconnection from NNTP server.");
				SendCommand("QUIT");
			} finally {
				es(false);
			}
		}
	}
	
	/// <summary>
	/// Requires From, Subject and a group, then sends POST, the header block, the body and a final
	/// '.', and each command needs a 2xx or 3xx reply.
	/// </summary>
	private void SendArticle() {
		int contentTypeIndex;

		if (from.Length == 0) {
			throw new EngineException(184, "Please specify a sender (From).");
		}
		if (subject.Length == 0) {
			throw new EngineException(185, "Please specify a subject (Subject).");
		}
		if ((newsgroups.Length == 0) && (currentGroup.Length == 0)) {
			throw new EngineException(186, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");
		}
		
		// Newsgroups takes precedence over currentGroup when both are set.
		string groups = newsgroups.Length > 0 ? newsgroups : currentGroup;
		
		SendCommand("POST");
		
		StringBuilder headers = new StringBuilder();
		headers.Append(CharsetInfo.T("From: ", from, wrapWidth) + "\r\n");
		headers.Append(CharsetInfo.T("Subject: ", subject, wrapWidth) + "\r\n");
		headers.Append(CharsetInfo.y("Newsgroups: " + groups, wrapWidth) + "\r\n");
		// Content-Type is added only when CharsetInfo.N() is non-empty and extraHeaders has no
		// Content-Type at a line start. Example: 'X-A: 1\r\nContent-Type: x' finds it at 8, right
		// after CRLF, so none is added. 'X-A: content-type: x' finds it at 5 with no CRLF before
		// it, so one is added.
		if (CharsetInfo.N().Length > 0) {
			contentTypeIndex = extraHeaders.ToLower().IndexOf("content-type:");
			if (contentTypeIndex == -1 || (contentTypeIndex > 0 && (extraHeaders.LastIndexOf("\r\n", contentTypeIndex) + 2) != contentTypeIndex)) {
				headers.Append(CharsetInfo.y("Content-Type: text/plain; charset=" + CharsetInfo.N(), wrapWidth) + "\r\n");
			}
		}
		if (replyTo.Length > 0) headers.Append(CharsetInfo.T("Reply-To: ", replyTo, wrapWidth) + "\r\n");
		if (references.Length > 0) headers.Append(CharsetInfo.y("References: " + references, wrapWidth) + "\r\n");
		if (organization.Length > 0) headers.Append(CharsetInfo.T("Organization: ", organization, wrapWidth) + "\r\n");
		if (extraHeaders.Length > 0) headers.Append(extraHeaders);
		// The empty line ends the header block.
		headers.Append("\r\n");
		
		w(headers.ToString());
		// The transfer events fire only when bodyText or the size from b() is nonzero, and
		// bodyText is sent first.
		long bodySize = b();
		long totalSize = bodySize;
		if (bodyText != null) {
			totalSize += bodyText.GetLength();
		}
		if (totalSize != 0) {
			je[0].u = totalSize;
			jb = 0;
			OnStartTransfer(0);
			if (bodyText != null) {
				j(BufferHelper.rr(bodyText).ToArray(), 2);
			}
			if (bodySize != 0) {
				T(u, 2, 1, false);
			}
			OnEndTransfer(0);
		}
		
		O(IEngineAccess.l);
		SendCommand(".");
		
	}

	/// <summary>
	/// Fields are joined with single spaces, so 'Subject', '1-100' and '*foo*' give 'XPAT Subject
	/// 1-100 *foo*'; an empty field leaves two spaces.
	/// </summary>
	private void SendXpat() {
		String arguments = xpatHeader + " " + xpatRange + " " + xpatPattern;
		SendCommand("XPAT " + arguments);
	}
	
	/// <summary>
	/// Reads the reply as code, count, first and last: '211 1234 3000 4233 misc.test' gives count
	/// 1234, first 3000 and last 4233. On an error reply or an unparsable number, currentGroup is
	/// emptied and the error rethrown, and counts not yet parsed keep their earlier values.
	/// </summary>
	private void SelectGroup() {
		try {
			SendCommand("GROUP " + currentGroup);
			SplitReader reader = new SplitReader(it, " ");
			reader.NextToken();
			articleCount = Int64.Parse(reader.NextToken());
			firstArticle = Int64.Parse(reader.NextToken());
			lastArticle = Int64.Parse(reader.NextToken());
		} catch (System.FormatException) {
			currentGroup = "";
			throw new EngineException(181, "NNTP protocol error.");
		} catch (EngineException e) {
			currentGroup = "";
			throw e;
		}
	}
	
	/// <summary>
	/// Buffers are allocated only when base.L is nonzero; otherwise GetArticleText and GetBodyText
	/// return empty strings.
	/// </summary>
	private void PrepareArticleBuffers() {
		ClearArticleFields();
		if (base.L != 0) {
			articleText = new StringBuilder();
			bodyText = new ByteBuffer();
		}
	}
	
	/// <summary>
	/// A LIST line gives the last number before the first: 'comp.lang.c 5000 1000 y' yields first
	/// 1000, last 5000 and canPost true, since the flag is compared ignoring case. Numbers above
	/// int.MaxValue are passed as -1, and a number that fails to parse stays 0 from the previous
	/// reset.
	/// </summary>
	private void ParseGroupLine(string line) {
		SplitReader reader = new SplitReader(line, " ");
		string name = reader.NextToken();
		string last = reader.NextToken();
		string first = reader.NextToken();
		bool canPost = BufferUtil.EqualsIgnoreCase(reader.NextToken(), "Y");
		int firstNumber = 0;
		int lastNumber = 0;
		
		try {
			groupListFirst = Int64.Parse(first);
			groupListLast = Int64.Parse(last);
		} catch (System.FormatException) {
		}
		
		firstNumber = (int) groupListFirst;
		if (groupListFirst > 2147483647) {
			firstNumber = -1;
		}
		
		lastNumber = (int) groupListLast;
		if (groupListLast > 2147483647) {
			lastNumber = -1;
		}
		
		AddGroupListEntry(name, firstNumber, lastNumber, canPost);
		groupListFirst = 0;
		groupListLast = 0;
	}

	/// <summary>
	/// An XOVER line is tab-separated into number, subject, from, date, message-id, references,
	/// bytes and lines, and anything after them is passed on as extra. Subject and From pass
	/// through CharsetInfo.I. The counts get the same -1 mapping and reset to 0 as group lines.
	/// </summary>
	private void ParseOverviewLine(string line) {
		SplitReader reader = new SplitReader(line, "\t");
		int number = 0;
		int size = 0;
		int lines = 0;
		string numberText = reader.NextToken();
		string subjectText = CharsetInfo.I(reader.NextToken());
		string fromText = CharsetInfo.I(reader.NextToken());
		string dateText = reader.NextToken();
		string messageId = reader.NextToken();
		string referencesText = reader.NextToken();
		string sizeText = reader.NextToken();
		string linesText = reader.NextToken();
		
		try {
			overviewArticleNumber = Int64.Parse(numberText);
			overviewArticleSize = Int64.Parse(sizeText);
			overviewArticleLines = Int64.Parse(linesText);
		} catch (System.FormatException) {
		}
		
		number = (int) overviewArticleNumber;
		if (overviewArticleNumber > 2147483647) {
			number = -1;
		}
		
		size = (int) overviewArticleSize;
		if (overviewArticleSize > 2147483647) {
			size = -1;
		}
		
		lines = (int) overviewArticleLines;
		if (overviewArticleLines > 2147483647) {
			lines = -1;
		}
		
		AddGroupOverviewEntry(number, subjectText, fromText, dateText, messageId, referencesText, size, lines, reader.Remainder());
		overviewArticleNumber = 0;
		overviewArticleSize = 0;
		overviewArticleLines = 0;
	}

	/// <summary>
	/// The first token is the article number and the second is passed on as the message id. Any
	/// exception is wrapped in EngineException, which OnData hands to J before reading on.
	/// </summary>
	private void ParseSearchLine(string line) {
		try {
			StringTokenizer tokenizer = new StringTokenizer(line);
			searchArticleNumber = Int64.Parse(tokenizer.NextToken());
			int number = (int) searchArticleNumber;
			if (searchArticleNumber > 2147483647) {
				number = -1;
			}
			RaiseGroupSearch(number, tokenizer.NextToken());
		} catch (Exception e) {
            throw new EngineException(e);
        } finally {
			searchArticleNumber = 0;
		}
	}
	
	internal void ReleaseResources() {
		base.p();
		CharsetInfo.x();
	}
	
	public bool IsIdle() {
		return currentAction == 0;
	}

	public void RunAction(int action) {
		PerformAction(action);
	}
	
	/// <summary>
	/// Action numbers: 1 connect, 2 disconnect, 3 LIST, 4 NEWGROUPS, 5 XOVER, 6 ARTICLE, 7 HEAD, 8
	/// BODY, 9 POST, 10 clear fields, 11 XPAT, 12 raw command and 13 GROUP. Action 0 interrupts
	/// without the busy check.
	/// </summary>
	private void PerformAction(int action) {
		if (action == 0) {
			Interrupt();
		} else if (currentAction != 0) {
			throw new EngineException(187, "Busy performing current action.");
		} else {
			ReleaseResources();
			// This runs outside the try and before currentAction is set, so a connect failure
			// reaches the caller directly instead of going to d.
			if (!NA() && action != 1 && action != 2) {
				OpenConnection();
			}
			currentAction = action;
			try {
				switch (action) {
				case 1: OpenConnection();
					break;
				case 2: ForceDisconnect();
					break;
				case 3: SendCommand("LIST");
					ReceiveData(4);
					break;
				case 4: SendCommand("NEWGROUPS " + newGroupsDate);
					ReceiveData(4);
					break;
				case 5:
					if (CharsetInfo.V() == 1) {
						CharsetInfo.h("ISO-2022-JP");
					}
					SendCommand("XOVER " + overviewRange);
					ReceiveData(5);
					break;
				// ARTICLE and HEAD replies start in header state 1, while BODY starts in state 2
				// because no headers come first.
				case 6:
					PrepareArticleBuffers();
					SendCommand("ARTICLE " + articleSelector);
					ReceiveData(1);
					break;
				case 7:
					PrepareArticleBuffers();
					SendCommand("HEAD " + articleSelector);
					ReceiveData(1);
					break;
				case 8:
					PrepareArticleBuffers();
					if (CharsetInfo.V() == 1) {
						CharsetInfo.h("ISO-2022-JP");
					}
					SendCommand("BODY " + articleSelector);
					ReceiveData(2);
					break;
				case 10:
					ClearArticleFields();
					break;
				case 9:
					SendArticle();
					break;
				case 11: SendXpat();
					ReceiveData(6);
					break;
				case 13: SelectGroup();
					break;
				case 12:
					if (rawCommand.Length > 0) SendCommand(rawCommand);
					break;
				}
			} catch (EngineException e) {
				d(e);
			} finally {
				// When o is set, it is cleaned up with A(), after es(false) if o.e() is 201. The
				// inner finally clears currentAction even if that cleanup throws, so the object
				// does not stay busy.
				try {
					if (o != null) {
						if (o.e() == 201) es(false);
						A();
					}
				} finally {
					currentAction = 0;
				}
			}
		}
	}

	public string GetHost() {
		return Nw();
	}

	public void SetHost(string host) {
		try {
			ef(host);
		} catch (EngineException e) {
			throw e;
		}
	}
	
	public int GetPort() {
		return Nr();
	}

	public void SetPort(int port) {
		try {
			eb(port);
		} catch (EngineException e) {
			throw e;
		}
	}
	
	public string GetUserName() {
		return userName;
	}
	
	public void SetUserName(string value) {
		userName = (object) value != null ? value : "";
	}
	
	public string GetPassword() {
		return password;
	}
	
	public void SetPassword(string value) {
		password = (object) value != null ? value : "";
	}
	
	public string GetFrom() {
		return from;
	}
	
	public void SetFrom(string value) {
		from = BufferUtil.NotNull(value);
	}
	
	public string GetReplyTo() {
		return replyTo;
	}
	
	public void SetReplyTo(string value) {
		replyTo = (object) value != null ? value : "";
	}
	
	public string GetSubject() {
		return subject;
	}
	
	public void SetSubject(string value) {
		subject = BufferUtil.NotNull(value);
	}
	
	public string GetNewsgroups() {
		return newsgroups;
	}
	
	public void SetNewsgroups(string value) {
		newsgroups = (object) value != null ? value : "";
	}
	
	public string GetReferences() {
		return references;
	}
	
	public void SetReferences(string value) {
		references = BufferUtil.NotNull(value);
	}
	
	public string GetOrganization() {
		return organization;
	}
	
	public void SetOrganization(string value) {
		organization = (object) value != null ? value : "";
	}
	
	public string GetExtraHeaders() {
		return extraHeaders;
	}
	
	public void SetExtraHeaders(string value) {
		extraHeaders = BufferUtil.HeaderLine(value);
	}
	
	public string GetArticleText() {
		return articleText == null ? "" : articleText.ToString();
	}
	
	public string GetBodyText() {
		return bodyText != null ? bodyText.GetText() : "";
	}
	
	/// <summary>
	/// Null clears the body, so SendArticle sends no stored text. Otherwise the text is stored as
	/// the bytes from CharsetInfo.e, tagged with CharsetInfo.N().
	/// </summary>
	public void SetBodyText(string value) {
		if ((object) value == null) {
			bodyText = null;
		} else {
			bodyText = new ByteBuffer().Append(CharsetInfo.e(value));
			bodyText.SetCharset(CharsetInfo.N());
		}
	}
	
	public string GetNewGroupsDate() {
		return newGroupsDate;
	}
	
	public void SetNewGroupsDate(string value) {
		newGroupsDate = (object) value != null ? value : "";
	}
	
	public string GetCurrentGroup() {
		return currentGroup;
	}
	
	/// <summary>
	/// A non-empty group runs GROUP at once, so setting it connects if needed, fails with 187 while
	/// another action runs, and refreshes the counts.
	/// </summary>
	public void SetCurrentGroup(string value) {
		currentGroup = (object) value != null ? value : "";
		if (currentGroup.Length > 0) PerformAction(13);
	}

	/// <summary>
	/// Returns -1 above int.MaxValue; the FirstArticle option gives the full value. The two getters
	/// below work the same way.
	/// </summary>
	public int GetFirstArticle() {
		if (firstArticle > 2147483647) {
			return -1;
		}
		return (int) firstArticle;
	}

	public int GetLastArticle() {
		if (lastArticle > 2147483647) {
			return -1;
		}
		return (int) lastArticle;
	}

	public int GetArticleCount() {
		if (articleCount > 2147483647) {
			return -1;
		}
		return (int) articleCount;
	}

	public string GetArticleSelector() {
		return articleSelector;
	}

	public void SetArticleSelector(string value) {
		if ((object) value == null) {
			value = "";
		}
		if (value.Equals(articleSelector)) {
		} else articleSelector = value;
	}

	public string GetOverviewRange() {
		return overviewRange;
	}
	
	public void SetOverviewRange(string value) {
		overviewRange = (object) value != null ? value : "";
	}
	
	public int GetWrapWidth() {
		return wrapWidth;
	}
	
	/// <summary>
	/// Zero and negative values both become 0.
	/// </summary>
	public void SetWrapWidth(int value) {
		wrapWidth = value > 0 ? value : 0;
	}
	
	/// <summary>
	/// An empty command sends nothing, but the action still connects first when NA() returns false.
	/// </summary>
	public void SendRawCommand(string command) {
		rawCommand = (object) command != null ? command : "";
		PerformAction(12);
	}
	
	public int GetBodyLineLimit() {
		return bodyLineLimit;
	}
	
	public void SetBodyLineLimit(int value) {
		bodyLineLimit = value;
	}
	
	public string GetXpatHeader() {
		return xpatHeader;
	}
	
	public void SetXpatHeader(string value) {
		xpatHeader = (object) value == null ? "" : value;
	}
	
	public string GetXpatPattern() {
		return xpatPattern;
	}
	
	public void SetXpatPattern(string value) {
		xpatPattern = (object) value != null ? value : "";
	}
	
	public string GetXpatRange() {
		return xpatRange;
	}
	
	public void SetXpatRange(string value) {
		xpatRange = (object) value != null ? value : "";
	}
	
	public string GetDateHeader() {
		return dateHeader;
	}
	
	public string GetMessageIdHeader() {
		return messageIdHeader;
	}
	
	public ObjectList GetHeaderList() {
		return headerList;
	}
	
	public ObjectList GetOverviewList() {
		return overviewList;
	}
	
	public ObjectList GetGroupList() {
		return groupList;
	}

	override public void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
		if (events != null) {
			events.FireConnectionStatus(connectionEvent, statusCode, description);
		}
	}

	/// <summary>
	/// A nonzero status is reported through J as error 182, and the same applies on disconnect.
	/// </summary>
	override public void OnConnected(int statusCode, string description) {
		if (statusCode == 0) {
			OnTrace(2, "Connected.");
		} else {
			J(new EngineException(182, "Error communicating with server."));
		}
	}

	override public void OnDisconnected(int statusCode, string description) {
		if (statusCode == 0) {
			OnTrace(2, "Disconnected.");
		} else {
			J(new EngineException(182, "Error communicating with server."));
		}
	}

	/// <summary>
	/// Dispatches each received chunk on receiveState, where endOfLine tells whether the chunk ends
	/// a line.
	/// </summary>
	override public void OnData(byte[] data, bool endOfLine) {
		switch (receiveState) {
		case 0: base.OnData(data, endOfLine);
			break;
		// Only chunks that end a line are handled while reading headers.
		case 1:
			if (endOfLine) {
				// An empty line ends the headers and enters body state 2 at a line start. When
				// localFile is set, U(0) runs first, and its errors are passed to d and J.
				if (data.Length == 0) {
					if (localFile.Length > 0) {
						try {
							U(0);
						} catch (EngineException e) {
							d(e);
							J(e);
						}
					}
					atLineStart = true;
					receiveState = 2;
				} else if (data.Length == 1 && data[0] == '.') {
					receiveState = 0;
				} else {
					string line = BufferUtil.ToText(data);
					string name = HeaderLineParser.ExtractName(line);
					string value = HeaderLineParser.ExtractValue(line);
					// Every line goes to AddHeader with its raw value. lastHeaderName keeps the
					// name of the last line that had one, so a line whose ExtractName is empty
					// adds its value to that same field below.
					AddHeader(name, value);

					if (name.Length > 0) {
						lastHeaderName = name;
					}
					if (articleText != null) {
						if (name.Length > 0) {
							articleText.Append(name).Append(":");
						}
						articleText.Append(" ").Append(value).Append("\r\n");
					}
					// The Content-Type value sets the charset used for bodyText. Subject, From and
					// Reply-To values pass through CharsetInfo.I before being added to the fields.
					if (BufferUtil.EqualsIgnoreCase(lastHeaderName, "Content-Type")) {
						CharsetInfo.rV(value);
						if (bodyText != null) {
							bodyText.SetCharset(CharsetInfo.C());
						}
					} else if (BufferUtil.EqualsIgnoreCase(lastHeaderName, "Subject") || BufferUtil.EqualsIgnoreCase(lastHeaderName, "From") || BufferUtil.EqualsIgnoreCase(lastHeaderName, "Reply-To")) {
						value = CharsetInfo.I(value);
					}
					if (BufferUtil.EqualsIgnoreCase(lastHeaderName, "from")) {
						from += value;
					} else if (BufferUtil.EqualsIgnoreCase(lastHeaderName, "reply-to")) {
						replyTo += value;
					} else if (BufferUtil.EqualsIgnoreCase(lastHeaderName, "newsgroups")) {
						newsgroups += value;
					} else if (BufferUtil.EqualsIgnoreCase(lastHeaderName, "references")) {
						references += value;
					} else if (BufferUtil.EqualsIgnoreCase(lastHeaderName, "organization")) {
						organization += value;
					} else if (BufferUtil.EqualsIgnoreCase(lastHeaderName, "subject")) {
						subject += value;
					} else if (BufferUtil.EqualsIgnoreCase(lastHeaderName, "message-id")) {
						messageIdHeader += value;
					} else if (BufferUtil.EqualsIgnoreCase(lastHeaderName, "date")) {
						dateHeader += value;
					}
				}
			}
			break;
		case 2:
		case 3:
			// The first body chunk raises the receive start event and moves to state 3; an empty
			// first chunk is dropped.
			if (receiveState == 2) {
				OnStartTransfer(1);
				receiveState = 3;
				bodyLineCount = 0;
				if (data.Length == 0) {
					return;
				}
			}
			
			// A lone '.' at line start ends the body. Any other leading dot is removed as NNTP
			// dot-stuffing, so '..sig' becomes '.sig'.
			if (atLineStart && (data.Length > 0) && (data[0] == '.')) {
				if (data.Length == 1) {
					y();
					OnEndTransfer(1);
					receiveState = 0;
					return;
				} else {
					data = BufferUtil.CopyRange(data, 1, data.Length - 1);
				}
			}
			
			// A dot in a chunk that continues a line is not treated as a terminator.
			atLineStart = endOfLine;

			try {
				d(data, endOfLine ? IEngineAccess.l : IEngineAccess.X);
			} catch (EngineException e) {
				d(e);
				J(e);
			}
			if (endOfLine) bodyLineCount++;

			if (bodyText != null && (bodyLineLimit == 0 || bodyLineCount <= bodyLineLimit)) {
				bodyText.Append(data);
				if (endOfLine) bodyText.Append(IEngineAccess.l);
			}
			
			// Two bytes are counted for each line end.
			transferredBytes += data.Length + (endOfLine ? 2 : 0);
			RaiseTransfer(1, transferredBytes, data, endOfLine);
			break;
		// States 4, 5 and 6 build each line in lineBuffer across chunks. An empty buffer or a lone
		// '.' ends the listing. Each complete line is parsed by state, and parse errors go to J so
		// later lines are still read.
		default: lineBuffer.Append(data);
			if (lineBuffer.GetLength() == 0 || (lineBuffer.GetLength() == 1 && lineBuffer.ToArray()[0] == '.')) {
				receiveState = 0;
			} else if (endOfLine) {
				try {
					switch (receiveState) {
					case 4: ParseGroupLine(lineBuffer.GetText());
						break;
					case 5: ParseOverviewLine(lineBuffer.GetText());
						break;
					case 6: ParseSearchLine(lineBuffer.GetText());
						break;
					}
				} catch (EngineException e) {
					J(e);
				}
				lineBuffer.Clear();
			}
			break;
		 }
	}

	public override void OnStartTransfer(int direction) {
		if (events != null) {
			events.FireStartTransfer(direction);
		}
	}

	public override void OnEndTransfer(int direction) {
		if (events != null) {
			events.FireEndTransfer(direction);
		}
	}
	
	public void RaiseTransfer(int direction, int bytesTransferred, byte[] text, bool endOfLine) {
		if (events != null) {
			events.FireTransfer(direction, bytesTransferred, je[direction].M(bytesTransferred), text, endOfLine);
		}
	}

	public override void OnTransfer(int direction, long bytesTransferred, byte[] text) {
		if (events != null) {
			events.FireTransfer(direction, bytesTransferred, je[direction].M(bytesTransferred), text, false);
		}
	}

	public override void FireError(int errorCode, string description) {
		if (events != null) {
			events.FireError(errorCode, description);
		}
	}
	
	/// <summary>
	/// With headerLimit -1 every header is stored; otherwise at most headerLimit entries are
	/// stored, and 0 stores none. A line with an empty name extends the last stored entry instead
	/// of adding one. The event fires for every line, stored or not.
	/// </summary>
	public void AddHeader(string name, string value) {
		if (name.Length == 0 && headerLimit != 0 && !(headerLimit != -1 && headerList.Size() > headerLimit)) {
			((HeaderEntry) headerList.GetLast()).AppendValue(value);
		} else if (headerLimit == -1 || headerList.Size() < headerLimit) {
			headerList.AddItem(new HeaderEntry(name, value));
		}
		if (events != null) {
			events.FireHeader(name, value);
		}
	}
	
	/// <summary>
	/// Stores at most groupInfoLimit entries, with -1 meaning no cap, while FireGroupList still
	/// fires for each line.
	/// </summary>
	public void AddGroupListEntry(string name, int firstNumber, int lastNumber, bool canPost) {
		if (groupInfoLimit == -1 || groupList.Size() < groupInfoLimit) {
			GroupListEntry entry = new GroupListEntry(name, firstNumber, lastNumber, canPost);
			groupList.AddItem(entry);
		}
		if (events != null) {
			events.FireGroupList(name, firstNumber, lastNumber, canPost);
		}
	}
	
	/// <summary>
	/// Stores at most articleInfoLimit rows, with -1 meaning no cap; the event fires for every row.
	/// </summary>
	public void AddGroupOverviewEntry(int articleNumber, string subjectText, string fromText, string dateText, string messageId, string referencesText, int byteCount, int lineCount, string extra) {
		if (articleInfoLimit == -1 || overviewList.Size() < articleInfoLimit) {
			GroupOverviewEntry entry = new GroupOverviewEntry(articleNumber, subjectText, fromText, dateText, messageId, referencesText, byteCount, lineCount, extra);
			overviewList.AddItem(entry);
		}
		if (events != null) {
			events.FireGroupOverview(articleNumber, subjectText, fromText, dateText, messageId, referencesText, byteCount, lineCount, extra);
		}
	}
	
	public void RaiseGroupSearch(int articleNumber, string messageId) {
		if (events != null) {
			events.FireGroupSearch(articleNumber, messageId);
		}
	}

	/// <summary>
	/// In this class, direction 0 is a sent command, 1 a reply and 2 a status message.
	/// </summary>
	public override void OnTrace(int direction, string text) {
		if (events != null) {
			events.FirePITrail(direction, text);
		}
	}

}
}
