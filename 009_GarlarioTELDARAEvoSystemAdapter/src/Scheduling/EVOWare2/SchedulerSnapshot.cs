using System;
using System.Collections.Generic;
using SCHEDULERLib;

namespace Garlario.TELDARA.EvoSystemAdapter.Scheduling.EVOWare2 {
	/// <summary>
	/// Summary description for SchedulerSnapshot.
	/// </summary>
	public class SchedulerSnapshot {
		/// <summary>
		/// Unknown is the value held until SchedulerState is set explicitly.
		/// </summary>
		public enum SchedulerOverallState {
			Unknown,
			Other,
			Running,
			Paused,
			Stopped
		}

		int _currentTimeStep = 0;
		DateTime _startTime;
		short _timeSlice;
		int _plannerStatus = 0;
		int _plannerError = 0;
		SchedulerOverallState _schedulerState = SchedulerOverallState.Unknown;
		/// <summary>
		/// A new dictionary is created for each snapshot, and having only a getter means callers
		/// fill it in place. Keys are unique, so calling Add with an existing name throws
		/// ArgumentException.
		/// </summary>
		Dictionary <string, SProcess> _noticedProcessNamesHash = new Dictionary<string, SProcess>();
		bool _isInSimulation = false;
		
		/// <summary>
		/// Constructor for the process-dummy
		/// </summary>
		internal SchedulerSnapshot() {
		}


		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="currentTimeStep"></param>
		/// <param name="timeSlice"></param>
		/// <param name="startTime"></param>
		/// <param name="plannerStatus"></param>
		/// <param name="plannerErrorStatus"></param>
		/// <param name="isInSimulation"></param>
		internal SchedulerSnapshot(int currentTimeStep, short timeSlice, DateTime startTime, int plannerStatus, int plannerErrorStatus, bool isInSimulation) {
			// SchedulerState is not a parameter and stays Unknown until it is set.
			_currentTimeStep = currentTimeStep;
			_timeSlice = timeSlice;
			_startTime = startTime;
			_plannerStatus = plannerStatus;
			_plannerError = plannerErrorStatus;
			_isInSimulation = isInSimulation;
		}


		/// <summary>
		/// Gets/Sets CurrentTimeStep
		/// </summary>
		public int CurrentTimeStep {
			get { return _currentTimeStep; }
			set { _currentTimeStep = value; }
		}
		/// <summary>
		/// Gets/Sets StartTime
		/// </summary>
		public DateTime StartTime {
			get { return _startTime; }
			set { _startTime = value; }
		}
		/// <summary>
		/// Gets/Sets TimeSlice
		/// </summary>
		public short TimeSlice {
			get { return _timeSlice; }
			set { _timeSlice = value; }
		}
		/// <summary>
		/// Gets/Sets PlannerStatus
		/// </summary>
		public int PlannerStatus {
			get { return _plannerStatus; }
			set { _plannerStatus = value; }
		}
		/// <summary>
		/// Gets/Sets whether Planner is in Simulation
		/// </summary>
		public bool IsInSimulation {
			get { return _isInSimulation; }
			set { _isInSimulation = value; }
		}
		/// <summary>
		/// Gets/Sets PlannerError
		/// </summary>
		public int PlannerError {
			get { return _plannerError; }
			set { _plannerError = value; }
		}
		/// <summary>
		/// Gets/Sets SchedulerState
		/// </summary>
		public SchedulerOverallState SchedulerState {
			get { return _schedulerState; }
			set { _schedulerState = value; }
		}

		/// <summary>
		/// Gets a dictionary with ProcessNames -> SProcess that are noticed
		/// </summary>
		public Dictionary<string, SProcess> NoticedProcessNamesHash {
			get { return _noticedProcessNamesHash; }
		}
	}
}
