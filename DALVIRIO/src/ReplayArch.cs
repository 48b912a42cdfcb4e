/*
 * Writes a per-player replay log of strategy calls as XML, one line per call. Each record takes
 * three steps: logOpen starts a Stgy element carrying the event type, the logArgs overloads append
 * one child element per argument, and logClose stamps the record's timing and appends its XML to
 * the file. All methods share the current fragment, so logArgs calls made before any logOpen write
 * nothing. Constructing with an empty or null directory turns every call into a no-op.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

using DR2DSTG_LIB.Strategy;

using TORRERIA;



namespace DALVIRIO
{

   public class ReplayArch
   {
      [ThreadStatic]
      protected Object _lockLogProcessing = new Object();

      private XmlDocument        _docReplay     = new XmlDocument();
      /// <summary>
      /// The record being built; its first child is the Stgy element that logArgs and logClose
      /// reach through FirstChild.
      /// </summary>
      private XmlDocumentFragment _docReplayFrgmt;

      /// <summary>
      /// DateTime.MinValue here marks logging as off; otherwise it is the construction time that
      /// offsets are measured from.
      /// </summary>
      private DateTime _tsRef;
      private TimeSpan _tsCur;
      private String   _filePath;



      public ReplayArch( String dirPath, UInt16 plyId )
      {
         if( !String.IsNullOrEmpty( dirPath ) )
         {
            if( !Directory.Exists( dirPath ) )
               Directory.CreateDirectory( dirPath );

            // The id is padded to two digits, so player 7 writes mcnd07.xgr; an existing file is
            // deleted so each run starts a fresh log.
            _filePath = Path.Combine( dirPath, String.Format( "mcnd{0:00}.xgr", plyId ) );

            if( File.Exists( _filePath ) )
               File.Delete( _filePath );

            _tsRef = DateTime.Now;
         }
         else
         {
            _tsRef         = DateTime.MinValue;
            _docReplayFrgmt = null;
         }
      }

      public void logOpen(  StrategyEventsType stgyEt )
      {
         if( _tsRef == DateTime.MinValue )
            return;

         _tsCur         = DateTime.Now - _tsRef;
         _docReplayFrgmt = _docReplay.CreateDocumentFragment();
         // The ts attribute stays empty until logClose fills it.
         _docReplayFrgmt.InnerXml = String.Format( "<Stgy ts=\"\" step=\"{0}\"/>", stgyEt );
      }


      /// <summary>
      /// Writes only an empty Avatar element; nothing from the avatar is recorded.
      /// </summary>
      public void logArgs( IAvatar avatar )
      {
         if( _docReplayFrgmt != null )
         {
            var frgmt = _docReplay.CreateDocumentFragment();
            frgmt.InnerXml = "<Avatar/>";
            _docReplayFrgmt.FirstChild.AppendChild( frgmt );
         }
      }


      public void logArgs( UInt16 boardIdx, UInt16 boardWidth, UInt16 boardHeight, List<ITile> boardContraintTiles )
      {
         if( _docReplayFrgmt != null )
         {
            var frgmt = _docReplay.CreateDocumentFragment();
            frgmt.InnerXml = String.Format( "<Board idx=\"{2}\" width=\"{0}\" height=\"{1}\" constraintTiles=\"...\"/>", boardWidth, boardHeight, boardIdx );
            _docReplayFrgmt.FirstChild.AppendChild( frgmt );
         }
      }

      public void logArgs( Location myLocation, Windrose myFacing )
      {
         if( _docReplayFrgmt != null )
         {
            var frgmt = _docReplay.CreateDocumentFragment();
            frgmt.InnerXml = String.Format( "<Proposal xy=\"{0}\" facing=\"{1}\"/>", myLocation, myFacing );
            _docReplayFrgmt.FirstChild.AppendChild( frgmt );
         }
      }

      public void logArgs( ICompetitorsList competitors )
      {
         if( _docReplayFrgmt != null && competitors != null )
         {
            var frgmt = _docReplay.CreateDocumentFragment();
            // Appending a fragment moves its children out, so the same fragment is refilled for
            // each competitor: UniqueId 4 yields an Mcnd04 element with position, facing and
            // energy.
            foreach( var competitor in competitors )
            {
               frgmt.InnerXml = String.Format( "<Mcnd{0:00} xy=\"{1}\" facing=\"{2}\" energy=\"{3}\"/>", competitor.UniqueId, competitor.LocXY, competitor.FacingTo, competitor.Energy );
               _docReplayFrgmt.FirstChild.AppendChild( frgmt );
            }
         }
      }

      public void logArgs( Location law1TileLoc, Location law2TileLoc, Location law3TileLoc )
      {
         if( _docReplayFrgmt != null )
         {
            var frgmt = _docReplay.CreateDocumentFragment();
            frgmt.InnerXml = String.Format( "<Laws xy1=\"{0}\" xy2=\"{1}\" xy3=\"{2}\" />", law1TileLoc, law2TileLoc, law3TileLoc );
            _docReplayFrgmt.FirstChild.AppendChild( frgmt );
         }
      }

      public void logArgs( ICartouche cartouche )
      {
         if( _docReplayFrgmt != null )
         {
            var frgmt = _docReplay.CreateDocumentFragment();
            var mvts  = _docReplay.CreateElement( "Cart" );
            for( int idx=0; idx < cartouche.Movements.Count; idx++ )
            {
               // Attributes are numbered from 1: three movements give mvt1, mvt2 and mvt3.
               mvts.SetAttribute( String.Format( "mvt{0}", idx + 1 ), cartouche.Movements[ idx ].ToString() );
            }
            frgmt.AppendChild( mvts );
            _docReplayFrgmt.FirstChild.AppendChild( frgmt );
         }
      }

      public void logArgs( Dictionary<UInt16, IMovement> mvtsByMcnd )
      {
         if( _docReplayFrgmt != null )
         {
            var frgmt = _docReplay.CreateDocumentFragment();
            foreach( var ckv in mvtsByMcnd )
            {
               // One element per entry, named from the key: key 3 becomes Mcnd03 with the movement
               // text in mvt.
               var sOneMvts = _docReplay.CreateElement( String.Format( "Mcnd{0:00}", ckv.Key ) );
               sOneMvts.SetAttribute( "mvt", ckv.Value.ToString() );
               frgmt.AppendChild( sOneMvts );
            }
            _docReplayFrgmt.FirstChild.AppendChild( frgmt );
         }
      }

      public void logArgs( List<UInt16> questAchivedForThem )
      {
         if( _docReplayFrgmt != null )
         {
            var frgmt = _docReplay.CreateDocumentFragment();
            foreach( var mcndUidKey in questAchivedForThem )
            {
               // Each id becomes an empty Mcnd element, in list order.
               var questAchieved = _docReplay.CreateElement( String.Format( "Mcnd{0:00}", mcndUidKey ) );
               frgmt.AppendChild( questAchieved );
            }
            _docReplayFrgmt.FirstChild.AppendChild( frgmt );
         }      
      }

      public void logArgs( IBoardAction boardAction )
      {
         if( _docReplayFrgmt != null )
         {
            var frgmt  = _docReplay.CreateDocumentFragment();
            var action = _docReplay.CreateElement( "Action" );
            action.SetAttribute( "name", boardAction.Name );
            action.SetAttribute( "args", boardAction.Args.ToString() );
            frgmt.AppendChild( action );
            _docReplayFrgmt.FirstChild.AppendChild( frgmt );
         }
      }


      public void logClose()
      {
         if( _docReplayFrgmt != null )
         {
            // Time since logOpen: the full elapsed time minus the record's start offset.
            var tsDif =  DateTime.Now - _tsRef - _tsCur;

            var action = _docReplayFrgmt.FirstChild as XmlElement;
            // Start offset and duration in zero-padded milliseconds: a record opened 1234 ms after
            // construction that took 20 ms reads 0001234-00020.
            action.SetAttribute( "ts", String.Format( "{0:0000000}-{1:00000}", _tsCur.TotalMilliseconds, tsDif.TotalMilliseconds ) );

            var sWriteTxt = String.Format( "{0}", _docReplayFrgmt.InnerXml );

            lock( _lockLogProcessing )
            {
               // The file is created on the first write and appended to afterwards, one line per
               // record, and closed after each line.
               StreamWriter file = !File.Exists( _filePath )
                  ? new StreamWriter( _filePath )
                  : File.AppendText( _filePath );
               file.WriteLine( sWriteTxt );
               file.Close();
            }
         }
      }

   }
}
