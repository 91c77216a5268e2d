/*
 * Static shortcuts that show InvMessageBoxForm with a fixed icon, button set and system sound for
 * each message kind. Each kind has a two-argument overload that passes a null title to the full
 * one. Questions also have overloads that default showCancel to false. The full overloads fetch
 * the icon from ImageLoader by InvMessageBoxType and return the DialogResult from
 * InvMessageBoxForm.ShowMessage.
 */
using System.Windows.Forms;
using System.Media;
using Dravelin.Shared.Forms.Helpers;

namespace Dravelin.Shared.Forms {
	/// <summary>
	/// Providing prepared invocations of InvMessageBoxForm
	/// </summary>
	public static class InvMessageBox {
		// Constants ------------------------------------------------------------------------

		#region MessageBox type constants

		internal enum InvMessageBoxType {
			/// <summary>
			/// These values are used in this class only as the argument to
			/// ImageLoader.GetMessageBoxIcon, which picks the icon for each kind.
			/// </summary>
			Error = 0,
			Warning = 1,
			Information = 2,
			Question = 3,
		}

		#endregion

		#region MessageBox showing

		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public static DialogResult ShowError(IWin32Window owner, string message) {
			// Passing a null title leaves the handling of a missing title to
			// InvMessageBoxForm.ShowMessage.
			return ShowError(owner, message, null);
		}

		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public static DialogResult ShowError(IWin32Window owner, string message, string title) {
			// Errors pair the OK button with the Hand system sound.
			return InvMessageBoxForm.ShowMessage(owner, message,
					title, 
					ImageLoader.GetMessageBoxIcon(InvMessageBoxType.Error),
					MessageBoxButtons.OK, SystemSounds.Hand);
		}

		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public static DialogResult ShowWarning(IWin32Window owner, string message) {
			return ShowWarning(owner, message, null);
		}

		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public static DialogResult ShowWarning(IWin32Window owner, string message, string title) {
			// Warnings pair OK with the Exclamation sound.
			return InvMessageBoxForm.ShowMessage(owner, message,
					title, 
					ImageLoader.GetMessageBoxIcon(InvMessageBoxType.Warning),
					MessageBoxButtons.OK, SystemSounds.Exclamation);
		}
		
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public static DialogResult ShowInfo(IWin32Window owner, string message) {
			return ShowInfo(owner, message, null);
		}

		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public static DialogResult ShowInfo(IWin32Window owner, string message, string title) {
			// Information pairs OK with the Asterisk sound.
			return InvMessageBoxForm.ShowMessage(owner, message,
					title, 
					ImageLoader.GetMessageBoxIcon(InvMessageBoxType.Information),
					MessageBoxButtons.OK, SystemSounds.Asterisk);
		}
				
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public static DialogResult ShowQuestion(IWin32Window owner, string message) {
			// The null literal cannot convert to bool, so this call binds to the string-title
			// overload, not to the showCancel one.
			return ShowQuestion(owner, message, null);
		}

		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public static DialogResult ShowQuestion(IWin32Window owner, string message, string title) {
			// Without showCancel the question shows Yes and No only.
			return ShowQuestion(owner, message, title, false);
		}

		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public static DialogResult ShowQuestion(IWin32Window owner, string message, bool showCancel) {
			// A caller that passes a bool instead of a title lands here and gets the null title.
			return ShowQuestion(owner, message, null, showCancel);
		}

		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public static DialogResult ShowQuestion(IWin32Window owner, string message, string title, bool showCancel) {
			// Questions are the only kind passing a null sound, and the only kind whose button set
			// depends on an argument: YesNoCancel when showCancel is true, otherwise YesNo.
			return InvMessageBoxForm.ShowMessage(owner, message,
					title, 
					ImageLoader.GetMessageBoxIcon(InvMessageBoxType.Question),
					showCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo,
					null);
		}
		#endregion
	}
}
