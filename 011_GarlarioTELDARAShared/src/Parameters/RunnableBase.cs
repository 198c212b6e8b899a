/*
 * Abstract base for runnable items that records a name, id, state, variables, run timing and
 * persistence flags; Script, Process and Method are the concrete types handled here. A run starts
 * with SetStartedInfo. UpdateInfo and SetFinishedInfo throw InvalidOperationException unless
 * Started is true, and finishing replaces the expected duration with the measured one. CloneTo
 * copies the shared fields between two objects of the same concrete type.
 * CreateXmlNodeForPersistance writes an element named after the concrete class, with Name,
 * IconType and LastUsed children and an optional isMaintenance attribute, and
 * GetInstanceFromPersistanceXmlNode reads that element back.
 */
using System;
using System.Collections.Generic;

using Garlario.TELDARA.Global;
using System.Xml;


namespace Garlario.TELDARA.Shared.Parameters
{
    [Serializable]
    public abstract class RunnableBase
    {
        /// <summary>
        /// These names are shared by the XML writer and reader below, so renaming one stops
        /// previously written nodes from being read.
        /// </summary>
        public const string XMLATTR_ISMAINTENANCE   = "isMaintenance";
        public const string XMLTAG_NAME             = "Name";
        public const string XMLTAG_LASTUSED         = "LastUsed";
        public const string XMLTAG_ICONTYPE         = "IconType";

        #region Attributes
        protected string _name = String.Empty;
        protected DateTime _lastAccessed;
        /// <summary>
        /// -1 until the constructor that takes an identifier, or the setter, assigns one.
        /// </summary>
        protected int _id = -1;
        
        protected EvoConstants.RunnableState _state = EvoConstants.RunnableState.Undefined;
        protected List<VariableInfo> _variablesList = new List<VariableInfo>();

        protected DateTime _startTime;
        protected TimeSpan _expectedDuration;

        /// <summary>
        /// Null until SetFinishedInfo runs, which separates "not finished" from "finished
        /// unsuccessfully".
        /// </summary>
        protected Nullable<bool> _finishedSuccessfully = null;

        protected bool _started = false;

        protected int _evoSystemId = -1;
        protected bool _recoveryPossible = false;

        protected EvoConstants.EventReason _eventReason = EvoConstants.EventReason.Default;

        protected uint _numberOfIterations = 1;

        protected bool _isMaintenance = false;
        protected uint _iconType = 0;
        #endregion Attributes

        #region Properties
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        public DateTime LastAccessed
        {
            get { return this._lastAccessed; }
            set { this._lastAccessed = value; }
        }

        public int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public EvoConstants.RunnableState State
        {
            get { return _state; }
            set { _state = value; }
        }

