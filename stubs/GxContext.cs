// Stand-in for the runtime library's context: it holds the data stores that
// DataStoreUtil.LoadDataStores reads from the settings, by name.
using System.Collections.Generic;
using GeneXus.Data;
namespace GeneXus.Application {
   public interface IGxContext
   {
      Dictionary<string, IGxDataStore> DataStores { get; }
      short Gx_err { get; set; }
      IGxDataStore GetDataStore( string name );
      void SetDefaultTheme( string theme );
      void SetSubmitInitialConfig( IGxContext caller );
      void CloseConnections( );
   }

   public class GxContext : IGxContext
   {
      public Dictionary<string, IGxDataStore> DataStores { get; } = new Dictionary<string, IGxDataStore>();
      public short Gx_err { get; set; }

      public IGxDataStore GetDataStore( string name )
      {
         return DataStores[name];
      }

      // A theme styles rendered pages; a procedure renders none, so nothing keeps it.
      public void SetDefaultTheme( string theme )
      {
      }

      // Takes the caller's data store settings, each with a connection of its own.
      public void SetSubmitInitialConfig( IGxContext caller )
      {
         foreach ( KeyValuePair<string, IGxDataStore> store in caller.DataStores )
         {
            DataStores[store.Key] = new GxDataStore( store.Value.ConnectionString );
         }
      }

      public void CloseConnections( )
      {
         foreach ( IGxDataStore store in DataStores.Values )
         {
            store.Connection.Close();
         }
      }
   }
}
