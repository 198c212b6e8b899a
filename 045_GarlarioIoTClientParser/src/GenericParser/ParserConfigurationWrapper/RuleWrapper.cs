/*
 * Runs one configured rule and its nested child rules against XML log lines. The constructor turns
 * each part of the rule configuration into wrapper objects. It restores the active flag and
 * variables from a saved ParserStatus when that status has an entry for this rule. Run passes a
 * line through a chain of gates (timestamp, active flag, channel, message, assertions, data
 * patterns) and only then runs child rules, activations, deactivations, property setters and the
 * flush. Variables are kept per rule, and a lookup that misses climbs to the parent; property
 * writes, flushes and parent-rule calls are forwarded unchanged to the parent.
 */
using System.Globalization;
using System.Xml.Linq;
using Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper.Converter;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper;

public class RuleWrapper : IVariableHandlingRule
{
    /// <summary>
    /// Message attributes longer than this count as a non-match, so no message pattern runs on
    /// them.
    /// </summary>
    private const int MESSAGE_LENGTH_THRESHOLD = 50000;

    /// <summary>
    /// Receives every forwarded property, flush and parent-rule call, and answers the variable
    /// lookups this rule cannot; for a child rule this is the enclosing RuleWrapper.
    /// </summary>
    private readonly IVariableHandlingParent _parent;
    private readonly ILoggingChannelFactory _loggingChannelFactory;

    private IReadOnlyList<ParameterWrapper> Parameters { get; set; }

    private IReadOnlyList<PatternWrapper> Channels { get; set; }

    private IReadOnlyList<PatternWrapper> Messages { get; set; }

    private IReadOnlyList<DataPatternWrapper> Data { get; set; }

    private IReadOnlyList<AssertionWrapper> Asserts { get; set; }

    /// <summary>
    /// Child rules, each built with this instance as parent and run only after this rule's own
    /// checks pass.
    /// </summary>
    public IReadOnlyList<RuleWrapper> Rules { get; private set; }

    private IReadOnlyList<RuleReferenceWrapper> ActivateRules { get; set; }

    private IReadOnlyList<RuleReferenceWrapper> DeactivateRules { get; set; }

    private IReadOnlyList<PropertySetterWrapper> Sets { get; set; }

    private FlushWrapper? Flush { get; set; }

    /// <summary>
    /// Starts from the saved status or from the configuration, and is changed only by ActivateRule
    /// and DeactivateRule.
    /// </summary>
    public bool IsActive { get; private set; }

    public string Name { get; }

    /// <summary>
    /// Passes no saved status, so the active flag comes from the configuration and variables start
    /// empty.
    /// </summary>
    public RuleWrapper(Rule rule, IVariableHandlingParent parent, ILoggingChannelFactory loggingChannelFactory) :
        this(rule, parent, null, loggingChannelFactory)
    {
    }

    /// <summary>
    /// This rule's variables, written by SetVariable and ApplyParameters; replaced at construction
    /// when saved status exists for this rule.
    /// </summary>
    public SerializableDictionary<string, RuleVariable> InternalVariables { get; private set; } = new();

    /// <summary>
    /// Builds every part from the rule; a collection missing in the configuration becomes an empty
    /// list, and Flush stays null when absent.
    /// </summary>
    public RuleWrapper(Rule rule, IVariableHandlingParent parent, ParserStatus? parserStatus,
        ILoggingChannelFactory loggingChannelFactory)
    {
        if (rule == null)
        {
            throw new ArgumentNullException(nameof(rule));
        }

        // A name is required because status restore and activation by name both match on it.
        if (string.IsNullOrEmpty(rule.Name))
        {
            throw new ArgumentException("Assert not defined", nameof(rule));
        }

        _parent = parent;
        _loggingChannelFactory = loggingChannelFactory;

        Name = rule.Name;

        // Name and the logging factory must be assigned before these calls: the status lookup
        // matches on Name, and rule references and child rules receive the factory.
        InitializeInternalVariables(rule, parserStatus);
        InitializeActivateRules(rule);
        InitializeAsserts(rule);
        InitializeChannels(rule);
        InitializeData(rule);
        InitializeDeactivateRules(rule);
        InitializeFlush(rule);
        InitializeMessages(rule);
        InitializeParameters(rule);
        InitializeRules(rule, parserStatus);
        InitializeSets(rule);
    }

    private void InitializeSets(Rule rule)
    {
        if (rule.Set == null)
        {
            Sets = new List<PropertySetterWrapper>();
            return;
        }

        var wrappers = new List<PropertySetterWrapper>();
        foreach (var setter in rule.Set)
        {
            // Resetter setters get their own wrapper type; every other setter uses the plain one.
            wrappers.Add(
                setter is InternalAggregatedResetter internalAggregatedResetter
                    ? new InternalAggregatedResetterWrapper(internalAggregatedResetter)
                    : new PropertySetterWrapper(setter));
        }

        Sets = wrappers;
    }

