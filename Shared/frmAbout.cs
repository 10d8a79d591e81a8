/*
 * The About dialog that Help > About opens in MPut and MGet: the program's name and an OK button
 * that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class frmAbout : System.Windows.Forms.Form
{
	private System.Windows.Forms.Label lblName;
	private System.Windows.Forms.Button cmdOK;

	public frmAbout(string appName)
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
		this.Text = "About " + appName;
		lblName.Text = appName;
	}

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.lblName = new System.Windows.Forms.Label();
		this.cmdOK = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// lblName
		// 
		this.lblName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
		this.lblName.Location = new System.Drawing.Point(16, 16);
		this.lblName.Name = "lblName";
		this.lblName.Size = new System.Drawing.Size(264, 48);
		this.lblName.TabIndex = 0;
		this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		// 
		// cmdOK
		// 
		this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.cmdOK.Location = new System.Drawing.Point(108, 72);
		this.cmdOK.Name = "cmdOK";
		this.cmdOK.Size = new System.Drawing.Size(80, 24);
		this.cmdOK.TabIndex = 1;
		this.cmdOK.Text = "OK";
		// 
		// frmAbout
		// 
		this.AcceptButton = this.cmdOK;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.CancelButton = this.cmdOK;
		this.ClientSize = new System.Drawing.Size(296, 108);
		this.Controls.Add(this.cmdOK);
		this.Controls.Add(this.lblName);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "frmAbout";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.ResumeLayout(false);
	}
}
