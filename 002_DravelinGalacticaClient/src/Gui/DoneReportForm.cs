using System.Windows.Forms;
using Infragistics.Win.UltraWinListView;
using Infragistics.Shared;

namespace Dravelin.Galactica.Client.Gui
{
	/// <summary>
	/// Summary description for DoneReportForm.
	/// </summary>
	public partial class DoneReportForm : Shared.Forms.InvForm
	{
	}
}