    private void InitializeRules(Rule rule, ParserStatus? parserStatus)
    {
        if (rule.Rule1 == null)
        {
            Rules = new List<RuleWrapper>();
            return;
        }

        var wrappers = new List<RuleWrapper>();

        foreach (var childrule in rule.Rule1)
        {
            // Children get the same saved status and find their own entry by name; passing this
            // routes their forwarded calls through this rule.
            wrappers.Add(new RuleWrapper(childrule, this, parserStatus, _loggingChannelFactory));
        }

        Rules = wrappers;
    }

    private void InitializeParameters(Rule rule)
    {
        if (rule.Parameter == null)
        {
            Parameters = new List<ParameterWrapper>();
            return;
        }

        List<ParameterWrapper> wrappers = new List<ParameterWrapper>();
        foreach (var parameter in rule.Parameter)
        {
            wrappers.Add(new ParameterWrapper(parameter));
        }

        Parameters = wrappers;
    }

    private void InitializeMessages(Rule rule)
    {
        if (rule.Message == null)
        {
            Messages = new List<PatternWrapper>();
            return;
        }

        List<PatternWrapper> wrappers = new List<PatternWrapper>();
        foreach (var pattern in rule.Message)
        {
            wrappers.Add(PatternConverter.Convert(pattern));
        }

        Messages = wrappers;
    }

    private void InitializeFlush(Rule rule) =>
        Flush = rule.Flush == null ? null : new FlushWrapper(rule.Flush);

    private void InitializeDeactivateRules(Rule rule)
    {
        if (rule.DeactivateRule == null)
        {
            DeactivateRules = new List<RuleReferenceWrapper>();
            return;
        }

        List<RuleReferenceWrapper> wrappers = new List<RuleReferenceWrapper>();
        foreach (var reachableRule in rule.DeactivateRule)
        {
            wrappers.Add(new RuleReferenceWrapper(reachableRule, _loggingChannelFactory));
        }

        DeactivateRules = wrappers;
    }


    private void InitializeData(Rule rule)
    {
        if (rule.Data == null)
        {
            Data = new List<DataPatternWrapper>();
            return;
        }

        List<DataPatternWrapper> wrappers = new List<DataPatternWrapper>();
        foreach (var pattern in rule.Data)
        {
            wrappers.Add(new DataPatternWrapper(pattern));
        }

        Data = wrappers;
    }

    private void InitializeChannels(Rule rule)
    {
        if (rule.Channel == null)
        {
            Channels = new List<PatternWrapper>();
            return;
        }

        List<PatternWrapper> wrappers = new List<PatternWrapper>();
        foreach (var pattern in rule.Channel)
        {
            wrappers.Add(PatternConverter.Convert(pattern));
        }

        Channels = wrappers;
    }

    private void InitializeAsserts(Rule rule)
    {
        if (rule.Assert == null)
        {
            Asserts = new List<AssertionWrapper>();
            return;
        }

        var wrappers = new List<AssertionWrapper>();
        foreach (var assertion in rule.Assert)
        {
            wrappers.Add(new(assertion));
        }

        Asserts = wrappers;
    }

    private void InitializeActivateRules(Rule rule)
    {
        if (rule.ActivateRule == null)
        {
            ActivateRules = new List<RuleReferenceWrapper>();
            return;
        }

        List<RuleReferenceWrapper> wrappers = new List<RuleReferenceWrapper>();
        foreach (var reachableRule in rule.ActivateRule)
        {
            wrappers.Add(new RuleReferenceWrapper(reachableRule, _loggingChannelFactory));
        }

        ActivateRules = wrappers;
    }

    private void InitializeInternalVariables(Rule rule, ParserStatus? parserStatus)
    {
        // Takes the first saved entry whose name equals Name under invariant-culture comparison;
        // with duplicate names only the first is used.
        var statusForMe = parserStatus?.RuleStatuses.FirstOrDefault(rs =>
            rs.Name.Equals(Name, StringComparison.InvariantCulture));
        // A saved flag overrides the configured one; without a status entry the configured flag
        // applies.
        IsActive = statusForMe?.IsActive ?? rule.IsActive;

        // Without an entry, InternalVariables keeps the empty dictionary from its initializer.
        if (statusForMe != null)
        {
            InternalVariables = new SerializableDictionary<string, RuleVariable>(statusForMe.Variables);
        }
    }

