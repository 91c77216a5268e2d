namespace Dravelin.Galactica.Server.Jobs
{
	public enum JobRecurrenceType
	{
		Once,
		EveryDay,
		EveryWeek,
		EveryMonth,
		EveryYear
	}

	/// <summary>
	/// Last follows Fourth, so it selects the final occurrence in a month.
	/// </summary>
	public enum JobDayOccurence
	{
		First,
		Second,
		Third,
		Fourth,
		Last
	}
}
