/*
 * Creates a logging channel bound to the given owner type.
 */
using System;

namespace Garlario.MAP.Contracts.Services.Logging
{
    public interface ILoggingChannelFactory
    {
        ILoggingChannel CreateChannel(Type owner);
    }
}