    /// <summary>
    /// Each gate below returns early, and then child rules, activations, setters and the flush do
    /// not run for this line.
    /// </summary>
    public void Run(XElement logLine)
    {
        // Runs before the active check, so even an inactive rule records the timestamp of each
        // line that has one. A line without a TimeStamp attribute is skipped by this rule and its
        // children.
        if (!SetTimeStamp(logLine)) return;
        if (!IsActive) return;
        if (!ChannelsMatch(logLine)) return;
        if (!MessagesMatch(logLine)) return;
        if (!AssertionsMatch()) return;
        // Patterns run in order against this rule. The first one that returns false stops the run,
        // but earlier patterns have already been applied.
        foreach (var pattern in Data)
        {
            if (!pattern.ApplyPattern(logLine, this))
            {
                return;
            }
        }

        // Children run before this rule's activations, setters and flush. Through the parent
        // lookup they can read the variables that the data patterns just set.
        RunChildRules(logLine);
        ActivatesRules();
        DeactivatesRules();
        SetProperties();
        FlushIfRequired();
    }

    /// <summary>
    /// DateTime.Parse with invariant culture throws FormatException on unparsable text. The value
    /// is stored as a Number holding ticks, so two times one second apart differ by 10,000,000.
    /// </summary>
    private bool SetTimeStamp(XElement logLine)
    {
        var timeStampString = logLine.Attribute("TimeStamp");
        if (timeStampString == null)
        {
            return false;
        }

        var timeStampLogline = DateTime.Parse(timeStampString.Value, CultureInfo.InvariantCulture);
        SetVariable("timeStampOfLine",
            new RuleVariable(Type.Number, timeStampLogline.Ticks.ToString(CultureInfo.InvariantCulture)));
        return true;
    }

    internal void DeactivatesRules()
    {
        foreach (var reachableRule in DeactivateRules)
        {
            reachableRule.Deactivate(this);
        }
    }

    internal void ActivatesRules()
    {
        foreach (var reachableRule in ActivateRules)
        {
            // Passes this rule's own variable dictionary as the activation variables.
            reachableRule.Activate(this, InternalVariables);
        }
    }

