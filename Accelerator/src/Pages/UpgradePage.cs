/*
 * Wizard page that announces an available upgrade, offers continue, release-log and download
 * links, and can download and unpack the upgrade cabinet file. The constructor builds the link
 * menu, labels and progress bar, and InitializeUI positions them, keeping the task label and
 * progress bar hidden. Download fetches the cabinet over HTTP into a subfolder of downloadFolder,
 * reporting bytes on the progress bar. It then extracts the files into that subfolder, reporting
 * one step per file through the two cabinet event handlers, and deletes the cabinet. All of this
 * runs synchronously on the calling thread.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using CabinetFile;
using Accelerator.Registry;

namespace Accelerator.Pages
{
    /// <summary>
    /// Upgrade page
    /// </summary>
    internal class UpgradePage : AcceleratorWizardPage
    {
        #region controls
        /// <summary>The link menu</summary>
        protected LinkMenu linkMenu;
        /// <summary>The upgrade info label</summary>
        protected Label lblUpgradeInfo;
        /// <summary>The upgrade task label</summary>
        protected internal Label lblUpgradeTask;
        /// <summary>The upgrade progress bar</summary>
        protected internal ProgressBar pbrUpgradeProgress;
        #endregion

        private MenuItemUpgContinue contItem;
        private MenuItemUpgDownload downItem;
        private MenuItemReleaseLog releaseItem;
        /// <summary>The download folder</summary>
        protected internal string downloadFolder;

        #region code
        /// <summary>UpgradePage ctor</summary>
        public UpgradePage(MainForm Form, GraphFlow.Wizard Wizard)
            : base(Form, Wizard, ImageRegistry.Instance.ImgLargeBackground)
        {
            linkMenu = new LinkMenu(form, false);
            linkMenu.Vertical = false;
            // Fixed vertical position; InitializeUI sets only the horizontal position.
            linkMenu.Top = 340;
            lblUpgradeInfo = new Label();
            form.Controls.Add(lblUpgradeInfo);
            contItem = new MenuItemUpgContinue(this);
            downItem = new MenuItemUpgDownload(this);
            releaseItem = new MenuItemReleaseLog(this);
            // Each menu item gets this page in its constructor; the menu holds them in the order
            // continue, release log, download.
            linkMenu.Add(contItem);
            linkMenu.Add(releaseItem);
            linkMenu.Add(downItem);
            lblUpgradeTask = new Label();
            form.Controls.Add(lblUpgradeTask);
            pbrUpgradeProgress = new ProgressBar();
            form.Controls.Add(pbrUpgradeProgress);
        }

        /// <summary>Initializes the UpgradePage UI controls</summary>
        /// <returns>True if successful</returns>
        public override bool InitializeUI()
        {
            form.BackColor = System.Drawing.Color.White;
            bool returnValue = base.InitializeUI();

            form.Font = UIRegistry.MainFont;

            contItem.InitUI();
            downItem.InitUI();
            releaseItem.InitUI();

            lblUpgradeInfo.Name = "LblUpgradeInfo";
            lblUpgradeInfo.Left = 50;
            lblUpgradeInfo.Top = 280;
            lblUpgradeInfo.Height = 100;
            // Centered with a 50-pixel margin on each side: a 700-pixel form gives a 600-pixel
            // label.
            lblUpgradeInfo.Width = form.Width - (2 * lblUpgradeInfo.Left);
            lblUpgradeInfo.BackColor = System.Drawing.Color.Transparent;
            lblUpgradeInfo.ForeColor = System.Drawing.Color.Black;
            lblUpgradeInfo.Text = string.Format(Translator.TranslateUI("LblUpgradeInfo"),
                GlobalsRegistry.MainProductName, GlobalsRegistry.VersionText, GlobalsRegistry.UpgradeVersion);
            linkMenu.ItemGap = 50;
            // Centers the menu under the label using integer division: with label width 600, items
            // 100, 120 and 110 wide and gap 50, Left = 300 - 380 / 2 = 110.
            linkMenu.Left = (lblUpgradeInfo.Width / 2) - ((contItem.Width + linkMenu.ItemGap + releaseItem.Width + downItem.Width) / 2);
            lblUpgradeTask.Name = "LblUpgradeTask";
            lblUpgradeTask.Left = 100;
            lblUpgradeTask.Top = 350;
            lblUpgradeTask.AutoSize = true;
            lblUpgradeTask.BackColor = System.Drawing.Color.Transparent;
            lblUpgradeTask.ForeColor = System.Drawing.Color.Black;
            // The task label and progress bar start hidden, and Show does not make them visible.
            lblUpgradeTask.Hide();

            pbrUpgradeProgress.Name = "PbrUpgradeProcess";
            pbrUpgradeProgress.Left = 100;
            pbrUpgradeProgress.Top = 380;
            // Uses the client width so the bar keeps 100-pixel margins inside the form borders.
            pbrUpgradeProgress.Width = form.ClientSize.Width - 2 * pbrUpgradeProgress.Left;
            pbrUpgradeProgress.Hide();

            return returnValue;
        }

        /// <summary>Shows the UpgradePage UI controls</summary>
        /// <returns>True if successful</returns>
        public override bool Show()
        {
            lblUpgradeInfo.Show();
            linkMenu.Show();
            return base.Show();
        }

        /// <summary>Hides the UpgradePage UI controls</summary>
        /// <returns>True if successful</returns>
        public override bool Hide()
        {
            lblUpgradeInfo.Hide();
            linkMenu.Hide();
            return base.Hide();
        }

        /// <summary>Downloads the upgrade cabinet file</summary>
        public void Download()
        {
            // Blocking request; a failure throws out of Download before any file is created.
            WebResponse webResponse = WebRequest.Create(GlobalsRegistry.UpgradeCabFileUrl).GetResponse();

            // ContentLength is -1 when the server sends no length. Clamping to 0 keeps Maximum
            // valid, and the Math.Min below then holds Value at 0.
            pbrUpgradeProgress.Maximum = (int)Math.Max(webResponse.ContentLength, 0);
            pbrUpgradeProgress.Value = 0;

            lblUpgradeTask.Text = Translator.TranslateUI("LblUpgradeTaskDownloading");
            Stream stream = webResponse.GetResponseStream();

            // downloadFolder must be set before Download is called, because Path.Combine throws on
            // null.
            string saveFilePath = Path.Combine(downloadFolder, GlobalsRegistry.UpgradeFolder);
            // Removing the scheme and then taking GetFileName leaves the last path segment of the
            // URL as the local file name.
            string saveFileName = GlobalsRegistry.UpgradeCabFileUrl.Replace("http://", "");
            saveFileName = Path.GetFileName(saveFileName);
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(saveFilePath);
            saveFileName = Path.Combine(saveFilePath, saveFileName);
            // FileMode.Create overwrites an earlier download of the same name.
            FileStream saveFileStream = new FileStream(saveFileName, FileMode.Create);
            try
            {
                // Reads in 10000-byte chunks; Read returns 0 at the end of the stream, which ends
                // the loop.
                int bytesSize = 10000;
                byte[] downBuffer = new byte[bytesSize];

                int byteSize;
                while ((byteSize = stream.Read(downBuffer, 0, downBuffer.Length)) > 0)
                {
                    saveFileStream.Write(downBuffer, 0, byteSize);
                    // The sum is computed as long and capped at Maximum because ProgressBar throws
                    // when Value exceeds Maximum, which happens if more bytes arrive than
                    // ContentLength announced.
                    pbrUpgradeProgress.Value = (int)Math.Min((long)pbrUpgradeProgress.Value + byteSize, pbrUpgradeProgress.Maximum);
                }
            }
            finally
            {
                // Closes the file and the response on every path, so a failed read does not leave
                // the file open.
                saveFileStream.Close();
                webResponse.Close();
            }

            TCabinetFile cab = new TCabinetFile(saveFileName);

            pbrUpgradeProgress.Value = 0;
            // Progress switches from bytes to files, one step per file, advanced by
            // CabinetFileExtractComplete.
            pbrUpgradeProgress.Maximum = cab.Count;
            cab.FileExtractBefore += new EventHandler(this.CabinetFileExtractBefore);
            cab.FileExtractComplete += new EventHandler(this.CabinetFileExtractComplete);
            cab.OutputDirectory = saveFilePath;
            // Extracts into the folder the cabinet was saved to; the cabinet is deleted only after
            // ExtractAll returns.
            cab.ExtractAll();
            File.Delete(saveFileName);
        }

        /// <summary>Cabinet file extract complete event handler</summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        protected void CabinetFileExtractComplete(object sender, EventArgs e)
        {
            // Reaches Maximum once every counted file has been extracted.
            pbrUpgradeProgress.Value += 1;
        }

        /// <summary>Cabinet file extract before event handler</summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        protected void CabinetFileExtractBefore(object sender, EventArgs e)
        {
            // The sender is cast to TFile to show the name of the file about to be extracted.
            lblUpgradeTask.Text = string.Format(Translator.TranslateUI("LblUpgradeTaskUnpacking"),
                ((CabinetFile.TFile)sender).Name);
        }
        #endregion
    }
}
