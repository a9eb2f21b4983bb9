using System;
using System.Collections.Generic;
using System.IO;
using nsoftware.IPWorks;
using Xunit;

namespace IPWorks.Tests {
  // Peer from tests/peers/odata.sh: stubs/servers/odata_server.py on 127.0.0.1:18880, an OData v2
  // service with Products and Categories (stubs/servers/odata_data.json). Each test uses a service
  // root of its own, which starts from the data file.
  public class OdataTests {
    static Odata NewOdata() {
      var odata = Licensed.Pass(new Odata());
      odata.Timeout = 10;
      // A fresh 12-character root per test gives each test its own copy of the data. Writes in one
      // test never show in another.
      odata.ServiceRootURI = "http://127.0.0.1:18880/t" + Guid.NewGuid().ToString("N").Substring(0, 12) + "/";
      return odata;
    }

    /// <summary>
    /// Moving EntryIndex also rewrites ResourcePath to that entry (see 414). Callers must therefore
    /// set ResourcePath again before the next query.
    /// </summary>
    static List<string> Names(Odata odata) {
      var names = new List<string>();
      for (int i = 0; i < odata.EntryCount; i++) {
        odata.EntryIndex = i;
        names.Add(odata.EntryTitle);
      }
      return names;
    }

    static Odata Query(string path) {
      var odata = NewOdata();
      odata.ResourcePath = path;
      odata.QueryService();
      return odata;
    }

    [Fact]
    public void GetSchemaReadsEntitySetsPropertiesAndAssociations() {
      var odata = NewOdata();
      var entities = new List<string>();
      var properties = new List<string>();
      odata.OnEntity += (s, e) => entities.Add(e.Name);
      odata.OnProperty += (s, e) => properties.Add(e.Name + ":" + e.TypeName + ":" + e.Nullable);
      odata.GetSchema();
      Assert.Equal(new[] { "Products", "Categories" }, entities);
      Assert.Equal(new[] { "ID:Edm.Int32:False", "Name:Edm.String:False", "Price:Edm.Decimal:True", "CategoryID:Edm.Int32:True" }, properties);
      // After GetSchema the first entity, Products, is the selected one.
      Assert.Equal(2, odata.SchemaEntityCount);
      Assert.Equal("Products", odata.SchemaEntityName);
      Assert.Equal("Demo.Product", odata.SchemaEntityType);
      Assert.Equal("ID", odata.SchemaEntityKeys);
      Assert.Equal(4, odata.SchemaPropertyCount);
      odata.SelectSchemaProperty("Price");
      Assert.Equal(2, odata.SchemaPropertyIndex);
      Assert.Equal("Edm.Decimal", odata.SchemaPropertyType);
      Assert.True(odata.SchemaPropertyNullable);
      Assert.False(odata.SchemaPropertyIsComplexType);

      Assert.Equal(1, odata.SchemaAssociationCount);
      Assert.Equal("Category", odata.SchemaAssociationName);
      Assert.Equal("Product_Category", odata.SchemaAssociationRelationship);
      Assert.Equal("Product", odata.SchemaAssociationFromRole);
      Assert.Equal("Category", odata.SchemaAssociationToRole);
      Assert.Equal("Product", odata.SchemaAssociationFromEntity);
      Assert.Equal("Category", odata.SchemaAssociationToEntity);
      Assert.Equal(AssociationMultiplicities.nmMany, odata.SchemaAssociationFromMultiplicity);
      Assert.Equal(AssociationMultiplicities.nmOne, odata.SchemaAssociationToMultiplicity);
      Assert.Equal(AssociationDeleteActions.daCascade, odata.SchemaAssociationDeleteAction);

      // A property of a complex type lists the type's fields.
      odata.SelectSchemaEntity("Categories");
      Assert.Equal(1, odata.SchemaEntityIndex);
      // Selecting an entity moves the association cursor to that entity's own association.
      Assert.Equal("Products", odata.SchemaAssociationName);
      Assert.Equal(AssociationMultiplicities.nmOne, odata.SchemaAssociationFromMultiplicity);
      odata.SelectSchemaProperty("Address");
      Assert.True(odata.SchemaPropertyIsComplexType);
      Assert.Equal(2, odata.SchemaTypeFieldCount);
      odata.SchemaTypeFieldIndex = 1;
      Assert.Equal("City", odata.SchemaTypeFieldName);
      Assert.Equal("Edm.String", odata.SchemaTypeFieldType);

      var e1 = Assert.Throws<IPWorksOdataException>(() => odata.SelectSchemaEntity("Orders"));
      Assert.Equal(432, e1.Code);
    }

