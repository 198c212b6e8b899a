/*
 * Before download, accepts a message only when its manifest's product groups contain the
 * instrument type registered in configuration management, compared case-insensitively. Missing
 * product groups or an unset registered type make the message invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;


namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators
{
    internal class InstrumentTypeValidator : IValidator
    {
        private readonly IConfigurationManagementRepository _configurationManagementRepository;

        public ValidationTime ValidationTime => ValidationTime.PRE_DOWNLOAD;

        public InstrumentTypeValidator(IConfigurationManagementRepository configurationManagementRepository)
        {
            _configurationManagementRepository = configurationManagementRepository;
        }

        public int Order => 3;

        public List<IValidationResult> IsValid(List<InternalMessage> messages)
        {
            List<IValidationResult> results = new List<IValidationResult>();

            foreach (InternalMessage message in messages)
            {
                // Read for every message, so the current configuration is used for each one.
                string registeredInstrumentType = _configurationManagementRepository.InstrumentId.Type;
                List<string> productGroups = message.Payload.Manifest.Requirements.ProductGroups ?? new List<string>();
                
                if (registeredInstrumentType!=null && productGroups.Any(d => d.Equals(registeredInstrumentType, StringComparison.InvariantCultureIgnoreCase)))
                {
                    results.Add(new ValidationResult { Valid = true, RelatedMessage = message });
                }
                else
                {
                    results.Add(new ValidationResult { Valid = false, Message = "Instrument type is incorrect", RelatedMessage = message });
                }
            }

            return results;
        }
    }
}