    /// <summary>
    /// The timestamp expression must evaluate to an integer tick count. long.Parse throws on other
    /// text, and the DateTime constructor throws ArgumentOutOfRangeException for ticks outside its
    /// range.
    /// </summary>
    private void FlushIfRequired()
    {
        if (Flush != null)
        {
            var timestampVariable = Flush.Timestamp.EvaluateExpression(this);
            var ticks = long.Parse(timestampVariable.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
            var dateTime = new DateTime(ticks);
            FlushProperties(dateTime, Flush.PropertiesToFlush);
        }
    }

    private void SetProperties()
    {
        foreach (var propertySetter in Sets)
        {
            propertySetter.Set(this);
        }
    }

    /// <summary>
    /// Every assertion is evaluated even after one fails; an empty list passes.
    /// </summary>
    private bool AssertionsMatch()
    {
        var res = true;
        foreach (var assertion in Asserts)
        {
            if (!assertion.Assert(this)) res = false;
        }

        return res;
    }

    private void RunChildRules(XElement logLine)
    {
        foreach (var child in Rules)
        {
            child.Run(logLine);
        }
    }

    /// <summary>
    /// With no message patterns, any line passes. Otherwise every pattern must match; a missing or
    /// oversized Message fails, and the remaining patterns still run after a failure.
    /// </summary>
    private bool MessagesMatch(XElement logLine)
    {
        if (!Messages.Any())
        {
            return true;
        }

        var res = true;
        foreach (var pattern in Messages)
        {
            var messageAttribute = logLine.Attribute("Message");
            if (messageAttribute == null || messageAttribute.Value.Length > MESSAGE_LENGTH_THRESHOLD)
            {
                res = false;
            }
            else if (!pattern.IsMatch(messageAttribute.Value, this))
            {
                res = false;
            }
        }

        return res;
    }

    /// <summary>
    /// Same scheme as MessagesMatch, applied to the Channel attribute and without a length limit.
    /// </summary>
    private bool ChannelsMatch(XElement logLine)
    {
        if (!Channels.Any())
        {
            return true;
        }

        var res = true;
        foreach (var pattern in Channels)
        {
            var channelAttribute = logLine.Attribute("Channel");
            if (channelAttribute == null)
            {
                res = false;
            }
            else if (!pattern.IsMatch(channelAttribute.Value, this))
            {
                res = false;
            }
        }

        return res;
    }

    /// <summary>
    /// These flush and clearing calls only forward to the parent.
    /// </summary>
    public void FlushProperties(DateTime timeStamp, FlushMode flushMode)
        => _parent.FlushProperties(timeStamp, flushMode);

    public void FlushAggregatedProperties(DateTime timeStamp) => _parent.FlushAggregatedProperties(timeStamp);

    public void FlushMonthlyProperties(DateTime timeStamp) => _parent.FlushMonthlyProperties(timeStamp);

    public void ClearTypInAggregatedPropertyDictionary(PropertyMode mode)
        => _parent.ClearTypInAggregatedPropertyDictionary(mode);

    public void ResetInternalAggregatedProperty(string propertyName) =>
        _parent.ResetInternalAggregatedProperty(propertyName);

    /// <summary>
    /// Adds the variable, or overwrites an existing one with the same name.
    /// </summary>
    public void SetVariable(string variableName, RuleVariable variable)
    {
        if (InternalVariables.ContainsKey(variableName))
        {
            InternalVariables[variableName] = variable;
        }
        else
        {
            InternalVariables.Add(variableName, variable);
        }
    }

    /// <summary>
    /// With a non-empty aggregate key the lookup goes straight to the parent. Otherwise a local hit
    /// returns a new RuleVariable with the same type and value. A miss climbs to the parent, so the
    /// variables of enclosing rules are visible to children.
    /// </summary>
    public RuleVariable? GetVariable(string variableName, string? aggregatedKey)
    {
        if (!string.IsNullOrEmpty(aggregatedKey))
        {
            return _parent.GetVariable(variableName, aggregatedKey);
        }

        return InternalVariables.TryGetValue(variableName, out var ruleVariable)
            ? new RuleVariable(ruleVariable.Type, ruleVariable.Value)
            : _parent.GetVariable(variableName, aggregatedKey);
    }

    /// <summary>
    /// Property setters are forwarded unchanged to the parent.
    /// </summary>
    public void SetProperty(string propertyName, RuleVariable variable) => _parent.SetProperty(propertyName, variable);

    public void SetAggregatedProperty(string propertyName, string aggregateKey, long aggregateValue) =>
        _parent.SetAggregatedProperty(propertyName, aggregateKey, aggregateValue);

    public void SetPropertyWithCertainUploadInterval(string propertyName, string aggregateKey, long aggregateValue) =>
        _parent.SetPropertyWithCertainUploadInterval(propertyName, aggregateKey, aggregateValue);

    public void SetIoTHubOnlyProperty(string propertyName, string propertyType, string propertyValue) =>
        _parent.SetIoTHubOnlyProperty(propertyName, propertyType, propertyValue);

    /// <summary>
    /// Names are compared ordinally. After checking itself, the call recurses into all children, so
    /// every rule in the subtree with this name is activated.
    /// </summary>
    public void ActivateRule(string ruleName, Dictionary<string, RuleVariable> variables)
    {
        if (Name == ruleName)
        {
            IsActive = true;
            ApplyParameters(variables);
        }

        foreach (var reachableRule in Rules)
        {
            reachableRule.ActivateRule(ruleName, variables);
        }
    }

    /// <summary>
    /// For each configured parameter, the value passed under its Name is stored under its StoreAs
    /// name; with Name id, StoreAs device and variables {id: X}, InternalVariables[device] becomes
    /// X. A missing parameter throws ArgumentException after IsActive is already true and earlier
    /// parameters are already stored.
    /// </summary>
    private void ApplyParameters(Dictionary<string, RuleVariable> variables)
    {
        foreach (var parameter in Parameters)
        {
            if (variables.All(e => e.Key != parameter.Name))
            {
                throw new ArgumentException($"Required parameter {parameter} has not been passed.");
            }

            var keyValue = variables.First(d => d.Key == parameter.Name);
            if (InternalVariables.ContainsKey(parameter.StoreAs))
            {
                InternalVariables[parameter.StoreAs] = keyValue.Value;
            }
            else
            {
                InternalVariables.Add(parameter.StoreAs, keyValue.Value);
            }
        }
    }

    /// <summary>
    /// Forwarded unchanged up the parent chain.
    /// </summary>
    public void ActivateParentRule(string ruleName, Dictionary<string, RuleVariable> variables)
        => _parent.ActivateParentRule(ruleName, variables);

    /// <summary>
    /// Clears the flag on every rule with this name in the subtree; its variables stay as they are.
    /// </summary>
    public void DeactivateRule(string ruleName)
    {
        if (Name == ruleName)
        {
            IsActive = false;
        }

        foreach (var reachableRule in Rules)
        {
            reachableRule.DeactivateRule(ruleName);
        }
    }

    public void DeactivateParentRule(string ruleName) => _parent.DeactivateParentRule(ruleName);
}
