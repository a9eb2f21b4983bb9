namespace Xmpp {
/// <summary>A newsgroup as LIST or NEWGROUPS reports it.</summary>
internal sealed class GroupListEntry {
	private string name;
	private int firstArticle;
	private int lastArticle;
	private bool canPost;

	/// <summary>
	/// Values are kept as passed, with no checks; for example, lastArticle below firstArticle is
	/// stored as given.
	/// </summary>
	public GroupListEntry(string name, int firstArticle, int lastArticle, bool canPost) {
		this.name = name;
		this.firstArticle = firstArticle;
		this.lastArticle = lastArticle;
		this.canPost = canPost;
	}
}

/// <summary>An article line of XOVER; otherHeaders holds the fields after the line count.</summary>
internal sealed class GroupOverviewEntry {
	private int articleNumber;
	private string subject;
	private string from;
	private string date;
	private string messageId;
	private string references;
	private int size;
	private int lines;
	private string otherHeaders;

	/// <summary>
	/// The size field counts bytes of the article and lines counts its lines, both as the server
	/// reported them.
	/// </summary>
	public GroupOverviewEntry(int articleNumber, string subject, string from, string date, string messageId, string references, int size, int lines, string otherHeaders) {
		this.articleNumber = articleNumber;
		this.subject = subject;
		this.from = from;
		this.date = date;
		this.messageId = messageId;
		this.references = references;
		this.size = size;
		this.lines = lines;
		this.otherHeaders = otherHeaders;
	}
}
}
