/*
 * Builds a sorted list of collation names for display. Each entry is flagged as the server
 * default, the source database's collation, or both, and is typed as SQL or Windows by its name
 * prefix. The index properties give the position to preselect, either in the full list or in its
 * Windows-only subset. They prefer the source collation, then the server default, then position 0.
 * WindowsCollations filters Collations again on every read, so its indexes always match a fresh
 * filter.
 */
using System;
using System.Collections.Generic;

namespace Accelerator
{
	public class DatabaseCollationList
	{
		public List<DatabaseCollation> Collations;			// "All" Collation list

		public DatabaseCollationList()
		{
            Collations = new List<DatabaseCollation>();
        }

		public DatabaseCollationList(List<string> collationList, string defaultCollation, string sourceCollation)
		{
            Collations = new List<DatabaseCollation>();

			// Sorts the caller's list in place, so the caller sees the new order too.
			collationList.Sort();

			// A name equal to both arguments gets both flags; a name equal to neither uses the
			// one-argument constructor, where both flags are false.
			foreach (string collation in collationList)
			{
				if (collation == defaultCollation && collation == sourceCollation)
				{
					Collations.Add(new DatabaseCollation(collation, true, true));
				}
				else if (collation == defaultCollation && collation != sourceCollation)
				{
					Collations.Add(new DatabaseCollation(collation, true, false));
				}
				else if (collation != defaultCollation && collation == sourceCollation)
				{
					Collations.Add(new DatabaseCollation(collation, false, true));
				}
				else
				{
					Collations.Add(new DatabaseCollation(collation));
				}
			}
		}

		/// <summary>
		/// Returns the index of the first server-default entry. It returns 0 both when no entry is
		/// flagged and when the list is empty.
		/// </summary>
		private int serverDefaultListIndexAll()
		{
			int i = 0;
			int localIndex = -1;


			for(; i < Collations.Count; i++)
			{
				if(Collations[i].ServerDefault)
				{
					localIndex = i;
					break;
				}
			}

			if(localIndex != -1)
			{
				return localIndex;
			}

			return 0;
		}

		/// <summary>
		/// Each access to WindowsCollations builds a new filtered list, both in the loop condition
		/// and in the body. The returned index refers to that subset, not to Collations.
		/// </summary>
		private int serverDefaultListIndexWindowsOnly()
		{
			int i = 0;
			int localIndex = -1;


			for(; i < WindowsCollations.Count; i++)
			{
				if(WindowsCollations[i].ServerDefault)
				{
					localIndex = i;
					break;
				}
			}

			if(localIndex != -1)
			{
				return localIndex;
			}

			return 0;
		}


		/// <summary>
		/// Prefers the first entry flagged as the source collation and otherwise falls back to the
		/// first server default. It returns 0 if neither is found.
		/// </summary>
		private int sourceCollationListIndexAll()
		{
			int i = 0;
			int localIndex = -1;


			for(; i < Collations.Count; i++)
			{
				if(Collations[i].SourceDatabaseCollation)
				{
					localIndex = i;
					break;
				}
			}

			if(localIndex == -1)
			{
				// No source collation found, use server default collation
				//
				for(i = 0; i < Collations.Count; i++)
				{
					if(Collations[i].ServerDefault)
					{
						localIndex = i;
						break;
					}

				}

			}

			if(localIndex != -1)
			{
				return localIndex;
			}

			return 0;
		}

		/// <summary>
		/// Same search as sourceCollationListIndexAll over the Windows-only subset. The index it
		/// returns is valid only for WindowsCollations.
		/// </summary>
		private int sourceCollationListIndexWindowsOnly()
		{
			int i = 0;
			int localIndex = -1;


			for(; i < WindowsCollations.Count; i++)
			{
				if(WindowsCollations[i].SourceDatabaseCollation)
				{
					localIndex = i;
					break;
				}
			}

			if(localIndex == -1)
			{
				// No source collation found, use server default collation
				//
				for(i = 0; i < WindowsCollations.Count; i++)
				{
					if(WindowsCollations[i].ServerDefault)
					{
						localIndex = i;
						break;
					}

				}

			}

			if(localIndex != -1)
			{
				return localIndex;
			}

			return 0;
		}




		public List<DatabaseCollation> WindowsCollations
		{
			get
			{
				return CreateWindowsCollationsList();
			}
		}

		/// <summary>
		/// Keeps the entries whose Type is Windows, in the order of Collations. They are the same
		/// objects, so changing a flag on one is seen in both lists.
		/// </summary>
		private List<DatabaseCollation> CreateWindowsCollationsList()
		{
			List<DatabaseCollation> w_Collations = new List<DatabaseCollation>();
			
			
			foreach (DatabaseCollation collation in Collations)
			{
				if (collation.Type == CollationType.Windows)
				{
					w_Collations.Add(collation);
				}
			}

			return w_Collations;
		}


		public int ServerDefaultListIndexAll
		{
			get
			{
				return serverDefaultListIndexAll();
			}
		}

		public int ServerDefaultListIndexWindowsOnly
		{
			get
			{
				return serverDefaultListIndexWindowsOnly();
			}
		}

		public int SourceCollationListIndexAll
		{
			get
			{
				return sourceCollationListIndexAll();
			}
		}

		public int SourceCollationListIndexWindowsOnly
		{
			get
			{
				return sourceCollationListIndexWindowsOnly();
			}
		}
	}

	public class DatabaseCollation
	{
		public string Name;
		public bool ServerDefault;
		public bool SourceDatabaseCollation;
		public CollationType Type;
		
		public DatabaseCollation(string name)
		{
			this.Name = name;
			this.ServerDefault = false;
			this.SourceDatabaseCollation = false;
			
			// The prefix test ignores case, so "SQL_Latin1_General_CP1_CI_AS" is typed SQL and
			// "Latin1_General_CI_AS" is typed Windows. Every name without that prefix counts as
			// Windows.
			if (name.ToUpper().StartsWith("SQL"))
			{
				Type = CollationType.SQL;
			}
			else
			{
				Type = CollationType.Windows;
			}
		}

		public DatabaseCollation(string name, bool serverDefault, bool sourceDatabaseCollation)
		{
			this.Name = name;
			this.ServerDefault = serverDefault;
			this.SourceDatabaseCollation = sourceDatabaseCollation;
			
			if (name.ToUpper().StartsWith("SQL"))
			{
				Type = CollationType.SQL;
			}
			else
			{
				Type = CollationType.Windows;
			}
		}

		public string DisplayName
		{
			get
			{
				return HandleDisplayName();
			}
		}

		/// <summary>
		/// Appends a tag for the flags set, for example "Latin1_General_CI_AS &lt;server
		/// default&gt;"; with neither flag set, the bare name is shown.
		/// </summary>
		private string HandleDisplayName()
		{
			if (ServerDefault && SourceDatabaseCollation)
			{
				return Name + " <server default / source database>";
			}
			else if (ServerDefault && !SourceDatabaseCollation)
			{
				return Name + " <server default>";
			}
			else if (!ServerDefault && SourceDatabaseCollation)
			{
				return Name + " <source database>";
			}
			return Name;
		}

	}

}
