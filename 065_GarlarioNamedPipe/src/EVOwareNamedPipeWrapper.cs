/*
 * Talks to another process over the named pipe "EVOware" with a text protocol. Almost every public
 * method builds a command whose fields are joined by ';' and passes it to ContactNamedPipe. It
 * then splits the reply on ';', treats a first field of "0" as success, and converts later fields
 * into out parameters; failures come back as false plus, where offered, a return code taken from
 * the first field. All traffic shares one static connection that is created on demand and
 * serialized by a lock; any exception tears it down and rebuilds it, with up to four attempts
 * before a NamedPipeException. Every exchange also arms one shared one-shot timer whose callback
 * only raises a flag, which GetTimeout reads and clears.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Text.RegularExpressions;

using Garlario.PipeComm.InterProcessComm;
using Garlario.PipeComm.NamedPipes;

namespace Garlario.NamedPipe
{
    public sealed class EVOwareNamedPipeWrapper
    {
        /// <summary>
        /// The constructor holds no state: every member is static, so all instances and threads
        /// share the same connection, locks and timer.
        /// </summary>
        public EVOwareNamedPipeWrapper()
        {
        }
        
        /// <summary>
        /// Returned in int out parameters when a reply is rejected, and also sent as a literal -1
        /// field inside the GetLabwareInfo command.
        /// </summary>
        private const int UNDEFINED_VALUE = -1;
        /// <summary>
        /// Compared against the first reply field. Success is that field being exactly "0", except
        /// in the two user-query variable calls, which only test that the field starts with "0".
        /// </summary>
        private const string COMMAND_SUCCEEDED = "0";
        /// <summary>
        /// Reply code that GetBarcode treats as a successful call with no barcode, giving a null
        /// barcode instead of an empty one.
        /// </summary>
        private const string NO_BARCODE_FOUND = "29";
        /// <summary>
        /// Replies are split on this single character, and String.Split keeps empty fields, so
        /// field positions stay fixed: "0;;5" becomes ["0", "", "5"], and index 2 still holds 5.
        /// </summary>
        private const string PARAMETER_SEPARATOR = ";";
        /// <summary>
        /// Joins a button name and its parameter inside one field in UiPressButton, so the pair
        /// stays in one ';'-delimited position.
        /// </summary>
        private const string SUBPARAMETER_SEPARATOR = ":";
        /// <summary>
        /// GetCurrentWorktable splits its reply on newlines instead of ';', giving one worktable
        /// line per entry.
        /// </summary>
        private const string GETWORKTABLE_SEPARATOR = "\n";
        
        /// <summary>
        /// Milliseconds the shared timer waits before raising the timeout flag. It is public and
        /// read each time the timer is armed, so a change takes effect from the next pipe exchange.
        /// </summary>
        public static int _timeToTimeoutNamedPipe = 60000; // = 60 s

        
        #region Privates
        
        /// <summary>
        /// The one connection every exchange uses. It is created and connected lazily under
        /// _padlockNamedPipe and set back to null after a failed exchange, a failed
        /// IsPipeAccessible probe or ResetClientConnection, which makes the next caller reconnect.
        /// </summary>
        private static IInterProcessConnection _namedPipeClientConnection = null;
        
        /// <summary>
        /// Serializes every use of _namedPipeClientConnection, so only one command and reply pair
        /// is on the pipe at a time and replies cannot be mixed between callers.
        /// </summary>
        private static readonly object _padlockNamedPipe = new object();
        
        /// <summary>
        /// Makes GetTimeout's test-and-clear of _timeoutOccured one step for its readers, so two
        /// pollers cannot both report the same expiry.
        /// </summary>
        private static readonly object _padlockQueryTimeout = new object();
        
        private static readonly object _padLockGetNoOfRacksExecuted = new object();
        
        /// <summary>
        /// Raised by the timer callback and cleared only by GetTimeout. It stays true after the
        /// exchange that caused it completes, until someone polls it.
        /// </summary>
        private static bool _timeoutOccured = false;
        
        private const String PIPE_NAME = "EVOware";
        /// <summary>
        /// Delegate built once and bound into the shared timer below.
        /// </summary>
        private static TimerCallback _NamedPipeTimeoutCallback = new TimerCallback(NamedPipeTimoutCallback);
        
        /// <summary>
        /// Created disarmed: both due time and period are Infinite, so nothing fires until
        /// StartNamedPipeTimeoutTimer sets a due time.
        /// </summary>
        private static Timer _NamedPipeTimeout = new Timer(_NamedPipeTimeoutCallback, null, Timeout.Infinite, Timeout.Infinite);
        /// <summary>
        /// Orders arming by the helper thread against disarming by StopNamedPipeTimeoutTimer.
        /// </summary>
        private static Object _lockObjectTimeout = new Object();

        /// <summary>
        /// Numeric scope sent in SetVariable and GetVariable commands; only Script, sent as 2, is
        /// used here.
        /// </summary>
        private enum VariableScope : int
        {
            Run = 0,
            Iteration = 1,
            Script = 2,
        }

        #endregion
        
        #region Public API
        
        
        /// <summary>
        /// Reports whether the shared timer expired since the last call and resets the flag, so
        /// each expiry is reported once. Because the timer is shared, a true result means some
        /// exchange ran past _timeToTimeoutNamedPipe, not which one.
        /// </summary>
        public static bool GetTimeout()
        {
            bool isTimeout = false;
            
            lock(_padlockQueryTimeout)
            {
                if (_timeoutOccured)
                {
                    _timeoutOccured = false;
                    isTimeout = true;
                }
            }
            
            return isTimeout;
        }
        
        
        /// <summary>
        /// Delegates to IsStartupReady and hands back only its flag. The reply field count is
        /// dropped, and stateValue stays 0 when the call fails.
        /// </summary>
        public static bool GetEvoSysStatus(out int stateValue) 
        
        {
            bool reply_ok = true;
            stateValue = 0;
            
            int numOutValues;
            reply_ok = IsStartupReady(out numOutValues, out stateValue);
            
            return reply_ok;
        }
        

        public static bool GetTouchPadMode(out bool isInTouchPadMode)
        {
            string CommandStr = "GetTouchPadMode";
            // Like most methods here, the reply is split once on ';' and its fields are read by
            // position.
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            // Only the length of this array is used. It fixes the expected reply field count at
            // exactly 2, so "0;1" passes while "0;1;x" or a bare "0" fails.
            String[] getModes = { "ScriptRunFinished", "TouchPadModeActive" };
            
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                // Only the exact text "1" counts as active; any other second field gives false
                // together with a true return.
                isInTouchPadMode = (answerArray[1] == "1");
                return true;
            }
            
            isInTouchPadMode = false;
            return false;
        }

        
        public static bool GetNumberOfGridsInRunIdle(out int numGrids)
        {
            numGrids = 0;
            string CommandStr = "GetNumberOfGrids";
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            // Expects exactly two fields. The count is parsed with Convert.ToInt32, which throws
            // FormatException instead of returning false if the field is not an integer.
            String[] getModes = { "ScriptRunFinished", "NumResults" };
            
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                numGrids = System.Convert.ToInt32(answerArray[1]);
                return true;
            }

            return false;
        }
        

        /// <summary>
        /// Unlike most methods, the reply is not split: everything after the leading "0;" is
        /// returned whole, so separators inside the fragment survive.
        /// </summary>
        public static bool GetCarrierInfoAtGridInRunIdle(int scriptId, int gridNumber, out String xmlFragment)
        {
            string CommandStr = "GetCarrierAtGrid" + PARAMETER_SEPARATOR + scriptId + PARAMETER_SEPARATOR + gridNumber;
            string answer = ContactNamedPipe(CommandStr);

            if (answer.StartsWith(COMMAND_SUCCEEDED + PARAMETER_SEPARATOR))
            {
                // The 2 is the length of "0;": for a reply "0;<carrier/>" the fragment returned is
                // "<carrier/>".
                xmlFragment = answer.Substring(2);
                return true;
            }

            xmlFragment = String.Empty;
            return false;
        }
		
		
		/// <summary>
		/// Same scheme as GetCarrierInfoAtGridInRunIdle, with the site number as a third command
		/// field.
		/// </summary>
		public static bool GetLabwareInfoInRunIdle(int scriptId, int gridNumber, int siteNumber, out String xmlFragment)
		{
		    string CommandStr = "GetLabwareAtSite" + PARAMETER_SEPARATOR + scriptId + PARAMETER_SEPARATOR + gridNumber + PARAMETER_SEPARATOR + siteNumber;
		    string answer = ContactNamedPipe(CommandStr);
		    if (answer.StartsWith(COMMAND_SUCCEEDED + PARAMETER_SEPARATOR))
		    {
		        xmlFragment = answer.Substring(2);
		        return true;
		    }
		    
		    xmlFragment = String.Empty;
		    return false;
		}

        
        public static bool SetTouchPadMode(bool enterTouchPadMode, out NamedPipeReturnCodes pipeReturn)
        {
            // Convert.ToInt32 on a bool gives 1 for true and 0 for false, so entering the mode
            // sends "SetTouchPadMode;1".
            string CommandStr = "SetTouchPadMode" + PARAMETER_SEPARATOR + System.Convert.ToInt32(enterTouchPadMode);
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError" };
            
            // Success needs the reply to be exactly "0" with no further fields.
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                return true;
            }

            // Enum.Parse accepts a numeric code even if NamedPipeReturnCodes defines no member for
            // it. Text that is neither a number nor a member name makes it throw
            // ArgumentException, so a malformed first field escapes as an exception instead of
            // false.
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            return false;
        }
        
        
        public static bool GetLockMode(out bool isLocked)
        {
            string CommandStr = "GetLockMode";
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "IsLocked", "Mode" };
            
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                // GetLockMode and GetRemoteMode both expect exactly two fields and read the second
                // as "1" for on.
                isLocked = answerArray[1] == "1";
                return true;
            }

            isLocked = false;
            return false;
        }
        
        
        public static bool GetRemoteMode(out bool isInRemote)
        {
            string CommandStr = "GetRemoteMode";
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "IsInRemote", "Mode" };

            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                isInRemote = answerArray[1] == "1";
                return true;
            }

            isInRemote = false;
            return false;
        }
        
        
        /// <summary>
        /// Returns the count from a reply of exactly two fields. On failure the count stays 0 and
        /// pipeReturn comes from the first field, as in SetTouchPadMode.
        /// </summary>
        public static bool GetNumScripts(out int numberOfScriptsAvailable, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "GetNumScripts";
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError", "NumberOfScripts" };
            numberOfScriptsAvailable = 0;
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                numberOfScriptsAvailable = System.Convert.ToInt32(answerArray[1]);
                return true;
            }

            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            return false;
        }
        
        
        /// <summary>
        /// Same exchange and parsing as GetNumScripts, with the GetNumMaintenanceScripts command.
        /// </summary>
        public static bool GetNumMaintenanceScripts(out int numberOfScriptsAvailable, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "GetNumMaintenanceScripts";
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError", "NumberOfScripts" };
            numberOfScriptsAvailable = 0;
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                numberOfScriptsAvailable = System.Convert.ToInt32(answerArray[1]);
                return true;
            }

            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            return false;
        }
        

        public static bool GetNumProcessesAndMethods(out int numberOfProcessesAndMethodsAvailable, out NamedPipeReturnCodes pipeReturn)
        {
            // Sends the GetNumProcesses command and parses the count exactly as GetNumScripts
            // does.
            string CommandStr = "GetNumProcesses";
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError", "NumberOfProcesses" };
            
            numberOfProcessesAndMethodsAvailable = 0;
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                numberOfProcessesAndMethodsAvailable = System.Convert.ToInt32(answerArray[1]);
                return true;
            }
            
        pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);

            return false;
        }

        
        /// <summary>
        /// Sends the index as the second field and reads the file name from a reply of exactly two
        /// fields. A name that itself held ';' would add fields and be rejected.
        /// </summary>
        public static bool GetScriptFilename(int scriptNumber, out string scriptFilename, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "GetScript" + PARAMETER_SEPARATOR + scriptNumber;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError", "ScriptFileName" };

            scriptFilename = String.Empty;
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                scriptFilename = answerArray[1];
                return true;
            }

            
            
        pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);

            
            
            return false;
        }
        
        
        /// <summary>
        /// Maintenance counterpart of GetScriptFilename, with the same two-field reply rule.
        /// </summary>
        public static bool GetMaintenanceScriptFilename(int scriptNumber, out string scriptFilename, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "GetMaintenanceScript" + PARAMETER_SEPARATOR + scriptNumber;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError", "ScriptFileName" };

            scriptFilename = String.Empty;
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                scriptFilename = answerArray[1];
                return true;
            }

            
            
        pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);

            
            
            return false;
        }
        
        
        /// <summary>
        /// Same two-field rule with the GetProcess command. The second field comes back unchanged
        /// in filename.
        /// </summary>
        public static bool GetProcessOrMethodFilename(int processNumber, out string filename, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "GetProcess" + PARAMETER_SEPARATOR + processNumber;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError", "ProcessName" };

            filename = String.Empty;
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                filename = answerArray[1];
                return true;
            }

            
                        
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);

            return false;
        }
        
        
        /// <summary>
        /// Sends the prepared script id and expects exactly two fields, the second being the
        /// variable count.
        /// </summary>
        public static bool GetNumberOfUserqueryVariables(int scriptIdAfterPrepare, out int numberOfVariables, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "GetNumUserQueryVariables" + PARAMETER_SEPARATOR + scriptIdAfterPrepare;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError", "NumberOfVariables" };
            numberOfVariables = 0;
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                numberOfVariables = System.Convert.ToInt32(answerArray[1]);
                return true;
            }

            
            
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);

            
            return false;
        }
        

        /// <summary>
        /// Sends the same command without an id; the reply rules match
        /// GetNumberOfUserqueryVariables.
        /// </summary>
        public static bool GetNumberOfUserqueryVariablesInPlus(out int numberOfVariables, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "GetNumUserQueryVariables";
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "PlusRunTime_Started", "NumberOfVariables" };
            numberOfVariables = 0;
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                numberOfVariables = System.Convert.ToInt32(answerArray[1]);
                return true;
            }

            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            return false;
        }
        

        /// <summary>
        /// Reads one user-query variable's description. The type is in field 2 and, for numbers,
        /// the bounds are in fields 3 and 4; the tail from field 5 on is rebuilt and matched as two
        /// quoted strings, the user hint and the default value. A true return only means the pipe
        /// call succeeded: a malformed tail still returns true but sets pipeReturn to
        /// InvalidNumberOfOperands, so callers must check pipeReturn too.
        /// </summary>
        public static bool GetUserqueryVariableInfoForScript(int scriptIdAfterPrepare, int variableNumber, out string varUserHint, out int varType, out double min, out double max, out object defaultValue, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "GetUserQueryVariable" + PARAMETER_SEPARATOR + scriptIdAfterPrepare + PARAMETER_SEPARATOR + variableNumber;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            min = 0;
            max = 0;
            varUserHint = string.Empty;
            // Both groups must start and end with a double quote and be joined by ';'. The first
            // .* is greedy, so for "a";"b";"c" the hint group takes "a";"b" and the default takes
            // "c".
            string regexLine = "^(?<userHint>\".*\");(?<defaultValue>\".*\")$";

            
            // Requires only that the first field starts with "0" and that there are at least six
            // fields.
            if (answerArray[0].StartsWith(COMMAND_SUCCEEDED) && (answerArray.GetLength(0) >= 6))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                Regex expression = new Regex(regexLine);
                // Type 0 is handled as a number and any other value as text. Convert.ToInt32
                // throws on a non-numeric type field.
                varType = System.Convert.ToInt32(answerArray[2]);

                if (varType == 0) // is double
                {
                    DoubleParserEnUS doubleParser = new DoubleParserEnUS();

                    // An empty bound becomes NaN, marking it as absent: for "0;x;0;;100;..." min
                    // is NaN and max is 100. For text types min and max stay 0.
                    if ((answerArray[3] != null) && (answerArray[3] != ""))
                    {
                        min = doubleParser.Parse(answerArray[3]);
                    }
                    else
                    {
                        min = double.NaN;
                    }

                    if ((answerArray[4] != null) && (answerArray[4] != ""))
                    {
                        max = doubleParser.Parse(answerArray[4]);
                    }
                    else
                    {
                        max = double.NaN;
                    }
                }

                string rest = string.Empty;
                // next we expect userHint and defaultValue as string
                // we regenerate the rest of the line splitted by EVOware => at this point EVOWare doesnt know the default values can be splitted like
                // [“userHint”] [z] [“defaultValue”]
                for (int i = 5; i < answerArray.Length; i++)
                {
                    // Undoes the split of fields 5 onward: the fields "Vol, ume" and "2.5" (each
                    // keeping its quotes) rejoin to "Vol;ume";"2.5", restoring the ';' inside the
                    // hint.
                    if (i > 5)
                    {
                        rest += PARAMETER_SEPARATOR;
                    }
                    rest += answerArray[i];
                }

                // The fallback default is chosen by type before matching, so a failed match still
                // yields 0.0 for numbers or an empty string for text.
                defaultValue = (varType == 0) ? (object)0.0 : string.Empty;
                Match matches = expression.Match(rest);

                if (matches.Success)
                {
                    // For a rest of "Volume";"2.5" the hint group holds the quoted text "Volume",
                    // and the step below leaves Volume.
                    varUserHint = matches.Groups["userHint"].Value;
                    // remove the first " after start and the first " before the end
                    varUserHint = varUserHint.Substring(1, (varUserHint.Length - 2));
                    string defaultString = matches.Groups["defaultValue"].Value;
                    // remove the first " after start and the first " before the end
                    defaultString = defaultString.Substring(1, (defaultString.Length - 2));

                    if (varType == 0) // is double
                    {
                        DoubleParserEnUS doubleParser = new DoubleParserEnUS();
                        // The numeric default goes through the same parser as min and max; for
                        // text it is kept as written.
                        defaultValue = doubleParser.Parse(defaultString);
                    }
                    else // variableType == 1 is string
                    {
                        defaultValue = defaultString;
                    }
                }
                else
                {
                    // sth is fishy, because the format is wrong
                    pipeReturn = NamedPipeReturnCodes.InvalidNumberOfOperands;
                }

                return true;
            }

                        
            // On failure the type reports text (1) and the default is empty, while min, max and
            // the hint keep their initial 0, 0 and empty values.
            varType = 1;
            defaultValue = string.Empty;
            
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            
            return false;
        }
        
        
        /// <summary>
        /// Process variant: the command carries only the variable number, and fields 3 and 4 are
        /// skipped without parsing, so no bounds are returned. The tail rebuild and the
        /// InvalidNumberOfOperands handling match the script variant.
        /// </summary>
        public static bool GetUserqueryVariableInfoForProcess(int variableNumber, out string varUserHint, out int varType, out object defaultValue, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "GetUserQueryVariable" + PARAMETER_SEPARATOR + variableNumber;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());

            varUserHint = string.Empty;
            string regexLine = "^(?<userHint>\".*\");(?<defaultValue>\".*\")$";

            if (answerArray[0].StartsWith(COMMAND_SUCCEEDED) && (answerArray.GetLength(0) >= 6))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                Regex expression = new Regex(regexLine);
                varType = System.Convert.ToInt32(answerArray[2]);

                string rest = string.Empty;
                // next we expect userHint and defaultValue as string
                // we regenerate the rest of the line splitted by EVOware => at this point EVOWare doesnt know the default values can be splitted like
                // [“userHint”] [z] [“defaultValue”]
                for (int i = 5; i < answerArray.Length; i++)
                {
                    if (i > 5)
                    {
                        rest += PARAMETER_SEPARATOR;
                    }
                    rest += answerArray[i];
                }

                defaultValue = (varType == 0) ? (object)0.0 : string.Empty;
                Match matches = expression.Match(rest);

                if (matches.Success)
                {
                    varUserHint = matches.Groups["userHint"].Value;
                    // remove the first " after start and the first " before the end
                    varUserHint = varUserHint.Substring(1, (varUserHint.Length - 2));
                    string defaultString = matches.Groups["defaultValue"].Value;
                    // remove the first " after start and the first " before the end
                    defaultString = defaultString.Substring(1, (defaultString.Length - 2));

                    if (varType == 0) // is double
                    {
                        DoubleParserEnUS doubleParser = new DoubleParserEnUS();
                        defaultValue = doubleParser.Parse(defaultString);
                    }
                    else // variableType == 1 (string)
                    {
                        defaultValue = defaultString;
                    }
                }
                else
                {
                    // sth is fishy, because the format is wrong
                    pipeReturn = NamedPipeReturnCodes.InvalidNumberOfOperands;
                }

                return true;
            }

            varType = 1;
            defaultValue = string.Empty;

            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            return false;
        }
        
        
        /// <summary>
        /// Expects exactly two fields and reports recovery only when the second is "1".
        /// </summary>
        public static bool GetScriptRecoveryFlag(int scriptIdAfterPrepare, out bool isInRecovery, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "CheckScriptRecovery" + PARAMETER_SEPARATOR + scriptIdAfterPrepare;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError", "ScriptRecovery" };

            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                isInRecovery = answerArray[1].Equals("1");
                return true;
            }

            isInRecovery = false;
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            return false;
        }
        
        
        public static bool PrepareMethod(string methodName, int methodId)
        {
            bool reply_ok = true;
            Thread.Sleep(750);
            return reply_ok;
        }
        

        public static bool PrepareProcess(string processName, int processId)
        {
            bool reply_ok = true;
            Thread.Sleep(750);
            return reply_ok;
        }
        
        
        /// <summary>
        /// Success needs only a first field of "0". The second field is parsed as the id, which
        /// stays -1 when the reply is rejected.
        /// </summary>
        public static bool PrepareScript(string scriptName, out int scriptId, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "PrepareSingleScript" + PARAMETER_SEPARATOR + scriptName;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            scriptId = UNDEFINED_VALUE;
            if (answerArray[0] == COMMAND_SUCCEEDED)
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                scriptId = System.Convert.ToInt32(answerArray[1]);
                return true;
            }

            
        pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            
            
            return false;
        }
        
        
        public static bool SetMethodVariable(string methodName, int methodId, string variableName, object variableValue)
        {
            bool reply_ok = true;
            Thread.Sleep(200);
            return reply_ok;
        }
        
        
        public static bool SetProcessVariable(string processName, int processId, string variableName, object variableValue)
        {
            bool reply_ok = true;
            Thread.Sleep(200);
            return reply_ok;
        }
        
        
        public static bool SetScriptVariable(string scriptName, int scriptId, string variableName, object variableValue)
        {
            // variableValue must not be null, since ToString is called before anything is sent.
            // Non-double values go as their ToString text, for example an int 3 as "3" and a bool
            // as "True"; doubles go through DoubleParserEnUS.ToStringEnUS.
            string variableString = variableValue.ToString();
            if (variableValue is double)
            {
                DoubleParserEnUS doubleParser = new DoubleParserEnUS();
                variableString = doubleParser.ToStringEnUS((double)variableValue);
            }
            // The id field of the SetVariable command is filled from scriptId.
            bool reply_ok = SetStringScriptVariable(variableName, variableString, scriptId);
            return reply_ok;
        }

        
        public static bool StartScript(int scriptId, uint firstLine, uint lastLine, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "StartScript" + PARAMETER_SEPARATOR + scriptId + PARAMETER_SEPARATOR + firstLine + PARAMETER_SEPARATOR + lastLine + PARAMETER_SEPARATOR;
            
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            if (answerArray[0] == COMMAND_SUCCEEDED)
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                return true;
            }

            
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            
            
            return false;
        }
        

        /// <summary>
        /// Sends AbortPipetting with the script id and demands a bare "0" reply. AbortPipetting
        /// below sends the same command text but gives back no code.
        /// </summary>
        public static bool AbortScript(int scriptId, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "AbortPipetting" + PARAMETER_SEPARATOR + scriptId;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError" };
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                return true;
            }

            
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            
            
            return false;
        }
        
        
        /// <summary>
        /// Pause follows the AbortScript pattern with its own command name and the same bare "0"
        /// rule.
        /// </summary>
        public static bool PauseScript(int scriptId, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "PausePipetting" + PARAMETER_SEPARATOR + scriptId;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError" };
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                return true;
            }

            
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            
            
            return false;
        }
        
        
        /// <summary>
        /// Continue follows the same pattern as AbortScript and PauseScript.
        /// </summary>
        public static bool ContinueScript(int scriptId, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "ContinuePipetting" + PARAMETER_SEPARATOR + scriptId;
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError" };
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                pipeReturn = NamedPipeReturnCodes.NoError;
                return true;
            }

            
            
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            
            
            return false;
        }
        

        /// <summary>
        /// Expects exactly two fields; the state name is the second one, which SafeSetDoorLocks
        /// uses to gate door commands.
        /// </summary>
        public static bool UiGetCurrentState(out string stateName, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "UIGetCurrentState";
            stateName = String.Empty;

            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError", "State" };
            
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) == getModes.Length))
            {
                stateName = answerArray[1];
                pipeReturn = NamedPipeReturnCodes.NoError;
                return true;
            }

            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            return false;
        }
        
        
        public static bool UiPressButton(string buttonName, string buttonParameter, out string answer, out NamedPipeReturnCodes pipeReturn)
        {
            // With name "Ok" and parameter "2" the command is "UIPressButton;Ok:2". A null
            // parameter omits the ':' part, while an empty one still sends "UIPressButton;Ok:".
            string CommandStr = "UIPressButton" + PARAMETER_SEPARATOR + buttonName;
            
            answer = String.Empty;
            
            if (buttonParameter != null)
            {
                CommandStr += SUBPARAMETER_SEPARATOR + buttonParameter;
            }
            
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            String[] getModes = { "NoError" };
            
            // The count test always holds, since Split returns at least one element; only the "0"
            // code decides. Fields after the second are dropped from answer.
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) >= getModes.Length))
            {
                if (answerArray.GetLength(0) >= 2)
                {
                    answer = answerArray[1];
                }
                pipeReturn = NamedPipeReturnCodes.NoError;
                return true;
            }

            
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            
            
            return false;
        }
        
        
        /// <summary>
        /// The caller's list is cleared before the call, so on failure it is left empty rather than
        /// keeping old names; buttonNames must not be null.
        /// </summary>
        public static bool UiGetButtonList(List<String> buttonNames, out NamedPipeReturnCodes pipeReturn)
        {
            string CommandStr = "UIGetButtonList";

            buttonNames.Clear();

            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            if ((answerArray[0] == COMMAND_SUCCEEDED) && (answerArray.GetLength(0) > 1))
            {
                // The second field is a comma list: "0;Start,Stop" adds "Start" and "Stop". Fields
                // after the second are ignored.
                string[] tokens = answerArray[1].Split(',');
                foreach (String tok in tokens)
                {
                    buttonNames.Add(tok);
                }
                    
                pipeReturn = NamedPipeReturnCodes.NoError;
                return true;
            }
            
            pipeReturn = (NamedPipeReturnCodes)System.Enum.Parse(typeof(NamedPipeReturnCodes), answerArray[0]);
            return false;
        }
        

        #endregion
        
        
        public static bool SetStringScriptVariable(string variableName, string val, int processID)
        {
            // ("Count", "5", 7) gives "SetVariable;Count;5;2;7". The value is inserted as is, so a
            // ';' inside it would shift the later fields.
            string CommandStr = "SetVariable" + PARAMETER_SEPARATOR + variableName + PARAMETER_SEPARATOR + val + PARAMETER_SEPARATOR + System.Convert.ToInt32(VariableScope.Script) + PARAMETER_SEPARATOR + processID;
            // The whole reply must equal "0"; a reply with any extra field counts as failure.
            if (ContactNamedPipe(CommandStr) == COMMAND_SUCCEEDED)
            {
                return true;
            }

            return false;
        }
        
        public static bool SetNumericScriptVariable(string variableName, double val, System.Globalization.NumberFormatInfo numberFormatInfo, int processID)
        {
            // The caller chooses the number format: with NumberFormatInfo.InvariantInfo, 2.5 is
            // sent as "2.5", while a format whose decimal separator is ',' sends "2,5".
            return SetStringScriptVariable(variableName, val.ToString(numberFormatInfo), processID);
        }
        
        public static bool GetScriptVariable(string variableName, out string val, int processID)
        {
            bool reply_ok = true;
            val = null;

            // The id and scope come in the opposite order to SetVariable: ("Count", 7) gives
            // "GetVariable;Count;7;2".
            string CommandStr = "GetVariable" + PARAMETER_SEPARATOR + variableName + PARAMETER_SEPARATOR + processID + PARAMETER_SEPARATOR + System.Convert.ToInt32(VariableScope.Script);
            string[] answerArray = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());

            if ((answerArray.Length >= 1) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                reply_ok = true;
                // val stays null on failure; on success it is the second field as sent.
                val = answerArray[1];
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool GetEvowareModeAtStartup(out bool isStandard)
        {
            bool reply_ok = true;
            string CommandStr = "GetModeAtStartup";
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            if ((reply_array.Length >= 2) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                String[] getModes = { "0", "1" }; // "0" for standard, "1" for plus
                // isStandard is true only when the second field is exactly "0". It also defaults
                // to true on failure, so the return value must be checked to tell the two cases
                // apart.
                isStandard = getModes[0].Equals(reply_array[1]);
            }
            else
            {
                isStandard = true;
                reply_ok = false;
            }
            return reply_ok;
        }
        
        
        public static bool GetEVOWareVersion(out string versionStr, out bool isStandard)
        {
            bool reply_ok = true;
            string CommandStr = "GET_VERSION";
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            if ((reply_array.Length >= 3) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                // The third field is compared after ToUpper, so "std" and "Std" both count as
                // standard.
                isStandard = "STD".Equals(reply_array[2].ToUpper());

                // Drops the leading "Version " (8 characters), turns commas into dots and removes
                // spaces: "Version 2,5" becomes "2.5". The second field must be at least 8
                // characters long, or Substring throws.
                versionStr = reply_array[1].Substring("Version ".Length).Replace(',', '.').Replace(" ", String.Empty);
            }
            else
            {
                versionStr = string.Empty;
                isStandard = true;
                reply_ok = false;
            }
            return reply_ok;
        }
        
        
        public static bool GetNumberOfRacks(out int numberOfRacks, int processID)
        {
            bool reply_ok = true;
            numberOfRacks = 0;
            string CommandStr = "GetNoOfRacks" + PARAMETER_SEPARATOR + processID;
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            // The count comes from the second field; on failure numberOfRacks stays 0.
            if ((reply_array.Length >= 1) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                numberOfRacks = System.Convert.ToInt32(reply_array[1]);
            }
            else
            {
                reply_ok = false;
            }
            return reply_ok;
        }
        
        
        public static bool GetLanguage(out string languageStr)
        {
            bool reply_ok = true;
            // "none" is what the caller gets when the reply is rejected.
            languageStr = "none";
            // The command carries a trailing ';' with no value after it.
            string CommandStr = "GetLanguage" + PARAMETER_SEPARATOR;
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            if ((reply_array.Length >= 2) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                languageStr = reply_array[1];
            }
            else
            {
                reply_ok = false;
            }
            return reply_ok;
        }
        
        
        /// <summary>
        /// Probes startup state. Only the second field is parsed, as the flag; numOutValues records
        /// how many reply fields were seen and stays 0 on failure.
        /// </summary>
        public static bool IsStartupReady(out int numOutValues, out int startupFinishedFlag)
        {
            bool reply_ok = true;
            startupFinishedFlag = 0;
            numOutValues = 0;
            string CommandStr = "IsStartupReady";
            
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            
            if ((reply_array.Length >= 2) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                // 2 for a two-field reply, raised to 3 below for any reply with three or more
                // fields.
                numOutValues = 2;
                startupFinishedFlag = System.Convert.ToInt32(reply_array[1]);
                if (reply_array.Length >= 3)
                {
                    numOutValues = 3;
                }
            }
            else
            {
                reply_ok = false;
            }
            return reply_ok;
        }
        
        
        public static bool SetDoorLocks(bool closeDoors, out int outReturnCode)
        {
            bool reply_ok = true;
            outReturnCode = 0;
            // Sends "SetDoorlocks;1" to close or "SetDoorlocks;0" to open, without checking the UI
            // state; SafeSetDoorLocks adds those checks.
            string CommandStr = "SetDoorlocks" + PARAMETER_SEPARATOR + (closeDoors == true ? "1" : "0");
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            // The first field is converted before success is checked, so outReturnCode carries the
            // numeric code on both paths, and a non-numeric first field throws FormatException.
            outReturnCode = System.Convert.ToInt32(reply_array[0]);
            if ((reply_array.Length == 1) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                reply_ok = true;
            }
            else
            {
                reply_ok = false;
            }
            return reply_ok;
        }
        
        
        /// <summary>
        /// Sets the doorlocks. Will only be set, if EVOware is in the correct UI state
        /// </summary>
        /// <param name="closeDoors">true close doors, false open them</param>
        /// <param name="outReturnCode">1 means state was unknown, of wrong state etc</param>
        /// <returns>whether successful</returns>
        public static bool SafeSetDoorLocks(bool closeDoors, out int outReturnCode)
        {
            bool reply_ok = false;
            outReturnCode = 0;
            bool isRemoteActive = false;

            // Touch-pad mode must read as active before anything else is queried; its out value
            // lands in isRemoteActive.
            bool rv = GetTouchPadMode(out isRemoteActive);
            if ((rv != false) && (isRemoteActive != false))
            {
                string waitRun = "StdRunTime_Idle";
                string plusWaitRun = "PlusRunTime_Started";
                NamedPipeReturnCodes pipeReturn = NamedPipeReturnCodes.UnexpectedError;
                string stateName = "";
                rv = UiGetCurrentState(out stateName, out pipeReturn);
                // Passes on the state query's code; later steps may overwrite it with 1 or with
                // the door command's own code.
                outReturnCode = (int)(pipeReturn);
                // Rejects an empty state, "busy", and any state ending in "runtime_none", all
                // compared in lower case.
                if ((rv != false) && (!string.IsNullOrEmpty(stateName) && (!(stateName.ToLower()).Equals("busy")) && (!(stateName.ToLower()).EndsWith("runtime_none"))))
                {
                    // Only the two idle states pass, compared case-insensitively, so
                    // "stdruntime_idle" and "PLUSRUNTIME_STARTED" both qualify.
                    if (((stateName.ToLowerInvariant()).Equals(waitRun.ToLowerInvariant())) || ((stateName.ToLowerInvariant()).Equals(plusWaitRun.ToLowerInvariant())))
                    {
                        string CommandStr = "SetDoorlocks" + PARAMETER_SEPARATOR + (closeDoors == true ? "1" : "0");
                        string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
                        // From here outReturnCode is the door command's own code, 0 on success; as
                        // in SetDoorLocks, a non-numeric code throws.
                        outReturnCode = System.Convert.ToInt32(reply_array[0]);
                        if ((reply_array.Length == 1) && (reply_array[0] == COMMAND_SUCCEEDED))
                        {
                            reply_ok = true;
                        }
                        else
                        {
                            reply_ok = false;
                        }
                    }
                    else
                    {
                        // 1 here marks a state that was read but is not one of the two allowed
                        // ones.
                        outReturnCode = 1;
                        reply_ok = false;
                    }
                }
                else
                {
                    outReturnCode = 1;
                    reply_ok = false;
                }
            }
            else
            {
                outReturnCode = 1;
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool SetRemoteMode(bool useRemoteMode, out int outReturnCode)
        {
            bool reply_ok = true;
            outReturnCode = 0;
            // Same exchange shape as SetDoorLocks, sending "SetRemoteMode;1" or "SetRemoteMode;0".
            string CommandStr = "SetRemoteMode" + PARAMETER_SEPARATOR + (useRemoteMode == true ? "1" : "0");
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            outReturnCode = System.Convert.ToInt32(reply_array[0]);
            if ((reply_array.Length == 1) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                reply_ok = true;
            }
            else
            {
                reply_ok = false;
            }
            return reply_ok;
        }
        
        
        public static bool GetScriptState(long scriptId, out string statusStr, out int outReturnCode)
        {
            bool reply_ok = true;
            statusStr = string.Empty;
            outReturnCode = 0;
            // The id is a long, so it is sent at full width.
            string CommandStr = "GetStatus" + PARAMETER_SEPARATOR + scriptId;
            
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            // Converted before the check, as in SetDoorLocks; success then needs exactly two
            // fields, the second being the status text.
            outReturnCode = System.Convert.ToInt32(reply_array[0]);
            if ((reply_array.Length == 2) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                statusStr = reply_array[1];
            }
            else
            {
                reply_ok = false;
            }
            return reply_ok;
        }


        public static bool SetSignalLamp(LampState newLampValue)
        {
            bool reply_ok = true;
            // String concatenation uses the enum's ToString, so the member's name, not its number,
            // follows "SetLamp;".
            string CommandStr = "SetLamp" + PARAMETER_SEPARATOR + newLampValue;
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            if ((reply_array.Length == 1) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                reply_ok = true;
            }
            else
            {
                reply_ok = false;
            }
            return reply_ok;
        }
        
        
        public static bool Login(string loginName, string password)
        {
            bool reply_ok = true;
            string CommandStr = "Login" + PARAMETER_SEPARATOR + loginName + PARAMETER_SEPARATOR + password;
            // Converts to ASCII and goes through the byte[] overload. ASCIIEncoding replaces
            // characters outside ASCII with '?', so such names or passwords arrive changed.
            ASCIIEncoding asen = new ASCIIEncoding();
            byte[] data = asen.GetBytes(CommandStr);
            string[] reply_array = ContactNamedPipe(data).Split(PARAMETER_SEPARATOR.ToCharArray());
            // Only the first field decides; any further reply fields are ignored.
            reply_ok = (reply_array[0] == COMMAND_SUCCEEDED);

            return reply_ok;
        }
        
        
        public static bool LockEvoware(bool shallBeLocked)
        {
            bool reply_ok = true;
            // Sends 1 to lock and 0 to unlock; success is a first field of "0".
            string CommandStr = "SetLockMode" + PARAMETER_SEPARATOR + (shallBeLocked == true ? "1" : "0");
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            reply_ok = (reply_array[0] == COMMAND_SUCCEEDED);

            return reply_ok;
        }
        
        
        public static bool Shutdown()
        {
            bool reply_ok = true;
            // Trailing ';' with no arguments; only the first reply field decides.
            string CommandStr = "Shutdown" + PARAMETER_SEPARATOR;
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            reply_ok = (reply_array[0] == COMMAND_SUCCEEDED);

            return reply_ok;
        }
        
        
        public static bool GetRack(int rackNumber, out string labwareType, out string label, out int grid, out int site, out string barcode, int processID)
        {
            bool reply_ok = true;
            
            labwareType = string.Empty;
            label = string.Empty;
            grid = UNDEFINED_VALUE;
            site = UNDEFINED_VALUE;
            barcode = string.Empty;
            
            // The process id comes before the rack number: process 4, rack 2 gives "GetRack;4;2".
            string CommandStr = "GetRack" + PARAMETER_SEPARATOR + processID + PARAMETER_SEPARATOR + rackNumber;
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            // Needs at least nine fields and reads fields 2, 3, 5, 6 and 8; fields 1, 4 and 7 are
            // skipped. On failure grid and site stay -1 and the strings empty.
            if ((reply_array.Length >= 9) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                labwareType = reply_array[2];
                label = reply_array[3];
                grid = System.Convert.ToInt32(reply_array[5]);
                // The site field is shifted by one: a reply site of "0" is returned as 1.
                site = System.Convert.ToInt32(reply_array[6]) + 1;
                barcode = reply_array[8];
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool AbortPipetting(int processID)
        {
            string CommandStr = "AbortPipetting" + PARAMETER_SEPARATOR + processID;
            
            // Compares the whole reply with "0", so a reply with extra fields counts as failure.
            if (ContactNamedPipe(CommandStr) == COMMAND_SUCCEEDED)
            {
                return true;
            }

            return false;
        }
        
        
        /// <summary>
        /// Three outcomes: code "0" gives the trimmed second field, code "29" gives a null barcode
        /// with a true return, and any other code returns false with an empty barcode.
        /// </summary>
        public static bool GetBarcode(int grid, int site, int wellnumber, out string barcode)
        {
            bool reply_ok = true;
            
            barcode = string.Empty;
            
            string CommandStr = "GetBarcode" + PARAMETER_SEPARATOR + grid + PARAMETER_SEPARATOR + site + PARAMETER_SEPARATOR + wellnumber;
            
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            
            if (reply_array.Length >= 1)
            {
                if (reply_array[0] == COMMAND_SUCCEEDED)
                {
                    // Trimmed, so a field " ABC " comes back as "ABC".
                    barcode = System.Convert.ToString(reply_array[1]).Trim();
                }
                else if (reply_array[0] == NO_BARCODE_FOUND)
                {
                    barcode = null;
                }
                else
                {
                    reply_ok = false;
                }
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool GetSystemSimulationMode(out bool simMode)
        {
            bool reply_ok = true;
            simMode = false;
            
            string stringResult = string.Empty;
            // The low-level command goes through SendRSPCommand; simMode is true only when its
            // response ends in "-S", and it stays false when the call fails.
            reply_ok = SendRSPCommand("M1RFV", out stringResult);
            if (reply_ok == true)
            {
                if (stringResult.EndsWith("-S") == true)
                {
                    simMode = true;
                }
                else
                {
                    simMode = false;
                }
            }
            
            return reply_ok;
        }
        
        
        public static bool GetLabwareInfo(string labwareLabel, int scriptId, out string labwareAlias, out int grid, out int site, out int position, out string barcode)
        {
            bool reply_ok = true;

            // The label is followed by an empty field and -1: label Plate1 with script 4 gives
            // "GetLabwareInfo;Plate1;;-1;4".
            string CommandStr = "GetLabwareInfo" + PARAMETER_SEPARATOR + labwareLabel + PARAMETER_SEPARATOR + PARAMETER_SEPARATOR + UNDEFINED_VALUE + PARAMETER_SEPARATOR + scriptId;
            
            string answer = ContactNamedPipe(CommandStr);
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            // Needs seven fields; values start at index 2, so field 1 is skipped, and the barcode
            // is trimmed. On failure the ints are -1 and the strings empty.
            if ((answerArray.Length >= 7) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                labwareAlias = answerArray[2];
                grid = System.Convert.ToInt32(answerArray[3]);
                site = System.Convert.ToInt32(answerArray[4]);
                position = System.Convert.ToInt32(answerArray[5]);
                barcode = System.Convert.ToString(answerArray[6]).Trim();
            }
            else
            {
                reply_ok = false;
                labwareAlias = string.Empty;
                grid = site = position = UNDEFINED_VALUE;
                barcode = string.Empty;
            }

            return reply_ok;
        }
        
        
        public static bool GetLabwareInfoExtended(string labwareLabel, int scriptId, bool editMode, out string labwareAlias, out int grid, out int site, out int rows, out int columns, out string barcode, out string labwareType, out string carrierType)
        {
            bool reply_ok = true;

            string editValue = (editMode == true) ? "1" : "0";
            // The ";;;" puts two empty fields between the edit flag and the label: label P1,
            // script 4, edit on gives "GetLabwareInfoEx;4;1;;;P1".
            string CommandStr = "GetLabwareInfoEx" + PARAMETER_SEPARATOR + scriptId + PARAMETER_SEPARATOR + editValue + ";;;" + labwareLabel;
            
            string answer = ContactNamedPipe(CommandStr);
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            // Needs ten fields and reads fields 2 to 9; the barcode is trimmed. Failure sets the
            // int outs to -1 and the strings to empty.
            if ((answerArray.Length >= 10) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                labwareAlias = answerArray[2];
                barcode = answerArray[3].Trim();
                grid = System.Convert.ToInt32(answerArray[4]);
                site = System.Convert.ToInt32(answerArray[5]);
                labwareType = answerArray[6];
                rows = System.Convert.ToInt32(answerArray[7]);
                columns = System.Convert.ToInt32(answerArray[8]);
                carrierType = answerArray[9];
            }
            else
            {
                reply_ok = false;
                labwareAlias = string.Empty;
                grid = site = rows = columns = UNDEFINED_VALUE;
                barcode = string.Empty;
                labwareType = string.Empty;
                carrierType = string.Empty;
            }

            return reply_ok;
        }


        /// <summary>
        /// Sends the same command as the shorter overload but requires twelve fields, also reading
        /// fields 10 and 11. A ten-field reply that satisfies the other overload fails here.
        /// </summary>
        public static bool GetLabwareInfoExtended(string labwareLabel, int scriptId, bool editMode, out string labwareAlias, out int grid, out int site, out int rows, out int columns, out string barcode, out string labwareType, out string carrierType, out int tipAccess, out int ySpacing)
        {
            bool reply_ok = true;

            string editValue = (editMode == true) ? "1" : "0";
            string CommandStr = "GetLabwareInfoEx" + PARAMETER_SEPARATOR + scriptId + PARAMETER_SEPARATOR + editValue + ";;;" + labwareLabel;

            string answer = ContactNamedPipe(CommandStr);
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            if ((answerArray.Length >= 12) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                labwareAlias = answerArray[2];
                barcode = answerArray[3].Trim();
                grid = System.Convert.ToInt32(answerArray[4]);
                site = System.Convert.ToInt32(answerArray[5]);
                labwareType = answerArray[6];
                rows = System.Convert.ToInt32(answerArray[7]);
                columns = System.Convert.ToInt32(answerArray[8]);
                carrierType = answerArray[9];
                tipAccess = System.Convert.ToInt32(answerArray[10]);
                ySpacing = System.Convert.ToInt32(answerArray[11]);
            }
            else
            {
                reply_ok = false;
                labwareAlias = string.Empty;
                grid = site = rows = columns = tipAccess = ySpacing = UNDEFINED_VALUE;
                barcode = string.Empty;
                labwareType = string.Empty;
                carrierType = string.Empty;
            }

            return reply_ok;
        }


        public static bool GetCarrierInfo(string carrierType, int scriptId, bool editMode, int grid, out string carrierID, out string carrierCode, out string deviceDriverName, out int numberOfSites, out int dimensionX, out int dimensionY, out int dimensionZ, out int xSize, out int ySize)
        {
            bool reply_ok = true;

            string editValue = (editMode == true) ? "1" : "0";
            // Carrier type, script id, edit flag and grid in that order: "Car", 4, off, 12 give
            // "GetCarrierInfo;Car;4;0;12".
            string CommandStr = "GetCarrierInfo" + PARAMETER_SEPARATOR + carrierType + PARAMETER_SEPARATOR + scriptId + PARAMETER_SEPARATOR + editValue + PARAMETER_SEPARATOR + grid;

            string answer = ContactNamedPipe(CommandStr);
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            // Requires at least 22 fields but reads only fields 2 to 5, 8 to 10, 16 and 17.
            // Failure zeroes the numbers rather than using -1.
            if ((answerArray.Length >= 22) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                carrierID = answerArray[2];
                carrierCode = answerArray[3];
                deviceDriverName = answerArray[4];
                numberOfSites = System.Convert.ToInt32(answerArray[5]);
                dimensionX = System.Convert.ToInt32(answerArray[8]);
                dimensionY = System.Convert.ToInt32(answerArray[9]);
                dimensionZ = System.Convert.ToInt32(answerArray[10]);
                xSize = System.Convert.ToInt32(answerArray[16]);
                ySize = System.Convert.ToInt32(answerArray[17]);
            }
            else
            {
                reply_ok = false;
                carrierID = string.Empty;
                carrierCode = string.Empty;
                deviceDriverName = string.Empty;
                numberOfSites = 0;
                dimensionX = 0;
                dimensionY = 0;
                dimensionZ = 0;
                xSize = 0;
                ySize = 0;
            }

            return reply_ok;
        }

        
        public static bool GetWorktableWidth(out int width)
        {
            width = 0;
            bool reply_ok = true;
            
            // Bare command with no arguments; the width is the second reply field, 0 on failure.
            string answer = ContactNamedPipe("GetWorktableWidth");
            
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            
            if ((answerArray.Length >= 2) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                width = System.Convert.ToInt32(answerArray[1]);
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool GetChannelCount(LiHaNumber liHaNumber, out int numberOfChannels)
        {
            numberOfChannels = 0;
            bool reply_ok = true;
            
            // Sends the enum's numeric value, unlike SetSignalLamp, which sends the member name.
            string CommandStr = "GetChannelCount" + PARAMETER_SEPARATOR + System.Convert.ToInt32(liHaNumber);
            
            string answer = ContactNamedPipe(CommandStr);
            
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            
            if ((answerArray.Length >= 2) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                numberOfChannels = System.Convert.ToInt32(answerArray[1]);
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool GetDiTiTypeCount(out int diTiTypeCount)
        {
            diTiTypeCount = 0;
            bool reply_ok = true;
            
            string CommandStr = "GetDiTiTypeCount";
            
            string answer = ContactNamedPipe(CommandStr);
            
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            
            // The count is the second field and stays 0 on failure.
            if ((answerArray.Length >= 2) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                diTiTypeCount = System.Convert.ToInt32(answerArray[1]);
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool GetDiTiTypeInfo(int diTiIndex, out string diTiTypeName, out DiTiSystemType diTiSystemType, out int diTiTypeIndex, out uint capacity, out bool withFilter, out double offset, out uint wellCountX, out uint wellCountY, out string vendorName)
        {
            bool reply_ok = true;
            
            string CommandStr = "GetDiTiTypeInfo" + PARAMETER_SEPARATOR + diTiIndex;
            
            string answer = ContactNamedPipe(CommandStr);
            
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            
            // Field 6 is parsed with the invariant culture, as in GetSubLCInfo. Field 5 is read
            // as an integer, and any nonzero value means true.
            if ((answerArray.Length >= 10) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                diTiTypeName = answerArray[1];
                // The cast accepts any integer, including values that DiTiSystemType does not
                // define.
                diTiSystemType = (DiTiSystemType)System.Convert.ToInt32(answerArray[2]);
                diTiTypeIndex = System.Convert.ToInt32(answerArray[3]);
                // ToUInt32 throws OverflowException for a negative field, as do the well counts
                // below.
                capacity = System.Convert.ToUInt32(answerArray[4]);
                withFilter = System.Convert.ToBoolean(System.Convert.ToInt32(answerArray[5]));
                offset = System.Convert.ToDouble(answerArray[6], System.Globalization.CultureInfo.InvariantCulture);
                wellCountX = System.Convert.ToUInt32(answerArray[7]);
                wellCountY = System.Convert.ToUInt32(answerArray[8]);
                vendorName = answerArray[9];
            }
            else
            {
                reply_ok = false;
                
                diTiTypeName = string.Empty;
                diTiSystemType = DiTiSystemType.None; // Cannot set to Undefined, because type def does not include Undefined, so set to None
                diTiTypeIndex = UNDEFINED_VALUE;
                capacity = 0;
                withFilter = false;
                offset = 0;
                wellCountX = 0;
                wellCountY = 0;
                vendorName = string.Empty;
            }
            return reply_ok;
        }
        
        
        public static bool GetMaxLC(out int LcCount)
        {
            LcCount = 0;
            bool reply_ok = true;
            
            string CommandStr = "GetMaxLC";
            
            string answer = ContactNamedPipe(CommandStr);
            
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            
            // The count is the second field and stays 0 on failure.
            if ((answerArray.Length >= 2) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                LcCount = System.Convert.ToInt32(answerArray[1]);
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool GetLCInfo(int LcCount, out String LcName)
        {
            LcName = string.Empty;
            bool reply_ok = true;
            
            // The argument named LcCount is sent as the second command field; the name comes back
            // as the second reply field.
            string CommandStr = "GetLCInfo" + PARAMETER_SEPARATOR + LcCount;
            
            string answer = ContactNamedPipe(CommandStr);
            
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            
            if ((answerArray.Length >= 2) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                LcName = answerArray[1];
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool GetMaxSubLC(int LcCount, out int SubLcCount)
        {
            SubLcCount = 0;
            bool reply_ok = true;
            
            // Sends LcCount and returns the second reply field as SubLcCount, 0 on failure.
            string CommandStr = "GetMaxSubLC" + PARAMETER_SEPARATOR + LcCount;
            
            string answer = ContactNamedPipe(CommandStr);
            
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            
            if ((answerArray.Length >= 2) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                SubLcCount = System.Convert.ToInt32(answerArray[1]);
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool GetSubLCInfo(int LcCount, int SubLcCount, out int tipType, out int allVolume, out double minVolume, out double maxVolume)
        {
            tipType = 0;
            allVolume = 0;
            minVolume = 0.0;
            maxVolume = 0.0;
            bool reply_ok = true;
            
            // Sends both numbers and reads four values from fields 1 to 4; on failure all outs
            // stay 0.
            string CommandStr = "GetSubLCInfo" + PARAMETER_SEPARATOR + LcCount + PARAMETER_SEPARATOR + SubLcCount;
            
            string answer = ContactNamedPipe(CommandStr);
            
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            
            if ((answerArray.Length >= 5) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                // Each field is trimmed and parsed with the invariant culture, so "0.5" reads as
                // 0.5 whatever the machine locale; string.ToString with a format provider returns
                // the same text.
                tipType = System.Convert.ToInt32(answerArray[1].Trim().ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                allVolume = System.Convert.ToInt32(answerArray[2].Trim().ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                minVolume = System.Convert.ToDouble(answerArray[3].Trim().ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                maxVolume = System.Convert.ToDouble(answerArray[4].Trim().ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        
        
        public static bool GetRackSize(string label, int scriptID, out int grid, out int site, out int rows, out int columns, out int carrierWidth, out string labwareType)
        {
            grid = 0;
            site = 0;
            rows = 0;
            columns = 0;
            carrierWidth = 0;
            labwareType = string.Empty;
            bool reply_ok = true;
            
            // Label then script id: "GetRackSize;P1;4".
            string CommandStr = "GetRackSize" + PARAMETER_SEPARATOR + label + PARAMETER_SEPARATOR + scriptID;
            
            string answer = ContactNamedPipe(CommandStr);
            
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            
            // Fields 1 to 6 map directly to the outs; on failure they keep their zero or empty
            // starting values.
            if ((answerArray.Length >= 7) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                grid = System.Convert.ToInt32(answerArray[1]);
                site = System.Convert.ToInt32(answerArray[2]);
                rows = System.Convert.ToInt32(answerArray[3]);
                columns = System.Convert.ToInt32(answerArray[4]);
                carrierWidth = System.Convert.ToInt32(answerArray[5]);
                labwareType = System.Convert.ToString(answerArray[6]);
            }
            else
            {
                reply_ok = false;
            }

            return reply_ok;
        }
        #region Gets the current worktable
        
        
        public static bool GetCurrentWorktable(out string[] worktableArray)
        {
            bool reply_ok = true;
            
            string answer = ContactNamedPipe("GetCurrentWorktable");
            
            // With reply "0\nA\nB\n" the split gives ["0", "A", "B", ""]: the code, two lines and
            // the empty entry after the last newline.
            string[] answerArray = answer.Split(GETWORKTABLE_SEPARATOR.ToCharArray());
            
            // Sized before the code is checked, so a rejected reply still yields an array of that
            // length holding only nulls; Math.Max keeps a one-entry reply at length 0.
            worktableArray = new string[Math.Max(0, answerArray.Length - 2)]; // Reduced to remove return code and terminating empty entry
            
            if ((answerArray.Length >= 2) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                // Copies entries 1 to Length-2, skipping the code and the final entry: for the
                // example above, "A" and "B".
                Array.Copy(answerArray, 1, worktableArray, 0, answerArray.Length - 2); // Reduced to remove return code and terminating empty entry
                reply_ok = true;
            }
            else
            {
                reply_ok = false;
            }
            return reply_ok;
        }

        #endregion
        
        
        public static bool SetBarcode(bool overWriteBarcodes, bool promptUserOnError, string barcode, int grid, int site, int positionOnSite, string labwareLabel, string labwareType, int processID)
        {
            // Booleans concatenate as "True" or "False", and ";;" leaves the alias field empty:
            // process 7, overwrite on, no prompt, "BC1", grid 12, site 2, position 1, label P1,
            // type T gives "SetBarcode;7;True;False;BC1;12;2;1;0;;P1;T".
            string CommandStr = "SetBarcode" + ";" + processID + ";" + overWriteBarcodes + ";" + promptUserOnError + ";" + barcode + ";" + grid + ";" + site + ";" + positionOnSite + ";" + "0" + ";;" + labwareLabel + ";" + labwareType;
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            if ((reply_array.Length > 0) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                return true;
            }
            return false;
        }
        
        public static bool SetBarcode(bool overWriteBarcodes, bool promptUserOnError, string barcode, int grid, int site, int positionOnSite, string labwareAlias, string labwareLabel, string labwareType, int processID)
        {
            // Same layout, with the alias filling the field that the other overload leaves empty.
            string CommandStr = "SetBarcode" + ";" + processID + ";" + overWriteBarcodes + ";" + promptUserOnError + ";" + barcode + ";" + grid + ";" + site + ";" + positionOnSite + ";" + "0" + ";" + labwareAlias + ";" + labwareLabel + ";" + labwareType;
            string[] reply_array = ContactNamedPipe(CommandStr).Split(PARAMETER_SEPARATOR.ToCharArray());
            if ((reply_array.Length > 0) && (reply_array[0] == COMMAND_SUCCEEDED))
            {
                return true;
            }
            return false;
        }

        #region Get channel info
        
        
        public static bool GetChannelInfo(int p_arm, int p_channel, out int tipType, out double diluterCapacity, out double systemCapacity)
        {
            // Arguments are checked before any pipe traffic: the channel must be 0 to 11 and the
            // arm 0 or 1, otherwise a plain Exception leaves the method, outside the try below.
            if ((p_channel < 0) || (p_channel > 11))
            {
                throw (new Exception("Channel out of range"));
            }
            if ((p_arm < 0) || (p_arm > 1))
            {
                throw (new Exception("Arm out of range"));
            }
            tipType = 0;
            diluterCapacity = 0.0;
            systemCapacity = 0.0;
            try
            {
                string Command = String.Empty;
                
                Command = "GetChannelInfo" + PARAMETER_SEPARATOR + p_arm + PARAMETER_SEPARATOR + p_channel;
                string Answer = ContactNamedPipe(Command);
                string[] SplitAnswerArr = Answer.Split(PARAMETER_SEPARATOR.ToCharArray());
                // Needs at least fourteen fields but reads only fields 1, 3 and 5, the two
                // capacities with the invariant culture.
                if ((SplitAnswerArr.Length >= 14) && (SplitAnswerArr[0] == COMMAND_SUCCEEDED))
                {
                    tipType = System.Convert.ToInt32(SplitAnswerArr[1]);
                    diluterCapacity = System.Convert.ToDouble(SplitAnswerArr[3], System.Globalization.CultureInfo.InvariantCulture);
                    systemCapacity = System.Convert.ToDouble(SplitAnswerArr[5], System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Any failure inside the try, including the NamedPipeException ContactNamedPipe
                // throws after its last attempt, is written to the console and turned into false,
                // so this method never passes pipe errors on.
                Console.WriteLine(e.ToString());
                return false;
            }
        } 
        #endregion
        #region ContactNamedPipe
        #region 'string' version
        
        
        /// <summary>
        /// Sends one command and returns the reply text up to its first NUL. The lock serializes
        /// callers; inside it each failure drops the shared connection, waits and reconnects. Up to
        /// four attempts are made, with waits of 500, 1000 and 1500 ms between them, and the fourth
        /// failure throws NamedPipeException after stopping the timer.
        /// </summary>
        public static string ContactNamedPipe(string cmd)
        {
            
            string reply = null;
            
            // The timeout timer is armed before waiting for the lock, so time spent queued behind
            // another caller counts toward the 60 s limit. The timer is also stopped before the
            // final exception is thrown.
            StartNamedPipeTimeoutTimer();
            
            lock (_padlockNamedPipe)
            {
                bool retry = true;
                int retries = 0;
                // retries is incremented before each attempt and the throw happens once it exceeds
                // this value, so 3 allows four attempts in total.
                int max_retries = 3;              // set to zero to disable auto-retry...((!)likely to see fallout in IO failures etc)
                int retry_delay = 500;          // half second...
                int named_pipe_timeout_inc = 500; // additional delay per retry
                
                do
                {
                    retries++;
                    
                    try
                    {
                        // Reconnects lazily, both on first use and after a failure has set the
                        // field to null.
                        if (_namedPipeClientConnection == null)
                        {
                            _namedPipeClientConnection = new ClientPipeConnection(PIPE_NAME);
                            _namedPipeClientConnection.Connect();
                        }
                        
                        // A NUL is appended as the command terminator.
                        _namedPipeClientConnection.Write(cmd + "\0");
                        reply = _namedPipeClientConnection.Read();
                        // true ends the loop, which repeats only while retry is false.
                        retry = true;
                        
                    }
                    
                    catch (Exception ex)
                    {
                        
                        // false keeps the loop going for another attempt, unless the limit check
                        // below throws first.
                        retry = false;
                        
                        string msg;
                        // The message names the command and tells the library's IO exception apart
                        // from other failures; it is used only when this was the last attempt.
                        if (ex is Garlario.PipeComm.InterProcessComm.InterProcessIOException)
                        {
                            msg = "Named pipe command " + cmd + " could not be sent. Unable to connect, because named pipe to EVOware seems busy. " + ex.Message;
                        }
                        else
                        {
                            msg = "Named pipe command " + cmd + " could not be sent (" + ex.GetType().Name + "). Unable to connect: " + ex.Message;
                        }
                        
                        // drop in-use references...
                        if (_namedPipeClientConnection != null)
                        {
                            // Close and Dispose errors are swallowed so a broken connection cannot
                            // stop the retry; the field is nulled either way.
                            try
                            {
                                _namedPipeClientConnection.Close();
                                _namedPipeClientConnection.Dispose();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        _namedPipeClientConnection = null;
                        
                        // After the fourth failure retries is 4, above 3, so this throws. The
                        // timer is stopped first, so this failure is not also reported later
                        // through GetTimeout.
                        if (retries > max_retries)
                        {
                            Console.WriteLine("ContactNamedPipe(): throwing ex, msg=" + msg);
                            StopNamedPipeTimeoutTimer();
                            
                            throw new NamedPipeException(msg);
                        }
                        
                        // continue...
                        Thread.Sleep(retry_delay);
                        // Waits grow 500, 1000, 1500 ms, about 3 s in all over a full run of
                        // failures.
                        retry_delay += named_pipe_timeout_inc;
                    }
                    
                }
                while ((retries <= max_retries) && (retry == false));
                
            }
            
            // Cuts at the first NUL: "0;5\0xx" becomes "0;5". A NUL at index 0 is not cut, since
            // IndexOf must be above 0.
            if ((reply != null) && (reply.IndexOf("\0") > 0))
            {
                reply = reply.Substring(0, reply.IndexOf("\0"));
            }
            
            // Stopped only after the lock is released, so the countdown covers the wait for the
            // lock as well as the exchange.
            StopNamedPipeTimeoutTimer();
            
            return reply;
        } 
        #endregion

        #region 'byte[]' version
        
        
        /// <summary>
        /// Byte form of the same exchange, used by Login; it has the same lock, retry limits, NUL
        /// trim and timer handling as the string form.
        /// </summary>
        public static string ContactNamedPipe(byte[] cmd)
        {
            string reply = null;
            
            StartNamedPipeTimeoutTimer();
            
            lock (_padlockNamedPipe)
            {
                bool retry = true;
                int retries = 0;
                int max_retries = 3;              // set to zero to disable auto-retry...((!)likely to see fallout in IO failures etc)
                int retry_delay = 500;          // half second...
                int named_pipe_timeout_inc = 500; // additional delay per retry
                
                do
                {
                    retries++;
                    
                    try
                    {
                        if (_namedPipeClientConnection == null)
                        {
                            _namedPipeClientConnection = new Garlario.PipeComm.NamedPipes.ClientPipeConnection(PIPE_NAME);
                            _namedPipeClientConnection.Connect();
                        }
                        
                        // write-bytes requires terminator...
                        
                        if (cmd[cmd.GetLength(0) - 1] != 0)
                        {
                            // The command must end in a zero byte; if it does not, a copy one byte
                            // longer is made with 0 in the last slot, leaving the caller's array
                            // unchanged.
                            byte[] terminated_cmd = new byte[cmd.GetLength(0) + 1];
                            Array.Copy(cmd, terminated_cmd, cmd.GetLength(0));
                            terminated_cmd[terminated_cmd.GetLength(0) - 1] = 0;
                            
                            _namedPipeClientConnection.WriteBytes(terminated_cmd);
                        }
                        else
                        {
                            _namedPipeClientConnection.WriteBytes(cmd);
                        }
                        
                        reply = _namedPipeClientConnection.Read();
                        retry = true;
                    }
                    
                    catch (Exception ex)
                    {
                        
                        retry = false;
                        
                        string msg;
                        if (ex is Garlario.PipeComm.InterProcessComm.InterProcessIOException)
                        {
                            msg = "Named pipe command " + cmd + " could not be sent. Unable to connect, because named pipe to EVOware seems busy. " + ex.Message;
                        }
                        else
                        {
                            msg = "Named pipe command " + cmd + " could not be sent (" + ex.GetType().Name + "). Unable to connect: " + ex.Message;
                        }
                        
                        // drop in-use references...
                        if (_namedPipeClientConnection != null)
                        {
                            try
                            {
                                _namedPipeClientConnection.Close();
                                _namedPipeClientConnection.Dispose();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        _namedPipeClientConnection = null;
                        
                        if (retries > max_retries)
                        {
                            Console.WriteLine("ContactNamedPipe(): throwing ex, msg=" + msg);
                            StopNamedPipeTimeoutTimer();
							
                            throw new NamedPipeException(msg);
                        }
                        
                        // continue...
                        Thread.Sleep(retry_delay);
                        retry_delay += named_pipe_timeout_inc;
                    }
                    
                }
                while ((retries <= max_retries) && (retry == false));
                
            }
            
            if ((reply != null) && (reply.IndexOf("\0") > 0))
            {
                reply = reply.Substring(0, reply.IndexOf("\0"));
            }
            
            StopNamedPipeTimeoutTimer();
            
            return reply;
        } 
        #endregion
        #endregion
        #region ResetClientConnection()
        
        
        /// <summary>
        /// Drops the shared connection under the same lock, so it waits for any exchange in
        /// progress; the next exchange or IsPipeAccessible reconnects.
        /// </summary>
        public static void ResetClientConnection()
        {
            lock (_padlockNamedPipe)
            {
                if (_namedPipeClientConnection != null)
                {
                    try
                    {
                        _namedPipeClientConnection.Close();
                        _namedPipeClientConnection.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
                _namedPipeClientConnection = null;
            }
        }
        #endregion
        #region IsPipeAccessible()
        
        
        /// <summary>
        /// Connects if needed and inspects the connection's state without sending any command.
        /// </summary>
        public static bool IsPipeAccessible()
        {
            bool pipe_ok = false;
            
            lock (_padlockNamedPipe)
            {
                try
                {
                    // ensure connected...
                    if (_namedPipeClientConnection == null)
                    {
                        // Creates and connects on demand, as ContactNamedPipe does.
                        _namedPipeClientConnection = new Garlario.PipeComm.NamedPipes.ClientPipeConnection(PIPE_NAME);
                        _namedPipeClientConnection.Connect();
                    }
                    
                    // test for reasonable OK pipe state codes...
                    InterProcessConnectionState pipe_state = _namedPipeClientConnection.GetState();
                    
                    // pipe_ok is true only when the state is none of these nine values; a listed
                    // state is logged and gives false without dropping the connection.
                    if ((pipe_state != InterProcessConnectionState.Broken)
                        && (pipe_state != InterProcessConnectionState.Closed)
                        && (pipe_state != InterProcessConnectionState.Closing)
                        && (pipe_state != InterProcessConnectionState.Connected)
                        && (pipe_state != InterProcessConnectionState.Connecting)
                        && (pipe_state != InterProcessConnectionState.ConnectingToListener)
                        && (pipe_state != InterProcessConnectionState.ConnectingToSender)
                        && (pipe_state != InterProcessConnectionState.Created)
                        && (pipe_state != InterProcessConnectionState.Creating)
                       )
                    {
                        pipe_ok = true;
                    }
                    else
                    {
                        Console.WriteLine("IsPipeAccessible(): found 'bad' pipeState value " + pipe_state); // debug
                        
                        pipe_ok = false;
                    }
                }
                catch (Exception ex)
                {
                     
                    // Any exception while connecting or reading the state is logged and gives
                    // false.
                    string err_msg = "IsPipeAccessible(): consuming " + ex.GetType().Name + ": " + ex.Message;
                    Console.WriteLine(err_msg);
                    
                    pipe_ok = false;
                    
                    // drop broken connections...
                    if (_namedPipeClientConnection != null)
                    {
                        // Close and Dispose errors are swallowed; the field is nulled so the next
                        // caller reconnects.
                        try
                        {
                            _namedPipeClientConnection.Close();
                            _namedPipeClientConnection.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                        
                        _namedPipeClientConnection = null;
                    }
                }
            }
            
            return pipe_ok;
        }
        #endregion

        #region Temporary Methods
        
        
        public static bool SendRSPCommand(string rspCommand, out string response)
        {
            response = String.Empty;
            
            // Wraps the low-level text as one field: "COMMAND;" followed by rspCommand.
            string CommandStr = "COMMAND" + PARAMETER_SEPARATOR + rspCommand;
            
            string answer = ContactNamedPipe(CommandStr);
            
            string[] answerArray = answer.Split(PARAMETER_SEPARATOR.ToCharArray());
            
            if ((answerArray.Length > 0) && (answerArray[0] == COMMAND_SUCCEEDED))
            {
                // Only the second reply field is returned; any fields after it are dropped.
                response = answerArray[1];
                return true;
            }
            
            return false;
        } 
        #endregion
        #region "Privates"
        
        
        /// <summary>
        /// Runs on a thread-pool thread when the timer fires. It only sets the flag and never
        /// interrupts the exchange still waiting on the pipe.
        /// </summary>
        private static void NamedPipeTimoutCallback(object p_param)
        {
            _timeoutOccured = true;
        }
        
        
        /// <summary>
        /// Arms the shared one-shot timer from a short-lived background thread. That thread takes
        /// _lockObjectTimeout itself, and this caller waits for it to finish, so the timer is
        /// always armed before StopNamedPipeTimeoutTimer can run.
        /// </summary>
        private static void StartNamedPipeTimeoutTimer()
        {
            // A new background helper thread is created for every exchange, only to arm the timer.
            System.Threading.Thread _TimeoutTimerThread = new Thread(TimeoutTimerThread);
            _TimeoutTimerThread.CurrentCulture = CultureInfo.InvariantCulture;
            _TimeoutTimerThread.CurrentUICulture = CultureInfo.InvariantCulture;
            _TimeoutTimerThread.IsBackground = true;
            _TimeoutTimerThread.Name = "Timeout";
            _TimeoutTimerThread.TrySetApartmentState(ApartmentState.STA);
            _TimeoutTimerThread.Start();
            // Join blocks until the helper has set the due time, so the countdown is running
            // before this caller waits on the pipe lock.
            _TimeoutTimerThread.Join();
        }
        
        
        private static void StopNamedPipeTimeoutTimer()
        {
            // stop timer
            lock (_lockObjectTimeout)
            {
                // Infinite for both due time and period disarms the one shared timer; because it
                // is shared, one caller finishing also disarms a countdown another caller started.
                _NamedPipeTimeout.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }
        
        
        private static void TimeoutTimerThread()
        {
            lock(_lockObjectTimeout)
            {
                // A due time of _timeToTimeoutNamedPipe with an Infinite period makes it one-shot:
                // by default it fires once, 60 s after the last arming, and each re-arming
                // restarts that countdown.
                _NamedPipeTimeout.Change(_timeToTimeoutNamedPipe, Timeout.Infinite);
            }
        }
        #endregion
        
    }
}
