/*
 * Builds a game board from an XML definition file and holds its size and tiles. LoadFromFile reads
 * the Gameboard element's width and height and clamps each into 6 to 12. It then turns every Tile
 * child with numeric x and y and a known type into a Tile, rejects any tile at a place already
 * taken, and trims trailing tiles so at least 11 cells stay free. Problems found along the way are
 * collected and shown together in one message box. The board also maps 1-based x,y coordinates to
 * a flat row-by-row index and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;

using System.Windows.Forms;

using TORRERIA;

using DR2DSTG_LIB.Strategy;



namespace DALVIRIO.Games
{
    [Serializable]
    public class Board
    {
        public String StyleRef { get; set; }

        /// <summary>
        /// Tiles in the order they were accepted; LoadFromFile appends without clearing, so a
        /// second load keeps the earlier tiles and rejects new ones at the same places.
        /// </summary>
        private List<Tile> _Tiles;

        public Board()
        {
            // Defaults to the 12 by 12 maximum, which a file with no valid size keeps.
            this.Width  = this.Height = 12;
            this._Tiles = new List<Tile>();
        }

        public void LoadFromFile( string xgb_FilePath )
        {
            // Gathers every warning and rejection so a bad entry never stops the load.
            List<String> paramsResult =new List<string>();

            // When the file is absent nothing is read, no message appears, and the tiles and the
            // three has…Tile flags keep their previous values.
            if( File.Exists( xgb_FilePath ) )
            {
                var xgboardDoc = new XmlDocument();
                xgboardDoc.Load( xgb_FilePath );

                var gboardElmt = (XmlElement)xgboardDoc.SelectSingleNode( "//Gameboard" );

                // A missing Gameboard element, width or height, or a non-numeric one, keeps the
                // current value, which the clamps below still check.
                var W = 0U;
                if( UInt32.TryParse( gboardElmt?.GetAttribute( "width"  ), out W ) )
                    this.Width = W;

                var H = 0U;
                if( UInt32.TryParse( gboardElmt?.GetAttribute( "height"  ), out H ) )
                    this.Height = H;

                // Clamping runs after parsing: a width of 20 becomes 12 and a height of 3 becomes
                // 6, each with its own warning line.
                if( this.Width < 6 )
                {
                    paramsResult.Add( String.Format( "La largeur définie: {0} dalles, est inférieure au minimum requis (6 dalles).\nValeur ramenée à 6", this.Width ) );
                    this.Width = 6;
                }
                if( this.Width > 12 )
                {
                   paramsResult.Add( String.Format( "La largeur définie: {0} dalles, est supérieure au maximum admis (12 dalles).\nValeur ramenée à 12", this.Width ) );
                    this.Width = 12;
                }
                if( this.Height < 6 )
                {
                    paramsResult.Add( String.Format( "La hauteur définie: {0} dalles, est inférieure au minimum requis (6 dalles).\nValeur ramenée à 6", this.Height ) );
                    this.Height = 6;
                }
                if( this.Height > 12 )
                {
                    paramsResult.Add( String.Format( "La hauteur définie: {0} dalles, est supérieure au maximum admis (12 dalles).\nValeur ramenée à 12", this.Height ) );
                    this.Height = 12;
                }

                String typeKey;
                foreach( XmlElement tileElmt in xgboardDoc.SelectNodes( "//Gameboard/Tile" ) )
                {
                    var X = 0U;
                    var Y = 0U;
                    // A Tile element whose x or y is missing or not an unsigned number is skipped
                    // with no message.
                    if
                    (
                        uint.TryParse( tileElmt.GetAttribute( "x" ), out X )&&
                        uint.TryParse( tileElmt.GetAttribute( "y" ), out Y )
                    )
                    {
                        typeKey = tileElmt.GetAttribute( "type" );
                        var tileType = TileType.ND;
                        try
                        {
                           // Rewrites each listed alternate ordering of a wall key to one spelling
                           // before the lookup, so "Mur EN" and "Mur NE" give the same type.
                           if( typeKey == "Mur EN" )
                              typeKey = "Mur NE";
                           else if( typeKey == "Mur ES" )
                              typeKey = "Mur SE";
                           else if( typeKey == "Mur ON" )
                              typeKey = "Mur NO";
                           else if( typeKey == "Mur OS" )
                              typeKey = "Mur SO";
                           else if( typeKey == "Mur SON" )
                              typeKey = "Mur NSO";
                           else if( typeKey == "Mur ONE" )
                              typeKey = "Mur NEO";

                           // An unknown or empty key is thrown here to reach the rejection branch,
                           // which records the element's XML and moves to the next tile.
                           if( !TilesDef.existsTypeFromKey( typeKey ) )
                              throw new InvalidDataException();

                           tileType = TilesDef.GetTypeFromKey( typeKey );
                        }
                        catch( InvalidDataException )
                        {
                            paramsResult.Add( String.Format( "La définition de la tuile {{{0}}} a été rejetée: Le type est manquant ou invalide.", tileElmt.OuterXml ) );
                            continue;
                        }
						
						try
                        {
                            var newTile = new Tile( tileType, (UInt16)X, (UInt16)Y );
                            // The first definition for a cell wins; later ones at the same x and y
                            // are reported and dropped.
                            var duplTile = this._Tiles.Where( tl => tl.Loc.X == X && tl.Loc.Y == Y ).Count() > 0;
                            if( duplTile )
                                paramsResult.Add( String.Format( "La définition de la tuile {{{0}}} a été rejetée: Une tuile au même emplacement à déja été définie.", tileElmt.OuterXml ) );
                            else
                                this._Tiles.Add( newTile );
                        }
                        catch( Exception exc )
                        {
                            // Any failure while building the tile is recorded as its exception
                            // text and the loop goes on.
                            paramsResult.Add( exc.ToString() );
                        }
                    }
                }
                {
                    // Counts how many tiles must go for 11 cells to stay free: on a 6 by 6 board
                    // with 30 tiles, 30 + 11 - 36 = 5, so the last 5 accepted tiles are removed,
                    // leaving 25.
                    int tiledMissed = this._Tiles.Count + 11 - (int)( this.Width * this.Height );
                    if( tiledMissed > 0 )
                    {
                        paramsResult.Add( String.Format( "{0}. Il en manque {1}.\nElles ont été récupérées sur les dernières tuiles définies.", "Un plateau doit comporter au moins 11 dalles neutres/libres pour positioner les lois et les joueurs.", tiledMissed ) );
                        for( int rmT=tiledMissed; rmT > 0; rmT-- )
                            this._Tiles.RemoveAt( this._Tiles.Count-1 );
                    }
                    // Computed after trimming, so removed tiles do not count toward these flags.
                    this.hasLaserTile    = this.AllTiles.Where( t => TilesOf.LaserWalls.Contains( t.Type ) )   .Count() > 0;
                    this.hasPusherTile   = this.AllTiles.Where( t => TilesOf.LinearPushers.Contains( t.Type ) ).Count() > 0;
                    this.hasConveyorTile = this.AllTiles.Where( t => TilesOf.AllConveyors.Contains( t.Type ) ).Count() > 0;
                }
            }
            if( paramsResult.Count > 0 )
            {
                var message = String.Join( "\n", paramsResult.ToArray() );
                MessageBox.Show( message, "Le fichier de définition du plateau comporte des erreurs!" );
            }
        }

        public Boolean hasLaserTile    { get; protected set; }
        public Boolean hasPusherTile   { get; protected set; }
        public Boolean hasConveyorTile { get; protected set; }

        /// <summary>
        /// Returns the board's own list, so changes made through it change the board.
        /// </summary>
        public List<Tile> AllTiles
        {
            get { return this._Tiles; }
        }

        public UInt32 Width { get; set; }
        public UInt32 Height { get; set; }

        /// <summary>
        /// Coordinates are 1-based and the index 0-based: with Width 12, x=3 and y=2 give 2 + 12 =
        /// 14.
        /// </summary>
        public UInt32 fromXYtoIndex( UInt16 x, UInt16 y ) { return (UInt32)( ( x - 1 ) % (int)this.Width ) + ( this.Width * ( y - 1U ) ); }
        /// <summary>
        /// Inverse of fromXYtoIndex: with Width 12, index 14 gives x = 1 + 14 % 12 = 3 and y = 1 +
        /// 14 / 12 = 2.
        /// </summary>
        public Location fromIndexToXY( UInt32 idx )       { return new Location( (UInt16)( 1 + ( idx % this.Width ) ), (UInt16)( 1 + Math.Floor( (Decimal)( idx / this.Width ) ) ) ); }

    }


    [Serializable]
    class GameUI
    {
    }


    public class Tile : ITile
    {
        public Tile( Location loc, TileType tileType )
        {
            Loc  = loc;
            Type = tileType;
            Img  = TilesDef.GetImageFromType(tileType);

            // When TilesDef gives no image for the type, a 30 by 30 placeholder is drawn: a
            // one-pixel Bisque border around a BlueViolet square.
            if( Img == null )
            {
                Img = new System.Drawing.Bitmap( 30, 30 );
                var gr= System.Drawing.Graphics.FromImage(Img);
                var brushbkg = new System.Drawing.SolidBrush( System.Drawing.Color.Bisque );
                var brushfrg = new System.Drawing.SolidBrush( System.Drawing.Color.BlueViolet );
                gr.FillRectangle( brushbkg, 0, 0, 30, 30 );
                gr.FillRectangle( brushfrg, 1, 1, 28, 28 );
                gr.Dispose(); brushbkg.Dispose(); brushfrg.Dispose();
            }
        }

        public Tile( TileType tileType, UInt16 locX, UInt16 locY ) : this( new Location( locX, locY ), tileType )
        { ; }


        public System.Drawing.Image Img  { get; protected set; }
        public TileType Type { get; protected set; }
        public Location Loc  { get; protected set; }
    }

}
