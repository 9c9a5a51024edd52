/*
 * Defines two LINQ to SQL contexts that map entity classes through attributes. CatalogDataContext
 * reads its connection string from configuration when built without arguments and exposes the
 * Artists table the web service queries and inserts into; DataClasses1DataContext has only
 * connection-taking constructors and exposes no tables.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;

namespace MusicCatalog.Web
{
	public class DataClasses1DataContext : global::System.Data.Linq.DataContext
	{
		private static global::System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();

		public DataClasses1DataContext(string connection) : 
				base(connection, mappingSource)
		{
		}

		public DataClasses1DataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}

		public DataClasses1DataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}

		public DataClasses1DataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
    }

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="Music")]
	public class CatalogDataContext : global::System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// One attribute mapping source is shared by every instance, so the model read from the
		/// Artist attributes is reused across contexts.
		/// </summary>
		private static global::System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		/// <summary>
		/// If no "MusicConnectionString" entry exists, the indexer returns null and construction
		/// fails with NullReferenceException.
		/// </summary>
		public CatalogDataContext() : 
				base(global::System.Configuration.ConfigurationManager.ConnectionStrings["MusicConnectionString"].ConnectionString, mappingSource)
		{
		}

		public CatalogDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}

		public CatalogDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}

		public CatalogDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}

		public CatalogDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}

		public global::System.Data.Linq.Table<Artist> Artists
		{
			get
			{
				// Queries on the returned table are translated to SQL against dbo.Artists, and
				// inserts queue until SubmitChanges.
				return this.GetTable<Artist>();
			}
		}
    }
}
