/*
 * Drives an OData-style Atom client on top of the WebDavBase HTTP methods. Query and path settings
 * are built into a URL, SendRequestBytes performs the call, and ParseResponse loads the reply into
 * the shared XmlDoc reader. An edmx reply fills the entity set, entity type and complex type
 * lists, a feed or single entry fills the entry list, and an error document becomes an exception.
 * Selections are tracked by index, and selecting an entry copies its edit link into resourcePath
 * so that later create, update, delete and save calls target that entry. A schema must be loaded,
 * by LoadSchema or the ReadFile setting, before the schema navigation members return anything.
 */
namespace Xmpp
{
	using System;
	using System.ComponentModel;
	using System.IO;
	
	internal sealed class DataServiceClient : WebDavBase
	{
	  /// <summary>
	  /// Holds the DOM of the last parsed response. Entries, schema objects and SaveEntryXml all
	  /// read nodes from it, and each ParseResponse resets it.
	  /// </summary>
	  private XmlDoc reader;
	  /// <summary>
	  /// Set only when the owner implements IFeedEntryEvents. Every Raise and On method skips
	  /// firing while it is null.
	  /// </summary>
	  private IFeedEntryEvents events = null;
	  private String serviceRootUri = "";
	  private String resourcePath = "";
	  private String customQueryOptions = "";
	  private String filterExpression = "";
	  private String orderByExpression = "";
	  private String selectExpression = "";
	  private String skipExpression = "";
	  private String topExpression = "";
	  /// <summary>
	  /// Selection indexes into entitySets, the current entity type's properties and navigation
	  /// properties, complexTypes, and the current complex type's properties. The getters return
	  /// null for an out-of-range index rather than throwing.
	  /// </summary>
	  private int entitySetIndex = 0;
	  private int propertyIndex = 0;
	  private int complexPropertyIndex = 0;
	  private int associationIndex = 0;
	  private int complexTypeIndex = 0;
	  private FeedModel feed = new FeedModel();
	  /// <summary>
	  /// Index into entries. CurrentEntry falls back to emptyEntry whenever this index is out of
	  /// range.
	  /// </summary>
	  private int entryIndex = 0;
	  private ObjectList entries = new ObjectList();
	  /// <summary>
	  /// Passed to the AtomEntry author accessors. SetNameAndEmailFormat keeps it within 0 to 2.
	  /// </summary>
	  private int nameAndEmailFormat = 0;
	  private ObjectList entitySets = new ObjectList();
	  private ObjectList entityTypes = new ObjectList();
	  private ObjectList complexTypes = new ObjectList();
	  /// <summary>
	  /// Placeholder entry that CurrentEntry returns when no entry is selected. This lets entry
	  /// setters and CreateEntry work on it before any feed is loaded.
	  /// </summary>
	  private AtomEntry emptyEntry = new AtomEntry();
	  /// <summary>
	  /// Filled from a count element in a feed, and set to 0 when that text cannot be parsed.
	  /// </summary>
	  private int totalCount = 0;
	
	  public DataServiceClient(Object owner, Object control) : base(owner, control)
	  {
		if (owner is IFeedEntryEvents) events = (IFeedEntryEvents)owner;
	
	    reader = new XmlDoc(null, control);
	
	    // InitDefaults calls reader.Reset, so the reader must be created first.
	    InitDefaults();
	  }
	
	  public override void Dispose(bool disposing)
	  {
	    if (reader != null) reader.Dispose();
	
	    base.Dispose(disposing);
	  }
	
	  /// <summary>
	  /// Header text built from the value given to SetRequestUri. SendRequestBytes appends it to
	  /// the base class headers for each request, and HasHeader searches it.
	  /// </summary>
	  private string otherHeaders = "";
	  public void SetRequestUri(string aValue)
	  {
		otherHeaders = BufferUtil.HeaderLine(aValue);
	  }
	
	  public string GetRequestUri() 
	  {
		return otherHeaders;
	  }
	
	  private bool encodeResourcePaths = true;
	  public bool IsEncodeResourcePaths() 
	  {
		return encodeResourcePaths;
	  }
	
	  public void SetEncodeResourcePaths(bool aValue)
	  {
		encodeResourcePaths = aValue;
	  }
	
	  private string skipToken = "";
	  public void SetSkipToken(string aValue)
	  {
		skipToken = aValue;
	  }
	
	  public string GetSkipToken() 
	  {
		return skipToken;
	  }
	
	  public FeedModel GetDocument() 
	  {
		return feed;
	  }
	
	  public void SetDocument(FeedModel aValue)
	  {
		feed = aValue;
	  }
	
	  public string GetCurrentEntryId() 
	  {
		return CurrentEntry().GetId();
	  }
	
	  public void SetCurrentEntryId(string aValue)
	  {
		CurrentEntry().SetId(aValue);
	  }
	
	  public string GetCurrentEntryAuthor() 
	  {
		return CurrentEntry().GetAuthor(nameAndEmailFormat);
	  }
	
	  public void SetCurrentEntryAuthor(string aValue)
	  {
		CurrentEntry().SetAuthor(nameAndEmailFormat, aValue);
	  }
	
	  public int GetEntryCount() 
	  {
		return entries.Size();
	  }
	
	  public string GetCurrentEntryETag() 
	  {
		// The update, delete and save methods send the entry's ETag as If-Match.
		return CurrentEntry().GetETag();
	  }
	
	  public void SetCurrentEntryETag(string aValue)
	  {
		CurrentEntry().SetETag(aValue);
	  }
	
	  public int GetCurrentEntryIndex() 
	  {
		return entryIndex;
	  }
	
	  /// <summary>
	  /// -1 is a reset: it empties the entry list and replaces the placeholder instead of selecting
	  /// anything. DeleteEntry relies on this when the last entry is removed.
	  /// </summary>
	  public void SetCurrentEntryIndex(int aValue)
	  {
		if (aValue == -1)
		{
		  entryIndex = 0;
		  entries.Clear();
		  emptyEntry = new AtomEntry();
		  return;
		}
	    
		// Any other value must name a loaded entry, so with no entries every index except -1
		// throws 432.
		if ((aValue < 0) || (aValue >= GetEntryCount()))
		{
		  throw(new EngineException(432, "Invalid index (out of bounds)."));
		}
	
		SelectEntry(aValue);
	  }
	
	  /// <summary>
	  /// Moving to an entry also retargets resourcePath at its edit link, overwriting any path set
	  /// by SetResourcePath.
	  /// </summary>
	  private void SelectEntry(int aIndex)
	  {
		entryIndex = aIndex;
		resourcePath = CurrentEntry().GetEditLink();
	  }
	
