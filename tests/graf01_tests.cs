/*
 * Runs aprc_retornar_graf01 end to end against the PostgreSQL database in datastores.cfg. Each
 * test empties both source views, inserts issued-month and summary rows through short-lived
 * connections, runs the procedure and matches slices in the markup as literal text. Connection
 * states are read from the procedure's own context or from one the test passes in. The
 * asynchronous run is traced through pg_stat_activity while a second session holds a table lock.
 */
using System;
using System.Data;
using System.Threading;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Programs;
using Npgsql;
using Xunit;
namespace Tests {
   // One class, so the tests run one after another on the one database of datastores.cfg.
   public class graf01_tests
   {
      /// <summary>
      /// Subclassed only to expose the protected context that the procedure builds when it is given
      /// none.
      /// </summary>
      class standalone_procedure : aprc_retornar_graf01
      {
         public IGxContext own => context;
      }

      /// <summary>
      /// Norte ends in a comma and Sur does not, so Norte + Sur is the exact two-slice list; Norte
      /// comes first though two_slices inserts Sur first.
      /// </summary>
      const string Norte = "{name: \"Norte\",y: 1234,url:'wplpg.aspx?Graf01,,0,7,TODOSDIV,N1'},";
      const string Sur = "{name: \"Sur\",y: 56,url:'wplpg.aspx?Graf01,,0,7,TODOSDIV,S2'}";

      /// <summary>
      /// xUnit creates a new instance for each test, so every test starts with both tables empty.
      /// </summary>
      public graf01_tests( )
      {
         sql( "TRUNCATE AFPrivado.vProcesosEmitidos_2, AFPrivado.vG01_RESUMEN" );
      }

      static NpgsqlConnection open( )
      {
         GxContext settings = new GxContext();
         DataStoreUtil.LoadDataStores( settings );
         // With pooling off, disposing the connection ends the server session instead of returning
         // it to the Npgsql pool.
         NpgsqlConnection connection = new NpgsqlConnection( settings.GetDataStore( "Default" ).ConnectionString + ";Pooling=false" );
         connection.Open();
         return connection;
      }

      static Object sql( string text, params Object[] values )
      {
         using NpgsqlConnection connection = open();
         NpgsqlCommand command = new NpgsqlCommand( text, connection );
         foreach ( Object value in values )
         {
            command.Parameters.Add( new NpgsqlParameter { Value = value } );
         }
         // Values bind to $1, $2, … in order; a query with no row gives null, which wait_for polls
         // on.
         return command.ExecuteScalar();
      }

      static void month( long id, Object order )
      {
         sql( "INSERT INTO AFPrivado.vProcesosEmitidos_2 VALUES ($1, $2)", id, order );
      }

      static void summary( long month, Object total, Object name, string id )
      {
         sql( "INSERT INTO AFPrivado.vG01_RESUMEN VALUES ($1, 'TODOSDIV', $2, $3, $4)", month, total, name, id );
      }

      static void two_slices( )
      {
         month( 7, (short)1 );
         summary( 7, 56L, "Sur", "S2" );
         summary( 7, 1234L, "Norte", "N1" );
      }

      static string run( )
      {
         string html;
         new aprc_retornar_graf01().execute( out html );
         return html;
      }

      [Fact]
      public void standalone_run_returns_the_slices_and_closes_its_connections( )
      {
         two_slices();
         standalone_procedure procedure = new standalone_procedure();
         string html;
         procedure.execute( out html );
         Assert.Contains( "data: [" + Norte + Sur + "]", html );
         Assert.StartsWith( "<div id=\"graf01\"", html );
         Assert.Equal( ConnectionState.Closed, procedure.own.GetDataStore( "Default" ).Connection.State );
      }

      [Fact]
      public void run_in_a_callers_context_leaves_its_connections_open( )
      {
         two_slices();
         GxContext context = new GxContext();
         DataStoreUtil.LoadDataStores( context );
         string html;
         new aprc_retornar_graf01( context ).execute( out html );
         Assert.Contains( "data: [" + Norte + Sur + "]", html );
         Assert.Equal( ConnectionState.Open, context.GetDataStore( "Default" ).Connection.State );
      }

