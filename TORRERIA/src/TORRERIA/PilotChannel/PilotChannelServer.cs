using System;
using System.Text;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace TORRERIA.PilotChannel
{
    public class PilotChannelServer : PilotChannelProtocol, IDisposable
    {
        #region | Data Members |

        // The maximum number of allowable server instances is one.
        // The reason is that your plugin's server class should not be instantiated more than once.
        static int _maxNumberOfServerInstances = 1;

        internal CancellationTokenSource _cts = null;
        private ManualResetEvent _acknowledgeEvt = new ManualResetEvent(initialState: false);
        
        // This represents the pipe connection between the client.
        //
        // It is referenced in these functions:
        // 1.) Listen()
        // 2.) Disconnect()
        // 3.) SendMessage()
        //  
        // I declared it here so that I can access it in different functions.
        //
        private NamedPipeServerStream _pipeServerStream = null;

        #endregion

        #region | Constructor |

        public PilotChannelServer()
        {
        }

        #endregion

        #region | Destructor |

        ~PilotChannelServer()
        {
            this.Dispose();
        }

        #endregion

        #region | Public Methods |

        public async void Dispose()
        {
            await this.StopAsync();
        }

        public async Task StartAsync()
        {
            // Stop a running server first so that only one server will run.
            if (_pipeServerStream != null)
            {
                // The previous pipe is closed before Go creates a new one under the same name.
                await this.StopAsync();
            }

            await Task.Run(Go);
        }

        public async Task StopAsync()
        {
            await Task.Run(End);
        }

        public async Task<Exception> SendThenWaitForAckAsync(string message, CancellationToken ct)
        {
            Exception ex = null;

            // Reset comes before sending so an earlier reply cannot end this wait. Ack and
            // cancellation both return null, and a send failure returns without waiting.
            await Task.Run(() => { this._acknowledgeEvt.Reset(); ex = this.SendMessage(message); if (ex != null) return; WaitHandle.WaitAny(new[] { this._acknowledgeEvt, ct.WaitHandle }); });

            return ex;
        }

        #endregion

        #region | Private Methods |
        private void Listen()
        {
            Console.WriteLine("# PilotChannel is now listening...");

            RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.Listen, msg: null));

            try
            {
                // With one allowed instance, creating a second server on the same pipe name fails.
                // The Asynchronous option is needed for BeginWaitForConnection.
                _pipeServerStream = new NamedPipeServerStream(
                    _pipeName,
                    PipeDirection.InOut,
                    _maxNumberOfServerInstances,
                    PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous
                );

                // The stream goes in as state, so the callback keeps its own instance even after
                // the field is nulled or replaced.
                _pipeServerStream.BeginWaitForConnection(new AsyncCallback(this.WaitForConnectionCallBack), _pipeServerStream);
            }

            catch (Exception ex)
            {
                Console.WriteLine("# PilotChannel Listening; Exception: " + ex.ToString());
            }
        }

        private void Disconnect()
        {
            Console.WriteLine("# PilotChannel is now disconnecting...");

            RaisePilotChannelEventDisconnecting();

            // Check for null to avoid exception.
            if (_pipeServerStream != null)
            {
                if (_pipeServerStream.IsConnected == true)
                {
                    _pipeServerStream.Disconnect();
                }

                // This is very important that we call this so that the pipe will close!
                _pipeServerStream.Close();
                _pipeServerStream.Dispose();
                _pipeServerStream = null;
            }

            // After the block above the field is always null, so Off is raised on every call.
            if (_pipeServerStream == null)
            {
                RaisePilotChannelEventOff();
            }
        }

        private void WaitForConnectionCallBack(IAsyncResult iar)
        {
            try
            {                                
                // Get the pipe.
                NamedPipeServerStream pipeServerStream = (NamedPipeServerStream)iar.AsyncState;
                pipeServerStream.EndWaitForConnection(iar);

                Console.WriteLine("# PilotChannel has opened.");

                RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.Connecting, msg: null));

                // The buffer size must match the 255 used in the read and in the end-of-message
                // check.
                byte[] buffer = new byte[255];
                // The decoder keeps the bytes of a character that a read splits for the next read.
                Decoder decoder = Encoding.UTF8.GetDecoder();
                char[] chars = new char[Encoding.UTF8.GetMaxCharCount(255)];

                // To convert the (Receive Message) byte array to string.
                // Don't forget to clear the message to prevent replay.
                bool isReceivingMessage = false;
                string message = "";

                // Read incoming message from client.
                while (pipeServerStream.IsConnected == true)
                {
                    // We keep on looping here until we get all of the data out of the stream.
                    int readBytes = pipeServerStream.Read(buffer, 0, 255);

                    // A read of no byte means the client has gone; under Mono IsConnected stays
                    // true after that.
                    if (readBytes == 0)
                        break;

                    // Receiving is raised only once per message, on its first non-empty chunk.
                    if ((isReceivingMessage == false) && (readBytes > 0))
                    {
                        isReceivingMessage = true;
                        message = "";

                        RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.ConnectedReceiving, msg: null));
                    }

                    if (readBytes != 0)
                    {
                        message += new string(chars, 0, decoder.GetChars(buffer, 0, readBytes, chars, 0));

                        // A read shorter than the buffer marks the end of a message. For example,
                        // 600 bytes arrive as reads of 255, 255 and 90, and the message is raised
                        // after the 90-byte read. StreamString ends a message whose length is a
                        // multiple of 255 with a space, so that its last read is short.
                        if (readBytes < 255)
                        {
                            // Any complete incoming message counts as the acknowledgement. It is
                            // set before Received is raised, so the waiter in
                            // SendThenWaitForAckAsync is released first.
                            this._acknowledgeEvt.Set();

                            RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.ConnectedReceived, message));

                            isReceivingMessage = false;
                            RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.ConnectedNoOperation, msg: null));
                        }
                    }
                }

                Console.WriteLine("# PilotChannel is not connected yet.");

                RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.Disconnected, msg: null));

                // The client has been disconnected. Dispose the streams since we can't reuse it.
                pipeServerStream.Close();
                pipeServerStream.Dispose();
                pipeServerStream = null;

                // This relies on Off and ShutDown bounding the running states. Once Disconnect has
                // raised Off, a dropped client is not listened for again.
                if ((State > PilotChannelIndicatorStates.Off) && (State < PilotChannelIndicatorStates.ShutDown))
                {
                    // Create a new pipe and go back to listen state.
                    Listen();
                }
            }

            catch (ObjectDisposedException)
            {
                // Closing the pipe during EndWaitForConnection or Read lands here, and it is
                // reported as ShutDown.
                Console.WriteLine("# PilotChannel is not connected yet!");

                RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.ShutDown, msg: null));
            }

            catch (Exception ex)
            {
                Console.WriteLine("# PilotChannel Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Sends a message to the connected client.
        /// </summary>
        private Exception SendMessage(string msg)
        {
            Exception ex = null;  // default is no exception.

            // If the pipe exists but no client is connected, nothing is sent and an exception is
            // returned.
            if (_pipeServerStream != null)
            {
                if (_pipeServerStream.IsConnected == true)
                {
                    try
                    {
                        RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.ConnectedSending, msg: null));

                        // Written on the channel's framing, the one the replica reads.
                        new StreamString(_pipeServerStream).WriteString(msg);

                        RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.ConnectedSent, msg));
                        
                        // This blocks until the client has read every byte. Sent has already been
                        // raised before the bytes are consumed. Where draining is not supported
                        // (Mono), the bytes are flushed instead.
                        try { _pipeServerStream.WaitForPipeDrain(); }
                        catch (PlatformNotSupportedException) { _pipeServerStream.Flush(); }

                        RaisePilotChannelEvent(new PilotChannelEventArgs(PilotChannelIndicatorStates.ConnectedNoOperation, msg: null));
                    }

                    catch (Exception e)
                    {
                        Console.WriteLine("# PilotChannel Exception: " + e.ToString());

                        ex = e; // an exception has occured.
                    }
                }
                else
                {
                    ex = new InvalidOperationException("No client is connected!");
                }
            }

            else
            {
                // The failure is returned rather than thrown, so callers must check the result.
                ex = new InvalidOperationException("Pipe is not available!");
            }

            return ex;
        }
        
        private void Go()
        {
            _cts = new CancellationTokenSource();
            Listen();
        }

        private void End()
        {
            // A pipe exists only after Go has run, and Go creates _cts, so _cts is not null here.
            if (_pipeServerStream != null)
            {
                _cts.Cancel();
                Disconnect();
            }
        }

        
        #endregion
    }
}
