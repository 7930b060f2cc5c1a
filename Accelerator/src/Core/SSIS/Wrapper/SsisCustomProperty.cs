/*
 * Serializable name and value pair; SsisDataPump copies each custom property of its source
 * component into one.
 */
using System;

namespace Accelerator.Core.SSIS.Wrapper
{
    [Serializable]
	public class SsisCustomProperty
	{
		private string name;
		private object _value;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}
	}
}