      [Fact]
      public void executeUdp_returns_the_markup( )
      {
         two_slices();
         Assert.Contains( "data: [" + Norte + Sur + "]", new aprc_retornar_graf01().executeUdp() );
      }

      /// <summary>
      /// Polls every 100 ms, at most 100 times (about 10 seconds), then runs the query once more
      /// and returns that result, still null if time ran out.
      /// </summary>
      static Object wait_for( string query, params Object[] values )
      {
         for ( int i = 0; i < 100 && sql( query, values ) == null; i++ )
         {
            Thread.Sleep( 100 );
         }
         return sql( query, values );
      }

      [Fact]
      public void executeSubmit_returns_at_once_and_runs_the_cursors_on_a_pool_thread( )
      {
         two_slices();
         using NpgsqlConnection locker = open();
         NpgsqlTransaction lockTx = locker.BeginTransaction();
         // LOCK TABLE with no mode takes ACCESS EXCLUSIVE, which blocks even the worker's SELECT;
         // the 10-second idle timeout drops the lock if the test stops before Commit.
         new NpgsqlCommand( "SET idle_in_transaction_session_timeout = 10000; LOCK TABLE AFPrivado.vG01_RESUMEN", locker, lockTx ).ExecuteNonQuery();
         string html;
         new aprc_retornar_graf01().executeSubmit( out html );
         // The calling instance never ran, so its own value is returned while the worker waits on the lock.
         Assert.Null( html );
         // The blocked worker shows as an active session running the procedure's SELECT; its pid
         // is kept to find the same session later.
         Object worker = wait_for( "SELECT pid FROM pg_stat_activity WHERE state = 'active' AND query LIKE 'SELECT vwMesId%'" );
         Assert.NotNull( worker );
         lockTx.Commit();
         // After Commit, the worker's query finishes and its session, still connected, turns idle.
         Assert.NotNull( wait_for( "SELECT pid FROM pg_stat_activity WHERE state = 'idle' AND pid = $1", worker ) );
      }

      [Fact]
      public void no_rows_give_no_markup_and_no_issued_month_gives_month_0( )
      {
         Assert.Equal( "", run() );
         month( 7, (short)1 );
         Assert.Equal( "", run() );
         sql( "TRUNCATE AFPrivado.vProcesosEmitidos_2" );
         summary( 7, 1L, "Norte", "N1" );
         Assert.Contains( "url:'wplpg.aspx?Graf01,,0,0,TODOSDIV,N1'", run() );
      }

      /// <summary>
      /// Neither NULL drops the slice: the total becomes y: 0 and the name becomes "".
      /// </summary>
      [Fact]
      public void a_null_total_or_name_gives_0_or_an_empty_name( )
      {
         month( 7, (short)1 );
         summary( 7, DBNull.Value, "Norte", "N1" );
         summary( 7, 5L, DBNull.Value, "S2" );
         Assert.Contains( "{name: \"Norte\",y: 0,url:'wplpg.aspx?Graf01,,0,7,TODOSDIV,N1'},{name: \"\",y: 5,", run() );
      }

      [Fact]
      public void the_establishment_id_is_url_encoded( )
      {
         month( 7, (short)1 );
         summary( 7, 1L, "Norte", "N 1&2" );
         // The space becomes %20 and the ampersand %26.
         Assert.Contains( ",TODOSDIV,N%201%262'}", run() );
      }

      /// <summary>
      /// Rows (id, order) are (9,1), (5,2), (8,2), (6,0): order 2 is highest and 8 beats 5, so
      /// month 8 appears, though the summary row is for month 1.
      /// </summary>
      [Fact]
      public void the_month_is_the_top_row_by_MesOrd_then_MesId_descending( )
      {
         month( 9, (short)1 );
         month( 5, (short)2 );
         month( 8, (short)2 );
         month( 6, (short)0 );
         summary( 1, 1L, "Norte", "N1" );
         Assert.Contains( ",0,8,TODOSDIV,", run() );
      }
   }
}
