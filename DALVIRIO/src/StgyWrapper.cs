using System;
using System.IO;
/* for File read/write operations */
using System.Threading;
/* For: Thread */

using System.Windows.Forms;



/* for ptrHWnd type & DLLImports */

using Microsoft.DirectX;
using Microsoft.DirectX.AudioVideoPlayback;

using JSON;

namespace DALVIRIO
{
    public class StgyBulk
    {
        /// <summary>
        /// Member names form the wire values written by JSonStringify.
        /// </summary>
        public  enum    SeqType {   GameInitialisation = 0,
                                    InitDeclareBoard = 1, InitPlayerFeatures = 2, InitPlayerLocalization = 3, InitStatusOfCompetitors =4, InitLocateArtefacts = 5,
                                    QuestStart = 6,
                                    RoundRequireCartouche = 7, RoundRobotMovement = 8, RoundBoardMovement = 9, RoundComputedMovements = 10, RoundBoardAction = 11, RoundStatusOfCompetitors = 12,
                                    QuestAchieved = 13,
                                    GameFinalisation = 14
                                };

        public SeqType  Sequence { get; protected set; }            // Set at contructor & never changes 
        public Int64    Token { get; protected set; }               // Set at contructor & never changes
        public dynamic  ArgsIn  { get; set; }                       // DLL toClient Arguments for current sequence. Note: class custom properties: ArgsIn.Remark = "customAttribute";
        public dynamic  ArgsRef  { get; set; }                      // client toDLL Arguments for current sequence. Note: class custom properties need to be set in client interface
        protected string  _ArgsInJSonStr;
        protected string  _ArgsRefJSonStr;
        protected StgyBulk()
        {
            Token = DateTime.UtcNow.Ticks; 	                        // Stable unique ID, anyway as client is responsible for the rendez-vous, this is not mandatory, we can use client application receive sequence number.
            _ArgsInJSonStr = null;
            _ArgsRefJSonStr = null;
        }
        public string JSonArgsRef {
            get { return _ArgsRefJSonStr; }
            set { _ArgsRefJSonStr = value; }
        }
    }
    
    public class StgyCall : StgyBulk
    {   // A toClient call is composed of 2 strings: JSon formatted versions of the args, client specific feature. Actually the DLL just forwards both JSon strings to tablet/appli/client
        public  StgyCall(SeqType sequence) { Sequence = sequence; }
        public string    JSonArgsIn {
            get { return _ArgsInJSonStr; }
            set { _ArgsInJSonStr = value; }
        }
        
        public string    JSonStringify() {
            // Braces are doubled because String.Format treats single ones as placeholders. The seq
            // value is written as the enum name and the token as a quoted string. argsIn and
            // argsRef go in unquoted, so they must already be valid JSON text, and a null one is
            // written as JSON null.
            string strMsg = String.Format( "{{ \"stgyCall\": {{ \"seq\": \"{0}\", \"token\": \"{1}\", \"argsIn\": {2}, \"argsRef\": {3} }}}}",
                                            Sequence, Token, (JSonArgsIn == null)?"null":JSonArgsIn, (JSonArgsRef == null)?"null":JSonArgsRef );
            return(strMsg);
        }
    }
    
    public class StgyReply : StgyBulk
    {   // A toDLL reply is composed of 2 objects: JSon.parse objects for the args, client specific feature, requires to JSon.stringify back to JSon strings
        public static StgyReply Parse(string jsonStgyMsg) {
            StgyReply StgyMsg = new StgyReply();
            try {
                dynamic StgyMsgJSObj = JSON.JSon.parse(jsonStgyMsg);
                // Enum.Parse accepts the member name or its numeric string. An unknown value
                // throws and ends in a null return.
                StgyMsg.Sequence = Enum.Parse(typeof(SeqType), StgyMsgJSObj.stgyReply.seq);
                StgyMsg.Token = Convert.ToInt64(StgyMsgJSObj.stgyReply.token);
                StgyMsg.ArgsRef = StgyMsgJSObj.stgyReply.argsRef;
                // Keeps a JSON text copy of the parsed argsRef beside the object form.
                StgyMsg.JSonArgsRef = JSON.JSon.stringify(StgyMsg.ArgsRef);
            }
            catch (Exception e) { Console.Write(e);  StgyMsg = null; } 
            return(StgyMsg);
        }
    }
}