	  /// <summary>
	  /// An out-of-range index yields the placeholder instead of throwing, so getters and setters
	  /// on an empty list read and write emptyEntry.
	  /// </summary>
	  private AtomEntry CurrentEntry()
	  {
		if ((entryIndex >= 0) && (entryIndex < GetEntryCount()))
		{
		  return (AtomEntry)entries.ItemAt(entryIndex);
	    }
	  
		return emptyEntry;
	  }
	
	  public ObjectList GetCurrentEntryLinks() 
	  {
		return CurrentEntry().GetLinks();
	  }
	
	  public ObjectList GetCurrentEntryProperties() 
	  {
		return CurrentEntry().GetProperties();
	  }
	
	  public string GetCurrentEntrySummary() 
	  {
		return CurrentEntry().GetSummary();
	  }
	
	  public void SetCurrentEntrySummary(string aValue)
	  {
		CurrentEntry().SetSummary(aValue);
	  }
	
	  public string GetCurrentEntryTitle() 
	  {
		return CurrentEntry().GetTitle();
	  }
	
	  public void SetCurrentEntryTitle(string aValue)
	  {
		CurrentEntry().SetTitle(aValue);
	  }
	
	  public string GetCurrentEntryUpdated() 
	  {
		return CurrentEntry().GetUpdated();
	  }
	
	  public string GetCurrentEntryXml() 
	  {
		return CurrentEntry().GetXml();
	  }
	
	  public void SetCurrentEntryXml(string aValue)
	  {
		CurrentEntry().SetXml(aValue);
	  }
	
	  public string GetCustomQueryOptions() 
	  {
		return customQueryOptions;
	  }
	
	  public void SetCustomQueryOptions(string aValue)
	  {
		customQueryOptions = aValue;
	  }
	
	  public string GetFilterExpression() 
	  {
		return filterExpression;
	  }
	
	  public void SetFilterExpression(string aValue)
	  {
		filterExpression = aValue;
	  }
	
	  public string GetOrderByExpression() 
	  {
		return orderByExpression;
	  }
	
	  public void SetOrderByExpression(string aValue)
	  {
		orderByExpression = aValue;
	  }
	
	  public string GetSelectExpression() 
	  {
		return selectExpression;
	  }
	
	  public void SetSelectExpression(string aValue)
	  {
		selectExpression = aValue;
	  }
	
	  public string GetSkipExpression() 
	  {
		return skipExpression;
	  }
	
	  public void SetSkipExpression(string aValue)
	  {
		skipExpression = aValue;
	  }
	
	  public string GetTopExpression() 
	  {
		return topExpression;
	  }
	
	  public void SetTopExpression(string aValue)
	  {
		topExpression = aValue;
	  }
	
	  public string GetResourcePath() 
	  {
		return resourcePath;
	  }
	
	  public void SetResourcePath(string aValue)
	  {
		resourcePath = aValue;
	  }
	
	  /// <summary>
	  /// Returns null when no entity set is selected, because GetAssociationCount is then 0.
	  /// </summary>
	  public NavigationProperty GetCurrentAssociation()
	  {
		if ((associationIndex < 0) || (associationIndex >= GetAssociationCount()))
		{
		  return null;
	    }
	  
		return (NavigationProperty)GetCurrentEntityType().GetNavigationProperties().ItemAt(associationIndex);
	  }
	
	  public int GetAssociationCount()
	  {
		EntityType lI = GetCurrentEntityType();
		if (lI == null) return 0;
		return lI.GetNavigationProperties().Size();
	  }
	
	  public int GetAssociationIndex()
	  {
		return associationIndex;
	  }
	
	  public void SetAssociationIndex(int aValue)
	  {
		if ((aValue < 0) || (aValue >= GetAssociationCount()))
		{
		  throw(new EngineException(432, "Invalid index (out of bounds)."));
		}
	
		SelectAssociation(aValue);
	  }
	
	  private void SelectAssociation(int aIndex)
	  {
		associationIndex = aIndex;
	  }
	
	  public EntitySet GetCurrentEntitySet()
	  {
		if ((entitySetIndex < 0) || (entitySetIndex >= GetEntitySetCount()))
		{
		  return null;
	    }
	  
		return (EntitySet)entitySets.ItemAt(entitySetIndex);
	  }
	
	  /// <summary>
	  /// Resolves the current entity set's EntityType against entityTypes by namespace-qualified
	  /// name. For example, a set whose type is NW.Product matches a type with namespace NW and
	  /// name Product. A missing match throws 903 rather than returning null.
	  /// </summary>
	  private EntityType GetCurrentEntityType()
	  {
		EntitySet lS = GetCurrentEntitySet();
		if (lS == null) return null;
	
		int lE = FindByName(entityTypes, lS.GetEntityType(), true);
		if (lE < 0) throw new EngineException(903, "Cannot find entity type: " + lS.GetEntityType() + ".");
	
		return (EntityType)entityTypes.ItemAt(lE);
	  }
	
	  public int GetEntitySetCount()
	  {
		return entitySets.Size();
	  }
	
	  public int GetEntitySetIndex()
	  {
		return entitySetIndex;
	  }
	
	  public void SetEntitySetIndex(int aValue)
	  {
		if ((aValue < 0) || (aValue >= GetEntitySetCount()))
		{
		  throw(new EngineException(432, "Invalid index (out of bounds)."));
		}
	
		SelectEntitySetAt(aValue);
	  }
	
	  /// <summary>
	  /// Resets the property selection (which also picks a complex type), fires one property event
	  /// per property of the set's entity type with its name, EDM type and nullability, and then
	  /// resets the association selection.
	  /// </summary>
	  private void SelectEntitySetAt(int aIndex)
	  {
		entitySetIndex = aIndex;
		SelectPropertyAt(0);
	
		EntityType lS = GetCurrentEntityType();
		if (lS != null)
		{
		  for (int i = 0; i < lS.A().Size(); i++)
		  {
		    EdmProperty lProperty = (EdmProperty)GetCurrentEntityType().A().ItemAt(i);
	        RaiseProperty(lProperty.GetName(), lProperty.GetEdmType(), lProperty.IsNullable());
		  }
		}
	
		SelectAssociation(0);
	  }
	
	  /// <summary>
	  /// Null when no entity set is selected.
	  /// </summary>
	  public string[] GetCurrentEntityKeys()
	  {
	    EntityType lS = GetCurrentEntityType();
	    if (lS == null) return null;
	    return lS.GetKeyNames();
	  }
	
	  public EdmProperty GetCurrentProperty()
	  {
		if ((propertyIndex < 0) || (propertyIndex >= GetPropertyCount()))
		{
		  return null;
	    }
	  
		return (EdmProperty)GetCurrentEntityType().A().ItemAt(propertyIndex);
	  }
	
	  public int GetPropertyCount()
	  {
		EntityType lI = GetCurrentEntityType();
		if (lI == null) return 0;
		return lI.A().Size();
	  }
	
