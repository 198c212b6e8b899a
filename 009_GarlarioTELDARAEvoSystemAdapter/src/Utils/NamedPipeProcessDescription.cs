using System;
using System.Collections.Generic;

namespace Garlario.TELDARA.EvoSystemAdapter.Utils
{
    /// <summary>
    /// Representation of a single <c>ListOfProcesses</c> item sent through named pipe command "$SPR".
    /// It has the ability to parse string representation and to create the according string format.
    /// </summary>
    public class NamedPipeProcessDescription
    {
        /// <summary>Private field to store value of process index property.</summary>
        private int _processIndex = -1;

        /// <summary>Private field to store value of batch property.</summary>
        private int _batch = -1;

        /// <summary>Private field to store value of number of iterations property.</summary>
        private uint _numberOfIterations = 0;

        /// <summary>Private field to store value of priority property.</summary>
        private int _priority = 1;

        /// <summary>Private field to store value of emergency property.</summary>
        private bool _emergency = false;

        /// <summary>Private field to store value of start offset property.</summary>
        private TimeSpan _startOffset = new TimeSpan(0);

        /// <summary>Private field to store value of instance offset property.</summary>
        private TimeSpan _instanceOffset = new TimeSpan(0);

        /// <summary>Private field to store value of can be single run property.</summary>
        private bool _canBeSingleRun = false;

        /// <summary>Private field to store value of process name property.</summary>
        private string _processName = string.Empty;

