/*
 * Identifies a virtual machine record by project, repository and machine numbers, and RepositoryId
 * pairs a project with a repository alone. Equality is checked field by field through EqualTo.
 */
using System;

namespace Dravelin.Galactica.Server.Common
{
    /// <summary>
    /// Represents unique id of virtual 
    /// machine wrapper in database.
    /// </summary>
    [Serializable]
    public struct VirtualMachineId
    {
        public int ProjectId;
        public int RepositoryId;
        public int MachineId;
        
        /// <summary>
        /// RepositoryId becomes -1 here, so EqualTo matches such an id only to others with -1. For
        /// example, (1, 5) differs from (1, 0, 5).
        /// </summary>
        public VirtualMachineId(int projectId, int machineId)
        {
            ProjectId = projectId;
            MachineId = machineId;
            RepositoryId = -1;
        }

        public VirtualMachineId(int projectId, int repositoryId, int machineId)
        {
            ProjectId = projectId;
            MachineId = machineId;
            RepositoryId = repositoryId;
        }

        /// <summary>
        /// All three fields must match. With the two-argument constructor, -1 takes part in the
        /// repository comparison like any other value.
        /// </summary>
        public bool EqualTo(VirtualMachineId id)
        {
            return ProjectId == id.ProjectId &&
									 RepositoryId == id.RepositoryId &&
                   MachineId == id.MachineId;
        }
    }

	/// <summary>
	/// Holds only the project and repository pair. Its field names use "ID" casing, unlike
	/// VirtualMachineId.
	/// </summary>
	[Serializable]
	public struct RepositoryId
	{
    public int ProjectID;
    public int RepositoryID;

		public RepositoryId(int projectId, int repositoryId)
		{
			ProjectID = projectId;
			RepositoryID = repositoryId;
		}
	}
}
