/*
 * Declares the report-completion callback signature, plus enums for the report's outcome and the
 * kind of work under way.
 */
namespace Dravelin.Galactica.Client.Helpers
{
	internal delegate void ReportCompletedEventHandler
		(object sender, ReportCompletedEventArgs e);

	internal enum ReportCompletedStatus
	{
		Succeeded,
		Failed,
		Cancelled  
	}

	internal enum TypeOfReportWorking
	{
		RequestingServer,
		SavingToFile
	}
}
