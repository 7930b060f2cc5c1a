/*
 * Process-wide singleton holding an ordered list of SsisVariable objects, created once by the
 * static constructor. AddVarible appends without checking for duplicates, and Variables exposes
 * the live list, so callers can change it directly.
 */
using System.Collections.Generic;
using Accelerator.Core.SSIS.SsisWriter;

namespace Accelerator.Core.SSIS.Wrapper
{
	public class SsisVariableRepository
	{
		private List<SsisVariable> variables;

		private static SsisVariableRepository instance;

		private SsisVariableRepository()
		{
			variables = new List<SsisVariable>();
		}

		static SsisVariableRepository()
		{
			instance = new SsisVariableRepository();
		}

		public static SsisVariableRepository Instance
		{
			get { return instance; }
		}

		public List<SsisVariable> Variables
		{
			get { return variables; }
		}

		public void AddVarible(SsisVariable variable)
		{
			variables.Add(variable);
		}
	}
}
