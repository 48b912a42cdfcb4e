/*
 * Gives lazy access to the assembly's embedded resource set, TORRERIA.Properties.Resources,
 * through one shared ResourceManager that is created on the first read of the property and reused
 * afterwards.
 */
using System.Resources;

namespace TORRERIA.Properties
{
    /// <summary>
    /// The library's resources (Resources.resx): the tile pictures and laserDamages.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("TORRERIA.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }
    }
}
