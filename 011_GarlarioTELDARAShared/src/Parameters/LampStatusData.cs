/*
 * Holds a single lamp light status as a serializable value; the constructor sets it and the
 * property lets it be replaced later without any check.
 */
using System;
using Garlario.TELDARA.Global;

namespace Garlario.TELDARA.Shared.Parameters
{
    [Serializable()]
    public class LampStatusData
    {
        EvoConstants.LightStatus _lightstatus = EvoConstants.LightStatus.NotDetected;

        public EvoConstants.LightStatus LightStatus
        {
            get { return _lightstatus; }
            set { _lightstatus = value; }
        }

        public LampStatusData(EvoConstants.LightStatus status)
        {
            _lightstatus = status;
        }
    }
}