    [Theory]
    [InlineData("Price gt 2", "Price desc", "", "", "Tea,Milk,Bread")]
    [InlineData("", "Name", "1", "2", "Milk,Soap")]
    [InlineData("Name eq 'Milk' and Price lt 4", "", "", "", "Milk")]
    [InlineData("CategoryID eq null", "", "", "", "Soap")]
    public void QueryServiceSendsTheQueryOptions(string filter, string orderBy, string skip, string top, string expected) {
      var odata = NewOdata();
      var entries = new List<string>();
      odata.OnEntry += (s, e) => entries.Add(e.Title);
      odata.ResourcePath = "Products";
      odata.QueryFilter = filter;
      odata.QueryOrderBy = orderBy;
      odata.QuerySkip = skip;
      odata.QueryTop = top;
      odata.QueryService();
      Assert.Equal(expected, string.Join(",", entries));
      Assert.Equal(expected, string.Join(",", Names(odata)));
    }

    [Fact]
    public void QueryServiceReadsEntriesAndTheirProperties() {
      var odata = NewOdata();
      var ids = new List<string>();
      odata.OnEntry += (s, e) => ids.Add(e.Id);
      odata.ResourcePath = "Products";
      odata.QuerySelect = "Name,Price";
      odata.QueryService();
      Assert.Equal(4, odata.EntryCount);
      Assert.Equal(odata.ServiceRootURI + "Products(1)", ids[0]);
      odata.EntryIndex = 1;
      Assert.Equal("Products(2)", odata.ResourcePath);
      Assert.Equal("Milk", odata.EntryTitle);
      Assert.Equal("2024-01-01T00:00:00Z", odata.EntryUpdated);
      Assert.Equal(2, odata.EntryProperties.Count);
      Assert.Equal("Price", odata.EntryProperties[1].Name);
      Assert.Equal("3.5", odata.EntryProperties[1].Value);
      Assert.Equal("Edm.Decimal", odata.EntryProperties[1].Type);
      // XPath positions count from 1, so entry index 1 is entry[2].
      Assert.Equal("/feed/entry[2]/content/properties/Price", odata.EntryProperties[1].XPath);
      Assert.Equal("3.5", odata.GetEntryProperty("Price"));
      // Besides a bare property name for the current entry, an absolute XPath reaches any entry in
      // the feed.
      Assert.Equal("Tea", odata.GetEntryProperty("/feed/entry[3]/content/properties/Name"));
      Assert.Equal("Demo.Product", odata.Config("Category"));
      // The feed holds four entries, so entry[9] fails with 207.
      var e1 = Assert.Throws<IPWorksOdataException>(() => odata.GetEntryProperty("/feed/entry[9]/content/properties/Name"));
      Assert.Equal(207, e1.Code);

      // The response stays browsable by XPath.
      odata.XPath = "/feed/entry[4]/title";
      Assert.Equal("Soap", odata.XText);
      Assert.Equal("title", odata.XElement);
    }

