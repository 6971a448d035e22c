using System;
using GeneXus.Programs;
namespace Example {
   public static class Program
   {
      // A standalone run: the procedure loads the data stores from datastores.cfg and closes them.
      public static void Main( )
      {
         string html;
         new aprc_retornar_graf01().execute( out html );
         Console.WriteLine( html );
      }
   }
}
