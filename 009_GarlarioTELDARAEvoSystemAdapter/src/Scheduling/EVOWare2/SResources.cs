using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using SCHEDULERLib;

namespace Garlario.TELDARA.EvoSystemAdapter.Scheduling.EVOWare2
{
    /// <summary>
    /// Local representation of a scheduler resource and its occupations.
    /// </summary>
    class SResources
    {
        #region Public properties

        public string Name { get { return this._name; } }

	    public string CallName { get { return this._callName; } }

        public List<SBelegung> BelegungsList { get { return this._belegungsList; } }

        public int ProcessDuration
        {
            get { return _processDuration; }
            set { _processDuration = value; }
        }

        #endregion

        #region Private variables

        /// <summary> Name of the resource </summary>
        private string _name = "";

        /// <summary> Call name of the resource </summary>
        private string _callName = "";

        /// <summary> List of Belegung for the relevant resource. </summary>
        private List<SBelegung> _belegungsList = new List<SBelegung>();

        /// <summary>
        /// The constructor never sets this, so it stays 0 until a caller assigns it.
        /// </summary>
        private int _processDuration = 0;

        #endregion Private variables

        /// <summary>
        /// Copies the scheduler record into managed objects so that later code no longer reads the
        /// native occupation chain. Start and duration are scaled by timeSlice.
        /// </summary>
        internal SResources(SCHEDULERLib.tagComSResources resource, short timeSlice)
        {
            // Convert ressource to local representation
            this._name = resource.Name;
            this._callName = resource.CallName;

            tagComSBelegung belegung;

            IntPtr belegungsPtr = resource.Belegung;
            // The occupations form a native linked list. The walk ends when a record's Next
            // pointer is zero. A zero head pointer leaves the list empty.
            while (belegungsPtr != IntPtr.Zero)
            {
                // Convert belegung to local representation
                belegung = (tagComSBelegung)Marshal.PtrToStructure(belegungsPtr, typeof(tagComSBelegung));

                // Scheduler times are counted in slices. With Start 3, Dauer 2 and timeSlice 10,
                // this occupation starts at 30 and lasts 20.
                SBelegung sBelegung = new SBelegung(belegung.Start * timeSlice, belegung.Dauer * timeSlice, belegung.Eintrag, belegung.Execute);
                this._belegungsList.Add(sBelegung);

                // Go to the next Belegungsrecord.
                belegungsPtr = belegung.Next;
            }
        }
    }
}
