/*
 * Carries snapshots of methods, processes and scripts together with the shared result fields, plus
 * optional expected end and snapshot times. A caller fills the three lists, through the full
 * constructor or through the list getters, and then can call StoreResultsBackToList. That call
 * finds, for each runnable it holds, the matching snapshot in the list of the same kind and copies
 * it onto the caller's object through CloneTo.
 */
using System;
using System.Collections.Generic;

namespace Garlario.TELDARA.Shared.Parameters
{
    //**************************************************************************
    [Serializable()]
    public class RunnablesParameter : ReturnParameter
    {
        //internal lists. Use properties to access
        private List<Method> _methods = new List<Method>();
        /// <summary>
        /// Returns the internal list itself rather than a copy, so callers can add or remove
        /// entries even without a setter.
        /// </summary>
        public List<Method> Methods
        {
            get { return _methods; }
        }
        private List<Process> _processes = new List<Process>();
        public List<Process> Processes
        {
            get { return _processes; }
        }
        private List<Script> _scripts = new List<Script>();
        public List<Script> Scripts
        {
            get { return _scripts; }
        }
        //------------------------------
        private DateTime? _expectedEndTime = null;
        public DateTime? ExpectedEndTime
        {
            get { return _expectedEndTime; }
            set { _expectedEndTime = value; }
        }
        private DateTime? _timeOfSnapShot = null;
        public DateTime? TimeOfSnapShot
        {
            get { return _timeOfSnapShot; }
            set { _timeOfSnapShot = value; }
        }

        /// <summary>
        /// Leaves all three lists empty; fill them through the getters.
        /// </summary>
        public RunnablesParameter(Garlario.TELDARA.Global.EvoConstants.TestResultType testResult, string resultStr, string errorStr, string exceptionDataStr) : base(testResult, resultStr, errorStr, exceptionDataStr)
        {}//..ctor

        //**********************
        public RunnablesParameter(Garlario.TELDARA.Global.EvoConstants.TestResultType testResult, string resultStr, string errorStr, string exceptionDataStr, List<Method> methods, List<Process> processes, List<Script> scripts)
            : base(testResult, resultStr, errorStr, exceptionDataStr)
        {
            // Each AddRange throws if its list argument is null. Only the list entries are copied,
            // so later changes to the caller's lists do not reach these lists.
            _methods.Clear();
            _methods.AddRange(methods);
            _processes.Clear();
            _processes.AddRange(processes);
            _scripts.Clear();
            _scripts.AddRange(scripts);
		}//..ctor
		//*************************************************
		//store thing sback to their original lists
		public void StoreResultsBackToList(List<RunnableBase> runnablesToUpdate)
		{
			// Runnables that are not a Method, Process or Script are skipped, and so are those
			// with no match; both stay unchanged.
			foreach(RunnableBase sr in runnablesToUpdate)
			{
				if(sr is Method)
				{
					//try to find the corresponding child and update it
					foreach(Method m in this.Methods)
					{
						// The name comparison is case-sensitive and throws if the caller's
						// runnable has a null Name.
						if(sr.Name.Equals(m.Name))
						{
							// A name matches only on the same system: with entries Init/1 and
							// Init/2, a caller's Init on system 2 is updated from the second
							// entry.
							if(sr.EvoSystemId == m.EvoSystemId)
							{
								m.CloneTo(sr);
								// Stops at the first match, so later duplicates in the list are
								// ignored.
								break;
							}
						}
					}
				}
				else if(sr is Process)
				{
					foreach(Process p in this.Processes)
					{
						if(sr.Name.Equals(p.Name))
						{
							if(sr.EvoSystemId == p.EvoSystemId)
							{
								p.CloneTo(sr);
								break;
							}
						}
					}
				}
				else if(sr is Script)
				{
					foreach(Script s in this.Scripts)
					{
						if(sr.Name.Equals(s.Name))
						{
							if(sr.EvoSystemId == s.EvoSystemId)
							{
								// Scripts must also agree on Id, so two scripts with the same name
								// on one system are told apart.
								if(sr.Id == s.Id)
								{
									s.CloneTo(sr);
									break;
								}
							}
						}
					}
				}
			}
		}
    }//class RunnablesParameter
}
