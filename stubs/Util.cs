// Stand-in for the runtime library's string and web helpers that the procedure calls.
using System;
using System.Globalization;
namespace GeneXus.Utils {
   public static class StringUtil
   {
      public static int StrCmp( string left, string right )
      {
         return string.CompareOrdinal( left, right );
      }

      public static string Trim( string text )
      {
         return text.Trim();
      }

      public static string RTrim( string text )
      {
         return text.TrimEnd();
      }

      // The number with the given decimals, right-aligned in length characters.
      public static string Str( decimal value, int length, int decimals )
      {
         return value.ToString( "F" + decimals, CultureInfo.InvariantCulture ).PadLeft( length );
      }
   }

   public static class GXUtil
   {
      public static string UrlEncode( string text )
      {
         return Uri.EscapeDataString( text );
      }

      public static void SaveToEventLog( string source, Exception e )
      {
         Console.Error.WriteLine( source + ": " + e );
      }
   }
}
