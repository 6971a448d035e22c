// Stand-in for the runtime library's data stores: each one is a PostgreSQL connection
// (Npgsql), read by name from datastores.cfg beside the program, one "name=connection string" a line.
using System;
using System.IO;
using GeneXus.Application;
using Npgsql;
namespace GeneXus.Data {
   public interface IGxDataStore
   {
      string ConnectionString { get; }
      NpgsqlConnection Connection { get; }
   }

   public class GxDataStore : IGxDataStore
   {
      public GxDataStore( string connectionString )
      {
         ConnectionString = connectionString;
         Connection = new NpgsqlConnection( connectionString );
      }

      public string ConnectionString { get; }
      public NpgsqlConnection Connection { get; }
   }

   public static class DataStoreUtil
   {
      public static void LoadDataStores( IGxContext context )
      {
         foreach ( string line in File.ReadAllLines( Path.Combine( AppContext.BaseDirectory, "datastores.cfg" ) ) )
         {
            int split = line.IndexOf( '=' );
            if ( split > 0 )
            {
               context.DataStores[line.Substring( 0, split )] = new GxDataStore( line.Substring( split + 1 ) );
            }
         }
      }
   }
}
