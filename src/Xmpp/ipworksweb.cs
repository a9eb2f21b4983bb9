/*
 * Holds small value classes for a calendar and WebDAV client: string pairs, postal addresses,
 * calendar events, time zones, WebDAV properties, qualified names and resource entries, plus two
 * helper families. Several classes offer a static copy-from-object method and a field-by-field
 * equality test that treats a null argument as a freshly built default instance. ValueMirror keeps
 * lock settings locally until Attach pushes them onto a CalDavClient; after that, writes go to
 * both places and reads come from the client. VTimeZone reads its fields from an XmlDoc by XPath
 * in Parse and emits them as VTIMEZONE property lines in Build. HmacCore and Md5Hmac compute a
 * keyed hash over a 64-byte block after PadKey normalises the key, and the BitCodec subclasses
 * choose big- or little-endian integer encoding through BufferUtil.
 */
namespace Xmpp
{
	using System;
	using System.Net.Sockets;
	using System.Security.Cryptography;
	/// <summary>
	/// Pairs two strings that are compared and copied together; both default to empty strings, so a
	/// default pair equals a null argument in ValuesEqual.
	/// </summary>
	internal sealed class StringPair2
	{
		private string first;
		private string second;
		public StringPair2() : base()
		{
			this.second = this.first = "";
		}
		public StringPair2(string first, string second) : base()
		{
			this.first = first;
			this.second = second;
		}
		public string GetFirst()
		{
			return this.first;
		}
		public string GetSecond()
		{
			return this.second;
		}
		public object ShallowCopy()
		{
			return this.MemberwiseClone();
		}
		/// <summary>
		/// Returns null for null input, and a field-for-field copy for a StringPair2. Any other
		/// type yields an empty pair rather than an exception.
		/// </summary>
		public static StringPair2 FromObject(object obj)
		{
			if (obj == null)
			{
				return null;
			}
			StringPair2 copy = new StringPair2();
			if (obj is StringPair2)
			{
				StringPair2 source = (StringPair2)obj;
				copy.first = source.first;
				copy.second = source.second;
			}
			return copy;
		}
		/// <summary>
		/// A null argument on either side is replaced by an empty pair, so comparing null with a
		/// pair holding two empty strings returns true.
		/// </summary>
		public static bool ValuesEqual(object obj1, object obj2)
		{
			StringPair2 left;
			if (obj1 == null)
			{
				left = new StringPair2();
			}
			else
			{
				// A non-null argument of another type makes this cast throw InvalidCastException;
				// there is no type check as in FromObject.
				left = (StringPair2)obj1;
			}
			StringPair2 right;
			if (obj2 == null)
			{
				right = new StringPair2();
			}
			else
			{
				right = (StringPair2)obj2;
			}
			// string.Equals is an ordinal, case-sensitive comparison. The left pair's strings must
			// be non-null, because Equals is called on them.
			if (left.first.Equals(right.first))
			{
				return left.second.Equals(right.second);
			}
			return false;
		}
	}
	/// <summary>
	/// Holds the lock token, scope, owner, type and timeout locally until Attach, then mirrors them
	/// onto a CalDavClient.
	/// </summary>
	internal sealed class ValueMirror
	{
		private string lockToken;
		private string lockScope;
		private string lockOwner;
		private string lockType;
		/// <summary>
		/// Stays null until Attach. While it is null, every getter and setter works only on the
		/// local fields; once it is set, every getter reads from the client instead.
		/// </summary>
		private CalDavClient target = null;
		private int lockTimeout = 0;
		public ValueMirror() : base()
		{
			this.lockToken = this.lockScope = this.lockOwner = "";
			// Default lock type is "write"; the other lock strings start empty and the timeout
			// starts at zero.
			this.lockType = "write";
			this.lockTimeout = 0;
		}
		/// <summary>
		/// Copies all five stored values onto the client at once, so settings made before attaching
		/// are not lost. The client must be non-null, since its setters are called right away.
		/// </summary>
		public void Attach(CalDavClient client)
		{
			this.target = client;
			this.target.SetLockOwner(this.lockOwner);
			this.target.SetLockScope(this.lockScope);
			this.target.SetTimeout(this.lockTimeout);
			this.target.SetLockToken(this.lockToken);
			this.target.SetLockType(this.lockType);
		}
		public CalDavClient GetTarget()
		{
			return this.target;
		}
		public void SetLockToken(string value)
		{
			// Once attached, the setter writes to the client and also keeps the local copy, so the
			// two stay in step as long as changes go through the mirror.
			if (this.target != null)
			{
				this.target.SetLockToken(value);
			}
			this.lockToken = value;
		}
		public void SetLockScope(string value)
		{
			if (this.target != null)
			{
				this.target.SetLockScope(value);
			}
			this.lockScope = value;
		}
		public void SetLockOwner(string value)
		{
			if (this.target != null)
			{
				this.target.SetLockOwner(value);
			}
			this.lockOwner = value;
		}
		public void SetLockType(string value)
		{
			if (this.target != null)
			{
				this.target.SetLockType(value);
			}
			this.lockType = value;
		}
		public void SetLockTimeout(int value)
		{
			if (this.target != null)
			{
				this.target.SetTimeout(value);
			}
			this.lockTimeout = value;
		}
		public string GetLockToken()
		{
			// Attached reads come from the client, so a value changed directly on the client is
			// what this returns, not the stored lockToken.
			if (this.target != null)
			{
				return this.target.GetLockToken();
			}
			return this.lockToken;
		}
		public string GetLockScope()
		{
			if (this.target != null)
			{
				return this.target.GetLockScope();
			}
			return this.lockScope;
		}
		public string GetLockOwner()
		{
			if (this.target != null)
			{
				return this.target.GetLockOwner();
			}
			return this.lockOwner;
		}
		public string GetLockType()
		{
			if (this.target != null)
			{
				return this.target.GetLockType();
			}
			return this.lockType;
		}
		public int GetLockTimeout()
		{
			if (this.target != null)
			{
				// Returns the client's timeout in seconds in place of the stored one.
				return this.target.GetTimeoutSeconds();
			}
			return this.lockTimeout;
		}
		/// <summary>
		/// MemberwiseClone copies the target reference, so the copy and the original drive the same
		/// CalDavClient.
		/// </summary>
		public object ShallowCopy()
		{
			return this.MemberwiseClone();
		}
	}
	/// <summary>
	/// Holds six address and phone strings, all empty after construction or Clear.
	/// </summary>
	internal sealed class PostalAddress
	{
		private string street = "";
		private string city = "";
		private string region = "";
		private string postalCode = "";
		private string country = "";
		private string phone = "";
		public PostalAddress() : base()
		{
			// Clear resets the same six fields the initializers already set to empty, so a new
			// instance and a cleared one look the same.
			this.Clear();
		}
		public void Clear()
		{
			this.street = this.postalCode = (this.country = "");
			this.city = (this.region = (this.phone = ""));
		}
		public void SetStreet(string value)
		{
			this.street = value;
		}
		public void SetCity(string value)
		{
			this.city = value;
		}
		public void SetRegion(string value)
		{
			this.region = value;
		}
		public void SetPostalCode(string value)
		{
			this.postalCode = value;
		}
		public void SetCountry(string value)
		{
			this.country = value;
		}
		public void SetPhone(string value)
		{
			this.phone = value;
		}
		public string GetStreet()
		{
			return this.street;
		}
		public string GetCity()
		{
			return this.city;
		}
		public string GetRegion()
		{
			return this.region;
		}
		public string GetPostalCode()
		{
			return this.postalCode;
		}
		public string GetCountry()
		{
			return this.country;
		}
		public string GetPhone()
		{
			return this.phone;
		}
		public object ShallowCopy()
		{
			return this.MemberwiseClone();
		}
		/// <summary>
		/// Null gives null; a PostalAddress gives a new instance with all six fields copied; any
		/// other object gives an all-empty address.
		/// </summary>
		public static PostalAddress FromObject(object obj)
		{
			if (obj == null)
			{
				return null;
			}
			PostalAddress copy = new PostalAddress();
			if (obj is PostalAddress)
			{
				PostalAddress source = (PostalAddress)obj;
				copy.street = source.street;
				copy.city = source.city;
				copy.region = source.region;
				copy.postalCode = source.postalCode;
				copy.country = source.country;
				copy.phone = source.phone;
			}
			return copy;
		}
		/// <summary>
		/// Null on either side compares as an all-empty address. Any other non-PostalAddress
		/// argument throws on the cast.
		/// </summary>
		public static bool ValuesEqual(object obj1, object obj2)
		{
			PostalAddress left;
			if (obj1 == null)
			{
				left = new PostalAddress();
			}
			else
			{
				left = (PostalAddress)obj1;
			}
			PostalAddress right;
			if (obj2 == null)
			{
				right = new PostalAddress();
			}
			else
			{
				right = (PostalAddress)obj2;
			}
			// Returns true only when all six fields match ordinally; the nested ifs stop at the
			// first field that differs.
			if (left.street.Equals(right.street))
			{
				if (left.city.Equals(right.city))
				{
					if (left.region.Equals(right.region) && left.postalCode.Equals(right.postalCode) && left.country.Equals(right.country))
					{
						return left.phone.Equals(right.phone);
					}
					return false;
				}
				return false;
			}
			return false;
		}
	}
	/// <summary>
	/// Holds one calendar event's text fields plus a type code and an enabled flag. Keys and Values
	/// are filled only by ParseParameters.
	/// </summary>
	internal sealed class EventRecord
	{
		/// <summary>
		/// Null until ParseParameters runs. After that, Keys and Values are parallel lists, and the
		/// same index gives a key and its value.
		/// </summary>
		public ObjectList Keys;
		public ObjectList Values;
		private string uid = "";
		private string start = "";
		private string end = "";
		private string summary = "";
		private string location = "";
		private string description = "";
		private string categories = "";
		private string url = "";
		private string recurrence = "";
		/// <summary>
		/// Type code kept within 0 to 4 by SetEventType; it starts at 0, and the enabled flag
		/// starts true.
		/// </summary>
		private int eventType = 0;
		private bool enabled = true;
		public EventRecord() : base()
		{
			this.eventType = 0;
			this.enabled = true;
		}
		public void SetEnabled(bool value)
		{
			this.enabled = value;
		}
		public void SetUid(string value)
		{
			this.uid = value;
		}
		public void SetStart(string value)
		{
			this.start = value;
		}
		public void SetEnd(string value)
		{
			this.end = value;
		}
		public void SetSummary(string value)
		{
			this.summary = value;
		}
		public void SetLocation(string value)
		{
			this.location = value;
		}
		public void SetDescription(string value)
		{
			this.description = value;
		}
		public void SetCategories(string value)
		{
			this.categories = value;
		}
		public void SetUrl(string value)
		{
			this.url = value;
		}
		public void SetRecurrence(string value)
		{
			this.recurrence = value;
		}
		public void SetEventType(int value)
		{
			// Accepts 0 through 4 only. Any other value throws EngineException code 222 and leaves
			// the stored type unchanged.
			if (value < 0 || value >= 5)
			{
				throw new EngineException(222, "Invalid EventType enumeration.");
			}
			this.eventType = value;
		}
		public bool IsEnabled()
		{
			return this.enabled;
		}
		public string GetUid()
		{
			return this.uid;
		}
		public string GetStart()
		{
			return this.start;
		}
		public string GetEnd()
		{
			return this.end;
		}
		public string GetSummary()
		{
			return this.summary;
		}
		public string GetLocation()
		{
			return this.location;
		}
		public string GetDescription()
		{
			return this.description;
		}
		public string GetCategories()
		{
			return this.categories;
		}
		public string GetUrl()
		{
			return this.url;
		}
		public string GetRecurrence()
		{
			return this.recurrence;
		}
		public int GetEventType()
		{
			return this.eventType;
		}
		/// <summary>
		/// Rebuilds Keys and Values from the categories string on every call, so earlier results
		/// are discarded. For example, "a=1, b" gives Keys ["a","b"] and Values ["1",""].
		/// </summary>
		public void ParseParameters()
		{
			this.Keys = new ObjectList();
			this.Values = new ObjectList();
			// The categories text is split on commas, so a comma inside a value cannot be
			// represented.
			StringTokenizer tokenizer = new StringTokenizer(this.categories, ",", false);
			while (tokenizer.HasMoreTokens())
			{
				string token = tokenizer.NextToken();
				// Only the first "=" separates key from value: "x=y=z" gives key "x" and value
				// "y=z".
				int separator = token.IndexOf("=");
				if (separator == -1)
				{
					// A token with no "=" still gets an entry, paired with an empty value so both
					// lists keep the same length.
					this.Keys.Add(token.Trim());
					this.Values.Add("");
				}
				else
				{
					// Key and value are trimmed, so spaces around "=" or after a comma are
					// dropped.
					this.Keys.Add(BufferUtil.Substring(token, 0, separator).Trim());
					this.Values.Add(BufferUtil.Substring(token, separator + 1).Trim());
				}
			}
		}
		public object ShallowCopy()
		{
			return this.MemberwiseClone();
		}
	}
	/// <summary>
	/// Holds one VTIMEZONE with its STANDARD and DAYLIGHT sub-blocks as raw strings. It can be
	/// filled by Parse or by the setters and turned back into text by Build.
	/// </summary>
	internal sealed class VTimeZone
	{
		private string tzId;
		private string version;
		private string lastModified;
		private string url;
		private string standardStart;
		private string standardRule;
		private string standardOffsetFrom;
		private string standardOffsetTo;
		private string standardName;
		private string daylightStart;
		private string daylightRule;
		private string daylightOffsetFrom;
		private string daylightOffsetTo;
		private string daylightName;
		/// <summary>
		/// The XML of the whole VTIMEZONE element as captured by Parse. It counts toward HasData
		/// and equality but is not written by Build.
		/// </summary>
		private string rawText;
		public VTimeZone() : base()
		{
			this.Reset();
		}
		public void Reset()
		{
			this.tzId = "";
			// Version defaults to "2.0". It is not read by Parse, not written by Build and ignored
			// by HasData, but it is copied by FromObject and compared by ValuesEqual.
			this.version = "2.0";
			this.lastModified = "";
			this.url = "";
			this.standardStart = "";
			this.standardRule = "";
			this.standardOffsetFrom = "";
			this.standardOffsetTo = "";
			this.standardName = "";
			this.daylightStart = "";
			this.daylightRule = "";
			this.daylightOffsetFrom = "";
			this.daylightOffsetTo = "";
			this.daylightName = "";
			this.rawText = "";
		}
		/// <summary>
		/// True when any field other than version is non-empty; the long test is just the negation
		/// of "every field empty".
		/// </summary>
		internal bool HasData()
		{
			if (this.tzId.Length <= 0 && this.lastModified.Length <= 0 && this.url.Length <= 0 && this.rawText.Length <= 0 && this.standardStart.Length <= 0 && this.standardRule.Length <= 0 && this.standardOffsetFrom.Length <= 0 && this.standardOffsetTo.Length <= 0 && this.standardName.Length <= 0 && this.daylightStart.Length <= 0 && this.daylightRule.Length <= 0 && this.daylightName.Length <= 0 && this.daylightOffsetTo.Length <= 0)
			{
				return this.daylightOffsetFrom.Length > 0;
			}
			return true;
		}
		public string Build()
		{
			// With no data, Build returns an empty string instead of an empty BEGIN/END wrapper.
			if (!this.HasData())
			{
				return "";
			}
			CalWriter writer = new CalWriter();
			// The BEGIN and END lines bracket the block, and TZID, URL and LAST-MODIFIED come
			// before any sub-block.
			CalDavClient.WriteProperty(writer, "BEGIN", "VTIMEZONE");
			CalDavClient.WriteProperty(writer, "TZID", this.tzId);
			CalDavClient.WriteProperty(writer, "URL", this.url);
			CalDavClient.WriteProperty(writer, "LAST-MODIFIED", this.lastModified);
			// The STANDARD sub-block is written only if at least one of its five fields is set;
			// for example, a time zone with only TZID set produces just the outer wrapper.
			if (this.standardStart.Length > 0 || this.standardRule.Length > 0 || this.standardOffsetFrom.Length > 0 || this.standardOffsetTo.Length > 0 || this.standardName.Length > 0)
			{
				CalDavClient.WriteProperty(writer, "BEGIN", "STANDARD");
				CalDavClient.WriteProperty(writer, "DTSTART", this.standardStart);
				CalDavClient.WriteProperty(writer, "RRULE", this.standardRule);
				CalDavClient.WriteProperty(writer, "TZOFFSETFROM", this.standardOffsetFrom);
				CalDavClient.WriteProperty(writer, "TZOFFSETTO", this.standardOffsetTo);
				CalDavClient.WriteProperty(writer, "TZNAME", this.standardName);
				CalDavClient.WriteProperty(writer, "END", "STANDARD");
			}
			// The DAYLIGHT sub-block follows the same rule and is always written after STANDARD.
			if (this.daylightStart.Length > 0 || this.daylightRule.Length > 0 || this.daylightOffsetFrom.Length > 0 || this.daylightOffsetTo.Length > 0 || this.daylightName.Length > 0)
			{
				CalDavClient.WriteProperty(writer, "BEGIN", "DAYLIGHT");
				CalDavClient.WriteProperty(writer, "DTSTART", this.daylightStart);
				CalDavClient.WriteProperty(writer, "RRULE", this.daylightRule);
				CalDavClient.WriteProperty(writer, "TZOFFSETFROM", this.daylightOffsetFrom);
				CalDavClient.WriteProperty(writer, "TZOFFSETTO", this.daylightOffsetTo);
				CalDavClient.WriteProperty(writer, "TZNAME", this.daylightName);
				CalDavClient.WriteProperty(writer, "END", "DAYLIGHT");
			}
			CalDavClient.WriteProperty(writer, "END", "VTIMEZONE");
			return writer.h();
		}
		/// <summary>
		/// Leaves every field untouched if the document has no /VCALENDAR/VTIMEZONE node. Otherwise
		/// it overwrites all fields except version with what is found.
		/// </summary>
		public void Parse(XmlDoc document)
		{
			XPathReader reader = new XPathReader();
			if (!document.HasXPath("/VCALENDAR/VTIMEZONE"))
			{
				return;
			}
			// Moves the caller's document to the VTIMEZONE element; this state change is visible
			// to the caller after Parse returns.
			document.SetXPath("/VCALENDAR/VTIMEZONE");
			// Captured before the per-field reads so rawText reflects the element found at the
			// XPath set just above.
			this.rawText = document.GetElementXml();
			this.tzId = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/TZID");
			this.lastModified = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/LAST-MODIFIED");
			this.url = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/URL");
			this.standardStart = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/STANDARD/DTSTART");
			this.standardRule = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/STANDARD/RRULE");
			this.standardOffsetFrom = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETFROM");
			this.standardOffsetTo = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETTO");
			this.standardName = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/STANDARD/TZNAME");
			this.daylightStart = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/DAYLIGHT/DTSTART");
			this.daylightRule = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/DAYLIGHT/RRULE");
			this.daylightOffsetFrom = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETFROM");
			this.daylightOffsetTo = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETTO");
			this.daylightName = reader.ReadValue(document, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZNAME");
		}
		public void SetTzId(string value)
		{
			this.tzId = value;
		}
		public void SetLastModified(string value)
		{
			this.lastModified = value;
		}
		public void SetUrl(string value)
		{
			this.url = value;
		}
		public void SetStandardStart(string value)
		{
			this.standardStart = value;
		}
		public void SetStandardRule(string value)
		{
			this.standardRule = value;
		}
		public void SetStandardOffsetFrom(string value)
		{
			this.standardOffsetFrom = value;
		}
		public void SetStandardOffsetTo(string value)
		{
			this.standardOffsetTo = value;
		}
		public void SetStandardName(string value)
		{
			this.standardName = value;
		}
		public void SetDaylightStart(string value)
		{
			this.daylightStart = value;
		}
		public void SetDaylightRule(string value)
		{
			this.daylightRule = value;
		}
		public void SetDaylightOffsetFrom(string value)
		{
			this.daylightOffsetFrom = value;
		}
		public void SetDaylightOffsetTo(string value)
		{
			this.daylightOffsetTo = value;
		}
		public void SetDaylightName(string value)
		{
			this.daylightName = value;
		}
		public string GetTzId()
		{
			return this.tzId;
		}
		public string GetLastModified()
		{
			return this.lastModified;
		}
		public string GetUrl()
		{
			return this.url;
		}
		public string GetStandardStart()
		{
			return this.standardStart;
		}
		public string GetStandardRule()
		{
			return this.standardRule;
		}
		public string GetStandardOffsetFrom()
		{
			return this.standardOffsetFrom;
		}
		public string GetStandardOffsetTo()
		{
			return this.standardOffsetTo;
		}
		public string GetStandardName()
		{
			return this.standardName;
		}
		public string GetDaylightStart()
		{
			return this.daylightStart;
		}
		public string GetDaylightRule()
		{
			return this.daylightRule;
		}
		public string GetDaylightOffsetFrom()
		{
			return this.daylightOffsetFrom;
		}
		public string GetDaylightOffsetTo()
		{
			return this.daylightOffsetTo;
		}
		public string GetDaylightName()
		{
			return this.daylightName;
		}
		public object ShallowCopy()
		{
			return this.MemberwiseClone();
		}
		/// <summary>
		/// Null gives null; another VTimeZone is copied field by field, including version and
		/// rawText; any other type gives a default instance with version "2.0".
		/// </summary>
		public static VTimeZone FromObject(object obj)
		{
			if (obj == null)
			{
				return null;
			}
			VTimeZone copy = new VTimeZone();
			if (obj is VTimeZone)
			{
				VTimeZone source = (VTimeZone)obj;
				copy.tzId = source.tzId;
				copy.version = source.version;
				copy.lastModified = source.lastModified;
				copy.url = source.url;
				copy.standardStart = source.standardStart;
				copy.standardRule = source.standardRule;
				copy.standardOffsetFrom = source.standardOffsetFrom;
				copy.standardOffsetTo = source.standardOffsetTo;
				copy.standardName = source.standardName;
				copy.daylightStart = source.daylightStart;
				copy.daylightRule = source.daylightRule;
				copy.daylightOffsetFrom = source.daylightOffsetFrom;
				copy.daylightOffsetTo = source.daylightOffsetTo;
				copy.daylightName = source.daylightName;
				copy.rawText = source.rawText;
			}
			return copy;
		}
		/// <summary>
		/// Null on either side compares as a default instance, so it equals only a time zone whose
		/// fields are all empty and whose version is "2.0".
		/// </summary>
		public static bool ValuesEqual(object obj1, object obj2)
		{
			VTimeZone left;
			if (obj1 == null)
			{
				left = new VTimeZone();
			}
			else
			{
				left = (VTimeZone)obj1;
			}
			VTimeZone right;
			if (obj2 == null)
			{
				right = new VTimeZone();
			}
			else
			{
				right = (VTimeZone)obj2;
			}
			// All fields, including version and rawText, must match ordinally. Two time zones that
			// Build identically can still differ here by rawText.
			if (left.tzId.Equals(right.tzId) && left.version.Equals(right.version))
			{
				if (left.lastModified.Equals(right.lastModified))
				{
					if (left.url.Equals(right.url))
					{
						if (left.standardStart.Equals(right.standardStart))
						{
							if (left.standardRule.Equals(right.standardRule))
							{
								if (left.standardOffsetFrom.Equals(right.standardOffsetFrom))
								{
									if (left.standardOffsetTo.Equals(right.standardOffsetTo))
									{
										if (left.standardName.Equals(right.standardName))
										{
											if (left.daylightStart.Equals(right.daylightStart))
											{
												if (left.daylightRule.Equals(right.daylightRule))
												{
													if (left.daylightOffsetFrom.Equals(right.daylightOffsetFrom))
													{
														if (left.daylightOffsetTo.Equals(right.daylightOffsetTo))
														{
															if (left.daylightName.Equals(right.daylightName))
															{
																return left.rawText.Equals(right.rawText);
															}
															return false;
														}
														return false;
													}
													return false;
												}
												return false;
											}
											return false;
										}
										return false;
									}
									return false;
								}
								return false;
							}
							return false;
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return false;
		}
	}
	/// <summary>
	/// Implements the HMAC construction for hashes with a 64-byte block: an inner hash of padded
	/// key and data, then an outer hash of padded key and inner hash.
	/// </summary>
	internal class HmacCore
	{
		/// <summary>
		/// Expects a key of at least 64 bytes, normally the output of PadKey; a shorter array makes
		/// the pad loops index past its end.
		/// </summary>
		internal static byte[] ComputeHmac(HashAlgorithm hash, byte[] key, byte[] data)
		{
			byte[] innerPad = new byte[64];
			for (int i = 0; i < 64; i++)
			{
				// 54 and 92 are the standard HMAC inner and outer pad bytes (0x36 and 0x5C), each
				// XORed into every key byte.
				innerPad[i] = (byte)(key[i] ^ 54);
			}
			byte[] outerPad = new byte[64];
			for (int i = 0; i < 64; i++)
			{
				outerPad[i] = (byte)(key[i] ^ 92);
			}
			// Sized for the 64 inner-pad bytes followed by the data; for 10 data bytes this buffer
			// is 74 bytes long.
			byte[] innerInput = new byte[64 + data.Length];
			TimeHelper.SafeCopy(innerPad, 0, innerInput, 0, 64);
			TimeHelper.SafeCopy(data, 0, innerInput, 64, data.Length);
			byte[] innerHash = hash.ComputeHash(innerInput);
			// With MD5 the inner hash is 16 bytes, so the outer input is 64 + 16 = 80 bytes.
			byte[] outerInput = new byte[64 + innerHash.Length];
			TimeHelper.SafeCopy(outerPad, 0, outerInput, 0, 64);
			TimeHelper.SafeCopy(innerHash, 0, outerInput, 64, innerHash.Length);
			return hash.ComputeHash(outerInput);
		}
		/// <summary>
		/// Brings any key to exactly 64 bytes: longer keys are hashed first, and the result is then
		/// zero-filled up to 64.
		/// </summary>
		internal static byte[] PadKey(HashAlgorithm hash, byte[] key)
		{
			// A key of exactly 64 bytes is kept as is; a 100-byte key becomes a 16-byte MD5 digest
			// before padding.
			if (key.Length > 64)
			{
				key = hash.ComputeHash(key);
			}
			byte[] padded = new byte[64];
			// Copies at most 64 bytes; a 20-byte key yields those 20 bytes followed by 44 zero
			// bytes.
			TimeHelper.SafeCopy(key, 0, padded, 0, Math.Min(64, key.Length));
			return padded;
		}
		public HmacCore() : base()
		{
		}
	}
	/// <summary>
	/// Binds HmacCore to MD5 with a key prepared once at construction, so each ComputeHash call
	/// reuses the same padded key.
	/// </summary>
	internal sealed class Md5Hmac : HmacCore
	{
		internal byte[] paddedKey;
		internal HashAlgorithm hashAlgorithm;
		internal Md5Hmac(byte[] key) : base()
		{
			// Any failure while creating the MD5 algorithm is rethrown wrapped in EngineException.
			try
			{
				this.hashAlgorithm = HashAlgorithm.Create("MD5");
			}
			catch (Exception ex)
			{
				throw new EngineException(ex);
			}
			// Padding needs the hash algorithm, because keys longer than 64 bytes are hashed, so
			// it must run after the algorithm is created.
			this.paddedKey = HmacCore.PadKey(this.hashAlgorithm, key);
		}
		public byte[] ComputeHash(byte[] data)
		{
			return HmacCore.ComputeHmac(this.hashAlgorithm, this.paddedKey, data);
		}
	}
	/// <summary>
	/// Abstract pair of methods for writing a long into, and reading it back from, a byte buffer at
	/// an offset over a given length; subclasses fix the byte order.
	/// </summary>
	internal abstract class BitCodec
	{
		public abstract void WriteBits(long value, byte[] buffer, int offset, int length);
		public abstract long ReadBits(byte[] buffer, int offset, int length);
		protected BitCodec() : base()
		{
		}
	}
	/// <summary>
	/// Big-endian variant; it passes the arguments unchanged to BufferUtil.
	/// </summary>
	internal sealed class BigEndianBitCodec : BitCodec
	{
		public override void WriteBits(long value, byte[] buffer, int offset, int length)
		{
			BufferUtil.WriteBigEndian(value, buffer, offset, length);
		}
		public override long ReadBits(byte[] buffer, int offset, int length)
		{
			return BufferUtil.ReadBigEndian(buffer, offset, length);
		}
		public BigEndianBitCodec() : base()
		{
		}
	}
	/// <summary>
	/// Little-endian variant; values written here must be read back with the same subclass to get
	/// the original number.
	/// </summary>
	internal sealed class LittleEndianBitCodec : BitCodec
	{
		public override void WriteBits(long value, byte[] buffer, int offset, int length)
		{
			BufferUtil.WriteLittleEndian(value, buffer, offset, length);
		}
		public override long ReadBits(byte[] buffer, int offset, int length)
		{
			return BufferUtil.ReadLittleEndian(buffer, offset, length);
		}
		public LittleEndianBitCodec() : base()
		{
		}
	}
	/// <summary>
	/// Describes one WebDAV property by namespace, name, priority, language, content and value.
	/// </summary>
	internal sealed class DavProperty : SettingsBase
	{
		private string name;
		private int priority;
		private string language;
		private string content;
		private string xmlNamespace;
		private string value;
		public DavProperty() : base()
		{
			// Both short constructors put the property in the "DAV:" namespace with priority 0 and
			// empty strings elsewhere.
			this.xmlNamespace = "DAV:";
			this.name = "";
			this.priority = 0;
			this.language = "";
			this.content = "";
			this.value = "";
		}
		public DavProperty(string name) : base()
		{
			this.xmlNamespace = "DAV:";
			this.name = name;
			this.priority = 0;
			this.language = "";
			this.content = "";
			this.value = "";
		}
		/// <summary>
		/// Takes every field as given, with no default namespace and no null checks.
		/// </summary>
		public DavProperty(string xmlNamespace, string name, int priority, string language, string content, string value) : base()
		{
			this.xmlNamespace = xmlNamespace;
			this.name = name;
			this.priority = priority;
			this.language = language;
			this.content = content;
			this.value = value;
		}
		public string GetValue()
		{
			return this.value;
		}
		public string GetName()
		{
			return this.name;
		}
		public string GetXmlNamespace()
		{
			return this.xmlNamespace;
		}
		public int GetPriority()
		{
			return this.priority;
		}
		public string GetLanguage()
		{
			return this.language;
		}
		public string GetContent()
		{
			return this.content;
		}
		public void SetValue(string value)
		{
			this.value = value;
		}
		public void SetName(string value)
		{
			this.name = value;
		}
		public void SetXmlNamespace(string value)
		{
			this.xmlNamespace = value;
		}
		public void SetPriority(int value)
		{
			this.priority = value;
		}
		public void SetLanguage(string value)
		{
			this.language = value;
		}
		public void SetContent(string value)
		{
			this.content = value;
		}
		/// <summary>
		/// MemberwiseClone is enough here because all fields are strings or an int.
		/// </summary>
		public override object Clone()
		{
			return this.MemberwiseClone();
		}
	}
	/// <summary>
	/// Holds a qualified name with prefix, namespace, local part, kind and format. The shown code
	/// sets these fields only in the constructors, so an instance keeps its values once built.
	/// </summary>
	internal sealed class XmlQualifiedName : SettingsBase
	{
		private string namespaceUri;
		private string name;
		private string localPart;
		private string format;
		private string prefix;
		private string kind;
		public XmlQualifiedName(string name, string prefix, string namespaceUri, string localPart, string kind, string format) : base()
		{
			this.name = name;
			this.prefix = prefix;
			this.namespaceUri = namespaceUri;
			this.localPart = localPart;
			this.kind = kind;
			this.format = format;
		}
		public XmlQualifiedName() : base()
		{
			this.name = "";
			this.prefix = "";
			this.namespaceUri = "";
			this.localPart = "";
			this.kind = "";
			this.format = "";
		}
		public string GetName()
		{
			return this.name;
		}
		public string GetPrefix()
		{
			return this.prefix;
		}
		public string GetNamespaceUri()
		{
			return this.namespaceUri;
		}
		public string GetLocalPart()
		{
			return this.localPart;
		}
		public string GetKind()
		{
			return this.kind;
		}
		public string GetFormat()
		{
			return this.format;
		}
		public override object Clone()
		{
			return this.MemberwiseClone();
		}
	}
	/// <summary>
	/// Describes one listed resource: href, entity tag, whether it is a collection, content length
	/// and content type.
	/// </summary>
	internal sealed class ResourceInfo : SettingsBase
	{
		/// <summary>
		/// The fields are protected internal, so code in the same assembly can set them directly
		/// without going through the constructor.
		/// </summary>
		protected internal string href;
		protected internal string etag;
		protected internal bool collection;
		protected internal long contentLength;
		protected internal string contentType;
		public ResourceInfo(string href, string etag, bool collection, long contentLength, string contentType) : base()
		{
			this.href = href;
			this.etag = etag;
			this.collection = collection;
			this.contentLength = contentLength;
			this.contentType = contentType;
		}
		/// <summary>
		/// An empty entry has empty strings, is not a collection and has a content length of 0.
		/// </summary>
		public ResourceInfo() : base()
		{
			this.href = "";
			this.etag = "";
			this.collection = false;
			this.contentLength = 0L;
			this.contentType = "";
		}
		public string GetHref()
		{
			return this.href;
		}
		public string GetEtag()
		{
			return this.etag;
		}
		public bool IsCollection()
		{
			return this.collection;
		}
		public long GetContentLength()
		{
			return this.contentLength;
		}
		public string GetContentType()
		{
			return this.contentType;
		}
		public override object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
