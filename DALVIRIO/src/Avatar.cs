/*
 * Holds a player's avatar: a background color, a large face image, a small pawn image and a
 * display name, exposed through IAvatar. Each constructor fills only the parts it is given. The
 * id-based constructor builds a whole avatar from a fixed set of eight colors and eight embedded
 * pictures.
 */
using System.Drawing;

using DR2DSTG_LIB.Strategy;

namespace DALVIRIO
{
    public class Avatar : IAvatar
    {
        public Color BackgroundColor { get; set; }
        public Image BigFace { get; set; }
        public Image PawnFace { get; set; }
        public string Pseudo { get; set; }

        public Avatar(Color backgroundColor) // No Pic
        {
            BackgroundColor = backgroundColor;
        }

        public Avatar(Color backgroundColor, Image bigImg) // BigPic only
        {
            BackgroundColor = backgroundColor;
            BigFace = bigImg;
        }

        public Avatar(string pseudo, Color backgroundColor, Image bigImg, Image pawnFace)
        {
            BackgroundColor = backgroundColor;
            BigFace = bigImg;
            PawnFace = pawnFace;
            Pseudo = pseudo;
        }

        /// <summary>
        /// idxRef is one-based and must be 1 to 8, because it indexes the eight-entry palette and
        /// picture arrays. For example, idxRef 3 gives LawnGreen and the third picture. playerId
        /// only feeds the display name.
        /// </summary>
        public Avatar(ushort playerId, int idxRef) // Big self-generated : images redimensionnées en 96x96
        {
            Color[] palette = {
                Color.SteelBlue, Color.Yellow, Color.LawnGreen, Color.Cyan,
                Color.DarkMagenta, Color.DeepPink, Color.Tomato, Color.Lavender
            };
            Image[] imgLarge = {
                Properties.Resources.fc_220x200, Properties.Resources.geek_600x600, Properties.Resources.tineye_300x300,
                Properties.Resources.robot13_256x256, Properties.Resources.robot16__592x592,
                Properties.Resources.robot18_233x233, Properties.Resources.robot19_744x744, Properties.Resources.robot20_220x220
            };
            Image[] imgSmall = new Image[8];
            BackgroundColor = palette[idxRef - 1];
            // The chosen picture is scaled into a new 96x96 bitmap, so BigFace keeps its own
            // pixels after the resource images are disposed just below.
            BigFace = new Bitmap(96, 96);
            using (Graphics gImg = Graphics.FromImage(BigFace))
                gImg.DrawImage(imgLarge[idxRef - 1], new Rectangle(0, 0, 96, 96));
            foreach (Image img in imgLarge) img.Dispose();
            PawnFace = imgSmall[idxRef - 1]; // null
            Pseudo = string.Format("Mécanoïd #{0}", playerId);
        }
    }
}
