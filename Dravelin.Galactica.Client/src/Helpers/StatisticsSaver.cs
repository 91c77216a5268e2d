/*
 * Saves a list of optimization reports to an XML, HTML or text file. The helper always writes XML
 * first. When it reports completion, other formats are converted from that result. currentFilePath
 * and currentFileFormat carry the user's choice from the save call to the completion handler, and
 * SavingCompleted is raised at the end of that handler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Client.Gui;

namespace Dravelin.Galactica.Client.Helpers {
internal class StatisticsSaver {
	public enum FileFormat : int {
		Xml,
		Html,
		Txt
	}

	public delegate void SavingCompletedEventHandler(object sender);
	public event SavingCompletedEventHandler SavingCompleted;

	/// <summary>
	/// Parallel by index to FileFormat and extensions; each name is the prefix of the translated
	/// filter label and the format name passed to ConvertTo.
	/// </summary>
	private readonly string[] fileFormats = { "Xml", "Html", "Txt" };
	private readonly string[] extensions = { ".xml", ".html", ".txt" };
	private ReportsHelper helper = new ReportsHelper();

	private List<OptimizationReport> reports;

	private string currentFilePath;
	private FileFormat currentFileFormat;

	private string filter;
	#region Constructors

	public StatisticsSaver(List<OptimizationReport> reports) {
		this.reports = reports;
		helper.Statistics = reports;
		helper.RequestCompleted += new ReportCompletedEventHandler(this.OnReportCompleted);

		StringBuilder filterBuilder = new StringBuilder(50);

		int fileFormatsCount = this.extensions.Length;
		for (int i = 0; i < fileFormatsCount; i++)
		{
			if (i > 0) filterBuilder.Append("|");
			// Produces "label (*.xml)|*.xml|label (*.html)|*.html|label (*.txt)|*.txt" in enum
			// order, so the dialog's filter index maps onto FileFormat.
			filterBuilder.AppendFormat("{0} (*{1})|*{1}", Translator.GetString(this.GetType(), this.fileFormats[i] + "Files"), this.extensions[i]);
		}

		this.filter = filterBuilder.ToString();
	}

	#endregion

	#region Public Methods

	public bool SaveStatistics() {
		SaveFileDialog saveFileDialog = new SaveFileDialog();
		saveFileDialog.AddExtension = true;
		saveFileDialog.DefaultExt = this.extensions[0];
		saveFileDialog.Title = Translator.GetString(this.GetType(), "DialogTitle");
		saveFileDialog.Filter = this.filter;
		saveFileDialog.RestoreDirectory = true;

		if (saveFileDialog.ShowDialog() == DialogResult.OK) {
			// FilterIndex is 1-based, so the second filter gives 2 - 1 = Html; the extension is
			// then forced to match, turning "report.txt" into "report.html".
			FileFormat fileFormat = (FileFormat)saveFileDialog.FilterIndex - 1;
			string filePath = System.IO.Path.ChangeExtension(saveFileDialog.FileName, this.extensions[(int)fileFormat]);
			this.SaveStatistics(filePath, fileFormat);
			return true;
		}

		return false;
	}

	public void SaveStatistics(string path, FileFormat format) {
		this.currentFilePath = path;
		this.currentFileFormat = format;

		// Non-XML formats are saved as XML at the target path plus ".xml", so "out.html" becomes
		// "out.html.xml", and are converted in OnReportCompleted.
		if (format == FileFormat.Xml)
			helper.SaveResult(path);
		else
			helper.SaveResult(path + extensions[0]);
	}

	#endregion

	private void OnReportCompleted(object sender, ReportCompletedEventArgs e) {
		if (e.Error != null) {
			Log.Error(e.Error);
			MainForm.Instance().ShowExceptionNotification(string.Format(Translator.GetString(GetType(), "SavingFailed"), e.Error.Message));
		} else if (this.currentFileFormat != FileFormat.Xml) {
			int currentFormat = (int)this.currentFileFormat;
			try {
				helper.ConvertTo(this.currentFilePath, this.fileFormats[currentFormat]);
			} catch (Exception exc) {
				Log.Error(exc);
				MainForm.Instance().ShowExceptionNotification(string.Format(Translator.GetString(GetType(), "SavingFailed"), exc.Message));
			}
		}
		// Raised after both the error path and the success path.
		this.SavingCompleted(this);
	}
}
}
