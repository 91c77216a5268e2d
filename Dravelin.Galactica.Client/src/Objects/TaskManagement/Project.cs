/*
 * Holds a project's id, name and settings path, together with a list of systems added through
 * AddSystem. Every constructor creates that list, so AddSystem never meets a null list, but name
 * and settings path stay null unless the chosen constructor or a setter fills them. The list
 * itself is not exposed.
 */
using System;
using System.Collections;

namespace Dravelin.Galactica.Client.Objects.TaskManagement
{
	class Project
	{
		string pathToSettings;
		string name;

		ArrayList systems;

		int id;

		internal Project(string pathToSettings, string name)
		{
			this.pathToSettings = pathToSettings;
			this.name = name;

			this.systems = new ArrayList();
		}

		internal Project(string name)
		{
			this.name = name;

			this.systems = new ArrayList();
		}

		internal Project()
		{
			this.systems = new ArrayList();
		}

		internal void AddSystem(OperatingSystem system)
		{
			this.systems.Add(system);
		}

		public int Id
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		public string PathToSettings
		{
			get
			{
				return this.pathToSettings;
			}
			set
			{
				this.pathToSettings = value;
			}
		}
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}
	}

	public enum SystemType
	{
		VMWare,
		VirtualPC
	}
}