	  public int GetPropertyIndex()
	  {
		return propertyIndex;
	  }
	
	  public void SetPropertyIndex(int aValue)
	  {
		if ((aValue < 0) || (aValue >= GetPropertyCount()))
		{
		  throw(new EngineException(432, "Invalid index (out of bounds)."));
		}
	
		SelectPropertyAt(aValue);
	  }
	
	  /// <summary>
	  /// An out-of-range index quietly falls back to 0 without touching complexTypeIndex. This
	  /// happens when the current entity type has no properties.
	  /// </summary>
	  private void SelectPropertyAt(int aIndex)
	  {
		if ((aIndex < 0) || (aIndex >= GetPropertyCount()))
		{
		  propertyIndex = 0;
		  return;
		}
	
		propertyIndex = aIndex;
		// Points the complex type selection at the type named by this property's EDM type. When no
		// complex type's qualified name matches, the index is -1, so the complex type getters
		// return null and the complex property count is 0.
		complexTypeIndex = FindByName(complexTypes, GetCurrentProperty().GetEdmType(), true);
		SelectComplexProperty(0);
	  }
	
	  public ComplexType GetCurrentComplexType()
	  {
		if ((complexTypeIndex >= 0) && (complexTypeIndex < complexTypes.Size()))
		{
		  return (ComplexType)complexTypes.ItemAt(complexTypeIndex);
	    }
	  
		return null;
	  }
	
	  public EdmProperty GetCurrentComplexProperty()
	  {
		ComplexType lN = GetCurrentComplexType();
		if (lN == null) return null;
	
		if ((complexPropertyIndex >= 0) && (complexPropertyIndex < lN.A().Size()))
		{
		  return (EdmProperty)lN.A().ItemAt(complexPropertyIndex);
	    }
	  
		return null;
	  }
	
	  public int GetComplexPropertyCount()
	  {
		ComplexType lN = GetCurrentComplexType();
		if (lN == null) return 0;
		return lN.A().Size();
	  }
	
	  public int GetComplexPropertyIndex()
	  {
		return complexPropertyIndex;
	  }
	
	  public void SetComplexPropertyIndex(int aValue)
	  {
		if ((aValue < 0) || (aValue >= GetComplexPropertyCount()))
		{
		  throw(new EngineException(432, "Invalid index (out of bounds)."));
		}
	
		SelectComplexProperty(aValue);
	  }
	
	  private void SelectComplexProperty(int aIndex)
	  {
		complexPropertyIndex = aIndex;
	  }
	
	  public String GetServiceRootUri() 
	  {
		return serviceRootUri;
	  }
	
	  public void SetServiceRootUri(String aValue)
	  {
		serviceRootUri = aValue;
	  }
	
	  public ObjectList GetReaderItems() 
	  {
		return reader.D;
	  }
	
	  public ObjectList GetReaderAttributes() 
	  {
		return reader.b();
	  }
	
	  public String GetReaderNamespace() 
	  {
		return reader.GetElementName();
	  }
	
	  public String GetReaderName() 
	  {
		return reader.GetElementNamespace();
	  }
	
	  public String GetReaderPath() 
	  {
		return reader.GetParentXPath();
	  }
	
	  public String GetReaderCurrentPath() 
	  {
		return reader.GetXPath();
	  }
	
	  public void NavigateReader(String aValue)
	  {
		reader.SetXPath(aValue);
	  }
	
	  public String GetReaderValue() 
	  {
		return reader.GetElementPrefix();
	  }
	
	  public String GetReaderText() 
	  {
		return reader.GetElementXml();
	  }
	
	  public String GetReaderContent() 
	  {
		return reader.GetElementText();
	  }
	
	  private int GetNameAndEmailFormat() 
	  {
		return nameAndEmailFormat;
	  }
	
	  private void SetNameAndEmailFormat(int aValue)
	  {
		if ((aValue < 0) || (aValue > 2)) throw new EngineException(905, "NameAndEmailFormat must be between 0 and 2.");
		nameAndEmailFormat = aValue;
	  }
	
	  /// <summary>
	  /// Clears the schema, entries, selection indexes, stored request header, reader state and
	  /// totalCount, and restores path encoding. It leaves the service root, resource path, query
	  /// expressions and skip token as they are.
	  /// </summary>
	  private void InitDefaults()
	  {
		entitySets.Clear();
		entityTypes.Clear();
		complexTypes.Clear();
		entitySetIndex = 0;
		propertyIndex = 0;
		complexPropertyIndex = 0;
		associationIndex = 0;
		complexTypeIndex = 0;
	
		otherHeaders = "";
	
		feed = new FeedModel();
		emptyEntry = new AtomEntry();
		entryIndex = 0;
		entries.Clear();
	
		reader.Reset();
	
		totalCount = 0;
	
		encodeResourcePaths = true;
	
		V();
	  }
	
	  // private members
	  internal static bool IsNullOrEmpty(String aStr)
		{ return ((aStr == null) || (aStr.Length <= 0)); }
	
	  /// <summary>
	  /// Case-insensitive comparison using invariant lowercasing. A null or empty argument never
	  /// matches, not even another empty string.
	  /// </summary>
	  internal static bool EqualsIgnoreCase(String str1, String str2)
	  {
		if (IsNullOrEmpty(str1) || IsNullOrEmpty(str2)) return false;
		return (str1.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(str2.ToLower(System.Globalization.CultureInfo.InvariantCulture)));
	  }
	
	  private String AppendPath(String aUrl, String aPathAppend, bool aSendEncodedLink)
	  {
		if (IsNullOrEmpty(aPathAppend)) return aUrl;
		
	    if (IsNullOrEmpty(aUrl)) return aPathAppend;
	
	    if (aSendEncodedLink)
	    {
	      aPathAppend = d(aPathAppend, false);
	    }
	
		return aUrl + (aUrl.EndsWith("/") ? "" : "/") + aPathAppend;
	  }
	
	  // URL-escapes a query option value (aQuery) or a resource path, whose separators stay.
	  private static String d(String aValue, bool aQuery)
	  {
		return aQuery ? Uri.EscapeDataString(aValue) : Uri.EscapeUriString(aValue);
	  }

	  private String AppendQuery(String aUrl, String aOptionStr)
	  {
		if (IsNullOrEmpty(aOptionStr)) return aUrl;
	
		return aUrl + (aUrl.IndexOf("?") < 0 ? "?" : "&") + aOptionStr;
	  }
	
	  /// <summary>
	  /// Empty request text is sent as IEngineAccess.X. Otherwise the bytes that CharsetInfo.e
	  /// gives for the text are sent.
	  /// </summary>
	  private void SendRequest(int aAction, String aURL, String aRequest)
	  {
		if (IsNullOrEmpty(aRequest))
		{
		  SendRequestBytes(aAction, aURL, IEngineAccess.X);
		  return;
		}
	
		SendRequestBytes(aAction, aURL, CharsetInfo.e(aRequest));
	  }
	
