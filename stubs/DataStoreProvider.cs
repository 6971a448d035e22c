// Stand-in for the runtime library's cursors: a cursor runs its SELECT on the Default data
// store's PostgreSQL connection and copies one row a fetch into the buffers, in column order.
// A bool[] right after a column's buffer takes that column's null flag; a NULL leaves 0 or "".
using System;
using System.Data;
using GeneXus.Application;
using Npgsql;
namespace GeneXus.Data.NTier {
   public enum GxErrorMask
   {
      GX_NOMASK = 0,
      GX_MASKLOOPLOCK = 1
   }

   public class CursorDef
   {
      public string Stmt ;

      public CursorDef( string name, string stmt, bool prepare, GxErrorMask mask, bool hold, DataStoreHelperBase parent, int blockSize, bool cached )
      {
         Stmt = stmt;
      }
   }

   public interface ICursor
   {
      void execute( NpgsqlConnection connection, Object[] parms );
      short fetch( Object[] buffers );
      void close( );
   }

   public class Cursor : ICursor
   {
      CursorDef def ;
      NpgsqlDataReader reader ;

      public Cursor( CursorDef def )
      {
         this.def = def;
      }

      // Binds as many values as the statement has placeholders ($1, $2, ...).
      public void execute( NpgsqlConnection connection, Object[] parms )
      {
         NpgsqlCommand command = new NpgsqlCommand( def.Stmt, connection );
         for ( int i = 0; i < parms.Length && def.Stmt.Contains( "$" + (i + 1) ); i++ )
         {
            command.Parameters.Add( new NpgsqlParameter { Value = parms[i] } );
         }
         reader = command.ExecuteReader();
      }

      public short fetch( Object[] buffers )
      {
         if ( !reader.Read() )
         {
            return 101;
         }
         for ( int i = 0, column = 0; i < buffers.Length; i++, column++ )
         {
            Array buffer = (Array)buffers[i];
            Type type = buffer.GetType().GetElementType();
            bool isNull = reader.IsDBNull( column );
            buffer.SetValue( isNull ? (type == typeof( string ) ? "" : Activator.CreateInstance( type )) : Convert.ChangeType( reader.GetValue( column ), type ), 0 );
            if ( i + 1 < buffers.Length && buffers[i + 1] is bool[] )
            {
               ((bool[])buffers[++i])[0] = isNull;
            }
         }
         return 0;
      }

      public void close( )
      {
         reader?.Dispose();
      }
   }

   public class ForEachCursor : Cursor
   {
      public ForEachCursor( CursorDef def ) : base( def )
      {
      }
   }

   public interface IDataStoreHelper
   {
      ICursor[] getCursors( );
   }

   public class DataStoreHelperBase
   {
      protected bool ThreadSafeExecService ;
   }

   public interface IDataStoreProvider
   {
      void execute( int cursor );
      void execute( int cursor, Object[] parms );
      short getStatus( int cursor );
      void readNext( int cursor );
      void close( int cursor );
   }

   public class DataStoreProvider : IDataStoreProvider
   {
      IGxContext context ;
      ICursor[] cursors ;
      Object[][] buffers ;
      short[] status ;

      public DataStoreProvider( IGxContext context, IDataStoreHelper helper, Object[][] buffers )
      {
         this.context = context;
         this.buffers = buffers;
         cursors = helper.getCursors();
         status = new short[cursors.Length];
      }

      public void execute( int cursor )
      {
         execute( cursor, new Object[0] );
      }

      public void execute( int cursor, Object[] parms )
      {
         NpgsqlConnection connection = context.GetDataStore( "Default" ).Connection;
         if ( connection.State != ConnectionState.Open )
         {
            connection.Open();
         }
         cursors[cursor].execute( connection, parms );
         readNext( cursor );
      }

      public short getStatus( int cursor )
      {
         return status[cursor];
      }

      public void readNext( int cursor )
      {
         status[cursor] = cursors[cursor].fetch( buffers[cursor] );
      }

      public void close( int cursor )
      {
         cursors[cursor].close();
      }
   }
}