    [Fact]
    public void NextLinkSkipTokenReadsTheNextPage() {
      var odata = NewOdata();
      odata.ResourcePath = "Products";
      odata.QueryCustomOptions = "pagesize=3";
      odata.QueryService();
      Assert.Equal("Bread,Milk,Tea", string.Join(",", Names(odata)));
      Assert.Equal("3", odata.QuerySkipToken);
      // Names left ResourcePath on the last entry. The request keeps QuerySkipToken "3" from the
      // previous page's next link, so it returns the rest.
      odata.ResourcePath = "Products";
      odata.QueryService();
      Assert.Equal("Soap", string.Join(",", Names(odata)));
      Assert.Equal("", odata.QuerySkipToken);   // the last page has no next link
    }

    [Fact]
    public void NavigationsAreFollowedThroughTheEntryLinks() {
      var odata = Query("Products(2)");
      Assert.Equal(1, odata.EntryLinks.Count);
      Assert.Equal("Category", odata.EntryLinks[0].Title);
      odata.ResourcePath = odata.EntryLinks[0].URL;
      odata.QueryService();
      Assert.Equal("Food", odata.EntryTitle);
      // Complex-type fields appear flattened as "Address/City" and "Address/Street" in
      // EntryProperties.
      Assert.Equal("Springfield", odata.GetEntryProperty("entry/content/properties/Address/City"));
      Assert.Equal("Address/Street", odata.EntryProperties[2].Name);

      odata.ResourcePath = "Categories(1)/Products";
      odata.QueryService();
      Assert.Equal("Bread,Milk", string.Join(",", Names(odata)));
    }

    [Fact]
    public void CreateEntryPostsANewEntry() {
      var odata = NewOdata();
      // EntryIndex -1 starts a new entry that is not tied to any queried one.
      odata.EntryIndex = -1;
      odata.ResourcePath = "Products";
      odata.EntryTitle = "Jam";
      odata.SetEntryProperty("entry/properties/Name", "Jam");
      odata.SetEntryProperty("entry/properties/Price", "5");
      odata.SetEntryProperty("entry/properties/CategoryID", "2");
      odata.CreateEntry();
      Assert.Equal(1, odata.EntryCount);
      // The server assigns ID 5, one past the four seeded products. The entry list then holds only
      // the created entry.
      Assert.Equal(odata.ServiceRootURI + "Products(5)", odata.EntryId);
      Assert.Equal("Products(5)", odata.ResourcePath);
      Assert.Equal("5", odata.GetEntryProperty("ID"));

      odata.ResourcePath = "Categories(2)/Products";
      odata.QueryService();
      Assert.Equal("Tea,Jam", string.Join(",", Names(odata)));
    }

    [Fact]
    public void UpdateEntrySendsTheChangedEntryWithItsETag() {
      var odata = Query("Products(2)");
      // The weak ETag goes out with the update. The server then raises it to W/"2".
      Assert.Equal("W/\"1\"", odata.EntryETag);
      odata.SetEntryProperty("Price", "9");
      // Index 1 is Name, since the entry's properties are ID, Name, Price, CategoryID in that
      // order.
      odata.EntryProperties[1].Value = "Oat milk";
      odata.UpdateEntry();
      odata.QueryService();
      Assert.Equal("9", odata.GetEntryProperty("Price"));
      Assert.Equal("Oat milk", odata.GetEntryProperty("Name"));
      Assert.Equal("W/\"2\"", odata.EntryETag);

      // A stale ETag is refused (412).
      odata.EntryETag = "W/\"1\"";
      var e1 = Assert.Throws<IPWorksOdataException>(() => odata.UpdateEntry());
      // HTTP failures raise 151, with the status code in the message.
      Assert.Equal(151, e1.Code);
      Assert.Contains("412", e1.Message);
    }

    [Fact]
    public void UpdatePropertyPutsOneValue() {
      var odata = Query("Products(3)");
      // ResourcePath names the single property. The PUT also updates the held entry and its ETag
      // (508, 509).
      odata.ResourcePath = "Products(3)/Price";
      odata.UpdateProperty("/entry/content/properties/Price", "4.75");
      Assert.Equal("4.75", odata.GetEntryProperty("Price"));
      Assert.Equal("W/\"2\"", odata.EntryETag);
      // A second object on the same root confirms the value reached the server.
      var check = NewOdata();
      check.ServiceRootURI = odata.ServiceRootURI;
      check.ResourcePath = "Products(3)";
      check.QueryService();
      Assert.Equal("4.75", check.GetEntryProperty("Price"));
    }