	  private void SendRequestBytes(int aAction, String aURL, byte[] aRequest)
	  {
		EngineException lEx = null;
		SetFollowRedirects(1);
	
		SetUrl(aURL);
	    SetPostData(aRequest);
	
		// The SetRequestUri header text is appended for this request only, since the headers are
		// cleared again after the call.
		if (GetRequestUri().Length > 0) SetOtherHeaders(GetOtherHeaders() + GetRequestUri());
	
		// A failed request is held so that the response body can still be read and used for the
		// error.
		try
		{
		  DoRequest(aAction);
		}
		catch (EngineException ex)
		{
		  lEx = ex;
		}
	
	    // Clearing the extra headers and the custom verb after every call keeps an If-Match header
	    // or a MERGE verb from carrying over into the next request.
	    SetOtherHeaders("");
	    SetVerb("");
		byte[] lResponseBytes = GetResponseBody();
	    String lParseXml = "";
	    
	    // A leading UTF-8 byte order mark is skipped before the body is turned into text.
	    if (ByteBuffer.StartsWith(lResponseBytes, utf8Bom))
	    {
	      lParseXml = CharsetInfo.v(lResponseBytes, utf8Bom.Length, lResponseBytes.Length - utf8Bom.Length);
		}
		else
		{
		  lParseXml = CharsetInfo.w(lResponseBytes);
		}
	    
		// On failure, the original exception is rethrown when the body is empty, or when its code
		// is 151 and the status line's code starts with 4. In every other failure case, the body
		// text becomes the message of a 902 error.
		if (lEx != null)
		{
		  if (!(!IsNullOrEmpty(lParseXml) && (lEx.e() != 151 || !StatusCodeOf(GetStatusLine()).StartsWith("4"))))
	        throw lEx;
	
	      throw new EngineException(902, lParseXml);
		}
		// An empty successful reply leaves the entries and schema untouched.
		if (IsNullOrEmpty(lParseXml)) return;
	
		ParseResponse(lParseXml);
	  }
	
	  /// <summary>
	  /// Dispatches on the root element's local name, compared case-insensitively. Any root other
	  /// than edmx, feed, entry or error is loaded into the reader but changes no entries or
	  /// schema.
	  /// </summary>
	  private void ParseResponse(String aContent)
	  {
		reader.Reset();
		reader.T(false);
		reader.SetBuildDom(true);
		reader.R(aContent);
		reader.SetXPath("/");
		String lTopNodeName = reader.GetElementLocalName();
	
		if (EqualsIgnoreCase(lTopNodeName, "edmx"))
		{
		  ParseSchema();
		  return;
		}
	
		if (EqualsIgnoreCase(lTopNodeName, "feed"))
		{
		  // A feed replaces the entry list and clears the skip token, so a feed without a next
		  // link ends paging for ExecuteQuery.
		  entries.Clear();
	
		  skipToken = "";
		  reader.SetXPath("/feed");
		  GetDocument().SetRoot(reader.RootElement);
	      XmlElement lNode = reader.RootElement.FirstChild();
	
		  // i counts every child of the feed, while each AtomEntry's XPath uses the 1-based
		  // position among entries only. For example, with a title and a link before them, the
		  // first entry gets i = 2 and /feed/entry[1].
		  for (int i = 0; lNode != null; i++, lNode = lNode.NextSibling())
		  {
		    if (EqualsIgnoreCase("entry", lNode.GetQualifiedName()))
		    {
		      AtomEntry lEntry = new AtomEntry(lNode, reader.RootElement, i, "", "/feed/entry[" + (entries.Size() + 1) + "]");
		      entries.Add(lEntry);
			  RaiseEntryFor(lEntry);
		      continue;
		    }
	
		    if (EqualsIgnoreCase("link", lNode.GetQualifiedName()) && lNode.HasAttributeWithValue("rel", "next"))
		    {
		      for (int j = 0; j < lNode.attributes.Size(); j++)
		      {
		        NamedXmlAttribute lAttribute = (NamedXmlAttribute)lNode.attributes.ItemAt(j);
		        if (EqualsIgnoreCase(lAttribute.GetName(), "href"))
		        {
		          String lRef = lAttribute.GetValue();
		          // The skip token is everything after $skiptoken= to the end of the href; for
		          // example, Products?$skiptoken=abc gives abc.
		          int lIndex = lRef.IndexOf("$skiptoken=");
		          if (lIndex >= 0)
		          {
		            lIndex += "$skiptoken=".Length;
		            skipToken = BufferUtil.Substring(lRef, lIndex, lRef.Length);
		          }
		          break;
		        }
		      }
		      continue;
		    }
	
		    if (EqualsIgnoreCase("count", lNode.GetQualifiedName()))
		    {
		      try
		      {
		        totalCount = BufferUtil.ParseInt(reader.GetElementText());
		      }
		      catch (Exception)
		      {
		        totalCount = 0;
		      }
		    }
		  }
	
		  // Selects the first entry and takes its edit link. With no entries, the placeholder's
		  // edit link becomes resourcePath.
		  SelectEntry(0);
		  return;
		}
	
		if (EqualsIgnoreCase(lTopNodeName, "entry"))
		{
		  entries.Clear();
	      reader.SetXPath("/entry");
		  AtomEntry lEntry = new AtomEntry(reader.RootElement, reader.RootElement, 0, "", "/entry");
		  String lEtag = reader.N("etag");
		  // When the entry document yields no ETag, the ETag response header is used instead.
		  if (IsNullOrEmpty(lEtag)) lEtag = FindETagHeader();
		  if (!IsNullOrEmpty(lEtag)) lEntry.SetETag(lEtag);
		  entries.Add(lEntry);
		  RaiseEntryFor(lEntry);
		  SelectEntry(0);
	
		  return;
		}
	    
		// Error documents always throw 902. The message joins whichever of code and message have
		// text, e.g. "Code: 404, Message: Not found", and is empty when neither does.
		if (EqualsIgnoreCase(lTopNodeName, "error"))
	    {
		  String lMsg = "";
		  if (reader.TrySetXPath("/error/code"))
		  {
	        if (!IsNullOrEmpty(reader.GetElementText())) lMsg += "Code: " + reader.GetElementText();
		  }
	      
		  if (reader.TrySetXPath("/error/message"))
		  {
	        if (!IsNullOrEmpty(reader.GetElementText()))
			{
		      if (!IsNullOrEmpty(lMsg)) lMsg += ", ";
		      lMsg += "Message: " + reader.GetElementText();
			}
		  }
	
		  throw(new EngineException(902, lMsg));
	    }
	  }
	
