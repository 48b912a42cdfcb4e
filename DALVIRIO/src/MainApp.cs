using System;

namespace DALVIRIO
{
    internal static class MainApp
    {
        public static Logic.MasterLogic        MasterLogic;       // Les règles du jeu. ATTENTION INITIALISATION PAR CONSTRUCTEUR ()! ORDRE D'EXEC. ATTENTION INTRICATIONS!
        public static PlayersHub               PlayersHub;        // le Hub de Websockets pour les joueurs humains
        public static TORRERIA.PilotChannel.PilotChannelServer PilotChannelServer;//Serveur de contrôle Websocket à la quel un joueur se connecte pour prendre le contrôle d'un replicant
        public static AppSettings              Settings;

        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // PlayersHub must exist before MasterLogic is built, and loading a game file later
                // writes its HubPort.
                PlayersHub = new PlayersHub();
                MasterLogic = new Logic.MasterLogic();//Dépend du playershub
                PilotChannelServer = new TORRERIA.PilotChannel.PilotChannelServer();
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                var mnw = new DALVIRIO.MainView();
                // The pilot channel starts once the window exists, which shows its states in the
                // order they come.
                TORRERIA.PilotChannel.PilotChannelEventHandler toIndicator = (sdr, pcea) => mnw.RefreshPilotChannelIndicator(pcea.State).Wait();
                PilotChannelServer.SomethingHasChanged += toIndicator;
                mnw.Load += async (sdr, ea) => await PilotChannelServer.StartAsync();
                // Settings is assigned only after MainView is constructed, so code run from the
                // MainView constructor still sees it as null.
                Settings = new AppSettings();
                System.Windows.Forms.Application.Run(mnw);
                // Once the window has gone, the pilot channel stops out of the indicator's sight,
                // and its callback is given time to report its end: under Mono a read still
                // pending on a replica keeps the program alive.
                PilotChannelServer.SomethingHasChanged -= toIndicator;
                System.Threading.Tasks.Task.Run(() => PilotChannelServer.StopAsync()).Wait();
                System.Threading.SpinWait.SpinUntil(() => PilotChannelServer.State == TORRERIA.PilotChannel.PilotChannelIndicatorStates.ShutDown, Settings.PilotChannelTimeout);
            }
            catch (Exception exc)
            {
                // Exceptions from startup and from the running form end the program here and are
                // reported only on the console.
                Console.WriteLine(exc.ToString());
            }

        }

        public class AppSettings
        {

            public int PilotChannelTimealive { get { return Properties.Settings.Default.PilotChannelTimealive; } }
            public int PilotChannelTimeout { get { return Properties.Settings.Default.PilotChannelTimeout; } }
        }
    }
}