    [Fact]
    public void DeleteEntryRemovesTheSelectedEntry() {
      var odata = Query("Products");
      // Index 3 is the last of four. After the delete the cursor steps back to index 2.
      odata.EntryIndex = 3;
      odata.DeleteEntry();
      Assert.Equal(3, odata.EntryCount);
      Assert.Equal(2, odata.EntryIndex);
      odata.ResourcePath = "Products";
      odata.QueryService();
      Assert.Equal("Bread,Milk,Tea", string.Join(",", Names(odata)));
      // Deleting the first entry leaves the cursor on the next one, which the next delete removes.
      odata.EntryIndex = 0;
      odata.DeleteEntry();
      odata.DeleteEntry();
      odata.ResourcePath = "Products";
      odata.QueryService();
      Assert.Equal("Tea", string.Join(",", Names(odata)));
    }

    [Fact]
    public void CustomRequestMergesAndDeletes() {
      var odata = NewOdata();
      // MERGE changes only Price; the title stays Bread (541).
      odata.CustomRequest("MERGE", odata.ServiceRootURI + "Products(1)", "<entry xmlns='http://www.w3.org/2005/Atom' xmlns:m='http://schemas.microsoft.com/ado/2007/08/dataservices/metadata' xmlns:d='http://schemas.microsoft.com/ado/2007/08/dataservices'><content type='application/xml'><m:properties><d:Price>2.75</d:Price></m:properties></content></entry>");
      odata.CustomRequest("GET", odata.ServiceRootURI + "Products(1)", "");
      Assert.Equal("Bread", odata.EntryTitle);
      Assert.Equal("2.75", odata.GetEntryProperty("Price"));
      odata.CustomRequest("DELETE", odata.ServiceRootURI + "Products(1)", "");
      var e1 = Assert.Throws<IPWorksOdataException>(() => odata.CustomRequest("GET", odata.ServiceRootURI + "Products(1)", ""));
      Assert.Equal(151, e1.Code);
    }

    [Theory]
    [InlineData("Products(99)", 151, "404")]
    [InlineData("Fail", 902, "The service failed.")]
    [InlineData("Broken", 202, "Unexpected end tag")]
    public void FailedRequestsEndAsTheCodeSays(string path, int code, string text) {
      var odata = NewOdata();
      odata.ResourcePath = path;
      var e1 = Assert.Throws<IPWorksOdataException>(() => odata.QueryService());
      Assert.Equal(code, e1.Code);
      Assert.Contains(text, e1.Message);
    }

    [Fact]
    public void ErrorDocumentGivesItsCodeAndMessage() {
      string file = Path.GetTempFileName();
      File.WriteAllText(file, "<?xml version=\"1.0\"?><m:error xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"><m:code>BadRequest</m:code><m:message>No such set.</m:message></m:error>");
      try {
        var odata = NewOdata();
        // ReadFile parses a local file as if it were a service response, so its error document
        // raises 902.
        var e1 = Assert.Throws<IPWorksOdataException>(() => odata.Config("ReadFile=" + file));
        Assert.Equal(902, e1.Code);
        Assert.Equal("Code: BadRequest, Message: No such set.", e1.Message);
      } finally {
        File.Delete(file);
      }
    }

    [Fact]
    public void GetSchemaNeedsTheServiceRoot() {
      // No ServiceRootURI set, hence 901.
      var odata = Licensed.Pass(new Odata());
      var e1 = Assert.Throws<IPWorksOdataException>(() => odata.GetSchema());
      Assert.Equal(901, e1.Code);
    }
  }
}