        /// <summary>
        /// Gets or sets the process index.
        /// </summary>
        /// <value>The process index. This is a id for a process to be a start attempt. Numbering starts at 0.</value>
        /// <exception cref="ArgumentException">value is less than 0.</exception>
        public int ProcessIndex
        {
            get { return _processIndex; }
            set
            {
                if (value < 0)
                    throw new ArgumentException("Invalid value " + value + " used in setter. Valid values are greater or equal to 0.");
                _processIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the batch ID of the process. Every process that is supposed to run in one package must have the same ID.
        /// </summary>
        /// <value>The batch id.</value>
        /// <exception cref="ArgumentException">value is less than 1.</exception>
        public int Batch
        {
            get { return _batch; }
            set
            {
                if (value < 1)
                    throw new ArgumentException("Invalid value " + value + " used in setter. Valid values are greater 0.");
                _batch = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of times this process shall be executed from this schedule.
        /// </summary>
        /// <value>The number of times this process shall be executed from this schedule.</value>
        /// <exception cref="ArgumentException">value is less than 1.</exception>
        public uint NumberOfIterations
        {
            get { return _numberOfIterations; }
            set
            {
                if (value < 1)
                    throw new ArgumentException("Invalid value " + value + " used in setter. Valid values are greater or equal to 0.");
                _numberOfIterations = value;
            }
        }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        /// <value>The priority.</value>
        public int Priority
        {
            get { return _priority; }
            set
            {
                _priority = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this process has an emergency state.
        /// </summary>
        /// <value>
        ///   <c>true</c> to have emergency state; otherwise, <c>false</c>.
        /// </value>
        public bool Emergency
        {
            get { return _emergency; }
            set
            {
                _emergency = value;
            }
        }

        /// <summary>
        /// Gets or sets the time relative to batch start, when this process attempt shall be started.
        /// </summary>
        /// <value>The start offset.</value>
        public TimeSpan StartOffset
        {
            get { return _startOffset; }
            set
            {
                _startOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets the offset between start of two instances.
        /// </summary>
        /// <value>The offset value as TimeSpan.</value>
        public TimeSpan InstanceOffset
        {
            get { return _instanceOffset; }
            set
            {
                _instanceOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this process can be started as "OnlyThis" job.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this process can be started as "OnlyThis" job; otherwise, <c>false</c>.
        /// </value>
        public bool CanBeSingleRun
        {
            get { return _canBeSingleRun; }
            set
            {
                _canBeSingleRun = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the process.
        /// </summary>
        /// <value>The name of the process.</value>
        /// <exception cref="ArgumentException">[processName] is null or empty.</exception>
        public string ProcessName
        {
            get { return _processName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentException("Invalid value. ProcessName must not be null or empty string.");
                _processName = value;
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="NamedPipeProcessDescription"/> class from being created.
        /// </summary>
        private NamedPipeProcessDescription()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeProcessDescription"/> class.
        /// </summary>
        /// <param name="processIndex">The process index. This is a unique number indicating start order within a batch. Numbering starts at 0.</param>
        /// <param name="batch">The batch id. Handling all processes at once, that have the same value.</param>
        /// <param name="numberOfIterations">The number of iterations.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="emergency">if set to <c>true</c> [emergency].</param>
        /// <param name="startOffset">The start offset.</param>
        /// <param name="instanceOffset">The instance offset.</param>
        /// <param name="canBeSingleRun">if set to <c>true</c> [can be single run].</param>
        /// <param name="processName">Name of the process.</param>
        public NamedPipeProcessDescription(uint processIndex,
                                      int batch,
                                      uint numberOfIterations,
                                      int priority,
                                      bool emergency,
                                      TimeSpan startOffset,
                                      TimeSpan instanceOffset,
                                      bool canBeSingleRun,
                                      string processName)
        {
            // The uint is cast to int before the setter's check, so values above int.MaxValue
            // become negative and the setter throws.
            this.ProcessIndex = (int)processIndex;
            this.Batch = batch;
            this.NumberOfIterations = numberOfIterations;
            this.Priority = priority;
            this.Emergency = emergency;
            this.StartOffset = startOffset;
            this.InstanceOffset = instanceOffset;
            this.CanBeSingleRun = canBeSingleRun;
            this.ProcessName = processName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeProcessDescription"/> class.
        /// </summary>
        /// <param name="namedPipeSingleValue">The string representation of the process description.</param>
        /// <exception cref="ArgumentException"><paramref name="namedPipeSingleValue"/> has less tokens than expected.</exception>
        public NamedPipeProcessDescription(string namedPipeSingleValue)
        {
            // We need to parse out starting and ending bracket.
            string tmpStr = namedPipeSingleValue.Substring(1, namedPipeSingleValue.Length - 2);

            // Expected value: processIndex,Batch,NbIterations,Prio,Emergency,StartOffset,InstanceOffset,CanBeSingleRun,ProcessName.
            // Example       : 0,1,1,1,0,0:00:00:00,:080,0,Process1.tmf
            string[] values = tmpStr.Split(new char[] { ',' });
            // More than nine tokens is accepted and the extras are ignored, so a process name that
            // itself holds a comma is cut at that comma.
            if (values.Length < 9)
            {
                // Invalid value!
                throw new ArgumentException("Invalid value '" + namedPipeSingleValue + "' detected. Number of split up elements is " + values.Length + ", but expected 9 elements.");
            }

            this.ProcessIndex = Convert.ToInt32(values[0]);
            this.Batch = Convert.ToInt32(values[1]);
            this.NumberOfIterations = Convert.ToUInt32(values[2]);
            this.Priority = Convert.ToInt32(values[3]);
            // Flags arrive as integers, so "0" gives false and any other number gives true; "true"
            // or "false" text makes Convert.ToInt32 throw.
            this.Emergency = Convert.ToBoolean(Convert.ToInt32(values[4]));

            string startOffset = values[5];
            // If the start offset holds no colon, i is -1 and the Substring below throws.
            int i = startOffset.IndexOf(':');
            // HACK: TimeSpan.Parse() can't handle the delimiter used in string representation, so we need to replace one temporarily.
            startOffset = startOffset.Substring(0, i) + "." + startOffset.Substring(i + 1, startOffset.Length - i - 1);
            // The setter has no range check, so a negative offset parsed here is kept as is.
            this.StartOffset = TimeSpan.Parse(startOffset);

            // The instance offset carries no day part on the wire, so "0." is prefixed to give
            // TimeSpan.Parse a zero day count.
            this.InstanceOffset = TimeSpan.Parse("0." + values[6]);

            this.CanBeSingleRun = Convert.ToBoolean(Convert.ToInt32(values[7]));
            this.ProcessName = values[8];
        }

        /// <summary>
        /// Splits up NamedPipe result string.
        /// </summary>
        /// <param name="resultDataStr">The result string sent by EVOware.</param>
        /// <returns>List of result tokens split up.</returns>
        public static List<string> SplitNamedPipeResult(string resultDataStr)
        {
            // Items are separated by ">,<"; swapping that for "#" lets one Split call cut them
            // apart, so a "#" inside an item would also split it.
            string replacedDataStr = resultDataStr.Replace(">,<", "#");
            string[] resultTokens = replacedDataStr.Split(new char[] { '#' });
            List<string> splitUpValues = new List<string>(resultTokens.Length);
            foreach (string tmpToken in resultTokens)
            {
                // Only the first and last tokens keep their outer bracket after the split; the
                // others get "<" and ">" put back so every item can be passed to the parsing
                // constructor.
                string value = tmpToken.StartsWith("<") ? tmpToken : "<" + tmpToken;
                if (!value.EndsWith(">"))
                {
                    value += ">";
                }

                splitUpValues.Add(value);
            }

            return splitUpValues;
        }

        /// <summary>
        /// Gets the modify string representation.
        /// </summary>
        /// <returns>A string, that is parse-able by NamedPipe Modify Process command $MPR.</returns>
        public string GetModifyString()
        {
            // Build modify string.
            string modifyStr = ProcessIndex + "," + Batch + "," + NumberOfIterations + "," +  Priority + "," + (Emergency ? "1" : "0") + ",";
            // Days are written without padding and the rest as two digits, e.g. 1 day 2:03:04
            // gives "1:02:03:04"; milliseconds are dropped.
            string relative = string.Format("{0}:{1:00}:{2:00}:{3:00}", StartOffset.Days, StartOffset.Hours, StartOffset.Minutes, StartOffset.Seconds);
            // The absolute time repeats the hours, minutes and seconds of the start offset without
            // the days, e.g. "02:03:04".
            string absolute = string.Format("{0:00}:{1:00}:{2:00}", StartOffset.Hours, StartOffset.Minutes, StartOffset.Seconds);
            modifyStr += relative + "," + absolute;

            return modifyStr;
        }

        /// <summary>Gets the parameter string representation for NamedPipe Add command $APR.</summary>
        /// <returns>A string, that is parse-able by NamedPipe Add Process command $APR..</returns>
        public string GetAddString()
        {
            // Build add string.
            string addStr = Batch + "," + NumberOfIterations + "," + Priority + "," + (Emergency ? "1" : "0") + ",";

            // Example for parametrize.
            // 0:00:02:15,05:25:58
            // 0,0:30:02:15,05:25:58,0,1,0,3,4,0,Process1.tmf
            // Priority,Relative Time,Absolute Time,Emergency,Number of iterations,Batch ID

            // Build relative time string.
            string relative = string.Format("{0}:{1:00}:{2:00}:{3:00}", StartOffset.Days, StartOffset.Hours, StartOffset.Minutes, StartOffset.Seconds);

            // Build absolute time string.
            string absolute = string.Format("{0:00}:{1:00}:{2:00}", StartOffset.Hours, StartOffset.Minutes, StartOffset.Seconds);

            // Inject relative and absolute time string into overall mix.
            addStr += relative + "," + absolute + ",";

            // Append processName string.
            addStr += ProcessName;

            // Unlike the modify string, the process index is left out and the process name is
            // added after a trailing comma.
            return addStr;
        }
    }
}
