/*
 * Carries one Job as the payload of a job event.
 */
using System;

namespace Garlario.TELDARA.SystemAdapter
{
    public class JobEventArgs : EventArgs
    {
        public Job Job;

        #region constructors

        public JobEventArgs()
        {

        }

        #endregion

    }
}
