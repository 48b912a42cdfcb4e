/*
 * Connects as a client to a named pipe on the local machine, answers the server's messages, and
 * reports connection state through the SomethingHasChanged event. The base class keeps the last
 * state raised. A new PilotChannelClient starts at once: StartAsync runs BeginListening on the
 * thread pool, which creates the cancellation source and a dedicated thread. StopAsync runs
 * EndListening, which cancels, waits for the thread and clears it. The thread and the stop path
 * share the client's _cts.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace TORRERIA.PilotChannel
{

    public class PilotChannelEventArgs : EventArgs
    {
        public PilotChannelIndicatorStates State { get; protected set; }
        public string Message { get; protected set; }

        public PilotChannelEventArgs(PilotChannelIndicatorStates indState, string msg=null)
        {
            State = indState;
            Message = msg;
        }
    }

    public class PilotChannelProtocol
    {
        internal static string _pipeName = "Dr2d";
        public event PilotChannelEventHandler SomethingHasChanged;

        public PilotChannelIndicatorStates State { get; protected set; }

        protected PilotChannelProtocol() { State = PilotChannelIndicatorStates.Off; }

        protected void RaisePilotChannelEventConnectedWaiting()
        {
            RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.ConnectedNoOperation));
        }

        protected void RaisePilotChannelEventDisconnecting()
        {
            RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.Disconnected));
        }

        protected void RaisePilotChannelEventOff()
        {
            RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.Off));
        }

        protected void RaisePilotChannelEvent(PilotChannelEventArgs ea)
        {
            // State is set before handlers run, so a handler reading State sees the new value.
            State = ea.State;
            if (SomethingHasChanged != null)
                SomethingHasChanged(this, ea);
        }
    }

    public class PilotChannelClient : PilotChannelProtocol
    {
        private Thread _client;
        internal CancellationTokenSource _cts;

        public PilotChannelClient()
        {
            StartAsync();
        }

        public async void StartAsync()
        {
            await Task.Run(BeginListening);
            // May be raised while the thread is still waiting for a server. A second start while
            // running creates nothing but raises it again.
            if(_client!=null && _client.IsAlive)
            {
                RaisePilotChannelEventConnectedWaiting();

            }
        }

        public async void StopAsync()
        {
            await Task.Run(EndListening);
            // Stopping a client that was never started also reports Off.
            if(_client==null)
            {
                RaisePilotChannelEventOff();
            }
        }

        /// <summary>
        /// Reads _cts once at entry, so BeginListening creates the source before starting the
        /// thread.
        /// </summary>
        static void ClientThread(Object data)
        {
            PilotChannelClient pilotChannelClient = data as PilotChannelClient;
            CancellationTokenSource cts = pilotChannelClient._cts;
            NamedPipeClientStream pipeClient =
                new NamedPipeClientStream(".", _pipeName,
                    PipeDirection.InOut, PipeOptions.None);

            Console.WriteLine("Connecting to server...\n");
            // Waits until a server pipe named "Dr2d" exists on this machine, or until a stop. A
            // stop also closes the pipe, which ends a read.
            try { pipeClient.ConnectAsync(cts.Token).Wait(); } catch (AggregateException) { }
            // If cancellation already happened, Register calls Close at once. A cancelled connect
            // leaves IsConnected false, so the loop below is skipped.
            cts.Token.Register(pipeClient.Close);

            var ss = new StreamString(pipeClient);
            // Each non-empty message is answered with "<Ok>".
            while (pipeClient.IsConnected && !cts.IsCancellationRequested)
            {
                string serverMessage;
                // A stop closes the pipe under the read, which then fails.
                try { serverMessage = ss.ReadString(); }
                catch (Exception) when (cts.IsCancellationRequested) { break; }
                if (!string.IsNullOrEmpty(serverMessage))
                {
                    Console.WriteLine(serverMessage);
                    string rp = "<Ok>";
                    ss.WriteString(rp);
                    Console.WriteLine(rp);
                }
                // An empty read means the server has gone; under Mono IsConnected stays true after
                // that.
                else
                    break;
            }
            pipeClient.Close();
            // The thread stays alive through this pause, so EndListening's join can wait up to
            // four seconds more after the loop ends.
            Thread.Sleep(4000); // Give the client some time to display results before exiting
        }

        private void BeginListening()
        {
            if (_client == null)
            {
                _cts = new CancellationTokenSource();
                // A foreground thread by default, so while it waits for a server the process keeps
                // running until a stop.
                _client = new Thread(new ParameterizedThreadStart(ClientThread));
                _client.Start(this);
            }
        }
        private void EndListening()
        {
            if (_client != null)
            {
                // Disconnected is raised here and again after the thread has ended, and then
                // StopAsync adds Off.
                RaisePilotChannelEventDisconnecting();

                _cts.Cancel();

                if (_client.IsAlive)
                {
                    // check for thread termination
                    bool isTerminated = false;
                    // Joins in 250 ms steps with no overall limit, until the thread returns.
                    while (!isTerminated)
                    {
                        isTerminated = _client.Join(250);
                    }
                }

                Console.WriteLine("PilotChannelClient thread[{0}] finished.", _client.ManagedThreadId);
                _client = null;
                RaisePilotChannelEventDisconnecting();
            }
        }

        ~PilotChannelClient() { StopAsync(); }
    }
}
