using System.Collections.Generic;

namespace MELMETIX.Corelib
{
	/// <summary>
	/// A page of the wizard: a node of the page graph whose outgoing routes are named by conditions.
	/// </summary>
	public class WizardPage
	{
		private string condition = "Default";
		private string inputCondition = "";
		private string contextId = "";
		private WizardPageType pageType = WizardPageType.Interactive;
		private Dictionary<string, WizardPage> destinationPages = new Dictionary<string, WizardPage>();
		private bool hasBeenInitialized = false;
		public bool visited = false;

		/// <summary>
		/// The route GetNextPage follows. Any value without a route of its own follows "next".
		/// </summary>
		public string Condition
		{
			get { return condition; }
			set { condition = value; }
		}

		/// <summary>
		/// The condition of the page the wizard came from.
		/// </summary>
		public string InputCondition
		{
			get { return inputCondition; }
			set { inputCondition = value; }
		}

		public string ContextId
		{
			get { return contextId; }
			set { contextId = value; }
		}

		public WizardPageType PageType
		{
			get { return pageType; }
			set { pageType = value; }
		}

		/// <summary>
		/// The routes of this page in the order they were added.
		/// </summary>
		public Dictionary<string, WizardPage> DestinationPages
		{
			get { return destinationPages; }
		}

		/// <summary>
		/// False until the first InitializeUI of this class has run.
		/// </summary>
		protected bool HasBeenInitialized
		{
			get { return hasBeenInitialized; }
		}

		/// <summary>
		/// A later route with the same condition replaces the earlier one.
		/// </summary>
		public void AddStep(string condition, WizardPage to)
		{
			destinationPages[condition] = to;
		}

		/// <summary>
		/// Returns the page the route named by Condition leads to, the "next" route when Condition
		/// has none, or null when there is neither.
		/// </summary>
		public virtual WizardPage GetNextPage()
		{
			WizardPage page = null;
			if (condition == null || !destinationPages.TryGetValue(condition, out page))
			{
				destinationPages.TryGetValue("next", out page);
			}

			return page;
		}

		public virtual bool InitializeUI()
		{
			hasBeenInitialized = true;
			return true;
		}

		public virtual bool InitializeData()
		{
			return true;
		}

		public virtual bool Show()
		{
			return true;
		}

		public virtual bool Hide()
		{
			return true;
		}

		public virtual bool Validate()
		{
			return true;
		}

		public virtual void ResetPage()
		{
		}
	}
}
