/*
 * Keeps four lists of names, for databases, cubes, SSIS packages and agent jobs. Each Add method
 * skips a name already present ignoring case, and each Exists method checks the same way.
 * ResetRegistry swaps in four new empty lists, which is also how the constructor starts them.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Registry
{
	/// <summary>
	/// Summary description for EnvironmentRegistry.
	/// </summary>
	public class EnvironmentRegistry
	{
		private static EnvironmentRegistry instance;
		private List<string> databaseList;
		private List<string> cubeList;
		private List<string> ssisPackageList;
		private List<string> agentJobList;

		static EnvironmentRegistry()
		{
			instance = new EnvironmentRegistry();
		}

		private EnvironmentRegistry()
		{
			this.ResetRegistry();
		}

		public void ResetRegistry()
		{
			this.databaseList = new List<string>();
			this.cubeList = new List<string>();
			this.ssisPackageList = new List<string>();
			this.agentJobList = new List<string>();
		}

		public static EnvironmentRegistry Instance
		{
			get 
			{
				return instance;
			}
		}

		public bool ExistsDatabase(string name)
		{
			return this.ExistsElement(name, this.databaseList);
		}

		public bool ExistsCube(string name)
		{
			return this.ExistsElement(name, this.cubeList);
		}

		public bool ExistsSsisPackage(string name)
		{
			return this.ExistsElement(name, this.ssisPackageList);
		}

		public bool ExistsAgentJob(string name)
		{
			return this.ExistsElement(name, this.agentJobList);
		}

		public void AddDatabase(string name)
		{
			this.AddElement(name, this.databaseList);
		}

		public void AddCube(string name)
		{
			this.AddElement(name, this.cubeList);
		}

		public void AddSsisPackage(string name)
		{
			this.AddElement(name, this.ssisPackageList);
		}

		public void AddAgentJob(string name)
		{
			this.AddElement(name, this.agentJobList);
		}

		/// <summary>
		/// Runs a linear, case-insensitive scan. The name must not be null, since Equals is called
		/// on it.
		/// </summary>
		private bool ExistsElement(string name, List<string> data)
		{
			bool result = false;

			foreach (string element in data)
			{
				if (name.Equals(element,StringComparison.InvariantCultureIgnoreCase))
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// A name already present in another case is not added: after "Sales", adding "SALES" keeps
		/// only "Sales".
		/// </summary>
		private void AddElement(string name, List<string> data)
		{
			if (!this.ExistsElement(name, data))
			{
				data.Add(name);
			}
		}
	}
}
