/*
 * Names the states of a task, numbered zero to three in declaration order.
 */
namespace Dravelin.Galactica.Client.Objects.TaskManagement
{

	internal enum TaskState
	{
		Started,
		Completed,
		Failed,
		Unknown
	}
}
