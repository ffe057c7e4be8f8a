using System.Windows.Forms;
using System.Drawing;

namespace TxExplorerLuxus
{
  partial class MainExLuxus
  {
    /// <summary>
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Vom Windows Form-Designer generierter Code

    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.lblHinweis = new System.Windows.Forms.Label();
      this.lblStatus = new System.Windows.Forms.Label();
      this.cmdAction = new System.Windows.Forms.Button();
      this.tmrBlau = new System.Windows.Forms.Timer(this.components);
      this.lblHell = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // lblHinweis
      // 
      this.lblHinweis.Location = new System.Drawing.Point(37, 158);
      this.lblHinweis.Name = "lblHinweis";
      this.lblHinweis.Size = new System.Drawing.Size(238, 13);
      this.lblHinweis.TabIndex = 8;
      this.lblHinweis.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // lblStatus
      // 
      this.lblStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lblStatus.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblStatus.Location = new System.Drawing.Point(40, 57);
      this.lblStatus.Name = "lblStatus";
      this.lblStatus.Size = new System.Drawing.Size(235, 30);
      this.lblStatus.TabIndex = 7;
      this.lblStatus.Text = "ACTION";
      this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // cmdAction
      // 
      this.cmdAction.Location = new System.Drawing.Point(91, 185);
      this.cmdAction.Name = "cmdAction";
      this.cmdAction.Size = new System.Drawing.Size(128, 33);
      this.cmdAction.TabIndex = 6;
      this.cmdAction.Text = "ACTION";
      this.cmdAction.UseVisualStyleBackColor = true;
      this.cmdAction.Click += new System.EventHandler(this.cmdAction_Click);
      // 
      // tmrBlau
      // 
      this.tmrBlau.Interval = 444;
      this.tmrBlau.Tick += new System.EventHandler(this.tmrBlau_Tick);
      // 
      // lblHell
      // 
      this.lblHell.AutoSize = true;
      this.lblHell.Location = new System.Drawing.Point(44, 113);
      this.lblHell.Name = "lblHell";
      this.lblHell.Size = new System.Drawing.Size(84, 13);
      this.lblHell.TabIndex = 9;
      this.lblHell.Text = "Helligkeitswert : ";
      // 
      // MainExLuxus
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(305, 264);
      this.Controls.Add(this.lblHell);
      this.Controls.Add(this.lblHinweis);
      this.Controls.Add(this.lblStatus);
      this.Controls.Add(this.cmdAction);
      this.Name = "MainExLuxus";
      this.Text = "Robo TX Explorer : Joystick de Luxe";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainExLuxus_FormClosed);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label lblHinweis;
    private System.Windows.Forms.Label lblStatus;
    private System.Windows.Forms.Button cmdAction;
    private System.Windows.Forms.Timer tmrBlau;
    private Label lblHell;
  }
}
