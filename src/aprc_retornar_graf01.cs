/*
 * Builds HTML and script for a Highcharts donut chart from two database queries and returns it as
 * one string. executePrivate first reads the top row of a month query to choose a month id. It
 * then walks a summary query and appends one chart point per row, each with a name, a value and a
 * drill-down URL. Finally it wraps those points in a div and a script block. initialize must run
 * before executePrivate, because it binds the row buffer arrays that the cursor reads fill to the
 * data store provider.
 */
using System;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs {
   public class aprc_retornar_graf01 : GXProcedure
   {
      /// <summary>
      /// Standalone entry: makes its own context and data stores and marks itself main, so cleanup
      /// will close the connections.
      /// </summary>
      public aprc_retornar_graf01( )
      {
         context = new GxContext();
         DataStoreUtil.LoadDataStores( context);
         dsAFPrivado = context.GetDataStore("AFPrivado");
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("TemaAdminLTE");
      }

      /// <summary>
      /// Nested entry: reuses the caller's context and leaves IsMain false, so cleanup keeps the
      /// caller's connections open.
      /// </summary>
      public aprc_retornar_graf01( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsAFPrivado = context.GetDataStore("AFPrivado");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      /// <summary>
      /// Synchronous entry: clears the result, binds the cursors, runs the query and build steps,
      /// and then copies out the finished markup.
      /// </summary>
      public void execute( out string aP0_html )
      {
         this.AV10html = "" ;
         initialize();
         executePrivate();
         aP0_html=this.AV10html;
      }

      public string executeUdp( )
      {
         execute(out aP0_html);
         return AV10html ;
      }

      /// <summary>
      /// Queues a fresh instance with a copy of this context's submit settings on the thread pool
      /// and returns without waiting. The out value is read from this instance, not from the queued
      /// one.
      /// </summary>
      public void executeSubmit( out string aP0_html )
      {
         aprc_retornar_graf01 objaprc_retornar_graf01;
         objaprc_retornar_graf01 = new aprc_retornar_graf01();
         objaprc_retornar_graf01.AV10html = "" ;
         objaprc_retornar_graf01.context.SetSubmitInitialConfig(context);
         objaprc_retornar_graf01.initialize();
         System.Threading.ThreadPool.QueueUserWorkItem( PropagateCulture(new System.Threading.WaitCallback( executePrivateCatch )), objaprc_retornar_graf01);
         aP0_html=this.AV10html;
      }

      /// <summary>
      /// Runs on the pool thread. Any exception is written to the event log and then rethrown.
      /// </summary>
      private void executePrivateCatch( Object stateInfo )
      {
         try
         {
            ((aprc_retornar_graf01)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
            throw e;
         }
      }

      /// <summary>
      /// With no summary rows, AV10html stays empty and no markup is produced, so the caller
      /// receives an empty string.
      /// </summary>
      void executePrivate( )
      {
         AV10html = "";
         AV13TIPCONS = "TODOSDIV";
         /* Using cursor P005J2 */
         pr_default.execute(0);
         // Status 101 marks the end of the cursor. The break keeps only the first row, which has
         // the highest MesOrd and, on a tie, the highest MesId. If there are no rows, AV14MesId
         // keeps its earlier value (0 on a new instance).
         while ( (pr_default.getStatus(0) != 101) )
         {
            A83MesId = P005J2_A83MesId[0];
            A86MesOrd = P005J2_A86MesOrd[0];
            n86MesOrd = P005J2_n86MesOrd[0];
            AV14MesId = A83MesId;
            /* Exiting from a For First loop. */
            break;
         }
         pr_default.close(0);
         /* Using cursor P005J3 */
         pr_default.execute(1, new Object[] {AV13TIPCONS, AV14MesId});
         // The type and chosen month are passed as parameters to cursor 1. Each row that is read
         // becomes one point in the series.
         while ( (pr_default.getStatus(1) != 101) )
         {
            A139vwMesId = P005J3_A139vwMesId[0];
            A138TIPCONS = P005J3_A138TIPCONS[0];
            A708vwTotal = P005J3_A708vwTotal[0];
            n708vwTotal = P005J3_n708vwTotal[0];
            A705vwEstNom = P005J3_A705vwEstNom[0];
            n705vwEstNom = P005J3_n705vwEstNom[0];
            A140vwEstId = P005J3_A140vwEstId[0];
            // A comma goes before every point except the first. Two rows give "{...},{...}", which
            // fits inside the JavaScript array literal built below.
            if ( StringUtil.StrCmp(AV10html, "") != 0 )
            {
               AV10html += ",";
            }
            // The total is formatted with no decimals and trimmed, so 42 becomes "y: 42". The URL
            // carries six comma-separated encoded values: a fixed chart key, an empty value, "0",
            // the month, the type and the row's id. The name is inserted without escaping.
            AV10html += "{name: \"" + A705vwEstNom + "\",y: " + StringUtil.Trim( StringUtil.Str( A708vwTotal, 10, 0)) + ",url:'wplpg.aspx?" + GXUtil.UrlEncode(StringUtil.RTrim("Graf01")) + "," + GXUtil.UrlEncode(StringUtil.RTrim("")) + "," + GXUtil.UrlEncode("0") + "," + GXUtil.UrlEncode(AV14MesId.ToString()) + "," + GXUtil.UrlEncode(StringUtil.RTrim(AV13TIPCONS)) + "," + GXUtil.UrlEncode(StringUtil.RTrim(A140vwEstId)) + "'" + "}";
            pr_default.readNext(1);
         }
         pr_default.close(1);
         // Markup is added only when at least one point exists.
         if ( StringUtil.StrCmp(AV10html, "") != 0 )
         {
            // The collected points become the series data. The load and redraw handlers add up the
            // y values of the visible points and show that sum as the chart title. Clicking a
            // point goes to its url.
            AV10html = "<div id=\"graf01\" style=\"min-width: 310px; height: 400px; margin: 0 auto\"></div><script>$(function() {  Highcharts.setOptions({    colors: ['#FBCBA2','#F1F08D','#5AD5E6','#ED8A85','#8FCF91','#C1A0C5']  });  chart = new Highcharts.Chart({    chart: {      renderTo: 'graf01',      type: 'pie',      events: {        redraw: function(event) {          var chart = this,            points = chart.series[0].points,            len = points.length,            total = 0,            i = 0;          for (; i < len; i++) {" + "if(points[i].visible) {" + "total += points[i].y;" + "            }          }          chart.setTitle({            text: 'Total: ' + total,            align: 'center',            verticalAlign: 'middle',            y: -15,            style: {              fontWeight: 'bold'            },          });        },        load: function(event) {          var chart = this,            points = chart.series[0].points,            len = points.length,            total = 0,            i = 0;          for (; i < len; i++) {" + "if(points[i].visible) {" + "total += points[i].y;" + "            }          }          chart.setTitle({            text: 'Total: ' + total,            align: 'center',            verticalAlign: 'middle',            x: 0,            y: -80,            style: {              fontWeight: 'bold'            },          });        }      }    },    tooltip: {      formatter: function() {        return '<b>' + this.point.name + '</b>: ' + this.y;      }    },    legend: {      enabled: true,      floating: false,      labelFormatter: function() {        return '<span style=\"font-family:Verdana, Geneva, sans-serif; font-weight: normal;\">' + this.name + ' </span> <span style:\"font-weight: normal;\"><b>' + this.y + '<br/></span>';      }    },    yAxis: {      title: {        text: ''      }    },    plotOptions: {      pie: {        shadow: false      },\t     series: {        cursor: 'pointer',        point: {            events: {                click: function() {                    location.href = this.options.url;                }            }        }    }    },    series: [{      name: 'Divisiones de Negocio',      data: [" + AV10html + "],      size: '60%',      innerSize: '55%',      showInLegend: true,      dataLabels: {        enabled: false      }    }]  }, function(chart) {     var textX = chart.plotLeft + (chart.plotWidth * 0.5);    var textY = chart.plotTop + (chart.plotHeight * 0.5);    var span = '<span id=\"pieChartInfoText\" style=\"position:absolute; text-align:center;\">';    span += '<span style=\"font-size: 32px\">Upper</span><br>';    span += '<span style=\"font-size: 16px\">Lower</span>';    span += '</span>';    $(\"#addText\").append(span);    span = $('#pieChartInfoText');    span.css('left', textX + (span.width() * -0.5));    span.css('top', textY + (span.height() * -0.5));  });});</script>";
         }
         cleanup();
      }

      /// <summary>
      /// Runs at the end of executePrivate. Connections are closed only when this object created
      /// its own context.
      /// </summary>
      public override void cleanup( )
      {
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections();
         }
         exitApplication();
      }

      protected void CloseOpenCursors( )
      {
      }

      /// <summary>
      /// Resets the buffers to single-element arrays that the provider fills on each read. The
      /// order of the array groups must match cursor indices 0 and 1, and the order of the columns
      /// in each SELECT.
      /// </summary>
      public override void initialize( )
      {
         AV13TIPCONS = "" ;
         scmdbuf = "" ;
         P005J2_A83MesId = new long[1] ;
         P005J2_A86MesOrd = new short[1] ;
         P005J2_n86MesOrd = new bool[] {false} ;
         P005J3_A139vwMesId = new long[1] ;
         P005J3_A138TIPCONS = new string[] {""} ;
         P005J3_A708vwTotal = new long[1] ;
         P005J3_n708vwTotal = new bool[] {false} ;
         P005J3_A705vwEstNom = new string[] {""} ;
         P005J3_n705vwEstNom = new bool[] {false} ;
         P005J3_A140vwEstId = new string[] {""} ;
         A138TIPCONS = "" ;
         A705vwEstNom = "" ;
         A140vwEstId = "" ;
         pr_default = new DataStoreProvider(context, new aprc_retornar_graf01__default(),
            new Object[][] {
                new Object[] {
               P005J2_A83MesId, P005J2_A86MesOrd, P005J2_n86MesOrd
               }
               , new Object[] {
               P005J3_A139vwMesId, P005J3_A138TIPCONS, P005J3_A708vwTotal, P005J3_n708vwTotal, P005J3_A705vwEstNom, P005J3_n705vwEstNom, P005J3_A140vwEstId
               }
            }
         );
         context.Gx_err = 0 ;
      }

      private short A86MesOrd ;
      private long A83MesId ;
      private long AV14MesId ;
      private long A139vwMesId ;
      private long A708vwTotal ;
      private String scmdbuf ;
      private bool n86MesOrd ;
      private bool n708vwTotal ;
      private bool n705vwEstNom ;
      /// <summary>
      /// Collects the chart points first, and then holds the complete HTML result.
      /// </summary>
      private String AV10html ;
      private String AV13TIPCONS ;
      private String A138TIPCONS ;
      private String A705vwEstNom ;
      private String A140vwEstId ;
      private IGxDataStore dsAFPrivado ;
      private IGxDataStore dsDefault ;
      private IDataStoreProvider pr_default ;
      /// <summary>
      /// One-slot row buffers for cursor 0. Those prefixed P005J3 serve cursor 1. Fields starting
      /// with n hold null flags for the matching column.
      /// </summary>
      private long[] P005J2_A83MesId ;
      private short[] P005J2_A86MesOrd ;
      private bool[] P005J2_n86MesOrd ;
      private long[] P005J3_A139vwMesId ;
      private String[] P005J3_A138TIPCONS ;
      private long[] P005J3_A708vwTotal ;
      private bool[] P005J3_n708vwTotal ;
      private String[] P005J3_A705vwEstNom ;
      private bool[] P005J3_n705vwEstNom ;
      private String[] P005J3_A140vwEstId ;
      private String aP0_html ;
   }

   /// <summary>
   /// Supplies the SQL for the two cursors that the procedure opens through its provider.
   /// </summary>
   public class aprc_retornar_graf01__default : DataStoreHelperBase, IDataStoreHelper
   {
      /// <summary>
      /// The array positions are the cursor numbers used in pr_default.execute, 0 for the month
      /// query and 1 for the summary query.
      /// </summary>
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])
         ,new ForEachCursor(def[1])
       };
    }

    /// <summary>
    /// Static, so the definitions are built once and shared by every instance.
    /// </summary>
    private static CursorDef[] def;
    private void cursorDefinitions( )
    {
       if ( def == null )
       {
          def= new CursorDef[] {
          new CursorDef("P005J2", "SELECT MesId, MesOrd FROM AFPrivado.vProcesosEmitidos_2 ORDER BY MesOrd DESC, MesId DESC ",true, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,0,true )
         ,new CursorDef("P005J3", "SELECT vwMesId, TIPCONS, vwTotal, vwEstNom, vwEstId FROM AFPrivado.vG01_RESUMEN ORDER BY vwMesId DESC, vwEstNom ",true, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,0,true )
       };
          // Marks the service as thread-safe once the shared definitions have been built.
          ThreadSafeExecService= true;
       }
    }

  }

}
