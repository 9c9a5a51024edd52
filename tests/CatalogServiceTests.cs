/*
 * Calls the running catalog service's AddArtist over SOAP through CatalogClient, a
 * SoapHttpClientProtocol whose Invoke posts to a fixed local URL. Each test builds artists with
 * the Add helper and then checks the returned ArtistID. A stored artist has no errors and a
 * positive ID. A refused one has ID 0, and its errors list the named properties in order.
 */
using System;
using System.Linq;
using System.Web.Services;
using System.Web.Services.Protocols;
using Xunit;

namespace MusicCatalog.Web.Tests
{
    // Calls the service started by start.sh over SOAP, as its callers do.
    [WebServiceBinding(Namespace = "http://webservices.example/")]
    public class CatalogClient : SoapHttpClientProtocol
    {
        public CatalogClient()
        {
            Url = "http://127.0.0.1:8080/CatalogService.asmx";
        }

        [SoapDocumentMethod("http://webservices.example/AddArtist", RequestNamespace = "http://webservices.example/", ResponseNamespace = "http://webservices.example/")]
        public ArtistID AddArtist(Artist artist)
        {
            return (ArtistID)Invoke("AddArtist", new object[] { artist })[0];
        }
    }

    public class CatalogServiceTests
    {
        private readonly CatalogClient service = new CatalogClient();

        private ArtistID Add(string name, DateTime? dateOfBirth)
        {
            return service.AddArtist(new Artist { Name = name, DateOfBirth = dateOfBirth, BirthCity = "Tryon" });
        }

        /// <summary>
        /// A fresh GUID in each name keeps tests, and repeated runs against the same database, from
        /// colliding on the name and date uniqueness rule.
        /// </summary>
        private static string NewName()
        {
            return "Artist " + Guid.NewGuid();
        }

        private static void AssertStored(ArtistID result)
        {
            Assert.Empty(result.Errors);
            Assert.True(result.ID > 0);
        }

        private static void AssertRefused(ArtistID result, params string[] properties)
        {
            Assert.Equal(0, result.ID);
            Assert.Equal(properties, result.Errors.Select(error => error.PropertyName));
        }

        [Fact]
        public void NewArtistsAreStoredUnderNewIDs()
        {
            var dated = Add(NewName(), new DateTime(1933, 2, 21));
            var undated = Add(NewName(), null);
            AssertStored(dated);
            AssertStored(undated);
            Assert.NotEqual(dated.ID, undated.ID);
        }

        [Fact]
        public void BlankNameIsRequired()
        {
            AssertRefused(Add("   ", null), "Name");
        }

        [Fact]
        public void NameAndCalendarDateOfBirthAreUnique()
        {
            var name = NewName();
            AssertStored(Add(name, new DateTime(1970, 1, 1, 8, 0, 0)));
            // 8:00 and 23:00 fall on the same calendar day, so this second add is refused.
            // 1970-01-02 is another day and is stored. The first null date counts as a date of its
            // own, so only the second null is refused.
            AssertRefused(Add(name, new DateTime(1970, 1, 1, 23, 0, 0)), "Name", "DateOfBirth");
            AssertStored(Add(name, new DateTime(1970, 1, 2)));
            AssertStored(Add(name, null));
            AssertRefused(Add(name, null), "Name", "DateOfBirth");
        }

        [Fact]
        public void FailureBelowTheServiceIsAnErrorWithoutProperty()
        {
            AssertRefused(Add(NewName(), new DateTime(1700, 1, 1)), "");
        }
    }
}