        public List<VariableInfo> Variables
        {
            get { return _variablesList; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public TimeSpan ExpectedDuration
        {
            get { return _expectedDuration; }
            set { _expectedDuration = value; }
        }

        public Nullable<bool> FinishedSuccessfully
        {
            get { return _finishedSuccessfully; }
            set { _finishedSuccessfully = value; }
        }

        public bool Started
        {
            get { return _started; }
            set { _started = value; }
        }

        public int EvoSystemId
        {
            get { return _evoSystemId; }
            set { _evoSystemId = value; }
        }

        public bool RecoveryPossible
        {
            get { return _recoveryPossible; }
            set { _recoveryPossible = value; }
        }

        public EvoConstants.EventReason EventReason
        {
            get { return _eventReason; }
            set { _eventReason = value; }
        }

        public uint NumberOfIterations
        {
            get { return _numberOfIterations; }
            // Clamped to at least 1: setting 0 stores 1, and setting 5 stores 5.
            set { _numberOfIterations = (value > 1) ? value : 1; }
        }

        public bool IsMaintenance
        {
            get { return _isMaintenance; }
            set { _isMaintenance = value; }
        }

        public uint IconType
        {
            get { return _iconType; }
            set { _iconType = value; }
        }

        #endregion Properties

        /// <summary>
        /// Each concrete subclass supplies its own file name.
        /// </summary>
        public abstract string GetFileName();


        /// <summary>
        /// Both public constructors chain here, so ExpectedDuration reads TimeSpan.MinValue until a
        /// run sets it.
        /// </summary>
        protected RunnableBase()
        {
           _expectedDuration = TimeSpan.MinValue;
        }

        public RunnableBase(string name, DateTime lastAccessed)
            : this()
        {
            // Rejects null and empty names; a name made only of blanks still passes.
            if ((name == null) || string.Empty == name)
            {
                throw new ArgumentException("Parameter 'name' must not be null or empty.");
            }
                
            _name = name;
            _lastAccessed = lastAccessed;
        }
		
        /// <summary>
        /// Accepts identifiers of 0 and above. The name checks run first through the chained
        /// constructor.
        /// </summary>
        public RunnableBase(string name, DateTime lastAccessed, int identifier)
            : this(name, lastAccessed)
        {
            // Id must be positive
            if (identifier < 0)
            {
                throw new ArgumentException("Parameter 'identifier' must not be less than 0.");
            }
				
            _id = identifier;
        }

        /// <summary>
        /// Must be called before UpdateInfo or SetFinishedInfo, because it sets the Started flag
        /// those methods require.
        /// </summary>
        public void SetStartedInfo(
            DateTime startTime, 
            TimeSpan expectedDuration,
            uint evoSystemId)
        {
            _started = true;
            _startTime = startTime;
            _expectedDuration = expectedDuration;
            _evoSystemId = (int)evoSystemId;
        }

        public void UpdateInfo(
            TimeSpan expectedDuration)
        {
            if (_started)
            {
                _expectedDuration = expectedDuration;
            }
            else
            {
                throw new InvalidOperationException(
                    GetType().Name + ": Method UpdateInfo() must not be called when property Started is false.");
            }
        }

        public void SetFinishedInfo(
            DateTime finishedTime,
            bool sucessfullyFinished)
        {
            if (_started)
            {
                // The estimate is replaced by the elapsed time: a run started at 10:00:00 and
                // finished at 10:05:30 stores 00:05:30.
                _expectedDuration = finishedTime.Subtract(_startTime);
                _finishedSuccessfully = sucessfullyFinished;
            }
            else
            {
                throw new InvalidOperationException(
                    GetType().Name + ": Method UpdateInfo() must not be called when property Started is false.");
            }
        }

        public void SetFinishedInfo(bool successfullyFinished)
        {
            // Uses the current local time as the finish time.
            this.SetFinishedInfo(DateTime.Now, successfullyFinished);
        }

        public virtual void CloneTo(RunnableBase cloneTarget)
        {
            // Requires an exact type match: a target whose type is a subclass or base of this
            // object's type throws.
            if (!GetType().Equals(cloneTarget.GetType()))
            {
                throw new InvalidOperationException("Clonetarget " + cloneTarget.Name + " has invalid type "
                    + cloneTarget.GetType().Name);
            }
			
            cloneTarget.Name = Name;
            cloneTarget.LastAccessed = LastAccessed;
            cloneTarget.Id = Id;
            cloneTarget.State = State;
            // Assigns the same list object, so both runnables share one variables list afterwards.
            cloneTarget._variablesList = _variablesList;

            cloneTarget.StartTime = StartTime;
            cloneTarget.Started = Started;
            cloneTarget.ExpectedDuration = ExpectedDuration;
            cloneTarget.EvoSystemId = EvoSystemId;
            cloneTarget.FinishedSuccessfully = FinishedSuccessfully;

            cloneTarget.RecoveryPossible = RecoveryPossible;

            cloneTarget.EventReason = EventReason;

            // Goes through the setter, so the clamp to at least 1 applies again. IsMaintenance and
            // IconType keep the target's own values.
            cloneTarget.NumberOfIterations = NumberOfIterations;
        }

        public bool IsStateAtLeast(EvoConstants.RunnableState compare)
        {
            // Compares the enum's numeric values, so the result depends on the values given to the
            // RunnableState members.
            int currentValue = (int) _state;
            int checkValue   = (int) compare;

            return currentValue >= checkValue;
        }

        public bool IsStateAtMax(EvoConstants.RunnableState compare)
        {
            // The upper bound is inclusive: the result is true when the state equals compare.
            int currentValue = (int) _state;
            int checkValue   = (int) compare;

            return currentValue <= checkValue;
        }

        #region Static methods

        /// <summary>
        /// Creates an instance of this class from a specified XML input node.
        /// </summary>
        /// <param name="rootNode">The XML input node.</param>
        /// <returns>An instance of RunnableBase.</returns>
        public static RunnableBase GetInstanceFromPersistanceXmlNode(XmlNode rootNode)
        {
            // The element name must be a RunnableType member name; otherwise Enum.Parse throws
            // ArgumentException.
            EvoConstants.RunnableType type = (EvoConstants.RunnableType)
                Enum.Parse(typeof(EvoConstants.RunnableType), rootNode.Name);

            RunnableBase instance = null;

            // The Name and LastUsed children are required; if one is missing, SelectSingleNode
            // returns null and the InnerText access throws.
            string name = rootNode.SelectSingleNode(XMLTAG_NAME).InnerText;

            string dateString = rootNode.SelectSingleNode(XMLTAG_LASTUSED).InnerText;
 
            System.Globalization.DateTimeFormatInfo _dateTimeFormatInfo = new System.Globalization.DateTimeFormatInfo();

 
            // Matches the pattern CreateXmlNodeForPersistance uses when it writes LastUsed.
            _dateTimeFormatInfo.FullDateTimePattern = "yyyy-MM-ddTHH:mm:ss";

            DateTime lastUsed = DateTime.Parse(dateString, _dateTimeFormatInfo);

            switch (type)
            {

                case EvoConstants.RunnableType.Script:					
                    instance = new Script(name, lastUsed);
                    break;

                case EvoConstants.RunnableType.Process:
                    instance = new Process(name, lastUsed);
                    break;

                case EvoConstants.RunnableType.Method:
                    instance = new Method(name, lastUsed);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("GetInstanceFromPersistanceXmlNode(): Invalid XML node " + type + ". Not allowed for this method.");
            }
            // The attribute is optional; when it is absent, IsMaintenance keeps its default of
            // false. Convert.ToBoolean accepts the True/False text that bool.ToString writes.
            if (rootNode.Attributes[XMLATTR_ISMAINTENANCE] != null)
            {
                XmlAttribute boolattr = rootNode.Attributes[XMLATTR_ISMAINTENANCE];

                instance.IsMaintenance = Convert.ToBoolean(boolattr.Value);
            }
            // The IconType child is required, and its text must parse as an unsigned 32-bit
            // number.
            uint iconType = Convert.ToUInt32(rootNode.SelectSingleNode(XMLTAG_ICONTYPE).InnerText);
            instance.IconType = iconType;
            return instance;
        }

        public static XmlElement CreateXmlNodeForPersistance(RunnableBase source, XmlDocument xmldoc)
        {
            XmlElement node;
            string tag = string.Empty;
            // Only these three concrete types can be written. The class name becomes the element
            // name, which the reader parses back as a RunnableType.
            if ((source is Script) || (source is Process) || (source is Method))
            {
                tag = source.GetType().Name;
            }
            else
            {
                throw new ArgumentOutOfRangeException(
                    "Invalid class instance of type " + source.GetType().Name + " used for method call CreateXmlNodeForPersistance()");
            }

            node = xmldoc.CreateElement(tag);

            XmlElement childElement = xmldoc.CreateElement(XMLTAG_NAME);

            childElement.InnerText = source.Name;
            node.AppendChild(childElement);

            childElement = xmldoc.CreateElement(XMLTAG_ICONTYPE);

            childElement.InnerText = source.IconType.ToString();
            node.AppendChild(childElement);

            childElement = xmldoc.CreateElement(XMLTAG_LASTUSED);

            childElement.InnerText = source.LastAccessed.ToString("yyyy-MM-ddTHH:mm:ss");
            node.AppendChild(childElement);

            // Only Script nodes get the isMaintenance attribute, so Process and Method nodes read
            // back with IsMaintenance false.
            if (source is Script)
            {
                XmlAttribute attr = xmldoc.CreateAttribute(XMLATTR_ISMAINTENANCE);
                attr.Value = source.IsMaintenance.ToString();
                node.Attributes.Append(attr);
            }

            // The LastUsed element is already a child. AppendChild moves an existing child to the
            // end rather than adding a second copy.
            node.AppendChild(childElement);

            return node;
        }

        #endregion
    }
}
