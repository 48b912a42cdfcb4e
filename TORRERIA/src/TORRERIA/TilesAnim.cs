/*
 * Builds one shared animation object per animated tile type and hands it out on request.
 * Conveyors, including the two rotator types, get a ConveyorAnim, and the four pusher types get a
 * PusherAnim. Each object copies its tile image at construction and gets a lazy enumerator over
 * its frames, so no frame is drawn until something advances that enumerator. Each frame is a new
 * image: either a blank bitmap with the tile drawn shifted, or a clone of the tile with a
 * half-transparent white gradient painted over it. The frames are handed to whatever consumes the
 * enumeration.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Media.AnimationUtils;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TORRERIA
{
    public static class TilesAnim
    {
        /// <summary>
        /// Holds one instance per tile type, so every board tile of a given type shares the same
        /// animation object and its frame position.
        /// </summary>
        private static Dictionary<TileType, IViewAnimation> _boardAnimations;

        /// <summary>
        /// Building these objects loads every listed tile image through TilesDef.GetImageFromType,
        /// so those images must resolve the first time this class is touched. Otherwise the static
        /// initialisation fails and every later use of the class throws
        /// TypeInitializationException.
        /// </summary>
        static TilesAnim()
        {
            _boardAnimations = new Dictionary<TileType, IViewAnimation>();
            _boardAnimations.Add(TileType.conv_eEsO, new ConveyorAnim(TileType.conv_eEsO));
            _boardAnimations.Add(TileType.conv_eSsN, new ConveyorAnim(TileType.conv_eSsN));
            _boardAnimations.Add(TileType.conv_eOsE, new ConveyorAnim(TileType.conv_eOsE));
            _boardAnimations.Add(TileType.conv_eNOsE, new ConveyorAnim(TileType.conv_eNOsE));
            _boardAnimations.Add(TileType.conv_eNsS, new ConveyorAnim(TileType.conv_eNsS));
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
            _boardAnimations.Add(TileType.pous_tribord, new PusherAnim(TileType.pous_tribord));
            _boardAnimations.Add(TileType.pous_proue, new PusherAnim(TileType.pous_proue));
            _boardAnimations.Add(TileType.pous_poupe, new PusherAnim(TileType.pous_poupe));
            _boardAnimations.Add(TileType.pous_babord, new PusherAnim(TileType.pous_babord));
        }
        /// <summary>
        /// Returns the shared instance for animated types and null for every other type, such as
        /// walls or neutral tiles; callers must handle the null.
        /// </summary>
        public static IViewAnimation GetBoardAnimationFromType(TileType key)
        {
            IViewAnimation ret = null;

            if (_boardAnimations.ContainsKey(key))
            {
                ret = _boardAnimations[key];
            }

            return ret;
        }
        /// <summary>
        /// Calls Reset on every registered animation, so all conveyors and pushers are put back
        /// together rather than one by one.
        /// </summary>
        public static void ResetAllAnimations()
        {
            foreach (IViewAnimation va in _boardAnimations.Values)
            {
                va.Reset();
            }
        }

        //=====Cette classe correspond aux effets d'animation sur nos tuiles.
        public class PusherAnim : AbstractViewAnimation
        {
            /// <summary>
            /// Selects which of the directional drawing branches AnimatedImages follows.
            /// </summary>
            protected TileType _tt;

            public PusherAnim(TileType tt)
            {
                _tt = tt;
                Image img = TilesDef.GetImageFromType(tt);
                // The tile is copied into a new Bitmap, so a later change to the catalogue image
                // does not reach an animation that already exists.
                _img = new Bitmap(img);
                _width = _img.Width;
                _height = _img.Height;
                _it = AnimatedImages().GetEnumerator();
                this.DurationMS = 450;
            }

            /// <summary>
            /// Produces eight frames in which the tile slides out from one edge, trailing a
            /// half-transparent white bar across the middle third of the tile.
            /// </summary>
            protected override IEnumerable<Image> AnimatedImages()
            {
                Image frame = null;
                int x = 0;
                var rect = new Rectangle(0, 0, _width, _height);
                Brush brush = new SolidBrush(Color.FromArgb(127, Color.White));

                for (x = 0; x < 8; x++)
                {
                    frame = null;

                    // A new bitmap of this size starts fully transparent, so only the bar and the
                    // shifted tile show in the frame.
                    frame = new Bitmap(_width, _height);

                    using (var g = Graphics.FromImage(frame))
                    {
                        float dx = 0;
                        float dy = 0;
                        if (_tt == TileType.pous_tribord)
                        {
                            // The offset grows by a twelfth of the width per frame. With a
                            // 96-pixel tile the step is 8, so the eight frames shift the tile by
                            // 8, 16 and so on up to 64 pixels to the right.
                            dx = (x + 1) * ((float)_width / 12);
                            g.FillRectangle(brush, new Rectangle(0, _height / 3, (int)dx, _height / 3));
                        }
                        else if (_tt == TileType.pous_babord)
                        {
                            // Negative offset: the bar is anchored at the right edge, starting at
                            // width + dx, and the tile moves left.
                            dx = -(x + 1) * ((float)_width / 12);
                            g.FillRectangle(brush, new Rectangle(_width + (int)dx, _height / 3, _width, _height / 3));
                        }
                        else if (_tt == TileType.pous_poupe)
                        {
                            // Vertical case: the bar grows down from the top edge and the tile
                            // moves down by the same amount.
                            dy = (x + 1) * ((float)_height / 12);
                            g.FillRectangle(brush, new Rectangle(_width / 3, 0, _width / 3, (int)dy));
                        }
                        else
                        {
                            // Any type not matched above, such as pous_proue, moves upward, with
                            // the bar anchored at the bottom edge.
                            dy = -(x + 1) * ((float)_height / 12);
                            g.FillRectangle(brush, new Rectangle(_width / 3, _height + (int)dy, _width / 3, _height));
                        }

                        // The translation is applied after the bar is painted, so only the tile is
                        // shifted. The part of the tile pushed past the frame edge is cut off.
                        g.TranslateTransform(dx, dy);
                        g.DrawImage(_img, new Point(0, 0));
                    }

                    // Each yielded bitmap is new and belongs to the consumer of the enumeration.
                    yield return frame;
                }
                brush.Dispose();

                yield break;
            }


        }

        //=====Cette classe correspond aux effets d'animation sur nos tuiles.
        public class ConveyorAnim : AbstractViewAnimation
        {
            protected TileType _tt;

            /// <summary>
            /// Same setup as PusherAnim: it copies the catalogue image, records its size and
            /// creates the lazy frame enumerator.
            /// </summary>
            public ConveyorAnim(TileType tt)
            {
                _tt = tt;
                Image img = TilesDef.GetImageFromType(tt);
                _img = new Bitmap(img);
                _width = _img.Width;
                _height = _img.Height;
                _it = AnimatedImages().GetEnumerator();
                this.DurationMS = 450;
            }

            /// <summary>
            /// Chooses one of three effects by tile type: a rotating linear highlight for rotators,
            /// a glow moving along a curve for corner conveyors, and a sliding band for straight
            /// conveyors.
            /// </summary>
            protected override IEnumerable<Image> AnimatedImages()
            {
                Image frame = null;
                Graphics g = null;
                int x = 0;
                float y = 0.1f;
                var rect = new Rectangle(0, 0, _width, _height);
                float angle = 0f;
                var d = Color.FromArgb(127, Color.White);
                var d2 = Color.FromArgb(0, Color.White);
                Color[] surroundColors1 = new Color[] { Color.FromArgb(0, Color.White) };

                if (TilesOf.RotatorConveyors.Contains(this._tt))
                {
                    float angleInCrescend;
                    // pt_babord turns the gradient by +45 degrees per frame and any other rotator
                    // by -45.
                    if (this._tt == TileType.pt_babord)
                    {
                        angleInCrescend = 45;
                    }
                    else
                    {
                        angleInCrescend = -45;
                    }

                    // Créer 8 images, chacune avec un décalage différent
                    for (x = 0; x < 8; x++)
                    {
                        frame = null;


                        // Applique le dégradé avec décalage sur l'image
                        frame = _img.Clone() as Image;
                        g = Graphics.FromImage(frame);
                        // The angle is added before drawing, so over eight frames it runs 45, 90,
                        // and so on up to 360, completing one full turn (or the negative
                        // equivalent).
                        angle += angleInCrescend;
                        using (LinearGradientBrush lgradBrush1 = new LinearGradientBrush(rect, d, d2, angle))
                        {
                            // A bell-shaped falloff with its focus at 0.5 puts full intensity at
                            // the middle of the gradient span, fading to transparent at both ends.
                            lgradBrush1.SetSigmaBellShape(0.5f, 1);
                            lgradBrush1.WrapMode = WrapMode.TileFlipXY;
                            g.FillRectangle(lgradBrush1, rect);
                        }
                        g.Dispose();

                        yield return frame;
                    }
                }
                else if (TilesOf.AngularConveyors.Contains(this._tt))
                {
                    // Applique le dégradé avec décalage sur l'image
                    PointF[] surroundPoints = new PointF[8];
                    bool dirWay1 = true;
                    float xShift = 0, yShift = 0;

                    // The types are mirror images of two base layouts. dirWay1 picks the base
                    // curve: true for layouts that start at the bottom middle and end at the right
                    // middle, false for the reverse. A non-zero shift mirrors that axis. A type
                    // matching none keeps the eSsE layout.
                    if (_tt ==  TileType.conv_eSsE) { xShift = 0; yShift = 0; dirWay1 = true; }
                    else if (_tt == TileType.conv_eSsO) { xShift = _width; yShift = 0; dirWay1 = true; }
                    else if (_tt == TileType.conv_eNsE) { xShift = 0; yShift = _height; dirWay1 = true; }
                    else if (_tt == TileType.conv_eNsO) { xShift = _width; yShift = _height; dirWay1 = true; }
                    else if (_tt == TileType.conv_eEsS) { xShift = 0; yShift = 0; dirWay1 = false; }
                    else if (_tt == TileType.conv_eEsN) { xShift = 0; yShift = _height; dirWay1 = false; }
                    else if (_tt == TileType.conv_eOsS) { xShift = _width; yShift = 0; dirWay1 = false; }
                    else if (_tt == TileType.conv_eOsN) { xShift = _width; yShift = _height; dirWay1 = false; }

                    if (dirWay1)
                    {
                        // Integer division applies in several terms. For a 96x96 tile this gives
                        // (48,96), (48,80), (32,64), (32,48), (48,32), (64,32), (80,48), (96,48):
                        // a curve from the bottom middle to the right middle.
                        for (int i = 0; i < 8; i++)
                        {
                            if (i < 2)
                            {
                                surroundPoints[i] = new PointF(_width / 2, ((6 - i) * _height) / 6);
                            }
                            else if (i < 4)
                            {
                                surroundPoints[i] = new PointF(_width / 3f, ((6 - i) * _height) / 6);
                            }
                            else if (i < 6)
                            {
                                surroundPoints[i] = new PointF(((i - 1) * _width) / 6, _height / 3f);
                            }
                            else
                            {
                                surroundPoints[i] = new PointF(((i - 1) * _width) / 6, _height / 2);
                            }

                            // Mirroring is value = size - value. For example, with xShift = 96,
                            // the point (32,64) becomes (64,64), which turns the curve toward the
                            // left edge instead.
                            if (xShift > 0)
                            {
                                surroundPoints[i].X = xShift - surroundPoints[i].X;
                            }
                            if (yShift > 0)
                            {
                                surroundPoints[i].Y = yShift - surroundPoints[i].Y;
                            }
                        }
                    }
                    else
                    {
                        // Same eight points in the reverse order for a 96x96 tile, from (96,48) at
                        // the right middle to (48,96) at the bottom middle.
                        for (int i = 0; i < 8; i++)
                        {
                            if (i < 2)
                            {
                                surroundPoints[i] = new PointF(((6 - i) * _width) / 6, _height / 2);
                            }
                            else if (i < 4)
                            {
                                surroundPoints[i] = new PointF(((6 - i) * _width) / 6, _height / 3f);
                            }
                            else if (i < 6)
                            {
                                surroundPoints[i] = new PointF(_width / 3f, ((i - 1) * _height) / 6);
                            }
                            else 
                            {
                                surroundPoints[i] = new PointF(_width / 2, ((i - 1) * _height) / 6);
                            }

                            if (xShift > 0)
                            {
                                surroundPoints[i].X = xShift - surroundPoints[i].X;
                            }
                            if (yShift > 0)
                            {
                                surroundPoints[i].Y = yShift - surroundPoints[i].Y;
                            }
                        }
                    }
                    // The gradient brush spans the whole tile rectangle; only its centre moves
                    // from frame to frame.
                    var gPath = new GraphicsPath();
                    gPath.AddRectangle(rect);

                    for (x = 0; x < 8; x++)
                    {
                        frame = null;


                        // Applique le dégradé avec décalage sur l'image
                        frame = _img.Clone() as Image;
                        using (PathGradientBrush pthGrBrush = new PathGradientBrush(gPath))
                        {
                            pthGrBrush.CenterColor = d;
                            // Frame x puts the bright centre on the x-th curve point, so the glow
                            // travels along the belt across the eight frames.
                            pthGrBrush.CenterPoint = surroundPoints[x];
                            pthGrBrush.SurroundColors = surroundColors1;
                            // A pen a third of width plus height wide (64 pixels for a 96x96 tile)
                            // draws the curve through all eight points, so the glow fills a broad
                            // band along the belt.
                            using (Pen p2 = new Pen(pthGrBrush, ((_width + _height) / 3f)))
                            using (Graphics g2 = Graphics.FromImage(frame))
                            {
                                g2.DrawCurve(p2, surroundPoints);
                            }
                        }

                        yield return frame;
                    }
                    gPath.Dispose();

                }
                else
                {
                    // This only picks the gradient axis, the way the belt runs; an unmatched type keeps
                    // angle 0.
                    if (this._tt == TileType.conv_eEsO)
                    {
                        angle = 180f;
                    }
                    else if ((this._tt == TileType.conv_eOsE) || (this._tt == TileType.conv_eNOsE))
                    {
                        angle = 0f;
                    }
                    else if (this._tt == TileType.conv_eNsS)
                    {
                        angle = 90f;
                    }
                    else if (this._tt == TileType.conv_eSsN)
                    {
                        angle = 270f;
                    }

                    // Moving the bell focus from 0.1 toward 0.9 slides the brightest stripe along
                    // the gradient axis. With angle 90 the axis points down, so the stripe moves
                    // from top to bottom.
                    for (y = 0.1f; y < 0.9f; y += 0.1f)
                    {
                        frame = null;


                        // Applique le dégradé avec décalage sur l'image
                        frame = _img.Clone() as Image;
                        g = Graphics.FromImage(frame);
                        using (LinearGradientBrush lgradBrush1 = new LinearGradientBrush(rect, d, d2, angle))
                        {
                            // A peak scale of 0.9 keeps the band's centre slightly below the full
                            // half-transparent white.
                            lgradBrush1.SetSigmaBellShape(y, 0.9f);
                            lgradBrush1.WrapMode = WrapMode.TileFlipXY;
                            g.FillRectangle(lgradBrush1, rect);
                        }
                        g.Dispose();

                        yield return frame;
                    }
                }

                yield break;
            }
        }
    }
}
