using System.ComponentModel;

namespace Accelerator.Pages.Advanced
{
    partial class AdvancedGenericDimensionsControl
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private IContainer components = null;
        private System.Windows.Forms.TreeView genericDimensionsTree;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.genericDimensionsTree = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // genericDimensionsTree
            // 
            this.genericDimensionsTree.CheckBoxes = true;
            this.genericDimensionsTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.genericDimensionsTree.Location = new System.Drawing.Point(0, 0);
            this.genericDimensionsTree.Name = "genericDimensionsTree";
            this.genericDimensionsTree.Size = new System.Drawing.Size(506, 369);
            this.genericDimensionsTree.TabIndex = 0;
            this.genericDimensionsTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.genericDimensionsTree_MouseDown);
            this.genericDimensionsTree.Click += new System.EventHandler(this.genericDimensionsTree_Click);
            // 
            // AdvancedGenericDimensionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.genericDimensionsTree);
            this.Name = "AdvancedGenericDimensionsControl";
            this.Size = new System.Drawing.Size(506, 369);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
