/*
 * Shows a fixed tool window while a project is converted to C#, with a header message, a status
 * title, a progress bar, and Report and Cancel buttons. The title, progress bar and buttons are
 * public so the owning ConverterForm and the conversion can change them, from another thread
 * through UpdateControls. Cancel stops the owner's conversion or just closes the window. Report
 * opens the HTML report named after the owner's output path.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

public class ConversionProgressForm : System.Windows.Forms.Form	{
	private System.Windows.Forms.Panel statusPanel;
	private System.Windows.Forms.Panel buttonPanel;
	private System.Windows.Forms.Label buttonSpacer;
	public  System.Windows.Forms.ProgressBar progressBar;
	public  System.Windows.Forms.Button cancelButton;
	public  System.Windows.Forms.Button reportButton;
	private System.Windows.Forms.ToolTip toolTip;
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Label statusLabel;
	public  System.Windows.Forms.Label titleLabel;
	private System.Windows.Forms.Label headerLabel;
	private System.Windows.Forms.Label separatorLine;
	
	private ConverterForm converterForm = null;

	/// <summary>
	/// The owner is kept for the click handlers, which call its StopConversion and read its
	/// OutputPath.
	/// </summary>
	public ConversionProgressForm( ConverterForm owner ) {
		InitializeComponent();
		string message = " Please wait ... \r\n";
		message += "     System is converting your Delphi project to C#." ;
		headerLabel.Text = message;
		converterForm = owner;
	}
	
	protected override void Dispose( bool disposing ) {
		if( disposing ) {
			if( components != null )
				components.Dispose();
		}
		base.Dispose( disposing );
	}

	/// <summary>
	/// Docking works through the AddRange order in reverse, so headerLabel, added last, takes the
	/// top edge first, and statusPanel and progressBar stack below it at 0, 48 and 80. Setting the
	/// form's CancelButton makes Escape click Cancel.
	/// </summary>
	void InitializeComponent(){
		this.components = new System.ComponentModel.Container();
		this.buttonPanel = new System.Windows.Forms.Panel();
		this.reportButton = new System.Windows.Forms.Button();
		this.buttonSpacer = new System.Windows.Forms.Label();
		this.cancelButton = new System.Windows.Forms.Button();
		this.progressBar = new System.Windows.Forms.ProgressBar();
		this.statusPanel = new System.Windows.Forms.Panel();
		this.titleLabel = new System.Windows.Forms.Label();
		this.statusLabel = new System.Windows.Forms.Label();
		this.toolTip = new System.Windows.Forms.ToolTip(this.components);
		this.separatorLine = new System.Windows.Forms.Label();
		this.headerLabel = new System.Windows.Forms.Label();
		this.buttonPanel.SuspendLayout();
		this.statusPanel.SuspendLayout();
		this.SuspendLayout();
		// 
		// panel2
		// 
		this.buttonPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																	this.reportButton,
																	this.buttonSpacer,
																	this.cancelButton});
		this.buttonPanel.Cursor = System.Windows.Forms.Cursors.Default;
		this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.buttonPanel.DockPadding.Bottom = 5;
		this.buttonPanel.DockPadding.Left = 5;
		this.buttonPanel.DockPadding.Right = 15;
		this.buttonPanel.DockPadding.Top = 5;
		this.buttonPanel.Location = new System.Drawing.Point(0, 302);
		this.buttonPanel.Name = "panel2";
		this.buttonPanel.Size = new System.Drawing.Size(512, 40);
		this.buttonPanel.TabIndex = 3;
		// 
		// bnView
		// 
		this.reportButton.Dock = System.Windows.Forms.DockStyle.Right;
		this.reportButton.Enabled = false;
		this.reportButton.Location = new System.Drawing.Point(327, 5);
		this.reportButton.Name = "bnView";
		this.reportButton.Size = new System.Drawing.Size(80, 30);
		this.reportButton.TabIndex = 2;
		this.reportButton.Text = "Report";
		this.toolTip.SetToolTip(this.reportButton, "View the error message");
		this.reportButton.Click += new System.EventHandler(this.OnReportClick);
		// 
		// label2
		// 
		this.buttonSpacer.Dock = System.Windows.Forms.DockStyle.Right;
		this.buttonSpacer.Location = new System.Drawing.Point(407, 5);
		this.buttonSpacer.Name = "label2";
		this.buttonSpacer.Size = new System.Drawing.Size(10, 30);
		this.buttonSpacer.TabIndex = 1;
		// 
		// bnClose
		// 
		this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.cancelButton.Dock = System.Windows.Forms.DockStyle.Right;
		this.cancelButton.Location = new System.Drawing.Point(417, 5);
		this.cancelButton.Name = "bnClose";
		this.cancelButton.Size = new System.Drawing.Size(80, 30);
		this.cancelButton.TabIndex = 0;
		this.cancelButton.Text = "Cancel";
		this.toolTip.SetToolTip(this.cancelButton, "Close window");
		this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);
		// 
		// procBar
		// 
		this.progressBar.Dock = System.Windows.Forms.DockStyle.Top;
		this.progressBar.Location = new System.Drawing.Point(0, 80);
		this.progressBar.Name = "procBar";
		this.progressBar.Size = new System.Drawing.Size(512, 16);
		this.progressBar.TabIndex = 1;
		// 
		// panel1
		// 
		this.statusPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																   this.titleLabel,
																   this.statusLabel});
		this.statusPanel.Dock = System.Windows.Forms.DockStyle.Top;
		this.statusPanel.DockPadding.All = 2;
		this.statusPanel.Location = new System.Drawing.Point(0, 48);
		this.statusPanel.Name = "panel1";
		this.statusPanel.Size = new System.Drawing.Size(512, 32);
		this.statusPanel.TabIndex = 0;
		// 
		// Title
		// 
		this.titleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
		this.titleLabel.Location = new System.Drawing.Point(64, 2);
		this.titleLabel.Name = "Title";
		this.titleLabel.Size = new System.Drawing.Size(446, 28);
		this.titleLabel.TabIndex = 2;
		this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// statusLabel
		// 
		this.statusLabel.Dock = System.Windows.Forms.DockStyle.Left;
		this.statusLabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.statusLabel.Location = new System.Drawing.Point(2, 2);
		this.statusLabel.Name = "statusLabel";
		this.statusLabel.Size = new System.Drawing.Size(62, 28);
		this.statusLabel.TabIndex = 1;
		this.statusLabel.Text = "Status:";
		this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// barLine
		// 
		this.separatorLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.separatorLine.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.separatorLine.Location = new System.Drawing.Point(0, 300);
		this.separatorLine.Name = "barLine";
		this.separatorLine.Size = new System.Drawing.Size(512, 2);
		this.separatorLine.TabIndex = 5;
		// 
		// lbTop
		// 
		this.headerLabel.BackColor = System.Drawing.SystemColors.Window;
		this.headerLabel.Dock = System.Windows.Forms.DockStyle.Top;
		this.headerLabel.Location = new System.Drawing.Point(0, 0);
		this.headerLabel.Name = "lbTop";
		this.headerLabel.Size = new System.Drawing.Size(512, 48);
		this.headerLabel.TabIndex = 6;
		this.headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// process
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(7, 16);
		this.CancelButton = this.cancelButton;
		this.ClientSize = new System.Drawing.Size(512, 352);
		this.ControlBox = false;
		this.Controls.AddRange(new System.Windows.Forms.Control[] {
																this.separatorLine,
																this.buttonPanel,
																this.progressBar,
																this.statusPanel,
																this.headerLabel});
		this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
		this.DockPadding.Bottom = 10;
		this.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		this.MinimumSize = new System.Drawing.Size(520, 360);
		this.Name = "process";
		this.ShowInTaskbar = false;
		this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "Delphi To C#";
		this.buttonPanel.ResumeLayout(false);
		this.statusPanel.ResumeLayout(false);
		this.ResumeLayout(false);
	}

	/// <summary>
	/// The conversion runs on its own thread, so what it writes to the controls is done on the
	/// dialog's thread, in the order written: queued there, or, with wait, done before this returns,
	/// so that it can be read back at once. A dialog that has no window yet (a converter run on the
	/// calling thread) is updated directly.
	/// </summary>
	public void UpdateControls( MethodInvoker update, bool wait ) {
		if( ! InvokeRequired ) {
			update();
		} else if( wait ) {
			Invoke( update );
		} else {
			BeginInvoke( update );
		}
	}

	/// <summary>
	/// Once the button reads "Close" the conversion has finished, so only the window is closed;
	/// otherwise the owner's conversion is stopped first.
	/// </summary>
	void OnCancelClick( object sender, System.EventArgs e) {
		if( ! cancelButton.Text.Equals( "Close" ) ) {
			converterForm.StopConversion();
		}
		Dispose();
	}
	void OnReportClick( object sender, System.EventArgs e) {
		Process p = new Process();
		p.EnableRaisingEvents = false;
		p.StartInfo.FileName = "iexplore";
		// For an output path of proj this opens proj_delphi2cs.htm. The quotes keep a path
		// containing spaces as one argument.
		string reportPath = converterForm.OutputPath + "_delphi2cs.htm";
		p.StartInfo.Arguments = "\"" + reportPath + "\"";
		p.Start();
	}

}
