using System;

namespace Dravelin.Galactica.Client.Objects.TaskManagement {
	/// <summary>
	/// Class holding the state of a task
	/// </summary>
	class Task {
		/// <summary>
		/// No value is assigned on creation, so the start time is DateTime.MinValue until set.
		/// </summary>
		private DateTime startTime;

		/// <summary>
		/// Start time of the task
		/// </summary>
		internal DateTime StartTime {
			get { return startTime; }
			set { startTime = value; }
		}

		private TaskState state;

		/// <summary>
		/// The current state of the task
		/// </summary>
		internal TaskState State {
			get { return state; }
			set { state = value; }
		}

		private string information;

		/// <summary>
		/// Information about the current task
		/// </summary>
		internal string Information {
			get { return information; }
			set { information = value; }
		}
	}
}