	  /// <summary>
	  /// Scans nn for the first header named etag, case-insensitively, and returns what y() gives
	  /// for it. An empty string means no such header.
	  /// </summary>
	  private String FindETagHeader()
	  {
		for (int i = 0; i < nn.Size(); i++)
		{
	      HeaderEntry lHeader = (HeaderEntry)nn.GetItem(i);
	      if (EqualsIgnoreCase(lHeader.GetName(), "etag"))
		  {
		    return lHeader.y();
		  }
		}
		
		return "";
	  }
	
	  /// <summary>
	  /// Rebuilds the schema from /Edmx/DataServices. The children of every Schema element are read
	  /// in order: entity sets from each EntityContainer, plus entity types, complex types and
	  /// associations, all tagged with the namespace read from that Schema element.
	  /// </summary>
	  private void ParseSchema()
	  {
		entitySets.Clear();
		entityTypes.Clear();
		complexTypes.Clear();
		ObjectList lAssociations = new ObjectList();
		complexPropertyIndex = 0;
		associationIndex = 0;
		complexTypeIndex = 0;
		propertyIndex = 0;
		entitySetIndex = 0;
	
		reader.SetXPath("/Edmx/DataServices");
		for (int i = 1; reader.TrySetXPath("/Edmx/DataServices/Schema[" + i + "]"); i++)
		{
		  String lNamespace = reader.N("Namespace");
		  int lCount = reader.GetChildCount();
		  for (int j = 1; j <= lCount; j++)
		  {
		    // The child step selects the j-th child whatever its name, so the local name is
		    // checked next.
		    String schemaPath = "/Edmx/DataServices/Schema[" + i + "]/[" + j + "]";
		    reader.SetXPath(schemaPath);
		    if (EqualsIgnoreCase(reader.GetElementLocalName(), "EntityContainer"))
		    {
			  for (int k = 1; reader.TrySetXPath(schemaPath + "/EntitySet[" + k + "]"); k++)
			  {
				EntitySet lEntity = new EntitySet(lNamespace, reader);
				// Entity events fire during this pass, before the entity types they refer to have
				// been read.
				RaiseEntity(lEntity.GetName());
				entitySets.Add(lEntity);
			  }
		    }
			else if (EqualsIgnoreCase(reader.GetElementLocalName(), "EntityType"))
			{
		      entityTypes.Add(new EntityType(lNamespace, reader));
			}
			else if (EqualsIgnoreCase(reader.GetElementLocalName(), "ComplexType"))
			{
		      complexTypes.Add(new ComplexType(lNamespace, reader));
			}
			else if (EqualsIgnoreCase(reader.GetElementLocalName(), "Association"))
			{
		      lAssociations.Add(new Association(lNamespace, reader));
			}
		  }
		}
	
		// Second pass: each navigation property is resolved against the associations by qualified
		// relationship name, and its from and to roles supply types, multiplicities and property
		// names. Any missing association or role throws 903.
		for (int i = 0; i < entityTypes.Size(); i++)
		{
		  EntityType lType = (EntityType)entityTypes.ItemAt(i);
		  for (int j = 0; j < lType.GetNavigationProperties().Size(); j++)
		  {
		    NavigationProperty lProp = (NavigationProperty)lType.GetNavigationProperties().ItemAt(j);
		    int lIndex = FindByName(lAssociations, lProp.GetRelationshipName(), true);
		    if (lIndex < 0) throw new EngineException(903, "Cannot find relationship: " + lProp.GetRelationshipName() + ".");
		    Association lAssociation = (Association)lAssociations.ItemAt(lIndex);
		    lProp.SetLongDescription(lAssociation.GetLongDescription());
		    lProp.SetSummary(lAssociation.GetSummary());
		    AssociationEnd fromRole = lAssociation.GetEnd(lProp.GetFromRole());
		    if (fromRole == null) throw new EngineException(903, "Cannot find from role: " + lProp.GetFromRole() + ".");
		    lProp.SetFromType(fromRole.R());
		    lProp.SetToType(fromRole.TypeName());
		    lProp.SetFromMultiplicity(fromRole.Multiplicity());
		    lProp.SetFromPropertyName(fromRole.p());
		    // A nonzero OnDeleteAction from either role is written through SetToMultiplicity. When
		    // both are nonzero, the to role's value overwrites the from role's.
		    if (fromRole.OnDeleteAction() != 0) lProp.SetToMultiplicity(fromRole.OnDeleteAction());
		    AssociationEnd toRole = lAssociation.GetEnd(lProp.GetToRole());
		    if (toRole == null) throw new EngineException(903, "Cannot find to role: " + lProp.GetToRole() + ".");
		    lProp.SetToPropertyName(toRole.R());
		    lProp.SetNavigationName(toRole.TypeName());
		    lProp.SetOrdinal(toRole.Multiplicity());
		    lProp.SetNavigationType(toRole.p());
		    if (toRole.OnDeleteAction() != 0) lProp.SetToMultiplicity(toRole.OnDeleteAction());
		  }
		}
	
		// Selects the first entity set and fires its property events. A schema without entity sets
		// makes this throw 432.
		SetEntitySetIndex(0);
	  }
	
	  /// <summary>
	  /// Returns the index of the first element whose name matches aName case-insensitively,
	  /// prefixed by its namespace and a dot when aSendWithTypeName is set. An empty aName gives
	  /// -1.
	  /// </summary>
	  private int FindByName(ObjectList aList, String aName, bool aSendWithTypeName)
	  {
		if (IsNullOrEmpty(aName)) return -1;
	
		for (int i = 0; i < aList.Size(); i++)
		{
		  SchemaNamedElement lElement = (SchemaNamedElement)aList.ItemAt(i);
		  if (EqualsIgnoreCase(aName, (aSendWithTypeName ? lElement.GetNamespace() + "." : "") + lElement.GetName()))
		  {
			return i;
		  }
		}
	    
		return -1;
	  }
	
	  /// <summary>
	  /// Maps an XPath to the entry it addresses. entry[n] picks the n-th loaded entry (1-based)
	  /// from the text between entry[ and the first ]/, e.g. /feed/entry[2]/content/properties/Name
	  /// gives entries[1]. entry/ picks the first entry or the placeholder, and a path with no
	  /// slash means the current entry. Anything else, a non-number or an out-of-range n gives
	  /// null.
	  /// </summary>
	  private AtomEntry FindEntry(String aXPath)
	  {
		if (IsNullOrEmpty(aXPath)) return null;
	
		aXPath = aXPath.ToLower();
		int index = aXPath.IndexOf("entry[");
		if (index >= 0)
		{
		  int stopIndex = aXPath.IndexOf("]/");
		  if (stopIndex != -1)
		  {
		    String number = BufferUtil.Substring(aXPath, index + 6, stopIndex);
		    int entryNumber = 0;
		    try
		    {
		      entryNumber = Int32.Parse(number);
		    }
		    catch (Exception)
		    {
		      return null;
		    }
		    if ((entryNumber > 0) && (entryNumber <= GetEntryCount()))
		    {
		      return (AtomEntry)entries.ItemAt(entryNumber - 1);
		    }
		    
		    return null;
		  }
		}
		else
		{
		  if (aXPath.IndexOf("entry/") >= 0)
		  {
		    if (GetEntryCount() > 0) return (AtomEntry)entries.ItemAt(0);
		    return emptyEntry;
		  }
	
		  if (aXPath.IndexOf("/") == -1)
		  {
		    return CurrentEntry();
		  }
		}
		
		return null;
	  }
	
