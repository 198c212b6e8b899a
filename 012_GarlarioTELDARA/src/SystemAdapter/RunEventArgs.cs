/*
 * Event data that carries the Run whose change is reported.
 */
using System;

namespace Garlario.TELDARA.SystemAdapter
{
    public class RunEventArgs: EventArgs
    {
        public Run ChangedRun;
    }
}
