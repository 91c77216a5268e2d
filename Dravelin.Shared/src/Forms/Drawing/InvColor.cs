using System.Drawing;

namespace Dravelin.Shared.Forms.Drawing {
	/// <summary>
	/// Paleta barev pouzivanych ve styly aplikace Dravelin
	/// </summary>
	public static class InvColor {
		#region Style palette

		/// <summary>
		/// Pozadi formulare
		/// </summary>
		private static readonly Color formBackground = Color.FromArgb(242, 242, 242);

		/// <summary>
		/// Pozadi prvku
		/// </summary>
		private static readonly Color controlBackground = Color.FromArgb(255, 255, 255);

		/// <summary>
		/// Pozadi prvku v zakazanem stavu
		/// </summary>
		private static readonly Color controlBackgroundDisabled = Color.FromArgb(242, 242, 242);

		/// <summary>
		/// Okraje prvku
		/// </summary>
		private static readonly Color controlBorder = Color.FromArgb(155, 185, 240);

		/// <summary>
		/// Okraje prvku v zakazanem stavu
		/// </summary>
		private static readonly Color controlBorderDisabled = Color.FromArgb(197, 197, 197);

		/// <summary>
		/// Text prvku
		/// </summary>
		private static readonly Color controlText = Color.FromArgb(0, 81, 150);

		/// <summary>
		/// Text prvku v zakazanem stavu
		/// </summary>
		private static readonly Color controlTextDisabled = Color.FromArgb(128, 128, 128);
		#endregion

		#region Public properties

		/// <summary>
		/// Pozadi formulare
		/// </summary>
		public static Color FormBackground {
			// Color is a value type, so every getter returns a copy and callers cannot alter the
			// palette.
			get { return formBackground;  }
		}

		/// <summary>
		/// Pozadi prvku
		/// </summary>
		public static Color ControlBackground {
			get { return controlBackground;  }
		}

		/// <summary>
		/// Pozadi prvku v zakazanem stavu
		/// </summary>
		public static Color ControlBackgroundDisabled {
			// The disabled control background equals FormBackground (242, 242, 242), so disabled
			// controls blend into the form.
			get { return controlBackgroundDisabled; }
		}

		/// <summary>
		/// Okraje prvku
		/// </summary>
		public static Color ControlBorder {
			// Besides control edges, this colour also serves as the calendar month and day header
			// background.
			get { return controlBorder;  }
		}

		/// <summary>
		/// Okraje prvku v zakazanem stavu
		/// </summary>
		public static Color ControlBorderDisabled {
			get { return controlBorderDisabled;  }
		}

		/// <summary>
		/// Text prvku
		/// </summary>
		public static Color ControlText {
			// The progress bar also uses this colour as its fill background.
			get { return controlText;  }
		}

		/// <summary>
		/// Text prvku v zakazanem stavu
		/// </summary>
		public static Color ControlTextDisabled {
			// Used for disabled text and for the calendar's trailing days.
			get { return controlTextDisabled;  }
		}
		#endregion
	}
}
