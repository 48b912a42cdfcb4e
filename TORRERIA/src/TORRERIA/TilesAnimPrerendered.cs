/*
 * Prebuilds looping frame sequences for animated board tiles and hands them out by tile type. A
 * static constructor creates one animation object per animated TileType and keeps it in a
 * dictionary: conveyors and the two pt_ types get a ConveyorAnim, and the four pusher types get a
 * PusherAnim. Every lookup of a type returns that same shared instance. Each animation renders all
 * of its frames once, at construction, starting from the tile's own image from TilesDef, and
 * exposes them through AnimatedImages for the AbstractViewAnimation base to step through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using Media.AnimationUtils;

namespace TORRERIA
{
    public static class TilesAnim
    {
        /// <summary>
        /// Filled once in the static constructor and only read afterwards; a TileType that is not a
        /// key here has no animation.
        /// </summary>
        private static Dictionary<TileType, IViewAnimation> _boardAnimations;

        #region Constructors

        /// <summary>
        /// Runs before the class is first used and renders every animation's frames up front, so
        /// all the drawing cost falls on that first access. Dictionary.Add throws on a repeated
        /// key, so listing a type twice would make the type initializer fail.
        /// </summary>
        static TilesAnim()
        {
            _boardAnimations = new Dictionary<TileType, IViewAnimation>();
            // Conveyors
            _boardAnimations.Add(TileType.conv_eEsO, new ConveyorAnim(TileType.conv_eEsO));
            _boardAnimations.Add(TileType.conv_eSsN, new ConveyorAnim(TileType.conv_eSsN));
            _boardAnimations.Add(TileType.conv_eOsE, new ConveyorAnim(TileType.conv_eOsE));
            _boardAnimations.Add(TileType.conv_eNOsE, new ConveyorAnim(TileType.conv_eNOsE));
            _boardAnimations.Add(TileType.conv_eNsS, new ConveyorAnim(TileType.conv_eNsS));

            // The pt_ types also go through ConveyorAnim; its generateImages sends them to the
            // rotating-gradient branch only if TilesOf.RotatorConveyors contains them.
            _boardAnimations.Add(TileType.pt_babord, new ConveyorAnim(TileType.pt_babord));
            _boardAnimations.Add(TileType.pt_tribord, new ConveyorAnim(TileType.pt_tribord));

            _boardAnimations.Add(TileType.conv_eSsE, new ConveyorAnim(TileType.conv_eSsE));
            _boardAnimations.Add(TileType.conv_eSsO, new ConveyorAnim(TileType.conv_eSsO));
            _boardAnimations.Add(TileType.conv_eNsE, new ConveyorAnim(TileType.conv_eNsE));
            _boardAnimations.Add(TileType.conv_eNsO, new ConveyorAnim(TileType.conv_eNsO));


            _boardAnimations.Add(TileType.conv_eEsN, new ConveyorAnim(TileType.conv_eEsN));
            _boardAnimations.Add(TileType.conv_eEsS, new ConveyorAnim(TileType.conv_eEsS));
            _boardAnimations.Add(TileType.conv_eOsN, new ConveyorAnim(TileType.conv_eOsN));
            _boardAnimations.Add(TileType.conv_eOsS, new ConveyorAnim(TileType.conv_eOsS));

            // Pushers
            _boardAnimations.Add(TileType.pous_tribord, new PusherAnim(TileType.pous_tribord));
            _boardAnimations.Add(TileType.pous_proue, new PusherAnim(TileType.pous_proue));
            _boardAnimations.Add(TileType.pous_poupe, new PusherAnim(TileType.pous_poupe));
            _boardAnimations.Add(TileType.pous_babord, new PusherAnim(TileType.pous_babord));

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the shared instance stored for key, or null when the type has no animation, so
        /// callers must check for null before using the result.
        /// </summary>
        public static IViewAnimation GetBoardAnimationFromType(TileType key)
        {
            IViewAnimation result = null;
            if (_boardAnimations.ContainsKey(key))
            {
                result = _boardAnimations[key];
            }

            return result;
        }

        /// <summary>
        /// Calls Reset on each stored animation; what Reset restores is defined by the
        /// AbstractViewAnimation base.
        /// </summary>
        public static void ResetAllAnimations()
        {
            foreach (IViewAnimation ba in _boardAnimations.Values)
                ba.Reset();
        }
        #endregion

        #region Pusher Imp.
        /// <summary>
        /// Animates a pusher by sliding the tile image outward over the frames, leaving a
        /// half-transparent white bar in the space it uncovers.
        /// </summary>
        public class PusherAnim : AbstractViewAnimation
        {
            protected TileType _tt;
            private List<Image> _animImages;

            public PusherAnim(TileType tt)
            {
                // Called before generateImages, whose frame loop and list capacity are sized by
                // FramesCount.
                SetMetronome(8, 3600);

                this._tt = tt;
                this._animImages = generateImages();

                // _it, from the base class, is pointed at the finished frame list, so it must be
                // set after generateImages.
                this._it = _animImages.GetEnumerator();
            }
            #region Generate imageRot Functions

            /// <summary>
            /// Shared by every PusherAnim; white at alpha 127 gives the half-transparent trail.
            /// </summary>
            static readonly Brush _br = new SolidBrush(Color.FromArgb(127, Color.White));

            // Create a sequence of images used to Animate one Pusher according to its type
            private List<Image> generateImages()
            {
                List<Image> result = new List<Image>(FramesCount);

                // Copied into a new Bitmap so the source image from TilesDef is left untouched;
                // this working copy is disposed once all frames are drawn.
                Image baseImg = new Bitmap(TilesDef.GetImageFromType(this._tt));

                int width = baseImg.Width;
                int height = baseImg.Height;

                for (int i = 0; i < FramesCount; i++)
                {
                    // Each frame starts from a blank bitmap of the tile's size, so whatever the
                    // shift pushes past an edge is clipped off.
                    Image animImg = new Bitmap(width, height);

                    using (Graphics g = Graphics.FromImage(animImg))
                    {
                        float dx = 0f;
                        float dy = 0f;

                        if (_tt == TileType.pous_tribord)
                        {
                            // The offset grows by a twelfth of the width per frame: with width 60,
                            // frame 0 moves 5 px and frame 7 moves 40 px. The bar fills the middle
                            // third of the height from the left edge up to the offset, which is
                            // the strip the image has moved away from.
                            dx = (i + 1) * (width / 12f);
                            g.FillRectangle(_br, new Rectangle(0, height / 3, (int)dx, height / 3));
                        }

                        else if (_tt == TileType.pous_babord)
                        {
                            // Mirror of tribord: the offset is negative and the bar starts at
                            // width + dx and runs to the right edge; with width 60, frame 0 covers
                            // x 55 onward.
                            dx = -(i + 1) * (width / 12f);
                            g.FillRectangle(_br, new Rectangle(width + (int)dx, height / 3, width, height / 3));
                        }

                        else if (_tt == TileType.pous_poupe)
                        {
                            // Same scheme along y: the image moves down and the bar fills the
                            // middle third of the width from the top.
                            dy = (i + 1) * (height / 12f);
                            g.FillRectangle(_br, new Rectangle(width / 3, 0, width / 3, (int)dy));

                        }
                        else
                        {
                            // Any type not matched above, pous_proue included, moves up, with the
                            // bar filling from height + dy downward.
                            dy = -(i + 1) * (height / 12f);
                            g.FillRectangle(_br, new Rectangle(width / 3, height + (int)dy, width / 3, height));
                        }

                        // The bar is painted first and the shifted tile drawn after it, so the
                        // tile covers the bar wherever they overlap.
                        g.TranslateTransform(dx, dy);
                        g.DrawImage(baseImg, new Point(0, 0));
                    }
                    result.Add(animImg);
                }

                baseImg.Dispose();
                return result;
            }
            #endregion

            protected override IEnumerable<Image> AnimatedImages()
            {
                return this._animImages;
            }
        }
        #endregion

        #region Conveyor Imp.
        /// <summary>
        /// Animates conveyors by painting a moving half-transparent white highlight over copies of
        /// the tile image; the kind of highlight depends on which group the type belongs to.
        /// </summary>
        public class ConveyorAnim : AbstractViewAnimation
        {
            protected TileType _tt;
            private List<Image> _animImages;

            public ConveyorAnim(TileType tt)
            {
                // As in PusherAnim, this comes before generateImages, which reads FramesCount.
                SetMetronome(8, 450);

                this._tt = tt;
                this._animImages = generateImages();

                this._it = _animImages.GetEnumerator();
            }

            #region Generate imageRot Functions
            // Create a sequence of images used to Animate one Tile according to its type
            private List<Image> generateImages()
            {
                List<Image> result = new List<Image>(FramesCount);

                Image baseImg = new Bitmap(TilesDef.GetImageFromType(this._tt));

                int width = baseImg.Width;
                int height = baseImg.Height;

                Image animImg = null;
                Graphics g = null;

                var whole = new Rectangle(0, 0, width, height);

                float angle = .0f;

                var startColor = Color.FromArgb(127, Color.White);
                // The highlight fades from white at alpha 127 to fully transparent white.
                var   endColor = Color.FromArgb( 0, Color.White);

                // Single surround colour for the PathGradientBrush used on angular conveyors.
                Color[] tranparent = {  Color.FromArgb(0, Color.White) };

                // Rotator branch: each frame lays a linear gradient whose angle turns a further
                // 45° per frame. The step is positive for pt_babord and negative for any other
                // rotator type; with eight frames the angles run 45°, 90°, … 360°.
                if (TilesOf.RotatorConveyors.Contains(this._tt))
                {
                    float deltaAngle = (this._tt == TileType.pt_babord) ? 45f : -45f;

                    for (int i = 0; i < FramesCount; i++)
                    {
                        animImg = baseImg.Clone() as Image;
                        g = Graphics.FromImage(animImg);

                        angle += deltaAngle;

                        var br = new LinearGradientBrush(whole, startColor, endColor, angle);
                        try 
                        {
                            // Focus 0.5 puts the brightest band across the middle of the tile,
                            // fading to transparent toward both ends; TileFlipXY mirrors the
                            // pattern wherever the fill reaches past the brush rectangle.
                            br.SetSigmaBellShape(.5f, 1);
                            br.WrapMode = WrapMode.TileFlipXY;

                            g.FillRectangle(br, whole);
                        }
                        finally { br.Dispose(); g.Dispose(); }

                        result.Add(animImg);
                    }
   
                }
     
                    else if (TilesOf.AngularConveyors.Contains(this._tt))
                {
                     // Angular branch: dpt holds one point per frame along a bent path. Each frame
                     // strokes the whole path with a pen whose glow is centred on that frame's
                     // point, so the bright spot travels along the bend.
                     var dpt = new PointF[FramesCount];
                     Boolean hoz = true;

                    float xlim = .0f;
                    float ylim = .0f;
                    
                    // xlim and ylim choose the mirroring: a nonzero xlim maps x to width − x, and
                    // a nonzero ylim maps y to height − y, turning one base shape into the other
                    // corners. An angular type not listed here keeps zero limits and hoz true,
                    // giving the conv_eSsE shape.
                    if (this._tt == TileType.conv_eSsE)
                    {
                        xlim = .0f;
                        ylim = .0f;

                        hoz = true;
                    }
                    else if (this._tt == TileType.conv_eSsO)
                    {
                        xlim = width;
                        ylim = .0f;

                        hoz = true;
                    }
                    else if (this._tt == TileType.conv_eNsE)
                    {
                        xlim = .0f;
                        ylim = height;

                        hoz = true;
                    }
                    else if (this._tt == TileType.conv_eNsO)
                    {
                        xlim = width;
                        ylim = height;

                        hoz = true;
                    }
                    else if (this._tt == TileType.conv_eEsS)
                    {
                        xlim = .0f ;
                        ylim = .0f;

                        hoz = false;
                    }
                    else if (this._tt == TileType.conv_eEsN)
                    {
                        xlim = .0f;
                        ylim = height;

                        hoz = false;
                    }
                    else if (this._tt == TileType.conv_eOsS)
                    {
                        xlim = width;
                        ylim = .0f;

                        hoz = false;
                    }
                    else if (this._tt == TileType.conv_eOsN)
                    {
                        xlim = width;
                        ylim = height;

                        hoz = false;
                    }
                    
                    // This shape runs from the bottom edge up and out to the right edge. With a
                    // 60×60 tile the points are (30,60), (30,50), (20,40), (20,30), (30,20),
                    // (40,20), (50,30), (60,30). Several terms divide as integers before the cast,
                    // so odd sizes round down.
                    if (hoz)
                    {
                        for (int i = 0; i < FramesCount; i++)
                        {
                            if (i<2)
                            {
                                dpt[i] = new PointF((float)(width / 2), (float)((6 - i) * height / 6));
                            }
                             else if (i<4)
                            {
                                dpt[i] = new PointF((float)width / 3, (float)((6 - i) * height / 6));   
                            }
                            else if (i<6)
                            {
                                dpt[i] = new PointF((float)((i-1) * width / 6), (float)height / 3);
                            }
                            else 
                            {
                                dpt[i] = new PointF((float)((i - 1) * width / 6), (float)(height / 2));   
                            }

                            if (xlim>.0) dpt[i].X = xlim - dpt[i].X;
                            if (ylim>.0) dpt[i].Y = ylim - dpt[i].Y;
                        }
                    }
                    else
                    {
                        // This shape runs from the right edge to the bottom edge. For a square
                        // tile it is the horizontal list in reverse order, so for 60×60 it starts
                        // at (60,30) and ends at (30,60).
                        for (int i = 0; i < FramesCount; i++)
                        {
                            if (i<2)
                            {
                                dpt[i] = new PointF((float)((6 - i) * width / 6), (float)(height / 2));
                            }
                             else if (i<4)
                            {
                                dpt[i] = new PointF((float)((6 - i) * width / 6), (float)height / 3);
                            }
                            else if (i<6)
                            {
                                dpt[i] = new PointF((float)width / 3, (float)((i-1) * height / 6));
                            }
                            else 
                            {
                                dpt[i] = new PointF((float)(width / 2), (float)((i - 1) * height / 6));
                            }

                            if (xlim>.0) dpt[i].X = xlim - dpt[i].X;
                            if (ylim>.0) dpt[i].Y = ylim - dpt[i].Y;
                        }
                    }

                    // The path is the whole tile rectangle, so each gradient fades from its centre
                    // point out to the tile's edges.
                    GraphicsPath gp = new GraphicsPath();
                    gp.AddRectangle(whole);
                    
                    for (int i = 0; i < FramesCount; i++) 
                    {
                        animImg = baseImg.Clone() as Image;
                           
                        using (Brush br = new PathGradientBrush(gp))
                        {
                            var pbr = br as PathGradientBrush;

                            pbr.CenterColor = startColor;
                            // Only CenterPoint changes between frames; the stroked curve stays the
                            // same.
                            pbr.CenterPoint = dpt[i];
                            pbr.SurroundColors = tranparent; 

                            // The pen width is a third of width plus height, which is 40 px for a
                            // 60×60 tile. DrawCurve passes a cardinal spline through all of dpt on
                            // every frame.
                            using (var tsp = new Pen(pbr, (width + height) / 3f))
                            using (var  gfx = Graphics.FromImage(animImg))
                            {
                                gfx.DrawCurve(tsp, dpt );
                            }
                        

                    }
                        result.Add(animImg);
                }
                    // gp is used by every frame's brush, so it is disposed only after the loop.
                    gp.Dispose();
                }

                else
                {

                // Gradient direction per straight conveyor, in GDI+ degrees (0 points along +x, 90
                // along +y), the way the belt runs. eNOsE shares eOsE's 0°, and any other type keeps
                // 0°.
                if      ( this._tt == TileType.conv_eEsO) angle = 180f;
                else if (this._tt == TileType.conv_eOsE  || this._tt == TileType.conv_eNOsE) angle = .0f;
                else if (this._tt == TileType.conv_eNsS) angle = 90f;
                else if (this._tt == TileType.conv_eSsN) angle = 270f;
                    
                    // Straight branch: mul is the position of the bell's peak along the gradient,
                    // starting at 0.1 and stepping by 0.8/FramesCount while below 0.9, so the
                    // bright band slides across the tile in the gradient direction; with
                    // FramesCount 8 the step is 0.1.
                    for (float mul = .1f; mul < 0.9f ; mul+= .8f / FramesCount) 
                    {
                        animImg = baseImg.Clone() as Image;

                        g = Graphics.FromImage(animImg);

                        using (var br = new LinearGradientBrush(whole, startColor, endColor, angle))
                        {
                            br.SetSigmaBellShape(mul, .9f);
                            br.WrapMode = WrapMode.TileFlipXY;

                            g.FillRectangle(br, whole);
                        }
                        g.Dispose();

                        result.Add(animImg);
                    }
                }

                // Only the working copy is disposed; the frame bitmaps stay in the returned list
                // for the life of the animation.
                baseImg.Dispose();
                return result;
            }
            #endregion

            /// <summary>
            /// Hands the prebuilt frames to the base class; the same list is returned on every
            /// call.
            /// </summary>
            protected override IEnumerable<Image> AnimatedImages()
            {
                return this._animImages;
            }
        }
        #endregion
    }
}
