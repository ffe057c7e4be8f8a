namespace TxExplorer
{
    partial class MainExplorer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the controller is closed in
            // MainExplorer_FormClosed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call must run last so the form's own handle and controls are released after
            // the container.
            base.Dispose(disposing);
        }

        #region Windows Form-Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblHinweis = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.cmdAction = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblHinweis
            // 
            this.lblHinweis.AutoSize = true;
            this.lblHinweis.Location = new System.Drawing.Point(27, 118);
            this.lblHinweis.Name = "lblHinweis";
            this.lblHinweis.Size = new System.Drawing.Size(0, 13);
            this.lblHinweis.TabIndex = 5;
            // 
            // lblStatus
            // 
            this.lblStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblStatus.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(25, 38);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(235, 67);
            this.lblStatus.TabIndex = 4;
            this.lblStatus.Text = "ACTION";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmdAction
            // 
            this.cmdAction.Location = new System.Drawing.Point(70, 194);
            this.cmdAction.Name = "cmdAction";
            this.cmdAction.Size = new System.Drawing.Size(128, 33);
            this.cmdAction.TabIndex = 3;
            this.cmdAction.Text = "ACTION";
            this.cmdAction.UseVisualStyleBackColor = true;
            this.cmdAction.Click += new System.EventHandler(this.cmdAction_Click);
            // 
            // MainExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.Controls.Add(this.lblHinweis);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.cmdAction);
            this.Name = "MainExplorer";
            this.Text = "ROBO TX Explorer : JoyStick";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainExplorer_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblHinweis;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button cmdAction;
    }
}