	  /// <summary>
	  /// Returns the part of aXPath from content/properties/, or else from properties/; e.g.
	  /// /feed/entry[2]/content/properties/Name gives content/properties/Name. A bare name such as
	  /// Name borrows the prefix up to properties/ from the full path of aEntry's first property
	  /// and is resolved again. Without such a property the result is empty.
	  /// </summary>
	  private String GetPropertyPath(String aXPath, AtomEntry aEntry)
	  {
		if (IsNullOrEmpty(aXPath)) return "";
		
	    // if use full xPath  
	    int index = aXPath.IndexOf("properties/");
	    if (index >= 0)
		{
		  // if use full xPath to remove resource path defined in entry
	      if (aXPath.IndexOf("content/properties/") >= 0)
		  {
		    index = aXPath.IndexOf("content/properties/");
		  }
	      return BufferUtil.Substring(aXPath, index);
		}
	
		// if use relative xPath find full xPath in similar element node.
	    String path = null;
	    if (aEntry != null && aEntry.GetProperties().Size() > 0)
		{
		  for (int i = 0; i < 1 && path == null; i++)
		  {
		    EntryProperty source = (EntryProperty)aEntry.GetProperties().ItemAt(i);
		    path = source.GetFullPath();
		  }
		}
	
		if (path != null)
		{
		  int propertiesIndex = path.IndexOf("properties/");
		  aXPath = BufferUtil.Substring(path, 0, propertiesIndex + "properties/".Length) + aXPath;
		  return GetPropertyPath(aXPath, aEntry);
		}
	
		return "";
	  }
	
	  #region Do methods
	
	  /// <summary>
	  /// Posts the current entry as Atom XML (the placeholder when none is selected) to the service
	  /// root joined with resourcePath and the custom options. Action code 2 is what SendWithMethod
	  /// uses for POST.
	  /// </summary>
	  public void CreateEntry()
	  { 
		AtomEntry entry = CurrentEntry();
		String url = this.serviceRootUri;
		url = AppendPath(url, resourcePath, IsEncodeResourcePaths());
		url = AppendQuery(url, customQueryOptions);
	    SetRequestContentType("application/atom+xml");
		SendRequestBytes(2, url, entry.WriteEntry(reader.GetNamespaces(), false));
	  }
	
	  /// <summary>
	  /// Maps an HTTP method name to the action code used by SendRequest, with an empty name
	  /// meaning GET. MERGE and unknown methods are also set as the verb: MERGE uses the PUT code 5
	  /// and unknown ones keep the GET code 1. The verb is cleared after the request.
	  /// </summary>
	  public void SendWithMethod(String action, String url, String request)
	  {
		int actionType = 1;
		if (IsNullOrEmpty(action)) action = "GET";
		action = action.ToUpper();
		if (EqualsIgnoreCase(action, "GET"))
		{
		  actionType = 1;
		}
		else if (EqualsIgnoreCase(action, "DELETE"))
		{
		  actionType = 6;
		}
		else if (EqualsIgnoreCase(action, "HEAD"))
		{
		  actionType = 3;
		}
		else if (EqualsIgnoreCase(action, "POST"))
		{
		  actionType = 2;
		}
		else if (EqualsIgnoreCase(action, "PUT"))
		{
		  actionType = 5;
		}
		else if (EqualsIgnoreCase(action, "MERGE"))
		{
		  SetVerb(action);
		  actionType = 5;
		}
		else
		{
		  SetVerb(action);
		}
		SendRequest(actionType, url, request);
	  }
	
	  public void DeleteEntry()
	  { 
		// If-Match is added only when the current entry has an ETag and no If-Match header is
		// already present in the base headers or the SetRequestUri text.
		bool hasETag = IsNullOrEmpty(GetCurrentEntryETag()) || HasHeader("If-Match");
		if (!hasETag)
		{
		  SetOtherHeaders("If-Match:" + GetCurrentEntryETag() + "\r\n" + GetOtherHeaders());
		}
	
		String url = this.serviceRootUri;
		url = AppendPath(url, resourcePath, IsEncodeResourcePaths());
		url = AppendQuery(url, customQueryOptions);
		SendRequest(6, url, "");
		// The local entry is removed only after the delete request returns without throwing.
		// Deleting index 2 of 3 moves to index 1. Deleting the last remaining entry calls
		// SetCurrentEntryIndex(-1), which clears the list.
		entries.RemoveAtIndex(entryIndex);
		if (entryIndex >= entries.Size()) SetCurrentEntryIndex(entries.Size() - 1);
		else SelectEntry(entryIndex);
	  }
	
	  /// <summary>
	  /// Case-insensitive substring search, so a header whose value merely contains the name also
	  /// counts.
	  /// </summary>
	  private bool HasHeader(String aHeaderName)
	  { 
		String s = GetOtherHeaders() + otherHeaders;
		if (IsNullOrEmpty(s)) return false;
		s = s.ToLower();
		return (s.IndexOf(aHeaderName.ToLower()) >= 0);
	  }
	  
	  /// <summary>
	  /// The entry and relative property path come from FindEntry and GetPropertyPath, and 207 is
	  /// thrown when either cannot be resolved.
	  /// </summary>
	  public String GetPropertyValue(String xPath)
	  { 
	    AtomEntry lEntry = FindEntry(xPath);
	    String propertyXPath = GetPropertyPath(xPath, lEntry);
	    if (lEntry != null && !IsNullOrEmpty(propertyXPath))
		{
		  return lEntry.Get(propertyXPath);
		}
	
		throw (new EngineException(207, "Invalid xPath, please check if xPath is correct."));
	  }
	
	  public void SetPropertyValue(String xPath, String propertyValue)
	  {
	    AtomEntry lEntry = FindEntry(xPath);
	    String propertyXPath = GetPropertyPath(xPath, lEntry);
	    if (lEntry != null && !IsNullOrEmpty(propertyXPath))
		{
		  lEntry.Update(propertyXPath, propertyValue);
		  return;
		}
	
		throw (new EngineException(207, "Invalid xPath, please check if xPath is correct."));
	  }
	
