using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer (tests/peers/ldap.sh): slapd on 127.0.0.1:18289, suffix dc=example,dc=test, rootdn
  // cn=admin,dc=example,dc=test / "secret"; ou=people holds alice (password alicepw, two phone
  // numbers), bob, carol, dave and erin (inetOrgPerson, sn Smith, Jones, Brown, Adams, White,
  // uidNumber 1001 to 1005); alice also binds with SASL DIGEST-MD5 as "alice";
  // ou=remote is a referral; the write tests work under ou=scratch with names of their own.
  public class LdapTests {
    const string Base = "dc=example,dc=test", Admin = "cn=admin,dc=example,dc=test", People = "ou=people," + Base;

    /// <summary>
    /// Binds and asserts success, so a test starts from a working session.
    /// </summary>
    static Ldap Connect(string dn = Admin, string password = "secret") {
      Ldap l = Licensed.Pass(new Ldap());
      l.ServerName = "127.0.0.1";
      l.ServerPort = 18289;
      l.LDAPVersion = 3;
      l.Timeout = 20;
      l.DN = dn;
      l.Password = password;
      l.Bind();
      Assert.Equal(0, l.ResultCode);
      return l;
    }

    // Searches People (or dn) and returns the uid of each entry that has one.
    static List<string> Uids(Ldap l, string filter, string dn = People) {
      var uids = new List<string>();
      // The handler stays attached for the life of l, so any later search on the same instance
      // adds to the list too. Attr gives "" for an attribute the entry lacks.
      l.OnSearchResult += (s, e) => { if (l.Attr("uid") != "") uids.Add(l.Attr("uid")); };
      l.DN = dn;
      l.Search(filter);
      return uids;
    }

    [Theory]
    [InlineData(Admin, "secret", 3, 0)]
    [InlineData("uid=alice,ou=people,dc=example,dc=test", "alicepw", 3, 0)]
    [InlineData("", "", 3, 0)]
    [InlineData(Admin, "wrong", 3, 49)]
    [InlineData("uid=nobody,ou=people,dc=example,dc=test", "x", 3, 49)]
    [InlineData(Admin, "secret", 2, 2)]
    public void BindEndsWithTheServersResultCode(string dn, string password, int version, int code) {
      Ldap l = Licensed.Pass(new Ldap());
      var events = new List<string>();
      l.OnConnected += (s, e) => events.Add("connected " + e.StatusCode);
      l.OnResult += (s, e) => events.Add("result " + e.ResultCode);
      l.OnDisconnected += (s, e) => events.Add("disconnected");
      l.ServerName = "127.0.0.1";
      l.ServerPort = 18289;
      l.LDAPVersion = version;
      l.DN = dn;
      l.Password = password;
      l.Bind();
      // 49 is invalidCredentials. A version 2 bind is answered with 2, protocolError.
      Assert.Equal(code, l.ResultCode);
      // The connection stays open after a refused bind; only Unbind closes it.
      Assert.True(l.Connected);
      Assert.True(l.Idle);
      l.Unbind();
      Assert.False(l.Connected);
      Assert.Equal(new[] { "connected 0", "result " + code, "disconnected" }, events);
    }

    [Fact]
    public void SearchFiresEntriesReferencesAndCompletion() {
      Ldap l = Connect();
      var refs = new List<string>();
      var done = new List<int>();
      string phones = null;
      l.OnSearchResult += (s, e) => { if (e.DN.StartsWith("uid=alice,")) phones = l.Attr("telephoneNumber"); };
      l.OnSearchResultReference += (s, e) => refs.Add(e.LdapUrl);
      l.OnSearchComplete += (s, e) => done.Add(e.ResultCode);
      // From Base the default scope also meets the ou=remote referral, which comes as a reference,
      // not as an entry.
      List<string> uids = Uids(l, "(objectClass=inetOrgPerson)", Base);
      Assert.Equal(new[] { "alice", "bob", "carol", "dave", "erin" }, uids.OrderBy(u => u));
      Assert.Equal(new[] { "ldap://127.0.0.1:18290/ou=remote,dc=elsewhere,dc=test??sub" }, refs);
      Assert.Single(l.References);
      Assert.Equal(new[] { 0 }, done);
      // The values of a multi-valued attribute are joined with CRLF.
      Assert.Equal("555-0100\r\n555-0101", phones);
      l.Unbind();
    }

    [Theory]
    [InlineData("(uid=alice)", "alice")]
    [InlineData("uid=bob", "bob")]
    [InlineData("(&(objectClass=inetOrgPerson)(|(sn=S*)(sn=*ones)))", "alice bob")]
    [InlineData("(!(|(uid=alice)(uid=bob)(uid=carol)))", "dave erin")]
    [InlineData("(&(uidNumber>=1004)(sn=*))", "dave erin")]
    [InlineData("(&(uidNumber<=1001)(objectClass=person))", "alice")]
    [InlineData("(cn=*r*o*)", "carol")]
    [InlineData("(mail=dave\\40example.test)", "dave")]
    [InlineData("(sn:caseExactMatch:=Jones)", "bob")]
    [InlineData("(sn=nomatch)", "")]
    public void FiltersSelectTheMatchingEntries(string filter, string expected) {
      Ldap l = Connect();
      Assert.Equal(expected, string.Join(" ", Uids(l, filter).OrderBy(u => u)));
      l.Unbind();
    }

    [Theory]
    [InlineData("(&(uid=alice)")]
    [InlineData("(cn=a")]
    [InlineData("(cn=**)")]
    [InlineData("")]
    public void ABadFilterIsRefusedBeforeSending(string filter) {
      Ldap l = Connect();
      // An unchanged MessageId proves nothing went to the server. The empty filter is refused too.
      int sent = l.MessageId;
      var e = Assert.Throws<IPWorksLdapException>(() => l.Search(filter));
      Assert.Equal(335, e.Code);
      Assert.Equal(sent, l.MessageId);
      Assert.True(l.Idle);
      l.Unbind();
    }

    [Fact]
    public void AFilterTheServerCannotDecodeEndsWithTheConnection() {
      Ldap l = Connect();
      var events = new List<string>();
      l.OnSearchComplete += (s, e) => events.Add("complete");
      l.OnDisconnected += (s, e) => events.Add("disconnected");
      l.DN = People;
      // "(!)" parses to a NOT with no filter in it, which slapd answers by closing the connection.
      Assert.Equal(32000, Assert.Throws<IPWorksLdapException>(() => l.Search("(!)")).Code);
      // SearchComplete never fires; the only event is the disconnect.
      Assert.Equal(new[] { "disconnected" }, events);
      Assert.False(l.Connected);
      Assert.True(l.Idle);
    }

    [Fact]
    public void AbandonedSearchFiresNothingMore() {
      Ldap l = Connect();
      var events = new List<string>();
      l.OnSearchResult += (s, e) => { events.Add("result " + e.MessageId); if (events.Count == 1) l.Abandon(e.MessageId); };
      l.OnSearchComplete += (s, e) => events.Add("complete " + e.MessageId);
      l.DN = People;
      // MessageId is read before Search and is the id that search uses. Abandon takes id + 1, and
      // the next search takes id + 2.
      int id = l.MessageId;
      l.Search("(objectClass=inetOrgPerson)");
      Assert.True(l.Idle);
      // The next search's answer comes after anything the server sent for the abandoned one.
      l.Search("(uid=bob)");
      Assert.Equal(new[] { "result " + id, "result " + (id + 2), "complete " + (id + 2) }, events);
      l.Unbind();
    }

    [Fact]
    public void SearchReturnsOnlyTheRequestedAttributesAndTypes() {
      Ldap l = Connect();
      l.Attributes.Add(new LDAPAttribute("sn"));
      l.Attributes.Add(new LDAPAttribute("mail"));
      var seen = new List<string>();
      // Attributes is the request list and, inside the event, the returned values.
      l.OnSearchResult += (s, e) => seen.Add(string.Join(",", l.Attributes.Select(a => a.AttributeType + "=" + a.Value)));
      l.DN = "uid=bob," + People;
      l.SearchScope = LdapSearchScopes.ssBaseObject;
      l.Search("(objectClass=*)");
      // With values off only attribute types come back, so each value is empty.
      l.SearchReturnValues = false;
      l.Search("(objectClass=*)");
      Assert.Equal(new[] { "sn=Jones,mail=bob@example.test", "sn=,mail=" }, seen);
      l.Unbind();
    }

    [Theory]
    [InlineData(LdapSearchScopes.ssBaseObject, Base, 1)]
    [InlineData(LdapSearchScopes.ssSingleLevel, Base, 2)]
    [InlineData(LdapSearchScopes.ssWholeSubtree, People, 6)]
    public void SearchScopeBoundsTheEntries(LdapSearchScopes scope, string dn, int count) {
      Ldap l = Connect();
      int n = 0;
      l.OnSearchResult += (s, e) => n++;
      l.SearchScope = scope;
      l.DN = dn;
      l.Search("(objectClass=*)");
      Assert.Equal(count, n);
      l.Unbind();
    }

    [Fact]
    public void SizeLimitStopsTheSearchWithCode4() {
      Ldap l = Connect();
      l.SearchSizeLimit = 2;
      int code = -1;
      l.OnSearchComplete += (s, e) => code = e.ResultCode;
      Assert.Equal(2, Uids(l, "(objectClass=inetOrgPerson)").Count);
      // 4 is sizeLimitExceeded; the two entries before the limit are still delivered.
      Assert.Equal(4, code);
      Assert.Equal(4, l.ResultCode);
      l.Unbind();
    }

    [Fact]
    public void PagedSearchFiresAPageEventPerPage() {
      Ldap l = Connect();
      l.PageSize = 2;
      var pages = new List<int>();
      int complete = 0;
      l.OnSearchPage += (s, e) => pages.Add(e.ResultCode);
      l.OnSearchComplete += (s, e) => complete++;
      // Five entries at two per page make three pages but only one SearchComplete. Distinct keeps
      // an entry delivered twice from counting twice.
      Assert.Equal(5, Uids(l, "(objectClass=inetOrgPerson)").Distinct().Count());
      Assert.Equal(new[] { 0, 0, 0 }, pages);
      Assert.Equal(1, complete);
      l.Unbind();
    }

    [Fact]
    public void CancellingAPageEndsThePagedSearch() {
      Ldap l = Connect();
      l.PageSize = 2;
      l.OnSearchPage += (s, e) => e.CancelSearch = true;
      // Cancelling in the first page's event stops the search after its two entries.
      Assert.Equal(2, Uids(l, "(objectClass=inetOrgPerson)").Count);
      Assert.True(l.Idle);
      l.Unbind();
    }

    [Theory]
    [InlineData("uidNumber", "alice bob carol dave erin")]
    [InlineData("-uidNumber", "erin dave carol bob alice")]
    [InlineData("sn:caseIgnoreOrderingMatch", "dave carol bob alice erin")]
    public void SortAttributesOrderTheResults(string sort, string expected) {
      Ldap l = Connect();
      l.SortAttributes = sort;
      Assert.Equal(expected, string.Join(" ", Uids(l, "(objectClass=inetOrgPerson)")));
      l.Unbind();
    }

    [Fact]
    public void AnEntryIsAddedModifiedRenamedMovedAndDeleted() {
      // A fresh id keeps reruns from colliding with entries left in ou=scratch.
      string id = "t" + Guid.NewGuid().ToString("N").Substring(0, 10), sub = "ou=" + id + ",ou=scratch," + Base;
      Ldap l = Connect();
      var results = new List<int>();
      l.OnResult += (s, e) => results.Add(e.ResultCode);
      l.DN = sub;
      l.Attributes.Add(new LDAPAttribute("objectClass", "organizationalUnit"));
      l.Attributes.Add(new LDAPAttribute("ou", id));
      l.Add();
      string dn = "uid=" + id + ",ou=scratch," + Base;
      l.DN = dn;
      l.Attributes.Clear();
      foreach (string[] a in new[] { new[] { "objectClass", "inetOrgPerson" }, new[] { "uid", id }, new[] { "cn", "Test" }, new[] { "sn", "Old" },
          new[] { "telephoneNumber", "1" }, new[] { "telephoneNumber", "2" } })
        l.Attributes.Add(new LDAPAttribute(a[0], a[1]));
      l.Add();
      Assert.Equal(0, l.ResultCode);

      l.Attributes.Clear();
      l.Attributes.Add(new LDAPAttribute("sn", "Ünïcode", LDAPAttributeModOps.amoReplace));
      l.Attributes.Add(new LDAPAttribute("mail", "a@example.test", LDAPAttributeModOps.amoAdd));
      l.Attributes.Add(new LDAPAttribute("mail", "b@example.test", LDAPAttributeModOps.amoAdd));
      // Deleting one of two phone values leaves the other, "2".
      l.Attributes.Add(new LDAPAttribute("telephoneNumber", "1", LDAPAttributeModOps.amoDelete));
      l.Modify();
      Assert.Equal(0, l.ResultCode);
      Assert.Equal("Ünïcode|a@example.test\r\nb@example.test|2", Read(l, dn, "sn", "mail", "telephoneNumber"));

      l.DN = dn;
      // With DeleteOldRDN the old uid value goes, so the read returns only the new one.
      l.DeleteOldRDN = true;
      l.ModifyRDN("uid=" + id + "x");
      Assert.Equal(0, l.ResultCode);
      dn = "uid=" + id + "x,ou=scratch," + Base;
      Assert.Equal(id + "x", Read(l, dn, "uid"));

      l.DN = dn;
      l.MoveToDN(sub);
      Assert.Equal(0, l.ResultCode);
      dn = "uid=" + id + "x," + sub;
      Assert.Equal("Test", Read(l, dn, "cn"));

      l.DN = dn;
      // The child is deleted first, since a non-empty entry cannot be removed. Deleting sub a
      // second time gives 32, noSuchObject.
      l.Delete();
      l.DN = sub;
      l.Delete();
      l.Delete();
      Assert.Equal(32, l.ResultCode);
      // Searches made by Read do not fire OnResult, so the list holds the two adds, modify,
      // rename, move, two deletes and the failed delete.
      Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 32 }, results);
      l.Unbind();
    }

    // The values of the entry dn's attributes, "|" between attributes.
    static string Read(Ldap l, string dn, params string[] types) {
      string found = null;
      l.DN = dn;
      l.SearchScope = LdapSearchScopes.ssBaseObject;
      // With the list cleared, every attribute is requested. The handler is removed afterwards,
      // but SearchScope stays at base object.
      l.Attributes.Clear();
      Ldap.OnSearchResultHandler h = (s, e) => found = string.Join("|", types.Select(t => l.Attr(t)));
      l.OnSearchResult += h;
      l.Search("(objectClass=*)");
      l.OnSearchResult -= h;
      return found;
    }

    [Fact]
    public void WritesWithoutRightsOrToMissingEntriesEndWithTheServersCode() {
      Ldap l = Connect("uid=alice," + People, "alicepw");
      l.DN = "uid=bob," + People;
      l.Attributes.Add(new LDAPAttribute("sn", "X", LDAPAttributeModOps.amoReplace));
      l.Modify();
      // 50 is insufficientAccessRights: alice may not change bob.
      Assert.Equal(50, l.ResultCode);
      l.Unbind();
      l = Connect();
      l.DN = "uid=ghost," + People;
      l.Attributes.Add(new LDAPAttribute("sn", "X", LDAPAttributeModOps.amoReplace));
      l.Modify();
      Assert.Equal(32, l.ResultCode);
      // ResultDN is the deepest existing entry above the missing one.
      Assert.Equal(People, l.ResultDN);
      l.ModifyRDN("uid=ghost2");
      Assert.Equal(32, l.ResultCode);
      l.Unbind();
    }

    [Theory]
    [InlineData("sn", "Smith", 6)]
    [InlineData("sn", "Jones", 5)]
    [InlineData("noSuchAttr", "x", 17)]
    public void CompareAnswersTrueOrFalse(string type, string value, int code) {
      Ldap l = Connect();
      int fired = -1;
      l.OnResult += (s, e) => fired = e.ResultCode;
      l.DN = "uid=alice," + People;
      l.Attributes.Add(new LDAPAttribute(type, value));
      l.Compare();
      Assert.Equal(code, l.ResultCode);
      Assert.Equal(code, fired);
      l.Unbind();
    }

    [Theory]
    [InlineData(Admin, "secret", "1.3.6.1.4.1.4203.1.11.3", 0, "dn:" + Admin)]
    [InlineData("", "", "1.3.6.1.4.1.4203.1.11.3", 0, "")]
    [InlineData(Admin, "secret", "1.2.3.4.5", 2, "")]
    public void ExtendedRequestFiresTheResponse(string dn, string password, string oid, int code, string value) {
      Ldap l = Connect(dn, password);
      var got = new List<string>();
      // ResponseValueB is null when the response has no value.
      l.OnExtendedResponse += (s, e) => got.Add(e.ResultCode + " " + Encoding.UTF8.GetString(e.ResponseValueB ?? new byte[0]));
      l.ExtendedRequest(oid, null);
      Assert.Equal(new[] { code + " " + value }, got);
      Assert.Equal(code, l.ResultCode);
      l.Unbind();
    }

    [Fact]
    public void SearchWithoutBindConnectsAnonymously() {
      Ldap l = Licensed.Pass(new Ldap());
      l.ServerName = "127.0.0.1";
      l.ServerPort = 18289;
      l.LDAPVersion = 3;
      // Search connects by itself and reads anonymously.
      Assert.Equal(new[] { "carol" }, Uids(l, "(sn=Brown)"));
      Assert.True(l.Connected);
      l.Unbind();
    }

    [Fact]
    public void AHandlerErrorEndsTheOperationWithAnError() {
      Ldap l = Connect();
      var errors = new List<int>();
      l.OnError += (s, e) => errors.Add(e.ErrorCode);
      l.OnSearchResult += (s, e) => { throw new InvalidOperationException("boom"); };
      l.DN = People;
      var ex = Assert.Throws<IPWorksLdapException>(() => l.Search("(uid=alice)"));
      Assert.Contains("boom", ex.Message);
      // The handler's exception ends the search with its message and fires Error with code -1.
      Assert.Equal(new[] { -1 }, errors);
      l.Unbind();
    }

    [Fact]
    public void InterruptEndsTheOperationAndTheConnectionAndLeavesNothingForTheNextBind() {
      Ldap l = Connect();
      int results = 0;
      l.OnSearchResult += (s, e) => { results++; l.Interrupt(); };
      l.DN = People;
      Assert.Equal(302, Assert.Throws<IPWorksLdapException>(() => l.Search("(objectClass=*)")).Code);
      Assert.False(l.Connected);
      Assert.True(l.Idle);
      // The new Bind sees no leftover messages from the interrupted search, and results stays at
      // 1.
      l.DN = Admin;
      l.Bind();
      Assert.Equal(0, l.ResultCode);
      Assert.Equal(1, results);
      l.Unbind();
    }

    [Theory]
    [InlineData("alicepw", 0, "dn:uid=alice," + People)]
    [InlineData("wrong", 49, "")]
    public void DigestMD5BindEndsWithTheServersResult(string password, int code, string whoami) {
      Ldap l = Licensed.Pass(new Ldap());
      l.ServerName = "127.0.0.1";
      l.ServerPort = 18289;
      l.LDAPVersion = 3;
      l.AuthMechanism = LdapAuthMechanisms.amDigestMD5;
      // For DIGEST-MD5, DN holds the SASL user name, not a DN.
      l.DN = "alice";
      l.Password = password;
      l.Bind();
      Assert.Equal(code, l.ResultCode);
      string got = null;
      l.OnExtendedResponse += (s, e) => got = Encoding.UTF8.GetString(e.ResponseValueB ?? new byte[0]);
      l.ExtendedRequest("1.3.6.1.4.1.4203.1.11.3", null);
      // After a refused bind the session is anonymous, so "Who am I?" returns "".
      Assert.Equal(whoami, got);
      l.Unbind();
    }
  }
}
