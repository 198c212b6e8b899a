using System;

namespace Garlario.TELDARA.EvoSystemAdapter.Scheduling.EVOWare2 {
	public class SBelegung {
		private int _start = 0;
		private int _dauer = 0;
		private String _eintrag = "";
		private bool _finished = false;
		private sbyte _execute;
		private String _processName = "";
		private short _processRunId = (short)0;

		internal SBelegung(
			int start,
			int dauer,
			String eintrag,
			sbyte execute) {
			_start = start;
			_dauer = dauer;
			_eintrag = eintrag;
			_execute = execute;

			// Eintrag has the form name#runId[.suffix], for example "Mix#12.3", which gives
			// ProcessName "Mix" and ProcessRunId 12. An empty entry, or one without '#', keeps run
			// id 0; a non-numeric or out-of-range run id throws from Convert.ToInt16.
			String[] pidSplit = this.Eintrag.Split(new Char[] { '#' });
			this._processName = pidSplit[0];
			if (pidSplit.Length > 1) {
				String[] pidSplit2 = pidSplit[1].Split(new Char[] { '.' });
				this._processRunId = Convert.ToInt16(pidSplit2[0]);
			}
		}

		public int Start {
			get { return _start; }
		}

		public int Dauer {
			get { return _dauer; }
		}

		public String Eintrag {
			get { return _eintrag; }
		}

		public bool Finished {
			get { return _finished; }
		}

		public sbyte Execute {
			get { return _execute; }
		}

		public string ProcessName {
			get {
				return _processName;
			}
			set {
				_processName = value;
			}
		}

		public short ProcessRunId {
			get {
				return _processRunId;
			}
			set {
				_processRunId = value;
			}
		}

		/// <summary>
		/// TestIfFinished - set flag
		/// </summary>
		/// <param name="currentSchedulerTime"></param>
		/// <returns>value of finished-flag</returns>
		public bool TestIfFinished(int currentSchedulerTime) {
			// The end is exclusive. With start 10 and dauer 5, the booking counts as finished from
			// time 15 on.
			int Ende = _dauer + _start;
			_finished = (currentSchedulerTime < Ende) ? false : true;
			return _finished;
		}

		/// <summary>
		/// TestIfActive
		/// </summary>
		/// <param name="currentSchedulerTime"></param>
		/// <returns>value of active-flag</returns>
		public bool TestIfActive(int currentSchedulerTime) {
			// This call also updates the Finished flag, so Active is true only for times start
			// through end minus one.
			TestIfFinished(currentSchedulerTime);
			return ((_start <= currentSchedulerTime) && (!_finished));
		}

		/// <summary>
		/// *Method to concat process name and process run id together as it is shown in scheduler.
		/// Necessary when creating A1 events from process run terminated notification as only the
		/// process run id is used due to historical reasons.
		/// </summary>
		/// <returns></returns>
		public string GetUniqueProcessName() {
			// Anything after '.' in Eintrag is dropped, so "Mix#12.3" comes back as "Mix#12".
			return this._processName + "#" + this.ProcessRunId;
		}

	}
}
