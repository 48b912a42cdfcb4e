/*
 * Builds all frames of a board fade animation up front, in the constructor. Each frame is a copy
 * of the source image drawn at a stepped opacity, fading in from transparent or out from opaque. A
 * soft white sheen lies over it, and the sheen's gradient angle turns a full circle across the
 * frames. The base animation class then plays the list once, through AnimatedImages and the
 * enumerator stored in the constructor.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace DALVIRIO
{
    public class BoardMutatingAnimation : Media.AnimationUtils.AbstractViewAnimation
    {
        public enum FadeMode
        {
            FadeOut,
            FadeIn
        }

        private static readonly Color colFrom = Color.FromArgb(127, Color.White);
        private static readonly Color colTo   = Color.FromArgb(0, Color.White);
        private static readonly Color[] surroundColors = new Color[] { Color.FromArgb(0, Color.White) };

        private List<Image> _animImages;

        public BoardMutatingAnimation(Image srcImg, FadeMode fadeMode)
        {
            IterationCount = 1;
            SetMetronome(8, 2000);
            _animImages = generateImages(srcImg, fadeMode);
            _it = _animImages.GetEnumerator();
        }

        private List<Image> generateImages(Image srcImg, FadeMode fadeMode)
        {
            List<Image> images = new List<Image>(FramesCount);

            // Dividing by FramesCount - 1 makes the first and last frames land exactly on the end
            // values. With 8 frames, alpha steps by 1/7 from 0 to 1, and the angle steps by about
            // 51.4 degrees from 0 to 360.
            float alphaIncrement = (1.0f / (FramesCount - 1));
            float angleIncrement = 360.0f / (FramesCount - 1);
            Rectangle r = new Rectangle(0, 0, srcImg.Width, srcImg.Height);
            float angle = 0.0f;
            float alpha = (fadeMode == FadeMode.FadeIn) ? 0.0f : 1.0f;
            Image frameImg;
            for (int k = 0; k < FramesCount; ++k)
            {
                frameImg = srcImg.Clone() as Image;
                using (Graphics g = Graphics.FromImage(frameImg))
                {
                    // The clone still holds the full-opacity source pixels, so it is cleared
                    // first. Without this, the faded draw would land on an opaque copy and no fade
                    // would show.
                    g.Clear(Color.Transparent);

                    ColorMatrix cm = new ColorMatrix();
                    // The matrix leaves the color channels and the constant term unchanged, while
                    // Matrix33 scales each pixel's alpha by the current frame opacity.
                    cm.Matrix00 = cm.Matrix11 = cm.Matrix22 = cm.Matrix44 = 1.0f;
                    cm.Matrix33 = alpha;
                    ImageAttributes attr = new ImageAttributes();
                    attr.SetColorMatrix(cm);
                    g.DrawImage(srcImg, new Rectangle(0, 0, srcImg.Width, srcImg.Height), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel, attr);
                    attr.Dispose();

                    // The gradient runs from half-opaque white to transparent, and the bell shape
                    // puts the brightest band in the middle of the rectangle. The per-frame angle
                    // rotates this band.
                    using (LinearGradientBrush br = new LinearGradientBrush(r, colFrom, colTo, angle, false))
                    {
                        // Fine tune the brush.
                        br.SetSigmaBellShape(0.5f, 1.0f);
                        br.WrapMode = WrapMode.TileFlipXY;

                        g.FillRectangle(br, r);
                    }

                    angle += angleIncrement;
                    // Stepped after the frame is drawn, so the first frame shows the starting
                    // alpha and the last one the final alpha.
                    if (fadeMode == FadeMode.FadeIn)
                        alpha += alphaIncrement;
                    else
                        alpha -= alphaIncrement;

                    images.Add(frameImg);
                }
            }

            return images;
        }

        protected override IEnumerable<Image> AnimatedImages()
        {
            return _animImages;
        }
    }
}
