/*
 * Delegate with the standard sender and EventArgs event signature.
 */
#region Using Directives

using System;

#endregion

namespace Accelerator.Controls
{

    public delegate void ClickedDelegate(object sender, EventArgs e);
}
