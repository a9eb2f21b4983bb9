/*
 * Declares public enums for option values: auth schemes and mechanisms, redirect policies, mail
 * header levels, DNS record and query types, text and encoding formats, and protocol and XMPP
 * states. Most enums number their members from 0 by position. A few pin explicit values, and those
 * numbers are what an int cast or a stored setting sees, so reordering or inserting members
 * changes them.
 */
using System.Windows.Forms;
using System.Web.UI;
using System.Xml.Serialization;
namespace nsoftware.IPWorks {
public enum Actions
{
  /// <summary>
  /// aNoAlarm is 0, so it is the default(Actions) value; the same holds for every enum here whose
  /// first member has an implicit value.
  /// </summary>
  aNoAlarm, aAudio, aDisplay, aEmail
};
public enum AssociationDeleteActions
{
  daNone, daCascade
};
public enum AssociationMultiplicities
{
  nmZeroOne, nmOne, nmMany
};
public enum DNSRecordTypes
{
  /// <summary>
  /// Numbering starts at 1, so default(DNSRecordTypes) is 0 and matches no member. The implicit
  /// values then run on, with rtNS at 2 and rtRT at 21. After that, rtAAAA jumps to 28, rtSRV to 33
  /// and rtNAPTR to 35, matching the DNS wire type codes.
  /// </summary>
  rtAddress = 1, rtNS, rtMD, rtMF, rtCName, rtSOA, rtMailBox, rtMailGroup, rtMR, rtNULL,
  rtWKS, rtPointer, rtHostInfo, rtMailInfo, rtMX, rtText, rtRP, rtAFSDB, rtX25, rtISDN,
  rtRT, rtAAAA = 28, rtSRV = 33, rtNAPTR = 35
};
public enum DnsQueryTypes
{
  /// <summary>
  /// Uses the same numbers as DNSRecordTypes up to qtNAPTR = 35, then adds qtCERT = 37 and
  /// qtRevLookup = 100. The two enums are distinct types, so converting between them goes through
  /// int.
  /// </summary>
  qtAddress = 1, qtNS, qtMD, qtMF, qtCName, qtSOA, qtMailBox, qtMailGroup, qtMR, qtNULL,
  qtWKS, qtPointer, qtHostInfo, qtMailInfo, qtMX, qtText, qtRP, qtAFSDB, qtX25, qtISDN,
  qtRT, qtAAAA = 28, qtSRV = 33, qtNAPTR = 35, qtCERT = 37, qtRevLookup = 100
};
public enum DnsRecordSources
{
  rsAnswerSection, rsNameServerSection, rsAdditionalRecordsSection
};
public enum AtomAuthSchemes
{
  /// <summary>
  /// Runs from authBasic at 0 to authOAuth at 6. The same seven names repeat as separate enum types
  /// for each component, while ProxyAuthSchemes stops at authNegotiate = 5.
  /// </summary>
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum AtomFollowRedirects
{
  /// <summary>
  /// frNever is 0, frAlways is 1 and frSameScheme is 2, and these values repeat in every
  /// FollowRedirects enum.
  /// </summary>
  frNever, frAlways, frSameScheme
};
public enum ChannelRightsTextTypes
{
  /// <summary>
  /// ttText is 0, ttHTML is 1 and ttXHTML is 2. Seven enums repeat this list, each as its own type,
  /// so a value from one needs a cast to be assigned to another.
  /// </summary>
  ttText, ttHTML, ttXHTML
};
public enum ChannelSubtitleTextTypes
{
  ttText, ttHTML, ttXHTML
};
public enum ChannelTitleTextTypes
{
  ttText, ttHTML, ttXHTML
};
public enum EntryContentTextTypes
{
  ttText, ttHTML, ttXHTML
};
public enum EntryRightsTextTypes
{
  ttText, ttHTML, ttXHTML
};
public enum EntrySummaryTextTypes
{
  ttText, ttHTML, ttXHTML
};
public enum EntryTitleTextTypes
{
  ttText, ttHTML, ttXHTML
};
public enum CaldavAuthSchemes
{
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum CaldavDepths
{
  /// <summary>
  /// dpUnspecified is 0 and so is the default, while dpInfinity is 3; WebdavDepths repeats these
  /// values.
  /// </summary>
  dpUnspecified, dpResourceOnly, dpImmediateChildren, dpInfinity
};
public enum CaldavEventTypes
{
  vEvent, vTodo, vJournal, vFreeBusy
};
public enum CaldavFollowRedirects
{
  frNever, frAlways, frSameScheme
};
public enum DAVPropertyOperations
{
  opNone, opSet, opDelete
};
public enum EmailRecipientTypes
{
  rtTo, rtCc, rtBCc
};
public enum FilemailerAuthMechanisms
{
  /// <summary>
  /// amSASLPlain is pinned to 4, which leaves 3 unused, and amKerberos and amXOAUTH2 are pinned to
  /// 6 and 7. The other AuthMechanisms enums give the same numbers to the names they share.
  /// </summary>
  amUserPassword, amCRAMMD5, amNTLM, amSASLPlain = 4, amKerberos = 6, amXOAUTH2 = 7
};
public enum FilemailerImportances
{
  /// <summary>
  /// miHigh is 1, miNormal is 2 and miLow is 3, so the numbers do not sort in the order of
  /// importance.
  /// </summary>
  miUnspecified, miHigh, miNormal, miLow
};
public enum FilemailerPriorities
{
  epUnspecified, epNormal, epUrgent, epNonUrgent
};
public enum FilemailerSensitivities
{
  esUnspecified, esPersonal, esPrivate, esCompanyConfidential
};
public enum FirewallTypes
{
  fwNone, fwTunnel, fwSOCKS4, fwSOCKS5
};
public enum FtpTransferModes
{
  tmDefault, tmASCII, tmBinary
};
public enum WebdavDepths
{
  dpUnspecified, dpResourceOnly, dpImmediateChildren, dpInfinity
};
public enum VEventTypes
{
  /// <summary>
  /// Unlike CaldavEventTypes, this enum uses the vt prefix and adds vtAll = 4.
  /// </summary>
  vtEvent, vtTodo, vtJournal, vtFreeBusy, vtAll
};
public enum HtmlmailerAuthMechanisms
{
  amUserPassword, amCRAMMD5, amNTLM, amSASLPlain = 4, amKerberos = 6, amXOAUTH2 = 7
};
public enum HtmlmailerImportances
{
  miUnspecified, miHigh, miNormal, miLow
};
public enum HtmlmailerPriorities
{
  epUnspecified, epNormal, epUrgent, epNonUrgent
};
public enum HtmlmailerSensitivities
{
  esUnspecified, esPersonal, esPrivate, esCompanyConfidential
};
public enum HttpAuthSchemes
{
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum HttpFollowRedirects
{
  frNever, frAlways, frSameScheme
};
public enum ImapAuthMechanisms
{
  /// <summary>
  /// amSASLPlain = 4 restarts the count, so amSASLDigestMD5 takes 5 implicitly and 3 stays unused.
  /// </summary>
  amUserPassword, amCRAMMD5, amNTLM, amSASLPlain = 4, amSASLDigestMD5, amKerberos = 6, amXOAUTH2 = 7
};
public enum JsonAuthSchemes
{
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum JsonFollowRedirects
{
  frNever, frAlways, frSameScheme
};
public enum LDAPAttributeModOps
{
  amoAdd, amoDelete, amoReplace
};
public enum LdapAuthMechanisms
{
  /// <summary>
  /// amSimple is 0, amDigestMD5 is 1 and amNegotiate is 2, then amKerberos is pinned to 6 as in the
  /// mail enums, which leaves 3 to 5 unused.
  /// </summary>
  amSimple, amDigestMD5, amNegotiate, amKerberos = 6
};
public enum LdapSearchDerefAliases
{
  sdaNever, sdaInSearching, sdaFindingBaseObject, sdaAlways
};
public enum LdapSearchScopes
{
  ssBaseObject, ssSingleLevel, ssWholeSubtree
};
public enum MIMEPartEncodings
{
  pe7Bit, peQuotedPrintable, peBase64, pe8Bit, peBinary
};
public enum NetclockProtocols
{
  tpTime, tpSNTP
};
public enum NetcodeFormats
{
  /// <summary>
  /// The fifteen formats are numbered by position, from fmtUUEncode at 0 to fmtBase64URL at 14, so
  /// inserting a name in the middle would shift every later value.
  /// </summary>
  fmtUUEncode, fmtBase64, fmtQP, fmtURL, fmtJIS, fmtYEncode, fmtMD5Hash, fmtSHA1Hash,
  fmtHex, fmtHTML, fmtHMAC, fmtUTF8, fmtUTF7, fmtBase32, fmtBase64URL
};
public enum OdataAuthSchemes
{
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum PopAuthMechanisms
{
  /// <summary>
  /// amAPOP takes 3 implicitly, and the pinned values 4, 5 and 6 equal what position would give, so
  /// every number from 0 to 6 is used.
  /// </summary>
  amUserPassword, amCRAMMD5, amNTLM, amAPOP, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6
};
public enum WebformAuthSchemes
{
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum WebformEncodings
{
  encURLEncoding, encMultipartFormData, encQueryString
};
public enum WebformFollowRedirects
{
  frNever, frAlways, frSameScheme
};
public enum ProxyAuthSchemes
{
  /// <summary>
  /// This enum lacks authOAuth, so its values run from 0 to 5.
  /// </summary>
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate
};
public enum RcpProtocols
{
  protRexec, protRshell
};
public enum RestAuthSchemes
{
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum RestFollowRedirects
{
  frNever, frAlways, frSameScheme
};
public enum RssAuthSchemes
{
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum RssFollowRedirects
{
  frNever, frAlways, frSameScheme
};
public enum RssRSSVersions
{
  rssVersionUndefined, rssVersion091, rssVersion092, rssVersion200
};
public enum SmppMessagePriorities
{
  smppMessagePriorityLow, smppMessagePriorityNormal, smppMessagePriorityHigh, smppMessagePriorityUrgent
};
public enum SmppProtocols
{
  smppSMPP, smppCIMD2
};
public enum SmppServiceTypes
{
  smppServiceDefault, smppServiceCMT, smppServiceCPT, smppServiceVMN, smppServiceVMA,
  smppServiceWAP, smppServiceUSSD, smppServiceCBS
};
public enum SmppSMPPVersions
{
  /// <summary>
  /// smppVersion50 is 0, smppVersion34 is 1 and smppVersion33 is 2, so the default value 0 is
  /// smppVersion50.
  /// </summary>
  smppVersion50, smppVersion34, smppVersion33
};
public enum SMPPRecipientTypes
{
  smppRecipientTypeNormal, smppRecipientTypeList
};
public enum SmtpAuthMechanisms
{
  amUserPassword, amCRAMMD5, amNTLM, amSASLPlain = 4, amKerberos = 6, amXOAUTH2 = 7
};
public enum SmtpImportances
{
  miUnspecified, miHigh, miNormal, miLow
};
public enum SmtpPriorities
{
  epUnspecified, epNormal, epUrgent, epNonUrgent
};
public enum SmtpSensitivities
{
  esUnspecified, esPersonal, esPrivate, esCompanyConfidential
};
public enum SoapAuthSchemes
{
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum SoapFollowRedirects
{
  frNever, frAlways, frSameScheme
};
public enum SoapValueFormats
{
  vfText, vfXML, vfFullXML
};
public enum WebdavAuthSchemes
{
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum WebdavFollowRedirects
{
  frNever, frAlways, frSameScheme
};
public enum WebuploadAuthSchemes
{
  authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate, authOAuth
};
public enum WebuploadFollowRedirects
{
  frNever, frAlways, frSameScheme
};
public enum XMPPBuddySubscriptions
{
  /// <summary>
  /// stNone is 0 through stBoth at 3, and stRemove follows at 4.
  /// </summary>
  stNone, stTo, stFrom, stBoth, stRemove
};
public enum XmppMessageTypes
{
  mtNormal, mtChat, mtGroupChat, mtHeadline, mtError
};
public enum XmppPresences
{
  /// <summary>
  /// pcOffline is 0, so an unset value reads as offline; pcDND is 4.
  /// </summary>
  pcOffline, pcChat, pcAway, pcXA, pcDND
};

} //end namespace
