/*
 * Runs the game's main window, which shows either a play page or a settings page below a 25-pixel
 * top strip, one at a time through SetPageView. On load it creates a per-user ".dr2d" folder in
 * the home directory and, once per assembly version, seeds it from a ".dr2d" folder beside the
 * executable. It then builds both pages, hooks culture changes to load translation resources,
 * switches to French, and retitles the window when the game logic reaches certain steps. The
 * strip's first item is a pilot-channel indicator whose fade keeps its start time in the item's
 * Tag and is redrawn by a 300 ms background loop. Quitting waits for the logic to terminate and
 * then close the game before the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVIRIO.Logic;
using TORRERIA;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Resources;
using System.Globalization;
using System.Threading;
using DALVIRIO.Properties;
using System.Threading.Tasks;

namespace DALVIRIO
{
    public class MainView : Form
    {
        #region private events
        
        /// <summary>
        /// Message Windows sends when the non-client area is double-clicked; WndProc intercepts it
        /// to toggle maximisation.
        /// </summary>
        private const int WM_NCLBUTTONDBLCLK = 0x00A3;

        #endregion


        // -- members ---------------------
        #region Members

        internal MasterLogic _masterLogic;
        internal GamePlay _gamePlay;

        /// <summary>
        /// Set by the constructor to the most recently built MainView; SndPlayer passes it to the
        /// sound player it creates.
        /// </summary>
        internal static MainView _self;

        /// <summary>
        /// Length of the indicator fade; elapsed time is divided by it, so 1250 ms after the start
        /// gives a progress of 0.5.
        /// </summary>
        double timeOutMs = 2500;

        private PageViewPlay _pageViewPlay;

        private PageViewSettings _pageViewSettings;

        /// <summary>
        /// Guards _cbTask, both inside the cbTask property and around the check-then-start of the
        /// fade loop.
        /// </summary>
        static readonly object _lockTask = new object();

        public static AudioPlayer.SoundPlayer _SndPlayer;

        /// <summary>
        /// Pending fade-loop task, or null when no tick is scheduled; accessed through cbTask.
        /// </summary>
        private Task _cbTask;

        #endregion

        #region Designer members

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusStrip mainMenu;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem13;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem11;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem12;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem14;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMax;

        #endregion
        // -------------------------------
        #region MainView Initialize

        public MainView()            
        {
            InitializeComponent();
            _self = this;

            // The logic object is taken from MainApp, not created here; MainView_Load subscribes
            // to its LogicChanged event.
            _masterLogic = MainApp.MasterLogic;
            _gamePlay = new GamePlay();
       
            mainMenu.BackColor = Color.Transparent;
            mainMenu.BackgroundImage = Properties.Resources.fond_metal_texture;
        }
        #endregion

        // -------------------------------
        #region MainView Event Handlers
        private void MainView_Load(object sender, EventArgs e)
        {
            string prefPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);    // home path


            string mydr2dPath = Path.Combine(prefPath, ".dr2d");
            if(!Directory.Exists(mydr2dPath))
            {
                Directory.CreateDirectory(mydr2dPath);

            }

            var appVersion = Assembly.GetExecutingAssembly().GetName().Version;
            string mydr2dFile = Path.Combine(mydr2dPath, ".#"+ appVersion.ToString());
            if(!File.Exists(mydr2dFile))
            {
                // write initial files here
                File.CreateText(mydr2dFile).Close();

                // copy .dr2d folder files to ~/.dr2d if needed
                // for pilot channels of course
                var location = Assembly.GetExecutingAssembly().Location;
                var folder = Path.GetDirectoryName(location);
                var ourDr2d = Path.Combine(folder,".dr2d");
                if(Directory.Exists(ourDr2d))
                {
                    // Folders are recreated first so the file copies below have targets; subPath
                    // drops the source root and its separator, turning "<exe dir>/.dr2d/a/b" into
                    // "a/b".
                    foreach(var fld in Directory.GetDirectories(ourDr2d, "*", SearchOption.AllDirectories))
                    {
                        var subPath = fld.Substring(ourDr2d.Length + 1);
                        var destFld = Path.Combine(mydr2dPath, subPath);
                        if(!Directory.Exists(destFld))
                        {
                            Directory.CreateDirectory(destFld);
                        }
                    }

                    foreach(var fle in Directory.GetFiles(ourDr2d, "*.*", SearchOption.AllDirectories))
                    {
                        var subPath = fle.Substring(ourDr2d.Length + 1);
                        var destFile = Path.Combine(mydr2dPath, subPath);
                        // Files already present are left as they are, so a later version adds
                        // missing files without overwriting the user's copies.
                        if(!File.Exists(destFile))
                        {
                            File.Copy(Path.Combine(ourDr2d, subPath), destFile, false);
                        }
                    }

                }
          


            }


            // ----------
            _pageViewPlay = new PageViewPlay();
            // Both pages sit below the 25-pixel strip and fill the rest of the client area;
            // ResizePage reapplies this geometry on every resize.
            _pageViewPlay.Location = new Point(0, 25);
            _pageViewPlay.Size = new Size(this.ClientSize.Width, this.ClientSize.Height - 25);
            
            _pageViewSettings = new PageViewSettings();
            _pageViewSettings.Location = new Point(0, 25);
            _pageViewSettings.Size = new Size(this.ClientSize.Width, this.ClientSize.Height - 25);

            // Both pages stay in Controls for the form's lifetime; SetPageView switches between
            // them by visibility only.
            this.Controls.Add(_pageViewSettings);
            this.Controls.Add(_pageViewPlay);

            SetPageView(EPageView.Play);

            #region languages settings
            // On each culture change the thread culture is set and a resource is looked up by
            // culture name with hyphens turned into underscores, e.g. fr-FR gives lang_fr_FR; if
            // no such byte array exists, no translator is installed.
            DynTrans.instance.CultureChanged += (sdr, ea) =>
            {
                Thread.CurrentThread.CurrentCulture = ea.cultureInfo;
                // if there's an translation file for the culture, then remove the previous and install the new one
                Byte[] bytes = Resources.ResourceManager.GetObject(String.Format("lang_{0}", ea.cultureInfo.Name.Replace("-", "_"))) as Byte[];
                if(bytes != null)
                {
                    Translator translator = new Translator();
                    translator.loadTranslations(bytes);
                    DynTrans.installTranslator(translator);
                }
            };

            // SetCulture stores the culture in DynTrans and retranslates this form's texts.
            SetCulture("fr-FR");
            #endregion
            // ---------------
            #region Logic Events handlers
            _masterLogic.LogicChanged += (snd, leargs) => 
            {
            // Only ReadyToStart and NoGame touch the title: the first adds the game title, the
            // second shows the bare label; other steps leave the title unchanged.
            switch(_masterLogic.ActiveStep)
                {
                    case GameStep.ReadyToStart:
                        RefreshAppTitle(_masterLogic._gamePlay.Title); break;

                    case GameStep.NoGame:
                        RefreshAppTitle("");
                        break;
                }
            };
            #endregion
        }

        #endregion

        public GamePlay ActiveGamePlay
        {
            get {return _gamePlay; }
        }

        // -------------------------------
        #region MainView Private Methods
        private void SetCulture(string cultName)
        {
            DynTrans.usedCulture = new CultureInfo(cultName);
            DynTrans.retranslateForm(this);
        }


        /// <summary>
        /// While the settings page is visible, quitting only returns to the play page; a second
        /// press then shuts down.
        /// </summary>
        async void quitterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if(_pageViewSettings.Visible)
            {
                SetPageView(EPageView.Play);
                return;
            }



            // The game is terminated, then closed, and the form is closed (which disposes it and
            // ends Application.Run, under Mono too) only after both have finished.
            await _masterLogic.terminateTheGameAsync();
            await _masterLogic.closeTheGameAsync();
            this.Close();


        }


        /// <summary>
        /// Wired to the close item in InitializeComponent; it reuses the quit logic, settings check
        /// included.
        /// </summary>
        void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            quitterToolStripMenuItem_Click(sender, e);
        }
        

        /// <summary>
        /// The maximise item reuses the same toggle as a double-click on the strip.
        /// </summary>
        private void toolStripMenuItemMax_Click(object sender, EventArgs e)
        {
            mainMenu_DoubleClick(sender, e);
        }


        /// <summary>
        /// Created on first access with the last built MainView as owner, then shared; Dispose
        /// disposes it.
        /// </summary>
        public static AudioPlayer.SoundPlayer SndPlayer
        {
            get 
            {
                if(_SndPlayer == null)
                {
                    _SndPlayer =  new AudioPlayer.SoundPlayer(_self);
                }
                return _SndPlayer;
            }
        }



        #endregion

        // -------------------------------
        #region MainView Private events handlers


        private void MainView_Resize(object sender, EventArgs e)
        {

            ResizePage();
        }
        #endregion


        public enum EPageView
        {
            Play,
            Options
        }
        /// <summary>
        /// Exactly one page is visible afterwards: Play shows the play page, Options the settings
        /// page.
        /// </summary>
        public void SetPageView(EPageView pv)
        {



            _pageViewPlay.Visible = pv == EPageView.Play;
            _pageViewSettings.Visible = pv == EPageView.Options;

            ResizePage();
                     
        }

        /// <summary>
        /// Opens the settings page; the quit handler then brings the play page back instead of
        /// quitting.
        /// </summary>
        public void flipToGameOptions()
        {
            SetPageView(EPageView.Options);
        }
        

        // -------------------------------
        private void ResizePage()
        {
            // Each UserControl child ends at (0, 25) with the client size minus the strip height,
            // e.g. a 1022x766 client area gives pages of 1022x741.
            Screen scrn = Screen.FromControl(this);

            int minWidth = scrn.WorkingArea.Width;
            int minHeight = scrn.WorkingArea.Height;

            foreach(var o in this.Controls)
            {
                var uc = o as UserControl;
                if(uc != null)
                {
                    if(this.Bounds.Width >= minWidth && this.Bounds.Height >= minHeight)
                    {
                        if(uc != null)
                        {
                            uc.Location = new Point(0, 25);
                            uc.Size = new Size(this.ClientSize.Width, this.ClientSize.Height - 25);
                        }
                    }
                    else
                    {
                        if(uc != null)
                        {
                            uc.Location = new Point(0, 25);
                            uc.Size = new Size(this.ClientSize.Width, this.ClientSize.Height - 25);
                        }
                    }
                }
            }


        }


        // -------------------------------
        #region MainView Event Handler (bis)
        private void mainMenu_DoubleClick(object sender, EventArgs e)
        {
            // Maximising drops the border so the window covers the screen; restoring brings back
            // the fixed single border.
            if(this.WindowState != FormWindowState.Maximized)
            {
                this.FormBorderStyle = FormBorderStyle.None;
                this.WindowState = FormWindowState.Maximized;
            }
            else
            {
                this.FormBorderStyle = FormBorderStyle.FixedSingle;
                this.WindowState = FormWindowState.Normal;
            }
        }


        #region ToolStrip > Help Menu

        private void aProposToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowAbout();
        }



        #endregion
        #endregion


        #region deadtask

        /// <summary>
        /// Reads and writes _cbTask under _lockTask; Monitor.Enter with a ref flag lets the finally
        /// release the lock only when it was taken.
        /// </summary>
        Task cbTask
        {
            get
            {
                bool gotLock = false;
                Task t;

                try
                {
                    System.Threading.Monitor.Enter(_lockTask, ref gotLock);
                    t = _cbTask;
                }
                finally
                {
                    if (gotLock)
                        System.Threading.Monitor.Exit(_lockTask);
                }

                return t;
            }
            set
            {
                bool gotLock = false;

                try
                {
                    System.Threading.Monitor.Enter(_lockTask, ref gotLock);
                    _cbTask = value;
                }
                finally
                {
                    if (gotLock)
                        System.Threading.Monitor.Exit(_lockTask);
                }
            }
        }

        /// <summary>
        /// true stores the current time in the item's Tag to restart the fade, false clears it, and
        /// null keeps the stored start and just redraws. Progress tp is elapsed time over
        /// timeOutMs; 500 ms after the start tp is 0.2 and alpha is (1 - 0.2) * 255 = 204. Once tp
        /// exceeds 1, or with no start stored, the item returns to its plain look.
        /// </summary>
        public void refreshPilotChannelIndicator(bool? onOff = null)
        {
            ToolStripMenuItem tsi = toolStripMenuItem13;
            DateTime now = DateTime.Now;
            bool hasElapsed = true;
            double tp = 1;
            if(onOff != null)
            {
                if(onOff.Value)
                {
                    tsi.Tag = now;
                }
                else
                {
                    tsi.Tag = null;
                }
            }

            if(tsi.Tag != null)
            {
                // A Tag that is not a DateTime counts as starting now, giving a progress of 0.
                DateTime start = (tsi.Tag is DateTime) ? (DateTime)tsi.Tag : now ; 

                tp = (now - start).TotalMilliseconds / timeOutMs;

                hasElapsed = tp > 1;
            }
            else
            {
                hasElapsed = true;
            }

            // Drawing goes through Invoke so it runs on the UI thread, which matters because the
            // background tick also calls this method; the caller waits until the drawing is done.
            this.Invoke(new Action(() =>
            {
                    if(hasElapsed == false)
                    {
                        // The strip uses ManagerRenderMode while fading and goes back to System
                        // rendering once the fade ends.
                        tsi.GetCurrentParent().RenderMode = ToolStripRenderMode.ManagerRenderMode;
                        int alpha = (int)((1d - tp) * 255);
                        tsi.BackColor = Color.FromArgb(alpha, Color.NavajoWhite);
                    } 
                    else
                    {
                        tsi.GetCurrentParent().RenderMode = ToolStripRenderMode.System;
                        tsi.BackColor = Color.Transparent;
                    }

            }));

            // While fading, one background task waits 300 ms, clears cbTask and calls this method
            // again with no argument, which redraws and schedules the next tick; with 2500 ms that
            // is roughly eight ticks.
            if(hasElapsed == false)
            {
                // The check and the set are made under one lock, as the UI thread and the tick
                // both come here.
                lock (_lockTask)
                if(cbTask == null)
                {
                    cbTask = Task.Run(async () =>
                    {
                        await Task.Delay(300);
                        // Cleared before the call below so that call can schedule the following
                        // tick.
                        cbTask = null;
                        refreshPilotChannelIndicator();
                        
                    });
                }
            } 
        }



        /// <summary>
        /// Any state above NoChannel shows a text glyph, ⌘ for UnixSocket and ⌁ otherwise, and
        /// restarts the fade; NoChannel or lower ends the fade and shows the image again. This
        /// relies on the enum's numeric order.
        /// </summary>
        public async Task RefreshPilotChannelIndicator(TORRERIA.PilotChannel.PilotChannelIndicatorStates pci)
        {
            await Task.Run(() =>
            {
                 this.Invoke(new Action(() =>
                {
                        if(pci > TORRERIA.PilotChannel.PilotChannelIndicatorStates.NoChannel)
                        {
                            toolStripMenuItem13.DisplayStyle = ToolStripItemDisplayStyle.Text;
                            if(pci == TORRERIA.PilotChannel.PilotChannelIndicatorStates.UnixSocket)
                            {
                                toolStripMenuItem13.Text = "⌘";
                            }
                            else
                            {
                                toolStripMenuItem13.Text = "⌁";
                            }

                            refreshPilotChannelIndicator(true);
                        }
                        else
                        {
                            refreshPilotChannelIndicator(false);
                            toolStripMenuItem13.DisplayStyle = ToolStripItemDisplayStyle.Image;
                        }
                }));
            });
        }
        #endregion

        /// <summary>
        /// BeginInvoke queues the change on the UI thread, so callers on any thread return at once.
        /// A null or empty label gives the translated LB_MAIN_VIEW alone, otherwise "label - "
        /// followed by it.
        /// </summary>
        public void RefreshAppTitle(string label = "")
        {
            this.BeginInvoke(new MethodInvoker(()=>
            {
                if(String.IsNullOrEmpty(label))
                {
                    this.Text = DynTrans.dynTR("LB_MAIN_VIEW");
                }
                else
                {
                    this.Text = String.Format("{0} - " + DynTrans.dynTR("LB_MAIN_VIEW"), label);

                }
            }));
        }
        
        /// <summary>
        /// Opens the game notice, passing the current culture name as the help parameter.
        /// </summary>
        public void ShowHelp()
        {
            Help.ShowHelp(this, "http://docs.example/dr2d/DR2D Jeu.pdf", DynTrans.usedCulture.Name);
        }

        /// <summary>
        /// The About dialog is shown modally and disposed when it closes.
        /// </summary>
        public void ShowAbout()
        {
            var pt = this.Location;
            pt.Offset(new Point(this.Size.Width  / 2, this.Size.Height  / 2 ));

            using (APropos popup = new APropos())
                popup.ShowDialog();
        }
        void AboutNotice()
        {
            Help.ShowHelp(this, "http://docs.example/dr2d/DR2D Jeu.pdf", DynTrans.usedCulture.Name);
        }
        /// <summary>
        /// pt is the form's location shifted by half its size, i.e. the window centre in screen
        /// coordinates; the popup lists the F1, F4 and F10 keys.
        /// </summary>
        void ShortHelp()
        {
            var pt = this.Location;

            pt.Offset(new Point(this.Size.Width  / 2, this.Size.Height  / 2 ));

            string str = String.Format("  {0}  \n\n{1}\n\n", DynTrans.dynTR("LB_MAIN_VIEW"), "F1\t:  ce message\nF4\t:  les règles du jeu (la notice)\nF10\t:  à propos");
            Help.ShowPopup(this, str, pt);
        }
        /// <summary>
        /// F1 reaches the form as a HelpRequested event, which shows the short key help.
        /// </summary>
        private void MainView_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShortHelp();
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so the form sees these keys before child
        /// controls; the modifier check lets only plain F4 open the notice, not Alt+F4.
        /// </summary>
        private void MainView_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.F10)
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
                ShowAbout();
            }
            else if(e.KeyCode == Keys.F4 && e.Modifiers == Keys.None)
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
                AboutNotice();
            }

        }
        /// <summary>
        /// A title-bar double-click runs the form's own toggle and is not passed to the base, so
        /// the default maximise handling does not run.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // maximize or de-maximize window
            switch(m.Msg)
            {
                case WM_NCLBUTTONDBLCLK:
                    mainMenu_DoubleClick(this, null);
                    return;
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// The shared sound player is disposed whatever the disposing flag is.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }

            if(_SndPlayer != null)
            {
                   _SndPlayer.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Designer code

        /// <summary>
        /// Builds the strip with the indicator, a hidden options menu, a hidden title label and
        /// right-aligned close and maximise items; item texts hold label keys such as LB_MAIN_VIEW.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainView));
            this.mainMenu = new System.Windows.Forms.StatusStrip();
            this.toolStripMenuItem13 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripMenuItem14 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemMax = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainMenu.AutoSize = false;
            this.mainMenu.BackColor = System.Drawing.Color.Transparent;
            this.mainMenu.Dock = System.Windows.Forms.DockStyle.None;
            this.mainMenu.GripMargin = new System.Windows.Forms.Padding(0);
            this.mainMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem13,
            this.toolStripMenuItem7,
            this.toolStripStatusLabel1,
            this.toolStripMenuItem14,
            this.toolStripMenuItemMax});
            this.mainMenu.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.mainMenu.Size = new System.Drawing.Size(1036, 28);
            this.mainMenu.SizingGrip = false;
            this.mainMenu.TabIndex = 1;
            this.mainMenu.Text = "statusStrip1";
            this.mainMenu.DoubleClick += new System.EventHandler(this.mainMenu_DoubleClick);
            // 
            // toolStripMenuItem13
            // 
            this.toolStripMenuItem13.BackColor = System.Drawing.Color.Transparent;
            this.toolStripMenuItem13.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripMenuItem13.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem13.Image")));
            this.toolStripMenuItem13.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.toolStripMenuItem13.Name = "toolStripMenuItem13";
            this.toolStripMenuItem13.ShowShortcutKeys = false;
            this.toolStripMenuItem13.Size = new System.Drawing.Size(36, 28);
            this.toolStripMenuItem13.Text = "...";
            this.toolStripMenuItem13.ToolTipText = "ghfgjfgjgfjgfjgf";
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem8,
            this.toolStripMenuItem9,
            this.toolStripMenuItem10,
            this.toolStripMenuItem11,
            this.toolStripMenuItem12});
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(141, 28);
            this.toolStripMenuItem7.Text = "LB_MAINMENU_OPTIONS";
            this.toolStripMenuItem7.Visible = false;
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItem8.Text = "LB_MENU_AUTOPLAY";
            this.toolStripMenuItem8.ToolTipText = "LB_MENU_AUTOPLAY_TOOLTIP";
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Checked = true;
            this.toolStripMenuItem9.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItem9.Text = "LB_MENU_REPLICATORS";
            this.toolStripMenuItem9.ToolTipText = "LB_MENU_REPLICATORS_TOOLTIP";
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Checked = true;
            this.toolStripMenuItem10.CheckOnClick = true;
            this.toolStripMenuItem10.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            this.toolStripMenuItem10.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItem10.Text = "LB_MENU_NEW_REPLAY";
            // 
            // toolStripMenuItem11
            // 
            this.toolStripMenuItem11.Checked = true;
            this.toolStripMenuItem11.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            this.toolStripMenuItem11.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItem11.Text = "LB_MENU_NEW_LOGS";
            // 
            // toolStripMenuItem12
            // 
            this.toolStripMenuItem12.Checked = true;
            this.toolStripMenuItem12.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripMenuItem12.Name = "toolStripMenuItem12";
            this.toolStripMenuItem12.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItem12.Text = "LB_MENU_SOUNDTRACK";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.toolStripStatusLabel1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabel1.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(138, 23);
            this.toolStripStatusLabel1.Spring = true;
            this.toolStripStatusLabel1.Text = "LB_MAIN_VIEW";
            this.toolStripStatusLabel1.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.toolStripStatusLabel1.Visible = false;
            // 
            // toolStripMenuItem14
            // 
            this.toolStripMenuItem14.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripMenuItem14.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripMenuItem14.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
            this.toolStripMenuItem14.Name = "toolStripMenuItem14";
            this.toolStripMenuItem14.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.toolStripMenuItem14.ShowShortcutKeys = false;
            this.toolStripMenuItem14.Size = new System.Drawing.Size(41, 28);
            this.toolStripMenuItem14.Text = "※";
            this.toolStripMenuItem14.ToolTipText = "LB_MENU_CLOSE";
            this.toolStripMenuItem14.Click += new System.EventHandler(this.toolStripMenuItem5_Click);
            // 
            // toolStripMenuItemMax
            // 
            this.toolStripMenuItemMax.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripMenuItemMax.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripMenuItemMax.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
            this.toolStripMenuItemMax.Name = "toolStripMenuItemMax";
            this.toolStripMenuItemMax.Padding = new System.Windows.Forms.Padding(0);
            this.toolStripMenuItemMax.Size = new System.Drawing.Size(37, 28);
            this.toolStripMenuItemMax.Text = "❏";
            this.toolStripMenuItemMax.ToolTipText = "LB_MENU_MAX";
            this.toolStripMenuItemMax.Click += new System.EventHandler(this.toolStripMenuItemMax_Click);
            // 
            // MainView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(1022, 766);
            this.ControlBox = false;
            this.Controls.Add(this.mainMenu);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1024, 768);
            this.Name = "MainView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "LB_MAIN_VIEW";
            this.Load += new System.EventHandler(this.MainView_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MainView_HelpRequested);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainView_KeyDown);
            this.Resize += new System.EventHandler(this.MainView_Resize);
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
