using System;
using System.Drawing;
using TORRERIA;

namespace DR2DSTG_LIB.Strategy {
    /// <summary>
    /// One share of this interface will be provided for each actual player while the game is running. 
    /// Whatever is the level of the VirtualPlayGround expecting to display the game currently played, a strategy share will be exist for each pawn.
    /// This way the VirtualPlayGround knows what are the background color the pawn face of each strategy sent in parameter.
    /// </summary>
    public interface IAvatar {
        /// <summary>
        /// Any player will provide at the booting request one background color that will be plot behind the player's pseudo.
        /// </summary>
        Color BackgroundColor { get; set; }
        /// <summary>
        /// Any player will provide at the booting request one image that will be plot above the player's pseudo.
        /// </summary>
        Image BigFace { get; set; }
        /// <summary>
        /// Any player will provide at the booting request one image that will be plot above the player's pseudo.
        /// </summary>
        Image PawnFace { get; set; }
        /// <summary>
        /// Any player will be prompted for a pseudo at the booting request. This pseudo will be plot aside the player's pawn.
        /// </summary>
        String Pseudo { get; set; }
    }
}
