/*
 * Registers one PipeWriter registration with the dependency registry, listed under the instrument
 * info, message and system status feed interfaces.
 */
using System;
using System.Collections.Generic;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Instrument;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.MAP.LiveData.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            // The factory hands the PipeWriter constructor Argument.Of values for an instrument
            // connection and a logging channel factory.
            registry.RegisterSingleton<PipeWriter>(
                () => new PipeWriter(Argument.Of<IInstrumentConnection>(), Argument.Of<ILoggingChannelFactory>()), 
                new List<Type>
                {
                    typeof(IInstrumentInfoFeed), 
                    typeof(IMessageFeed), 
                    typeof(ISystemStatusFeed)
                });
        }
    }
}