	  /// <summary>
	  /// Appends $metadata unless the root already contains it. The reply is parsed as a schema
	  /// when its root is edmx.
	  /// </summary>
	  public void LoadSchema()
	  { 
		if (IsNullOrEmpty(this.serviceRootUri)) throw new EngineException(901, "The ServiceRootURI must be set before get schema.");
	
	    String url = this.serviceRootUri;
	    if (url.IndexOf("$metadata") < 0)
		{
		  url = AppendPath(url, "$metadata", false);
		}
		SendRequest(1, url, "");
	  }
	  
	  /// <summary>
	  /// Builds root/resourcePath followed by custom options and then $filter, $orderby, $select,
	  /// $skip, $top and $skiptoken, adding only the options that are set, each escaped as a data
	  /// string. For example, the filter Price gt 5 becomes $filter=Price%20gt%205.
	  /// </summary>
	  public void ExecuteQuery()
	  { 
	    if (IsNullOrEmpty(this.serviceRootUri)) throw new EngineException(901, "The ServiceRootURI must be set before do action.");
	
	    String url = this.serviceRootUri;
	    url = AppendPath(url, resourcePath, IsEncodeResourcePaths());
		url = AppendQuery(url, customQueryOptions);
		if (!IsNullOrEmpty(filterExpression)) {
		  url = AppendQuery(url, "$filter=" + d(filterExpression, true));}
		if (!IsNullOrEmpty(orderByExpression)) {
		  url = AppendQuery(url, "$orderby=" + d(orderByExpression, true));}
		if (!IsNullOrEmpty(selectExpression)) {
		  url = AppendQuery(url, "$select=" + d(selectExpression, true));}
		if (!IsNullOrEmpty(skipExpression)) {
		  url = AppendQuery(url, "$skip=" + d(skipExpression, true));}
		if (!IsNullOrEmpty(topExpression)) {
		  url = AppendQuery(url, "$top=" + d(topExpression, true));}
		// The skip token comes from the last feed's next link, so calling ExecuteQuery again
		// fetches the next page until a feed without one clears it.
		if (!IsNullOrEmpty(skipToken)) {
		  url = AppendQuery(url, "$skiptoken=" + d(skipToken, true));}
		SendRequest(1, url, "");
	  }
	
	  public void Reset()
	  {
		this.InitDefaults();
	  }
	
	  #endregion
	
	  #region additional methods
	
	  /// <summary>
	  ///  Query the entity set in schema by entity name.
	  ///  This method throws an exception if not found.
	  /// </summary>
	  public void SelectEntitySet(String aValue)
	  {
	    // Matches bare entity set names, without a namespace.
	    int lEntityIndex = FindByName(entitySets, aValue, false);
		if (lEntityIndex < 0) throw new EngineException(432, "Could not find schema entity: " + aValue + ".");
		SetEntitySetIndex(lEntityIndex);
	  }
	
	  public void SelectProperty(String aValue)
	  {
	    EntityType lEntity = GetCurrentEntityType();
		if (lEntity == null) throw new EngineException(432, "Could not find schema property: " + aValue + ".");
	    int lPropertyIndex = FindByName(lEntity.A(), aValue, false);
		if (lPropertyIndex < 0) throw new EngineException(432, "Could not find schema property: " + aValue + ".");
		SetPropertyIndex(lPropertyIndex);
	  }
	
	  public void SelectComplexType(String aValue)
	  {
	    // Matches the bare type name. Selecting a complex type with no properties throws 432 from
	    // SetComplexPropertyIndex(0), after complexTypeIndex has already changed.
	    int lIndex = FindByName(complexTypes, aValue, false);
		if (lIndex < 0) throw new EngineException(432, "Could not find schema complex type: " + aValue + ".");
		complexTypeIndex = lIndex;
		SetComplexPropertyIndex(0);
	  }
	
	  /// <summary>
	  ///  Update current entry to server.
	  /// </summary>
	  public void UpdateEntry()
	  { 
		// Sends the whole current entry with action code 5 (PUT in SendWithMethod), using the same
		// If-Match rule as DeleteEntry.
		AtomEntry entry = CurrentEntry();
		bool hasETag = IsNullOrEmpty(GetCurrentEntryETag()) || HasHeader("If-Match");
		if (!hasETag)
		{
		  SetOtherHeaders("If-Match:" + GetCurrentEntryETag() + "\r\n" + GetOtherHeaders());
		}
	
		String url = this.serviceRootUri;
		url = AppendPath(url, resourcePath, IsEncodeResourcePaths());
		url = AppendQuery(url, customQueryOptions);
	    SetRequestContentType("application/atom+xml");
		SendRequestBytes(5, url, entry.WriteEntry(reader.GetNamespaces(), false));
	  }
	
	  /// <summary>
	  ///  Update property value for current entry on server.
	  /// </summary>
	  public void SaveEntryXml(String aPropertyXPath, String aPropertyValue)
	  {
		// Builds a standalone XML document with one element named like the node at aPropertyXPath.
		// It declares every namespace binding of the reader, copies the node's attributes, and
		// holds aPropertyValue as its text. The document is then sent with action 5 to the current
		// resource path.
		reader.SetXPath(aPropertyXPath);
		XmlElement lNode = reader.F;
		XmlTextWriter lXmlWriter = new XmlTextWriter(null, fc);
	    lXmlWriter.SetIndentString(" ");
	    lXmlWriter.WriteStartDocument("1.0", true, true);
	    lXmlWriter.WriteStartElement(lNode.GetQualifiedName(), lNode.GetNamespace());
	    for (int i = 0; i < reader.GetNamespaces().Size(); i++)
	    {
	      NamespaceBinding lSpc = (NamespaceBinding)reader.GetNamespaces().ItemAt(i);
	      String xmlns = "xmlns";
	      if (!IsNullOrEmpty(lSpc.GetPrefix()))
	      {
	        xmlns += ":" + lSpc.GetPrefix();
	      }
	      lXmlWriter.WriteAttributeString(xmlns, "", lSpc.GetUri());
	    }
	    for (int i = 0; i < lNode.attributes.Size(); i++)
	    {
	      NamedXmlAttribute lAttr = (NamedXmlAttribute)lNode.attributes.GetItem(i);
		  String attrName = lAttr.GetPrefix();
	      if (!IsNullOrEmpty(attrName)) attrName += ":";
	      attrName += lAttr.GetName();
		  lXmlWriter.WriteAttributeString(attrName, lAttr.GetNamespace(), lAttr.GetValue());
	    }
	
		lXmlWriter.WriteString(aPropertyValue);
		lXmlWriter.WriteEndElement();
	
		String url = this.serviceRootUri;
		url = AppendPath(url, resourcePath, IsEncodeResourcePaths());
		url = AppendQuery(url, customQueryOptions);
	    SetRequestContentType("application/xml");
		bool hasETag = IsNullOrEmpty(GetCurrentEntryETag()) || HasHeader("If-Match");
		if (!hasETag)
		{
		  SetOtherHeaders("If-Match:" + GetCurrentEntryETag() + "\r\n" + GetOtherHeaders());
		}
		SendRequestBytes(5, url, lXmlWriter.GetBufferedBytes());
	    // After a successful send, the local entry is updated too. A returned ETag header replaces
	    // the entry's ETag, so the next update sends If-Match with the new value.
	    SetPropertyValue(aPropertyXPath, aPropertyValue);
	    String eTagValue = FindETagHeader();
	    if (!IsNullOrEmpty(eTagValue)) SetCurrentEntryETag(eTagValue);
	  }
	
