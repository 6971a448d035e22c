// Stand-in for the runtime library's procedure base class: it holds the context and hands
// the caller's culture on to work queued on the thread pool.
using System.Globalization;
using System.Threading;
using GeneXus.Application;
namespace GeneXus.Procedure {
   public abstract class GXProcedure
   {
      protected IGxContext context ;
      protected bool IsMain ;

      public abstract void initialize( );

      public abstract void cleanup( );

      // Nothing to end: the procedure runs inside its caller's process.
      protected void exitApplication( )
      {
      }

      protected WaitCallback PropagateCulture( WaitCallback callback )
      {
         CultureInfo culture = CultureInfo.CurrentCulture;
         return state =>
         {
            CultureInfo.CurrentCulture = culture;
            callback( state );
         };
      }
   }
}
