/*
 * Loads a game's visual and audio theme from XML and applies it, keeping named Style objects
 * inside one process-wide instance. Load resolves file paths against the directory of the game
 * file and pushes tiles from the assets file straight into TilesDef. It puts top-level sounds in
 * the default style and each Style element's soundtracks in a style keyed by its name. applyStyle
 * then rebuilds TilesDef from the default style's tiles, overlaid by the chosen style's tiles.
 * Load does not remove earlier styles, so call Clear first to start over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using TORRERIA;

namespace DALVIRIO.Games
{
    [Serializable]
    public class Theme
    {
        public static Theme Self { get { return _self; } }

        /// <summary>
        /// Clear stores the default style under String.Empty, so every lookup through this key
        /// finds that style only while the field still equals String.Empty.
        /// </summary>
        public static String DefaultStyleKey = String.Empty;

        private Theme()
        {
            this._styles = new Dictionary<string, Style>();
            Clear();
        }

        /// <summary>
        /// Throws KeyNotFoundException if the current key names no stored style.
        /// </summary>
        public Style CurrentStyle { get { return _styles[_currentStyleKey]; } }
        public String CurrentStyleIndex { get { return _currentStyleKey; } }

        /// <summary>
        /// Leaves exactly one style, the default, and makes it current. Load and applyStyle both
        /// index the default style and need it to be present.
        /// </summary>
        public void Clear()
        {
            _styles.Clear();
            _styles.Add(String.Empty, new Style(Theme.DefaultStyleKey));
            _currentStyleKey = Theme.DefaultStyleKey;
        }
        public void LoadFromFile(String filePath) { }
        public void Load(XmlElement eGameTheme, String xgpFilePath)
        {
            // Relative paths in the theme and its sound entries are resolved against this
            // directory, so it must be set before the parse helpers run.
            _rootFilePath = System.IO.Path.GetDirectoryName(xgpFilePath);

            XmlElement eAssets = (XmlElement)eGameTheme.SelectSingleNode("Assets");
            String xgaFilePath;
            if (eAssets != null)
            {
                xgaFilePath = eAssets.GetAttribute("file");
                xgaFilePath = System.IO.Path.Combine(_rootFilePath, xgaFilePath);
                // Tiles from the assets file go straight into TilesDef, not into any style. A
                // missing file skips tile loading; a file that fails to load fails the game's load.
                if (File.Exists(xgaFilePath))
                {
                    Exception tex = LoadTilesFromExternalResources(xgaFilePath);
                    if (tex != null) throw tex;
                }

            }
            // Sound effects and soundtracks placed directly under the theme element go into the
            // default style; a repeated key overwrites the earlier path.
            XmlNodeList eSoundeffects = eGameTheme.SelectNodes("SoundEffect");
            foreach (XmlElement eSndEfct in eSoundeffects) parseSoundEffect(eSndEfct, _styles[DefaultStyleKey]);


            XmlNodeList eSoundtracks = eGameTheme.SelectNodes("Soundtrack");
            foreach (XmlElement eSndtrack in eSoundtracks)
                parseSoundtrack(eSndtrack, _styles[DefaultStyleKey]);

            XmlNodeList eStyles = eGameTheme.SelectNodes("Style");
            foreach (XmlElement eStyl in eStyles)
            {
                // GetAttribute yields an empty string when name is missing, so an unnamed Style
                // merges its soundtracks into the default style. A name that appears twice reuses
                // the same Style.
                String sKey = eStyl.GetAttribute("name");
                if (sKey == null) sKey = String.Empty;
                if (!_styles.ContainsKey(sKey)) _styles.Add(sKey, new Style(sKey));
                Style s = _styles[sKey];
                eSoundtracks = eStyl.SelectNodes("Soundtrack");
                foreach (XmlElement eSndtrack in eSoundtracks)
                    parseSoundtrack(eSndtrack, s);
            }

        }
        public void applyStyle(String styleKey)
        {
            // An unknown key is ignored without error.
            if (_styles.Keys.Contains(styleKey))
                applyStyle(_styles[styleKey]);
        }
        private void applyStyle(Style style)
        {
            // Starts from a reset table, then writes the default style's tiles and then the chosen
            // style's tiles, so for a key present in both, the chosen style's image wins. Applying
            // the default style itself writes the same entries twice.
            TilesDef.Reset();
            List<Style> li = new List<Style>();
            li.Add(_styles[DefaultStyleKey]);
            li.Add(style);
            foreach (Style stl in li)
            {
                if (stl != null)
                {
                    // Returns the tile entries, without their prefix.
                    Dictionary<String, String> dico = stl.getAllTilesAssets();
                    foreach (KeyValuePair<String, String> kvp in dico)
                        TilesDef.SetImageFromExternalResource(kvp.Key, kvp.Value);
                }
            }
        }

        private void parseSoundtrack(XmlElement eSoundtrack, Style style)
        {
            String stKey = eSoundtrack.GetAttribute("key");
            String stPathFile = eSoundtrack.GetAttribute("file");
            // An empty or missing file attribute is stored as an empty path. Otherwise the path is
            // joined to the root directory, and Path.Combine keeps an absolute file path as given.
            if (!String.IsNullOrEmpty(stPathFile))
                stPathFile = System.IO.Path.Combine(this._rootFilePath, stPathFile);
            style.addSoundtrack(stKey, stPathFile);
        }
        private void parseSoundEffect(XmlElement eSoundEffect, Style style)
        {
            String stKey = eSoundEffect.GetAttribute("key");
            String stPathFile = eSoundEffect.GetAttribute("file");
            if (!String.IsNullOrEmpty(stPathFile))
                stPathFile = System.IO.Path.Combine(this._rootFilePath, stPathFile);
            style.addSoundEffect(stKey, stPathFile);
        }
        /// <summary>
        /// Gathers an assets file's tiles into the given style instead of into TilesDef. It returns
        /// null on success and returns a FileLoadException on failure rather than throwing it; a
        /// parse error is wrapped together with its full text.
        /// </summary>
        private Exception parseAssets(String xgaFilePath, Style style)
        {
            Exception ex = null;
            if (File.Exists(xgaFilePath))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, the document cannot fetch external resources such as DTDs
                    // while it loads.
                    doc.XmlResolver = null;
                    doc.Load(xgaFilePath);
                    XmlElement eGameboard = (XmlElement)doc.SelectSingleNode("//Gameboard");
                    String stGameboardPath = eGameboard != null ? eGameboard.GetAttribute("path") : String.Empty;
                    // Tile images live under the Gameboard element's path, taken relative to the
                    // assets file; with no Gameboard element, the assets file's own directory is
                    // used.
                    stGameboardPath = System.IO.Path.Combine(Path.GetDirectoryName(xgaFilePath), stGameboardPath);
                    foreach (XmlElement eTile in doc.SelectNodes("//Tile"))
                    {
                        String stgKey = eTile.GetAttribute("key");
                        // Example: an assets file in assets, a Gameboard path of board and a tile
                        // file of grass give assets/board/grass.png. The .png extension is always
                        // appended.
                        String stPathFile = Path.Combine(stGameboardPath, eTile.GetAttribute("file") + ".png");
                        if (!String.IsNullOrEmpty(stPathFile))
                            style.addTileAsset(stgKey, stPathFile);
                    }
                }
                catch (Exception xex)
                {
                    ex = new FileLoadException(String.Format("The file '{0}' has invalid element: {1}", xgaFilePath, xex.ToString()));
                }
            }
            else
                ex = new FileLoadException(String.Format("The file '{0}' was not found!", xgaFilePath));
            return ex;
        }
        /// <summary>
        /// Uses the same Gameboard path and tile lookup as parseAssets, but each tile image goes
        /// straight to TilesDef under its key. It follows the same return convention: null on
        /// success, an exception on failure.
        /// </summary>
        private Exception LoadTilesFromExternalResources(String xgaFilePath)
        {
            Exception ex = null;
            if (File.Exists(xgaFilePath))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(xgaFilePath);
                    XmlElement eGameboard = (XmlElement)doc.SelectSingleNode("//Gameboard");
                    String stGameboardPath = eGameboard != null ? eGameboard.GetAttribute("path") : String.Empty;
                    stGameboardPath = System.IO.Path.Combine(Path.GetDirectoryName(xgaFilePath), stGameboardPath);
                    foreach (XmlElement eTile in doc.SelectNodes("//Tile"))
                    {
                        String stgKey = eTile.GetAttribute("key");
                        String stPathFile = eTile.GetAttribute("file");
                        TilesDef.SetImageFromExternalResource(stgKey, Path.Combine(stGameboardPath, stPathFile + ".png"));
                    }
                }
                catch (Exception xex)
                {
                    ex = new FileLoadException(String.Format("The file '{0}' has invalid element: {1}", xgaFilePath, xex.ToString()));
                }
            }
            else
                ex = new FileLoadException(String.Format("The file '{0}' was not found!", xgaFilePath));
            return ex;
        }

        #region Style
        /// <summary>
        /// Keeps all of a style's resources in one dictionary and tells their kinds apart by a key
        /// prefix: TileAsset#, SoundEffect# or Soundtrack#. Each add replaces any existing path for
        /// the same key, and each get returns null when the key is absent.
        /// </summary>
        [Serializable]
        public class Style
        {
            private String _name;
            private Dictionary<String, String> _elements;
            public Style(String name)
            {
                _name = name;
                _elements = new Dictionary<string, string>();
            }
            public void addTileAsset(String stKey, String stPathFile)
            {
                String _stKey = "TileAsset#" + stKey;
                if (!_elements.ContainsKey(_stKey))
                    _elements.Add(_stKey, stPathFile);
                else
                    _elements[_stKey] = stPathFile;
            }
            public String getTileAsset(String stKey)
            {
                String _stKey = "TileAsset#" + stKey;
                if (!_elements.ContainsKey(_stKey)) return null;
                return _elements[_stKey];
            }
            public Dictionary<String, String> getAllTilesAssets()
            {
                Dictionary<String, String> dico = new Dictionary<string, string>();
                foreach (String stKey in _elements.Keys)
                {
                    String key = stKey;
                    if (!key.StartsWith("TileAsset#")) continue;
                    // 10 is the length of TileAsset#, so a stored key TileAsset#wall is returned
                    // as wall.
                    key = key.Substring(10);
                    String file = _elements[stKey];

                    dico.Add(key, file);
                }
                return dico;
            }
            public void addSoundEffect(String stKey, String stPathFile)
            {
                String _stKey = "SoundEffect#" + stKey;
                if (!_elements.ContainsKey(_stKey))
                    _elements.Add(_stKey, stPathFile);
                else
                    _elements[_stKey] = stPathFile;
            }
            public String getSoundEffect(String stKey)
            {
                String _stKey = "SoundEffect#" + stKey;
                if (!_elements.ContainsKey(_stKey)) return null;
                return _elements[_stKey];
            }
            public List<String> getSoundEffectKeys()
            {
                List<String> li = new List<string>(
                        from k in _elements.Keys
                        where k.StartsWith("SoundEffect#")
                        select k.Substring(12)
                    );
                return li;
            }
            public void addSoundtrack(String stKey, String stPathFile)
            {
                String _stKey = "Soundtrack#" + stKey;
                if (!_elements.ContainsKey(_stKey))
                    _elements.Add(_stKey, stPathFile);
                else
                    _elements[_stKey] = stPathFile;
            }
            public String getSoundMusic(String stKey)
            {
                String _stKey = "Soundtrack#" + stKey;
                if (!_elements.ContainsKey(_stKey)) return null;
                return _elements[_stKey];
            }
            public List<String> getSoundMusicKeys()
            {
                List<String> li = new List<string>(
                    from k in _elements.Keys
                    where k.StartsWith("Soundtrack#")
                    select k.Substring(11)
                );
                return li;
            }
            /// <summary>
            /// True once any soundtrack entry exists, even one stored with an empty file path.
            /// </summary>
            public bool hasSoundtrack { get { return _elements.Where(e => e.Key.StartsWith("Soundtrack#")).Count() > 0; } }
        }
        #endregion

        #region Internals _self _rootFilePath _styles _currentStyleKey
        /// <summary>
        /// Created by the static initializer, so the single instance already exists, in its cleared
        /// state, before Self is first read.
        /// </summary>
        static Theme _self = new Theme();
        private Dictionary<String, Style> _styles;
        private String _currentStyleKey;
        private String _rootFilePath;
        #endregion
    }
}
