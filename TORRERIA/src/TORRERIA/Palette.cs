using System.Drawing;

namespace TORRERIA
{

    /// <summary>
    /// Colors from palette 'Aero', named by loose match with Visual studio default olors
    /// </summary>
    public static class Palette
    {
        /// <summary>
        /// Taken from system caption gradient colors rather than fixed RGB values.
        /// </summary>
        public static Color BlueLight = Color.FromKnownColor(KnownColor.GradientInactiveCaption);
        public static Color BlueMedium = Color.FromKnownColor(KnownColor.GradientActiveCaption);
    }
}
