/*
 * Names a parent rule and activates or deactivates it on a RuleWrapper by that name, passing
 * variables on activation. Each instance gets its own logging channel. RuleName is checked only
 * when Activate or Deactivate is called, so a blank name is accepted at construction and fails
 * later.
 */
using System.Collections.Generic;
using System.Data;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Parser.GenericParser.ParserConfigurationWrapper
{
    public class RuleReferenceWrapper
    {
        private readonly ILoggingChannel _loggingChannel;

        public RuleReferenceWrapper(RuleReference ruleReference, ILoggingChannelFactory loggingChannelFactory)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(RuleReferenceWrapper));
            RuleName = ruleReference.RuleName;
        }
        public string RuleName { get; }

        public void Activate(RuleWrapper ruleWrapper, Dictionary<string, RuleVariable> variable)
        {
            if (!string.IsNullOrWhiteSpace(RuleName))
            {
                ruleWrapper.ActivateParentRule(RuleName, variable);
            }
            else
            {
                // A null, empty or whitespace RuleName is logged and then thrown as
                // NoNullAllowedException; the rule wrapper is not called.
                var exception = new NoNullAllowedException("RuleName is required!");
                _loggingChannel.LogException(() => "RuleName is required!", exception);
                throw exception;
            }
        }

        public void Deactivate(RuleWrapper ruleWrapper)
        {
            if (!string.IsNullOrWhiteSpace(RuleName))
            {
                ruleWrapper.DeactivateParentRule(RuleName);
            }
            else
            {
                var exception = new NoNullAllowedException("RuleName is required!");
                _loggingChannel.LogException(() => "RuleName is required!", exception);
                throw exception;
            }
        }
    }
}
