/*
 * A small white image button bound to one URL. The constructor asks InteractiveContentHelper once
 * whether that URL can be opened and stores the answer in Active. Each click passes the same URL
 * to InteractiveContentHelper.OpenInteractiveUrl.
 */
using System;
using System.Windows.Forms;
using Accelerator.Utilities;
using Accelerator.Properties;
using System.Drawing;

namespace Accelerator.Controls
{
    class InteractiveURLButton : Button
    {
        string interactiveURL;
        /// <summary>
        /// Set only in the constructor. The click handler opens the URL whether or not this is
        /// true.
        /// </summary>
        public bool Active;
        public InteractiveURLButton(string URL)
        {
            interactiveURL = URL;
            Active = InteractiveContentHelper.CanOpenInteractiveUrl(interactiveURL);

            this.BackColor = System.Drawing.Color.White;
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Image = Resources.helptv;
            // The control name is the URL plus "button", so two buttons for the same URL get the
            // same name.
            this.Name = this.interactiveURL + "button";
            this.Size = new System.Drawing.Size(23, 19);
            this.Text = "";
            this.Image = Resources.helptv;
            this.Click += new EventHandler(InteractiveURLButton_Click);
        }
        void InteractiveURLButton_Click(object sender, EventArgs e)
        {
            InteractiveContentHelper.OpenInteractiveUrl(interactiveURL);
        }
    }
}
