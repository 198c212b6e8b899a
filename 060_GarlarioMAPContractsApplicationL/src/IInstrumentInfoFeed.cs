/*
 * Contract for pushing instrument details: a webcam address that may be null and a required alias.
 */
using System;

using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Application.LiveData

{
    public interface IInstrumentInfoFeed
    {
        void SetWebcamUri( [CanBeNull] Uri webcamUri );

        void SetInstrumentAlias( [NotNull] string alias );
    }
}
