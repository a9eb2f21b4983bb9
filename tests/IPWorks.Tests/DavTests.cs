using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Webdav and Caldav. Peers from tests/peers/dav.sh: apache2 mod_dav on 127.0.0.1:18780 (user
  // dav/davpass) and radicale on 127.0.0.1:18790 (user cal/calpass). Each test works in a
  // collection of its own, so runs do not meet.
  public class DavTests {
    const string Dav = "http://127.0.0.1:18780/";
    const string Cal = "http://127.0.0.1:18790/cal/";

    static Webdav NewWebdav(string password = "davpass") {
      var dav = Licensed.Pass(new Webdav());
      dav.User = "dav";
      dav.Password = password;
      dav.Timeout = 10;
      return dav;
    }

    // A new collection on the WebDAV server, e.g. http://127.0.0.1:18780/t1a2b3c/.
    static string NewCollection(Webdav dav) {
      // A fresh collection per call: "t" plus 8 of the Guid's 32 hex digits. The trailing slash
      // marks it as a collection.
      string url = Dav + "t" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/";
      dav.MakeDirectory(url);
      return url;
    }

    static string Put(Webdav dav, string url, string text) {
      string file = Path.GetTempFileName();
      File.WriteAllText(file, text);
      dav.LocalFile = file;
      dav.PutResource(url);
      // LocalFile is cleared so that later GetResource calls on this component deliver the body in
      // TransferredData rather than a file.
      dav.LocalFile = "";
      return file;
    }

    [Fact]
    public void WebdavPutsAndGetsAResourceThroughLocalFiles() {
      var dav = NewWebdav();
      string dir = NewCollection(dav);
      Put(dav, dir + "a.txt", "hello dav");
      string got = Path.GetTempFileName();
      dav.LocalFile = got;
      dav.GetResource(dir + "a.txt");
      Assert.Equal("hello dav", File.ReadAllText(got));
      // With no local file, the next download lands in TransferredData.
      dav.LocalFile = "";
      dav.GetResource(dir + "a.txt");
      Assert.Equal("hello dav", dav.TransferredData);
      Assert.StartsWith("HTTP/1.1 200", dav.StatusLine);
    }

    [Fact]
    public void WebdavListDirectoryFiresDirListForEachResource() {
      var dav = NewWebdav();
      string dir = NewCollection(dav);
      Put(dav, dir + "one.txt", "1");
      Put(dav, dir + "two.txt", "22");
      dav.MakeDirectory(dir + "sub/");
      var listed = new List<WebdavDirListEventArgs>();
      dav.OnDirList += (s, e) => listed.Add(e);
      dav.Depth = WebdavDepths.dpImmediateChildren;
      dav.ListDirectory(dir);
      string path = new Uri(dir).AbsolutePath;
      // Depth one lists the collection itself besides its three children. The URIs are sorted so
      // the server's order does not matter.
      Assert.Equal(new[] { path, path + "one.txt", path + "sub/", path + "two.txt" }, listed.Select(e => e.ResourceURI).OrderBy(u => u).ToArray());
      // ContentLength comes as a string: "22" is 2 bytes.
      Assert.Equal("2", listed.Single(e => e.ResourceURI.EndsWith("two.txt")).ContentLength);
      Assert.Equal("text/plain", listed.Single(e => e.ResourceURI.EndsWith("one.txt")).ContentType);
      // Resources counts the collection too: 1 + 3 = 4.
      Assert.Equal(4, dav.Resources.Count);
    }

    [Fact]
    public void WebdavPatchPropertiesSetsAPropertyThatFindPropertiesReadsBack() {
      var dav = NewWebdav();
      string dir = NewCollection(dav);
      Put(dav, dir + "p.txt", "x");
      // The prefix is registered before a property in urn:example:z is added.
      dav.AddNamespace("Z", "urn:example:z");
      dav.Properties.Add(new DAVProperty("color") { NamespaceURI = "urn:example:z", Value = "blue", Operation = DAVPropertyOperations.opSet });
      dav.PatchProperties(dir + "p.txt");

      var found = new List<WebdavResourcePropertiesEventArgs>();
      dav.OnResourceProperties += (s, e) => found.Add(e);
      dav.Properties.Clear(); // no properties named: all of them (allprop)
      dav.FindProperties(dir + "p.txt");
      Assert.Equal(new Uri(dir).AbsolutePath + "p.txt", Assert.Single(found).ResourceURI);
      Assert.Contains("blue", found[0].ResourceProperties);
      Assert.Equal("blue", dav.GetProperty("color"));
      // The body "x" was 1 byte.
      Assert.Equal("1", dav.GetProperty("getcontentlength"));
      Assert.Contains(dav.Properties, p => p.Name == "color" && p.NamespaceURI == "urn:example:z");
    }

    [Fact]
    public void WebdavPatchPropertiesWithoutAnOperationSendsNothing() {
      var dav = NewWebdav();
      dav.SetProperty("displayname", "x"); // added with no operation
      var ex = Assert.Throws<IPWorksWebdavException>(() => dav.PatchProperties(Dav + "none"));
      Assert.Equal(477, ex.Code);
    }

    [Fact]
    public void WebdavCopiesMovesAndDeletesResources() {
      var dav = NewWebdav();
      string dir = NewCollection(dav);
      Put(dav, dir + "a.txt", "abc");
      dav.CopyResource(dir + "a.txt", dir + "b.txt");
      dav.MoveResource(dir + "a.txt", dir + "c.txt");
      dav.GetResource(dir + "b.txt");
      Assert.Equal("abc", dav.TransferredData);
      dav.GetResource(dir + "c.txt");
      Assert.Equal("abc", dav.TransferredData);
      // The move left nothing at the source.
      Assert.Contains("404", Assert.Throws<IPWorksWebdavException>(() => dav.GetResource(dir + "a.txt")).Message);
      dav.DeleteResource(dir + "c.txt");
      var ex = Assert.Throws<IPWorksWebdavException>(() => dav.GetResource(dir + "c.txt"));
      // Code is 151 both for this 404 and for the 401 below, so the status is told apart only by
      // the message.
      Assert.Equal(151, ex.Code);
      Assert.Contains("404", ex.Message);
    }

    [Fact]
    public void WebdavLockKeepsOthersOutUntilUnlocked() {
      var dav = NewWebdav();
      string dir = NewCollection(dav);
      Put(dav, dir + "l.txt", "v1");
      dav.LockScope = "exclusive";
      dav.LockType = "write";
      dav.LockOwner = "mailto:dav@example.org";
      dav.LockTimeout = 120;
      dav.LockResource(dir + "l.txt");
      Assert.StartsWith("opaquelocktoken:", dav.LockTokens);
      Assert.Equal("mailto:dav@example.org", dav.LockOwner);
      Assert.Equal(120, dav.LockTimeout);

      // A second component holds no lock token, so its PUT meets the lock.
      var other = NewWebdav();
      var ex = Assert.Throws<IPWorksWebdavException>(() => Put(other, dir + "l.txt", "v2"));
      Assert.Contains("423", ex.Message);

      dav.UnLockResource(dir + "l.txt");
      Put(other, dir + "l.txt", "v2");
      other.GetResource(dir + "l.txt");
      Assert.Equal("v2", other.TransferredData);

      // With only the scope set, the lock asks for the default type, write, and the server grants it.
      var fresh = NewWebdav();
      fresh.LockScope = "exclusive";
      fresh.LockResource(dir + "l.txt");
      Assert.Equal("write", fresh.LockType);
    }

    [Fact]
    public void WebdavRefusedLoginEndsInAProtocolError() {
      var dav = NewWebdav("wrong");
      var status = new List<int>();
      dav.OnStatus += (s, e) => status.Add(e.StatusCode);
      var ex = Assert.Throws<IPWorksWebdavException>(() => dav.MakeDirectory(Dav + "refused/"));
      Assert.Equal(151, ex.Code);
      Assert.Contains("401", ex.Message);
      // Exactly one status event: the refused request is not sent again.
      Assert.Equal(new[] { 401 }, status);
    }

    // ---- Caldav ----

    static Caldav NewCaldav(string password = "calpass") {
      var cal = Licensed.Pass(new Caldav());
      cal.User = "cal";
      cal.Password = password;
      cal.Timeout = 10;
      return cal;
    }

    static string NewCalendar(Caldav cal) {
      string url = Cal + "c" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/";
      // The name is cleared after the MKCALENDAR so it does not stay on the component for later
      // calls.
      cal.DisplayName = "Test calendar";
      cal.CreateCalendar(url);
      cal.DisplayName = "";
      return url;
    }

    static void SetEvent(Caldav cal, string uid, string start, string end, string summary) {
      cal.UID = uid;
      // A fixed DTSTAMP keeps the generated calendar text the same on every run.
      cal.Timestamp = "20240101T000000Z";
      cal.StartDate = start;
      cal.EndDate = end;
      cal.Summary = summary;
    }

    [Fact]
    public void CaldavPutsAnEventWithTimezoneAlarmAndAttendeesAndGetsItBack() {
      var cal = NewCaldav();
      string url = NewCalendar(cal);
      SetEvent(cal, "ev1@test", "20240305T100000", "20240305T110000", "Planning");
      cal.Location = "Room 1";
      cal.Attendees = "mailto:a@example.org,mailto:b@example.org";
      cal.Organizer = "mailto:o@example.org";
      cal.RecurrenceRule = "FREQ=WEEKLY;COUNT=3";
      var tz = cal.Timezone;
      tz.TZId = "Europe/Berlin";
      // The zone rules cover both changes. At 03:00 on the last Sunday of October, clocks go from
      // +0200 to +0100 (CET). At 02:00 on the last Sunday of March, they go from +0100 to +0200
      // (CEST).
      tz.StdStart = "19701025T030000"; tz.StdOffsetFrom = "+0200"; tz.StdOffsetTo = "+0100"; tz.StdName = "CET";
      tz.StdRule = "FREQ=YEARLY;BYMONTH=10;BYDAY=-1SU";
      tz.DstStart = "19700329T020000"; tz.DstOffsetFrom = "+0100"; tz.DstOffsetTo = "+0200"; tz.DstName = "CEST";
      tz.DstRule = "FREQ=YEARLY;BYMONTH=3;BYDAY=-1SU";
      cal.Alarms.Add(new CalAlarm(Actions.aDisplay, "-PT15M") { Message = "Soon" });
      cal.AddCustomProperty("X-TEST", "yes");
      cal.PutEvent(url + "ev1.ics");
      Assert.NotEqual("", cal.ETag);

      // A fresh component, so every field read below comes from the server, not from values left
      // over from the PUT.
      var other = NewCaldav();
      var details = new List<CaldavEventDetailsEventArgs>();
      other.OnEventDetails += (s, e) => details.Add(e);
      other.GetEvent(url + "ev1.ics");
      Assert.Equal("Planning", other.Summary);
      Assert.Equal("Room 1", other.Location);
      Assert.Equal("mailto:a@example.org,mailto:b@example.org", other.Attendees);
      Assert.Equal("mailto:o@example.org", other.Organizer);
      Assert.Equal("FREQ=WEEKLY;COUNT=3", other.RecurrenceRule);
      Assert.Equal("20240305T100000", other.StartDate);
      Assert.Equal("Europe/Berlin", other.Timezone.TZId);
      Assert.Equal("+0100", other.Timezone.StdOffsetTo);
      Assert.Equal("CEST", other.Timezone.DstName);
      var alarm = Assert.Single(other.Alarms);
      Assert.Equal(Actions.aDisplay, alarm.Action);
      Assert.Equal("-PT15M", alarm.Trigger);
      Assert.Equal("Soon", alarm.Message);
      Assert.Contains("X-TEST:yes", Assert.Single(details).CalendarData);
      // GetEvent reports the same ETag that PutEvent got back.
      Assert.Equal(cal.ETag, other.ETag);
    }

    [Fact]
    public void CaldavExportAddsMethodRequestToAnImportedCalendar() {
      var cal = NewCaldav();
      string ics = "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//t//t//EN\r\nBEGIN:VTODO\r\nUID:t1\r\nSUMMARY:Write tests\r\nDUE:20240310T120000Z\r\nPRIORITY:2\r\nEND:VTODO\r\nEND:VCALENDAR\r\n";
      var details = new List<CaldavEventDetailsEventArgs>();
      cal.OnEventDetails += (s, e) => details.Add(e);
      cal.ImportICS(ics);
      Assert.Equal(CaldavEventTypes.vTodo, cal.EventType);
      Assert.Equal("Write tests", cal.Summary);
      Assert.Equal(2, cal.Priority);
      Assert.Single(details);
      // Export gives the imported text back unchanged, with METHOD:REQUEST inserted right after
      // BEGIN:VCALENDAR.
      Assert.Equal(ics.Replace("BEGIN:VCALENDAR\r\n", "BEGIN:VCALENDAR\r\nMETHOD:REQUEST\r\n"), cal.ExportICS());

      // A changed field drops the imported text: the calendar is built again from the fields.
      cal.Summary = "Changed";
      string built = cal.ExportICS();
      Assert.Contains("METHOD:REQUEST\r\n", built);
      Assert.Contains("BEGIN:VTODO\r\nUID:t1\r\n", built);
      Assert.Contains("SUMMARY:Changed\r\n", built);
      Assert.DoesNotContain("PRODID:-//t//t//EN", built);
    }

    [Fact]
    public void CaldavEventTypeFreeBusyCannotBePut() {
      var cal = NewCaldav();
      cal.EventType = CaldavEventTypes.vFreeBusy;
      Assert.Equal(222, Assert.Throws<IPWorksCaldavException>(() => cal.ExportICS()).Code);
    }

    [Fact]
    public void CaldavCalendarReportFiresEventDetailsForTheEventsInRange() {
      var cal = NewCaldav();
      string url = NewCalendar(cal);
      SetEvent(cal, "r1@test", "20240301T090000Z", "20240301T100000Z", "In range");
      cal.PutEvent(url + "r1.ics");
      SetEvent(cal, "r2@test", "20240501T090000Z", "20240501T100000Z", "Out of range");
      cal.PutEvent(url + "r2.ics");

      var report = NewCaldav();
      var details = new List<CaldavEventDetailsEventArgs>();
      report.OnEventDetails += (s, e) => details.Add(e);
      // The range is the whole of 1 March (UTC). r1, at 09:00-10:00 that day, falls inside it; r2,
      // in May, falls outside.
      report.ReportFilterStartDate = "20240301T000000Z";
      report.ReportFilterEndDate = "20240302T000000Z";
      report.Depth = CaldavDepths.dpImmediateChildren;
      report.GetCalendarReport(url);
      var e1 = Assert.Single(details);
      Assert.Equal(new Uri(url).AbsolutePath + "r1.ics", e1.ResourceURI);
      Assert.Contains("200", e1.ResponseStatus);
      Assert.Contains("SUMMARY:In range", e1.CalendarData);
      Assert.NotEqual("", e1.ETag);
      // After the report, the fields hold the event it delivered.
      Assert.Equal("In range", report.Summary);
    }

    [Fact]
    public void CaldavFreeBusyReportSendsTheRangeAndReportsTheReply() {
      var cal = NewCaldav();
      string url = NewCalendar(cal);
      SetEvent(cal, "f1@test", "20240301T090000Z", "20240301T100000Z", "Busy");
      cal.PutEvent(url + "f1.ics");

      var details = new List<CaldavEventDetailsEventArgs>();
      cal.OnEventDetails += (s, e) => details.Add(e);
      cal.ReportFilterStartDate = "20240301T000000Z";
      cal.ReportFilterEndDate = "20240302T000000Z";
      cal.Depth = CaldavDepths.dpImmediateChildren;
      cal.GetFreeBusyReport(url);
      // radicale 3.1.8 answers a free-busy-query with a multistatus naming the events in range
      // (not with a VFREEBUSY), which the component hands over whole in one EventDetails.
      var reply = Assert.Single(details);
      Assert.Equal(url, reply.ResourceURI);
      Assert.Contains(" 207 ", reply.ResponseStatus);
      Assert.Contains(new Uri(url).AbsolutePath + "f1.ics", reply.CalendarData);
    }

    [Fact]
    public void CaldavFreeBusyObjectFiresFreeBusyForEachPeriod() {
      var cal = NewCaldav();
      string url = NewCalendar(cal);
      var dav = Licensed.Pass(new Webdav()); // Caldav puts no VFREEBUSY, so it is stored as a plain resource
      dav.User = "cal";
      dav.Password = "calpass";
      // The body is sent as calendar data, not as a plain file.
      dav.OtherHeaders = "Content-Type: text/calendar";
      Put(dav, url + "fb.ics", "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:x\r\nBEGIN:VFREEBUSY\r\nUID:fb1\r\nDTSTAMP:20240101T000000Z\r\n" +
        "FREEBUSY;FBTYPE=BUSY:20240301T090000Z/20240301T100000Z\r\nFREEBUSY;FBTYPE=BUSY-TENTATIVE:20240301T120000Z/PT1H\r\nEND:VFREEBUSY\r\nEND:VCALENDAR\r\n");

      var busy = new List<string>();
      cal.OnFreeBusy += (s, e) => busy.Add(e.BusyType + " " + e.BusyRange);
      cal.GetEvent(url + "fb.ics");
      // Each FREEBUSY line gives one event, in file order, with the period as written. PT1H is a
      // duration and is not turned into an end time.
      Assert.Equal(new[] { "BUSY 20240301T090000Z/20240301T100000Z", "BUSY-TENTATIVE 20240301T120000Z/PT1H" }, busy);
      Assert.Equal(CaldavEventTypes.vFreeBusy, cal.EventType);
    }

    [Fact]
    public void CaldavFreeBusyReportNeedsAStartDate() {
      var cal = NewCaldav();
      // No ReportFilterStartDate is set here.
      Assert.Equal(704, Assert.Throws<IPWorksCaldavException>(() => cal.GetFreeBusyReport(Cal)).Code);
    }

    [Fact]
    public void CaldavDeletedEventIsMissing() {
      var cal = NewCaldav();
      string url = NewCalendar(cal);
      SetEvent(cal, "d1@test", "20240301T090000Z", "20240301T100000Z", "Gone soon");
      cal.PutEvent(url + "d1.ics");
      cal.DeleteEvent(url + "d1.ics");
      var ex = Assert.Throws<IPWorksCaldavException>(() => cal.GetEvent(url + "d1.ics"));
      Assert.Equal(151, ex.Code);
      Assert.Contains("404", ex.Message);
    }

    [Fact]
    public void CaldavRefusedLoginEndsInAProtocolError() {
      var cal = NewCaldav("wrong");
      // The refusal already comes at the MKCALENDAR inside NewCalendar.
      var ex = Assert.Throws<IPWorksCaldavException>(() => NewCalendar(cal));
      Assert.Equal(151, ex.Code);
      Assert.Contains("401", ex.Message);
    }
  }
}