	  public bool HasReaderAttribute(String aName)
	  {
		return reader.HasXPath(aName);
	  }
	
	  #endregion
	
	  #region Event firing methods
	
	  /// <summary>
	  /// Handles the client's extra settings and falls back to the base class for other keywords.
	  /// Set operations return an empty string.
	  /// </summary>
	  protected internal override string GetConfigValue(ClientOptions aKeyword)
	  {
		if (aKeyword.Is("TransferredHeaders"))
		{
		  if (aKeyword.IsQuery()) return GetResponseHeaders();
		}
		else if (aKeyword.Is("ReadFile") && !aKeyword.IsQuery())
		{
	      // ReadFile reads a file in 16 KB chunks and parses it like a response body, so a
	      // metadata or feed document on disk fills the schema or entries just as a reply would.
	      // Read errors become 305.
	      ByteBuffer tmpStr = new ByteBuffer();
		  MessageStream lStream = null;
		  try
		  {
		    try
		    {
		      lStream = new ForwardingStream(new FileReadStream(aKeyword.GetValue()));
		      byte[] buffer = new byte[16384];
		      int i;
		      while ((i = lStream.Read(buffer, 0, buffer.Length)) > 0)
		      {
	            tmpStr.AppendRange(buffer, 0, i);
		      }
		    }
		    catch (IOException)
		    {
			  throw new EngineException(305, "Can't read file \"" + aKeyword.GetValue() + "\".");
		    }
		  }
		  finally
		  {
		    if (lStream != null)
		    {
		      // Close failures are swallowed so they cannot replace the read result or the 305
		      // error.
		      try
		      {
		        lStream.Close();
		      }
		      catch (IOException)
		      {
		      }
		    }
		  }
		    
		  ParseResponse(tmpStr.GetText());
		}
		else if (aKeyword.Is("NameAndEmailFormat"))
		{
		  if (aKeyword.IsQuery()) return "" + GetNameAndEmailFormat();
		  SetNameAndEmailFormat(aKeyword.GetIntValue());
		}
		else if (aKeyword.Is("Category"))
		{
		  if (aKeyword.IsQuery()) return CurrentEntry().GetCategory();
		  CurrentEntry().SetCategory(aKeyword.GetValue());
		}
		else if (aKeyword.Is("GenerateEntryXML") && aKeyword.IsQuery())
		{
	      // Query-only: returns the current entry's XML written with the second WriteEntry
	      // argument true, unlike the false used for requests.
	      return BufferUtil.ToText(CurrentEntry().WriteEntry(reader.GetNamespaces(), true));
		}
		else if (aKeyword.Is("EncodeResourcePath"))
		{
		  if (aKeyword.IsQuery()) return "" + IsEncodeResourcePaths();
		  SetEncodeResourcePaths(aKeyword.GetBoolValue());
		}
		else
		{
		  return base.GetConfigValue(aKeyword);
		}
	
		return "";
	  }
	
	  public void RaiseEntity(String aEntityName)
	  {
	    if (events != null)
	      events.FireEntity(aEntityName);
	  }
	
	  private void RaiseEntryFor(AtomEntry aEntry)
	  {
		RaiseEntry(aEntry.GetId(), aEntry.GetTitle(), aEntry.GetSummary(), aEntry.GetETag());
	  }
	
	  public void RaiseEntry(String aEntryID, String aName, String aXML, String aEtag)
	  {
	    if (events != null)
	      events.FireEntry(aEntryID, aName, aXML, aEtag);
	  }
	
	  public void RaiseProperty(String aProperty, String aValue, bool aHasMoreValues)
	  {
	    if (events != null)
	      events.FireProperty(aProperty, aValue, aHasMoreValues);
	  }
	
	  public override void OnConnected(int aStatusCode, String aDescription)
	  {
	    if (events != null)
	      events.FireConnected(aStatusCode, aDescription);
	  }
	
	  public override void OnDisconnected(int aStatusCode, String aDescription)
	  {
		// Base handling runs before the owner is notified.
		base.OnDisconnected(aStatusCode, aDescription);
	
	    if (events != null)
	      events.FireDisconnected(aStatusCode, aDescription);
	  }
	
	  public override void OnHeader(String aField, String aValue)
	  {
	    if (events != null)
	      events.FireHeader(aField, aValue);
	  }
	
	  public override void OnSetCookie(String aCookieName, String aCookieValue, String aExpiration, String aDomain, String aPath, bool aSecure)
	  {
	    if (events != null)
	      events.FireSetCookie(aCookieName, aCookieValue, aExpiration, aDomain, aPath, aSecure);
	  }
	
	  public override void OnStartTransfer(int aDirection)
	  {
		// Transfer events are forwarded only for direction 1; other directions are dropped.
		if (aDirection == 1)
	    {
	      if (events != null)
	        events.FireStartTransfer(aDirection);
	    }
	  }
	
	  public override void OnTransfer(int aDirection, long aBytesTransferred, byte[] aText)
	  {
		if (aDirection == 1)
	    {
	      if (events != null)
	        events.FireTransfer(aDirection, aBytesTransferred, je[aDirection].M(aBytesTransferred), aText);
	    }
	  }
	
	  public override void OnEndTransfer(int aDirection)
	  {
		if (aDirection == 1)
	    {
	      if (events != null)
	        events.FireEndTransfer(aDirection);
	    }
	  }
	
	  public override void FireError(int aErrorCode, string aDescription)
	  {
	    if (events != null)
	      events.FireError(aErrorCode, aDescription);
	  }
	
	  public override void OnStatus(string aHttpVersion, int aStatusCode, string aDescription)
	  {
	    if (events != null)
	      events.FireStatus(aHttpVersion, aStatusCode, aDescription);
	  }
	  
	  #endregion
	
	  /// <summary>
	  /// The UTF-8 byte order mark checked at the start of each response.
	  /// </summary>
	  private static byte[] utf8Bom = new byte[]{0xef,0xbb,0xbf};
	}
}
