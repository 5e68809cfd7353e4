/*
 * Builds a borderless, centred dialog of labels and a logo image read from embedded resources,
 * with a wait cursor. Clicking it or its losing focus sets a Cancel result, which closes it when
 * it was shown modally.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
public class AboutForm : Form
{
	private System.Windows.Forms.Label companyLabel;
	private System.Windows.Forms.PictureBox logoPictureBox;
	private System.Windows.Forms.Label productLabel;
	private System.Windows.Forms.Label versionLabel;
	private System.Windows.Forms.Label copyrightLabel;
	private Container components = null;
	public AboutForm()
	{
		InitializeComponent();
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent()
	{
		ResourceManager resources = new ResourceManager(typeof(AboutForm));
		companyLabel = new System.Windows.Forms.Label();
		logoPictureBox = new System.Windows.Forms.PictureBox();
		productLabel = new System.Windows.Forms.Label();
		this.versionLabel = new System.Windows.Forms.Label();
		this.copyrightLabel = new System.Windows.Forms.Label();
		SuspendLayout();
		companyLabel.Font = new System.Drawing.Font("Verdana", 12f, FontStyle.Bold, GraphicsUnit.Point, (Byte) 0);
		companyLabel.Location = new System.Drawing.Point(30, 30);
		companyLabel.Name = "label1";
		companyLabel.Size = new System.Drawing.Size(180, 26);
		companyLabel.TabIndex = 0;
		companyLabel.Text = "Melrerix Software";
		companyLabel.TextAlign = ContentAlignment.MiddleLeft;
		logoPictureBox.Image = (System.Drawing.Image) resources.GetObject("pictureBox2.Image");
		logoPictureBox.Location = new System.Drawing.Point(80, 80);
		logoPictureBox.Name = "pictureBox2";
		logoPictureBox.Size = new System.Drawing.Size(40, 40);
		logoPictureBox.TabIndex = 2;
		logoPictureBox.TabStop = false;
		productLabel.Font = new System.Drawing.Font("Verdana", 15.75f, FontStyle.Bold, GraphicsUnit.Point, (Byte) 0);
		productLabel.Location = new System.Drawing.Point(130, 90);
		productLabel.Name = "label2";
		productLabel.Size = new System.Drawing.Size(166, 30);
		productLabel.TabIndex = 3;
		productLabel.Text = "Delphi to C#";
		this.versionLabel.Font = new System.Drawing.Font("Verdana", 9.75f, FontStyle.Bold, GraphicsUnit.Point, (Byte) 0);
		this.versionLabel.Location = new System.Drawing.Point(272, 120);
		this.versionLabel.Name = "label3";
		this.versionLabel.Size = new System.Drawing.Size(60, 20);
		this.versionLabel.TabIndex = 4;
		this.versionLabel.Text = "v4.0";
		this.copyrightLabel.Font = new System.Drawing.Font("Verdana", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (Byte) 0);
		this.copyrightLabel.Location = new System.Drawing.Point(20, 170);
		this.copyrightLabel.Name = "label4";
		this.copyrightLabel.Size = new System.Drawing.Size(330, 20);
		this.copyrightLabel.TabIndex = 5;
		this.copyrightLabel.Text = "Copyright 2005-2010 Melrerix. All Rights Reserved.";
		this.copyrightLabel.TextAlign = ContentAlignment.MiddleCenter;
		AutoScale = false;
		AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		BackColor = System.Drawing.SystemColors.Window;
		ClientSize = new System.Drawing.Size(372, 213);
		Controls.Add(this.copyrightLabel);
		Controls.Add(this.versionLabel);
		Controls.Add(productLabel);
		Controls.Add(logoPictureBox);
		Controls.Add(companyLabel);
		Cursor = Cursors.WaitCursor;
		FormBorderStyle = FormBorderStyle.None;
		Icon = (System.Drawing.Icon) resources.GetObject("$this.Icon");
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "AboutDialog";
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterScreen;
		this.Text = "Delphi2CS";
		Click += new System.EventHandler(OnFormClick);
		LostFocus += new System.EventHandler(OnFormLostFocus);
		ResumeLayout(false);
	}
	/// <summary>
	/// Ends the dialog by its result, which hides it without disposing it, so the same instance
	/// can be shown again.
	/// </summary>
	private void OnFormClick(Object sender, System.EventArgs e)
	{
		DialogResult = DialogResult.Cancel;
	}
	/// <summary>
	/// Does the same as the click handler, so switching away from the dialog dismisses it too.
	/// </summary>
	private void OnFormLostFocus(Object sender, System.EventArgs e)
	{
		DialogResult = DialogResult.Cancel;
	}
}
