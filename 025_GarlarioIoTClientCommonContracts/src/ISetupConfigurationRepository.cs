/*
 * Setup configuration contract: an editable instrument list, config file exception text, a base
 * path and size-to-int conversion.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.Common.Contracts
{
    public interface ISetupConfigurationRepository
    {
        string ConfigFileException { get; }
        List<InstrumentInfo> Instruments { get; set; }
        string FluentBasePath { get; }
        int ConvertInstrumentSizeToInt(string instrument);
    }
}
