/*
 * Exposes an ASMX web method that checks an incoming Artist, rejects it when a stored artist has
 * the same name and birth date, and otherwise inserts it through CatalogDataContext. Every outcome
 * comes back in an ArtistID: the generated ID on success, or PropertyError entries naming the
 * failing field, since exceptions are caught rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace MusicCatalog.Web
{
    /// <summary>
    /// Summary description for CatalogService
    /// </summary>
    [WebService(Namespace = "http://webservices.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class CatalogService : System.Web.Services.WebService
    {
        [WebMethod]
        public ArtistID AddArtist(Artist artist)
        {
            var result = new ArtistID();
            try
            {
                // Whitespace-only names count as missing; a null artist throws here and is
                // reported by the catch below as an error with no field name.
                if (artist.Name == null || artist.Name.Trim().Length < 1)
                {
                    result.Errors.Add(new PropertyError("Name", "Name is required"));
                }
                else
                {
                    using (var db = new CatalogDataContext())
                    {
                        // The query is only built here and runs once, at Count() below.
                        var dups = db.Artists.Where(artists => artists.Name == artist.Name);
                        if (artist.DateOfBirth.HasValue)
                        {
                            // Birth dates compare by calendar day, so two values on the same day
                            // with different times count as duplicates.
                            dups = dups.Where(artists => artists.DateOfBirth.HasValue && artists.DateOfBirth.Value.Date == artist.DateOfBirth.Value.Date);
                        }
                        else
                        {
                            // Without a birth date, only other artists that also lack one count as
                            // duplicates.
                            dups = dups.Where(artists => artists.DateOfBirth.HasValue == false);
                        }
                        if (dups.Count() < 1)
                        {
                            // SubmitChanges copies the database-generated identity back into
                            // artist.ID (AutoSync.OnInsert), which result.ID then reads.
                            db.Artists.InsertOnSubmit(artist);
                            db.SubmitChanges();
                            result.ID = artist.ID;
                        }
                        else
                        {
                            // The error is recorded against both fields of the pair, and ID stays
                            // 0.
                            result.Errors.Add(new PropertyError("Name", "Name and Date of Birth combination must be unique."));
                            result.Errors.Add(new PropertyError("DateOfBirth", "Name and Date of Birth combination must be unique."));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A null PropertyName marks an error not tied to any field, such as a database or
                // configuration failure.
                result.Errors.Add(new PropertyError(null, e.Message));
            }
            return result;
        }
    }

    /// <summary>
    /// ID is nonzero only after a successful insert; otherwise Errors holds at least one entry.
    /// </summary>
    public class ArtistID
    {
        public int ID { get; set; }

        public List<PropertyError> Errors = new List<PropertyError>();
    }

    public class PropertyError
    {
        public string PropertyName { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// A default instance holds empty strings rather than nulls.
        /// </summary>
        public PropertyError()
        {
            PropertyName = string.Empty;
            ErrorMessage = string.Empty;
        }

        public PropertyError(string name, string message)
        {
            PropertyName = name;
            ErrorMessage = message;
        }
    }
}
