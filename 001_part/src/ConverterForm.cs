/*
 * Main window of a converter: the user picks a project file and an output folder, and Convert
 * checks both, then runs a ProjectConverter on a worker thread while a modal
 * ConversionProgressForm is shown. A splash AboutForm runs on its own thread from the constructor
 * and is torn down in the Load handler after TypeRegistry.LoadAssemblies returns. projectFileName
 * and OutputPath are set on the UI thread before the worker starts and are read by RunConversion.
 * The worker sets converter, which StopConversion reads. Menu items reuse the button handlers or
 * start other programs through one shared Process.
 */
using System;
using System.Windows.Forms;

public class ConverterForm : Form
{
	private StatusBar statusBar;

	private OpenFileDialog openProjectDialog;

	public StatusBarPanel EvalStatusPanel;

	private Panel buttonPanel;

	private ToolTip toolTip;

	private Button convertButton;

	public StatusBarPanel MiddleStatusPanel;

	public StatusBarPanel LeftStatusPanel;

	private Panel outputPathPanel;

	public TextBox CsPathTextBox;

	private Label outputSpacerLabel;

	private Button browseOutputButton;

	private Label outputPathLabel;

	private Panel projectPathPanel;

	private TextBox projectPathTextBox;

	private Label projectSpacerLabel;

	private Button browseProjectButton;

	private Label projectPathLabel;

	private Panel mainPanel;

	private MenuItem spareMenuItem1;

	private MenuItem spareMenuItem2;

	private MenuItem spareMenuItem3;

	private MainMenu mainMenu;

	private MenuItem fileMenuItem;

	private MenuItem openProjectMenuItem;

	private MenuItem outputPathMenuItem;

	private MenuItem fileSeparatorMenuItem;

	private MenuItem exitMenuItem;

	private MenuItem helpMenuItem;

	private MenuItem onlineHelpMenuItem;

	private MenuItem documentMenuItem;

	private MenuItem helpSeparatorMenuItem;

	private MenuItem aboutMenuItem;

	private GroupBox groupBox;

	private Label buttonSpacerLabel;

	private Button exitButton;

	private Panel bottomPanel;

	private MenuItem toolsMenuItem;

	private MenuItem paradoxMenuItem;

	private FolderBrowserDialog outputFolderDialog;

	private MenuItem optionsMenuItem;

	private MenuItem toolsSeparatorMenuItem;

	private System.ComponentModel.IContainer components;

	/// <summary>
	/// Serves as both the splash form shown by ShowSplash and the About dialog; null makes
	/// AboutMenuItem_Click build a fresh one.
	/// </summary>
	private AboutForm aboutForm = null;

	private System.Threading.Thread splashThread = null;

	private string projectFileName = null;

	/// <summary>
	/// After a successful Convert this holds the absolute output folder, ending in a directory
	/// separator.
	/// </summary>
	public string OutputPath = null;

	private ConversionProgressForm progressForm = null;

	private ProjectConverter converter = null;

	/// <summary>
	/// One Process shared by the document, help and tool menu items; each sets StartInfo before
	/// calling Start.
	/// </summary>
	private System.Diagnostics.Process process = null;

	public ConverterForm()
	{
		try
		{
			// The splash starts before InitializeComponent, and any failure is swallowed so the
			// main window still opens.
			StartSplash();
		}
		catch
		{
		}
		InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ConverterForm));
		toolTip = new System.Windows.Forms.ToolTip(components);
		convertButton = new System.Windows.Forms.Button();
		exitButton = new System.Windows.Forms.Button();
		browseOutputButton = new System.Windows.Forms.Button();
		browseProjectButton = new System.Windows.Forms.Button();
		statusBar = new System.Windows.Forms.StatusBar();
		LeftStatusPanel = new System.Windows.Forms.StatusBarPanel();
		MiddleStatusPanel = new System.Windows.Forms.StatusBarPanel();
		EvalStatusPanel = new System.Windows.Forms.StatusBarPanel();
		buttonPanel = new System.Windows.Forms.Panel();
		buttonSpacerLabel = new System.Windows.Forms.Label();
		spareMenuItem2 = new System.Windows.Forms.MenuItem();
		spareMenuItem1 = new System.Windows.Forms.MenuItem();
		spareMenuItem3 = new System.Windows.Forms.MenuItem();
		outputPathPanel = new System.Windows.Forms.Panel();
		CsPathTextBox = new System.Windows.Forms.TextBox();
		outputSpacerLabel = new System.Windows.Forms.Label();
		outputPathLabel = new System.Windows.Forms.Label();
		projectPathPanel = new System.Windows.Forms.Panel();
		projectPathTextBox = new System.Windows.Forms.TextBox();
		projectSpacerLabel = new System.Windows.Forms.Label();
		projectPathLabel = new System.Windows.Forms.Label();
		mainPanel = new System.Windows.Forms.Panel();
		bottomPanel = new System.Windows.Forms.Panel();
		mainMenu = new System.Windows.Forms.MainMenu();
		fileMenuItem = new System.Windows.Forms.MenuItem();
		openProjectMenuItem = new System.Windows.Forms.MenuItem();
		outputPathMenuItem = new System.Windows.Forms.MenuItem();
		fileSeparatorMenuItem = new System.Windows.Forms.MenuItem();
		exitMenuItem = new System.Windows.Forms.MenuItem();
		toolsMenuItem = new System.Windows.Forms.MenuItem();
		optionsMenuItem = new System.Windows.Forms.MenuItem();
		toolsSeparatorMenuItem = new System.Windows.Forms.MenuItem();
		paradoxMenuItem = new System.Windows.Forms.MenuItem();
		helpMenuItem = new System.Windows.Forms.MenuItem();
		onlineHelpMenuItem = new System.Windows.Forms.MenuItem();
		documentMenuItem = new System.Windows.Forms.MenuItem();
		helpSeparatorMenuItem = new System.Windows.Forms.MenuItem();
		aboutMenuItem = new System.Windows.Forms.MenuItem();
		groupBox = new System.Windows.Forms.GroupBox();
		openProjectDialog = new System.Windows.Forms.OpenFileDialog();
		outputFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
		((System.ComponentModel.ISupportInitialize)LeftStatusPanel).BeginInit();
		((System.ComponentModel.ISupportInitialize)MiddleStatusPanel).BeginInit();
		((System.ComponentModel.ISupportInitialize)EvalStatusPanel).BeginInit();
		buttonPanel.SuspendLayout();
		outputPathPanel.SuspendLayout();
		projectPathPanel.SuspendLayout();
		mainPanel.SuspendLayout();
		groupBox.SuspendLayout();
		SuspendLayout();
		convertButton.Dock = System.Windows.Forms.DockStyle.Right;
		convertButton.Location = new System.Drawing.Point(314, 8);
		convertButton.Name = "bnConvert";
		convertButton.Size = new System.Drawing.Size(80, 32);
		convertButton.TabIndex = 4;
		convertButton.Text = "&Convert";
		toolTip.SetToolTip(convertButton, "Convert Delphi to C#");
		convertButton.Click += new System.EventHandler(ConvertButton_Click);
		exitButton.Dock = System.Windows.Forms.DockStyle.Right;
		exitButton.Location = new System.Drawing.Point(402, 8);
		exitButton.Name = "bnExit";
		exitButton.Size = new System.Drawing.Size(80, 32);
		exitButton.TabIndex = 6;
		exitButton.Text = "&Exit";
		toolTip.SetToolTip(exitButton, "Exit");
		exitButton.Click += new System.EventHandler(ExitButton_Click);
		browseOutputButton.Dock = System.Windows.Forms.DockStyle.Right;
		browseOutputButton.Location = new System.Drawing.Point(402, 0);
		browseOutputButton.Name = "bnCSBrowser";
		browseOutputButton.Size = new System.Drawing.Size(80, 30);
		browseOutputButton.TabIndex = 0;
		browseOutputButton.Text = "B&rowse...";
		toolTip.SetToolTip(browseOutputButton, "Select output path");
		browseOutputButton.Click += new System.EventHandler(BrowseOutputButton_Click);
		browseProjectButton.Dock = System.Windows.Forms.DockStyle.Right;
		browseProjectButton.Location = new System.Drawing.Point(402, 0);
		browseProjectButton.Name = "bnVBPBrowser";
		browseProjectButton.Size = new System.Drawing.Size(80, 30);
		browseProjectButton.TabIndex = 1;
		browseProjectButton.Text = "&Browse...";
		toolTip.SetToolTip(browseProjectButton, "Select a .dpr or .pas file");
		browseProjectButton.Click += new System.EventHandler(BrowseProjectButton_Click);
		statusBar.CausesValidation = false;
		statusBar.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		statusBar.Location = new System.Drawing.Point(2, 311);
		statusBar.Name = "statusBar1";
		statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] { LeftStatusPanel, MiddleStatusPanel, EvalStatusPanel });
		statusBar.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		statusBar.ShowPanels = true;
		statusBar.Size = new System.Drawing.Size(508, 20);
		statusBar.SizingGrip = false;
		statusBar.TabIndex = 1;
		statusBar.Text = "statusBar1";
		LeftStatusPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
		LeftStatusPanel.MinWidth = 100;
		LeftStatusPanel.Width = 169;
		MiddleStatusPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
		MiddleStatusPanel.MinWidth = 100;
		MiddleStatusPanel.Width = 169;
		EvalStatusPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
		EvalStatusPanel.MinWidth = 100;
		EvalStatusPanel.Text = " Eval";
		EvalStatusPanel.Width = 169;
		buttonPanel.Controls.Add(convertButton);
		buttonPanel.Controls.Add(buttonSpacerLabel);
		buttonPanel.Controls.Add(exitButton);
		buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
		buttonPanel.DockPadding.Bottom = 8;
		buttonPanel.DockPadding.Left = 8;
		buttonPanel.DockPadding.Top = 8;
		buttonPanel.Location = new System.Drawing.Point(10, 222);
		buttonPanel.Name = "panel5";
		buttonPanel.Size = new System.Drawing.Size(482, 48);
		buttonPanel.TabIndex = 6;
		buttonSpacerLabel.Dock = System.Windows.Forms.DockStyle.Right;
		buttonSpacerLabel.Location = new System.Drawing.Point(394, 8);
		buttonSpacerLabel.Name = "label3";
		buttonSpacerLabel.Size = new System.Drawing.Size(8, 32);
		buttonSpacerLabel.TabIndex = 5;
		spareMenuItem2.Index = -1;
		spareMenuItem2.Text = "";
		spareMenuItem1.Index = -1;
		spareMenuItem1.Text = "";
		spareMenuItem3.Index = -1;
		spareMenuItem3.Text = "";
		outputPathPanel.Controls.Add(CsPathTextBox);
		outputPathPanel.Controls.Add(outputSpacerLabel);
		outputPathPanel.Controls.Add(browseOutputButton);
		outputPathPanel.Dock = System.Windows.Forms.DockStyle.Top;
		outputPathPanel.Font = new System.Drawing.Font("Verdana", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		outputPathPanel.Location = new System.Drawing.Point(10, 87);
		outputPathPanel.Name = "panel3";
		outputPathPanel.Size = new System.Drawing.Size(482, 30);
		outputPathPanel.TabIndex = 3;
		CsPathTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
		CsPathTextBox.Font = new System.Drawing.Font("Verdana", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		CsPathTextBox.Location = new System.Drawing.Point(0, 0);
		CsPathTextBox.Multiline = true;
		CsPathTextBox.Name = "txtCSPath";
		CsPathTextBox.Size = new System.Drawing.Size(394, 30);
		CsPathTextBox.TabIndex = 5;
		CsPathTextBox.Text = "";
		CsPathTextBox.WordWrap = false;
		outputSpacerLabel.Dock = System.Windows.Forms.DockStyle.Right;
		outputSpacerLabel.Location = new System.Drawing.Point(394, 0);
		outputSpacerLabel.Name = "label6";
		outputSpacerLabel.Size = new System.Drawing.Size(8, 30);
		outputSpacerLabel.TabIndex = 4;
		outputPathLabel.Dock = System.Windows.Forms.DockStyle.Top;
		outputPathLabel.Font = new System.Drawing.Font("Verdana", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		outputPathLabel.ForeColor = System.Drawing.SystemColors.WindowText;
		outputPathLabel.Location = new System.Drawing.Point(10, 59);
		outputPathLabel.Name = "label2";
		outputPathLabel.Size = new System.Drawing.Size(482, 28);
		outputPathLabel.TabIndex = 2;
		outputPathLabel.Text = "Output path:";
		outputPathLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
		projectPathPanel.Controls.Add(projectPathTextBox);
		projectPathPanel.Controls.Add(projectSpacerLabel);
		projectPathPanel.Controls.Add(browseProjectButton);
		projectPathPanel.Dock = System.Windows.Forms.DockStyle.Top;
		projectPathPanel.Font = new System.Drawing.Font("Verdana", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		projectPathPanel.Location = new System.Drawing.Point(10, 29);
		projectPathPanel.Name = "panel2";
		projectPathPanel.Size = new System.Drawing.Size(482, 30);
		projectPathPanel.TabIndex = 1;
		projectPathTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
		projectPathTextBox.Font = new System.Drawing.Font("Verdana", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		projectPathTextBox.Location = new System.Drawing.Point(0, 0);
		projectPathTextBox.Multiline = true;
		projectPathTextBox.Name = "txtVBPpath";
		projectPathTextBox.Size = new System.Drawing.Size(394, 30);
		projectPathTextBox.TabIndex = 4;
		projectPathTextBox.Text = "";
		projectPathTextBox.WordWrap = false;
		projectSpacerLabel.Dock = System.Windows.Forms.DockStyle.Right;
		projectSpacerLabel.Location = new System.Drawing.Point(394, 0);
		projectSpacerLabel.Name = "label5";
		projectSpacerLabel.Size = new System.Drawing.Size(8, 30);
		projectSpacerLabel.TabIndex = 3;
		projectPathLabel.Dock = System.Windows.Forms.DockStyle.Top;
		projectPathLabel.Font = new System.Drawing.Font("Verdana", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		projectPathLabel.ForeColor = System.Drawing.SystemColors.WindowText;
		projectPathLabel.Location = new System.Drawing.Point(10, 10);
		projectPathLabel.Name = "label1";
		projectPathLabel.Size = new System.Drawing.Size(482, 19);
		projectPathLabel.TabIndex = 0;
		projectPathLabel.Text = "Select a Delphi Project File:(.dproj or .dpr)";
		projectPathLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
		mainPanel.BackColor = System.Drawing.SystemColors.Control;
		mainPanel.Controls.Add(buttonPanel);
		mainPanel.Controls.Add(bottomPanel);
		mainPanel.Controls.Add(outputPathPanel);
		mainPanel.Controls.Add(outputPathLabel);
		mainPanel.Controls.Add(projectPathPanel);
		mainPanel.Controls.Add(projectPathLabel);
		mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		mainPanel.DockPadding.All = 10;
		mainPanel.Font = new System.Drawing.Font("Verdana", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		mainPanel.Location = new System.Drawing.Point(3, 18);
		mainPanel.Name = "panel1";
		mainPanel.Size = new System.Drawing.Size(502, 288);
		mainPanel.TabIndex = 0;
		bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
		bottomPanel.Location = new System.Drawing.Point(10, 270);
		bottomPanel.Name = "panel4";
		bottomPanel.Size = new System.Drawing.Size(482, 8);
		bottomPanel.TabIndex = 7;
		mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { fileMenuItem, toolsMenuItem, helpMenuItem });
		fileMenuItem.Index = 0;
		fileMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { openProjectMenuItem, outputPathMenuItem, fileSeparatorMenuItem, exitMenuItem });
		fileMenuItem.Text = "&File";
		openProjectMenuItem.Index = 0;
		openProjectMenuItem.Text = "&Delphi Project";
		openProjectMenuItem.Click += new System.EventHandler(OpenProjectMenuItem_Click);
		outputPathMenuItem.Index = 1;
		outputPathMenuItem.Text = "&Output Path";
		outputPathMenuItem.Click += new System.EventHandler(OutputPathMenuItem_Click);
		fileSeparatorMenuItem.Index = 2;
		fileSeparatorMenuItem.Text = "-";
		exitMenuItem.Index = 3;
		exitMenuItem.Text = "&Exit";
		exitMenuItem.Click += new System.EventHandler(ExitMenuItem_Click);
		toolsMenuItem.Index = 1;
		toolsMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { optionsMenuItem, toolsSeparatorMenuItem, paradoxMenuItem });
		toolsMenuItem.Text = "&Tools";
		optionsMenuItem.Index = 0;
		optionsMenuItem.Text = "Options";
		optionsMenuItem.Click += new System.EventHandler(OptionsMenuItem_Click);
		toolsSeparatorMenuItem.Index = 1;
		toolsSeparatorMenuItem.Text = "-";
		paradoxMenuItem.Index = 2;
		paradoxMenuItem.Text = "&Paradox to MS Access";
		paradoxMenuItem.Click += new System.EventHandler(ParadoxMenuItem_Click);
		helpMenuItem.Index = 2;
		helpMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { onlineHelpMenuItem, documentMenuItem, helpSeparatorMenuItem, aboutMenuItem });
		helpMenuItem.Text = "&Help";
		onlineHelpMenuItem.Index = 0;
		onlineHelpMenuItem.Text = "Online Help";
		onlineHelpMenuItem.Click += new System.EventHandler(OnlineHelpMenuItem_Click);
		documentMenuItem.Index = 1;
		documentMenuItem.Text = "Document";
		documentMenuItem.Click += new System.EventHandler(DocumentMenuItem_Click);
		helpSeparatorMenuItem.Index = 2;
		helpSeparatorMenuItem.Text = "-";
		aboutMenuItem.Index = 3;
		aboutMenuItem.Text = "About ...";
		aboutMenuItem.Click += new System.EventHandler(AboutMenuItem_Click);
		groupBox.Controls.Add(mainPanel);
		groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
		groupBox.Location = new System.Drawing.Point(2, 2);
		groupBox.Name = "groupBox1";
		groupBox.Size = new System.Drawing.Size(508, 309);
		groupBox.TabIndex = 2;
		groupBox.TabStop = false;
		openProjectDialog.DefaultExt = "dpr";
		openProjectDialog.Filter = "Delphi project Files(*.bdsproj;*.dpr)|*.dpr;*.bdsproj";
		outputFolderDialog.Description = " Select a location for C#(.cs) files generated by Delphi2CS.";
		AcceptButton = convertButton;
		AutoScaleBaseSize = new System.Drawing.Size(6, 15);
		ClientSize = new System.Drawing.Size(512, 333);
		Controls.Add(groupBox);
		Controls.Add(statusBar);
		DockPadding.All = 2;
		Font = new System.Drawing.Font("Arial", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		Icon = ((System.Drawing.Icon)resources.GetObject("$this.Icon"));
		Menu = mainMenu;
		MinimumSize = new System.Drawing.Size(520, 360);
		Name = "GUI";
		StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		Text = "Delphi To C#.NET";
		Load += new System.EventHandler(ConverterForm_Load);
		((System.ComponentModel.ISupportInitialize)LeftStatusPanel).EndInit();
		((System.ComponentModel.ISupportInitialize)MiddleStatusPanel).EndInit();
		((System.ComponentModel.ISupportInitialize)EvalStatusPanel).EndInit();
		buttonPanel.ResumeLayout(false);
		outputPathPanel.ResumeLayout(false);
		projectPathPanel.ResumeLayout(false);
		mainPanel.ResumeLayout(false);
		groupBox.ResumeLayout(false);
		ResumeLayout(false);
	}

	/// <summary>
	/// Windows Forms needs a single-threaded apartment on the UI thread.
	/// </summary>
	[System.STAThread]
	private static void Main()
	{
		Application.Run(new ConverterForm());
	}

	private void ShowSplash()
	{
		try
		{
			aboutForm = new AboutForm();
			// Blocks the splash thread until the form closes or ConverterForm_Load aborts the
			// thread.
			aboutForm.ShowDialog();
		}
		catch
		{
		}
	}

	private void StartSplash()
	{
		try
		{
			System.Threading.ThreadStart threadStart = new System.Threading.ThreadStart(ShowSplash);
			splashThread = new System.Threading.Thread(threadStart);
			// The thread runs alongside the constructor, so the splash is visible while the main
			// form is built and loaded.
			splashThread.Start();
		}
		catch
		{
		}
	}

	private void ExitButton_Click(object sender, System.EventArgs e)
	{
		// Disposes the components and then ends the process with exit code 0, which also ends any
		// worker or splash thread.
		Dispose(true);
		System.Environment.Exit(0);
	}

	private void BrowseOutputButton_Click(object sender, System.EventArgs e)
	{
		DialogResult result = outputFolderDialog.ShowDialog(this);
		if (result == DialogResult.OK)
		{
			CsPathTextBox.Text = outputFolderDialog.SelectedPath;
		}
	}

	private void BrowseProjectButton_Click(object sender, System.EventArgs e)
	{
		openProjectDialog.Title = "Select a Delphi project file(.dproj/.bsdproj/.dpr/.dpk)";
		// Replaces the filter set in InitializeComponent on every call; the last filter allows any
		// file, so the extension test below does the real filtering.
		openProjectDialog.Filter = "Delphi Project(*.dpr, *.dpk)|*.dpr;*.dpk|Delphi.NET(*.dproj;*.bdsproj;) |*.dproj;*.bdsproj;|All files|*.*";
		openProjectDialog.Multiselect = false;
		openProjectDialog.ShowDialog();
		string fileName = openProjectDialog.FileName;
		if (fileName == null || fileName.Length == 0)
		{
			return;
		}
		// Only .dpr, .bdsproj, .dpk, .pas and .dproj are accepted, compared in lower case; any
		// other pick is silently ignored.
		if (!fileName.ToLower().EndsWith(".dpr") && !fileName.ToLower().EndsWith(".bdsproj") && !fileName.ToLower().EndsWith(".dpk") && !fileName.ToLower().EndsWith(".pas") && !fileName.ToLower().EndsWith(".dproj"))
		{
			return;
		}
		projectPathTextBox.Text = fileName;
		string outputPath = CsPathTextBox.Text;
		// An output path is suggested only when the box is empty, so a path the user already chose
		// is kept.
		if ((outputPath.Trim() == ""))
		{
			if (System.IO.File.Exists(fileName))
			{
				// For C:\src\app\app.dpr the folder is C:\src\app, which becomes C:\src\app.net\
				// below.
				outputPath = System.IO.Path.GetDirectoryName(fileName);
			}
			else
			{
				outputPath = fileName;
			}
			// Drops one trailing separator so the suffix attaches to the folder name instead of
			// following the separator.
			if (outputPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
			{
				outputPath = outputPath.Substring(0, outputPath.Length - 1);
			}
			outputPath = outputPath + ".net" + System.IO.Path.DirectorySeparatorChar;
			CsPathTextBox.Text = outputPath;
		}
	}

	private void ConvertButton_Click(object sender, System.EventArgs e)
	{
		if (TrialChecker.trialStatus != 100)
		{
			MessageBox.Show("Delphi2CS Evaluation Version has expired, please purchase the final version.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return;
		}
		projectFileName = projectPathTextBox.Text;
		// Names that are empty or only whitespace are rejected.
		if (projectFileName.Trim().Length == 0 || projectFileName == null)
		{
			MessageBox.Show("You must input an existed Delphi Project filename", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return;
		}
		if (!System.IO.File.Exists(projectFileName))
		{
			MessageBox.Show("You must input an existed Delphi Project filename:\n '" + projectFileName + "'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return;
		}
		OutputPath = CsPathTextBox.Text;
		if (OutputPath.Trim().Length == 0)
		{
			MessageBox.Show("Please specify an output path for the generated C# files", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return;
		}
		if (!System.IO.Directory.Exists(OutputPath))
		{
			// A missing output folder is created, including any missing parent folders.
			System.IO.Directory.CreateDirectory(OutputPath);
		}
		// Made absolute and given one trailing separator; with current directory C:\work, "out"
		// becomes C:\work\out\.
		OutputPath = System.IO.Path.GetFullPath(OutputPath);
		if (!OutputPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
		{
			OutputPath = OutputPath + System.IO.Path.DirectorySeparatorChar;
		}
		// Both paths are lowercased and end in a separator, so the prefix test ignores case and
		// C:\ab\ does not match C:\a\.
		string projectDirectory = System.IO.Path.GetDirectoryName(projectFileName).ToLower() + System.IO.Path.DirectorySeparatorChar;
		// For a path ending in a separator, GetDirectoryName returns it without that separator;
		// for a root such as C:\ it returns null, and the fallback strips the separator by hand.
		string outputDirectory = (System.IO.Path.GetDirectoryName(OutputPath) ?? OutputPath.Substring(0, OutputPath.Length - 1)).ToLower() + System.IO.Path.DirectorySeparatorChar;
		// Refuses when the project folder equals the output folder or lies beneath it, e.g.
		// project C:\out\src\ with output C:\out\.
		if (projectDirectory.StartsWith(outputDirectory))
		{
			MessageBox.Show("Please make sure the Output path is different from the project path.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return;
		}
		progressForm = new ConversionProgressForm(this);
		System.Threading.ThreadStart threadStart = new System.Threading.ThreadStart(RunConversion);
		System.Threading.Thread conversionThread = new System.Threading.Thread(threadStart);
		// The conversion starts once the dialog has its window, so that what it writes to the
		// dialog goes through the dialog's thread (ConversionProgressForm.UpdateControls).
		progressForm.Load += delegate { conversionThread.Start(); };
		// Blocks until the progress dialog closes, and only then is the worker thread stopped.
		progressForm.ShowDialog(this);
		try
		{
			if (conversionThread != null)
			{
				// Aborts the worker once the dialog has closed; any exception raised here is
				// swallowed.
				conversionThread.Abort();
			}
			else
			{
				conversionThread = null;
			}
		}
		catch
		{
		}
		progressForm = null;
		// Brings this window back to the front after the modal dialog.
		Activate();
	}

	private void RunConversion()
	{
		try
		{
			// Runs on the worker thread and reinitialises TypeRegistry before each conversion;
			// exceptions, including the abort from ConvertButton_Click, are caught here.
			TypeRegistry.Initialize();
			converter = new ProjectConverter(projectFileName, OutputPath, progressForm);
			converter.RunConversion();
		}
		catch
		{
		}
	}

	/// <summary>
	/// Closes the converter's log, and does nothing until RunConversion has created a converter.
	/// </summary>
	public void StopConversion()
	{
		if (converter != null)
		{
			converter.CloseLog();
		}
	}

	private void DocumentMenuItem_Click(object sender, System.EventArgs e)
	{
		if (process == null)
		{
			process = new System.Diagnostics.Process();
		}
		process.EnableRaisingEvents = false;
		// Opens the help file in the application folder through the shell; a failed start is
		// reported together with the path.
		process.StartInfo.FileName = AppPaths.BaseDirectory + "delphi2cs.chm";
		try
		{
			process.Start();
		}
		catch (System.Exception ex)
		{
			MessageBox.Show(ex.Message + ": '" + process.StartInfo.FileName + "'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	private void ConverterForm_Load(object sender, System.EventArgs e)
	{
		// Assembly loading runs before the splash is closed, so the splash stays visible while it
		// runs.
		TypeRegistry.LoadAssemblies(this);
		Activate();
		if (splashThread != null && splashThread.IsAlive)
		{
			try
			{
				splashThread.Abort();
				splashThread = null;
				// The aborted splash's form is left modal, so About builds a new one.
				aboutForm = null;
			}
			catch
			{
			}
		}
	}

	private void AboutMenuItem_Click(object sender, System.EventArgs e)
	{
		if (aboutForm == null)
		{
			aboutForm = new AboutForm();
		}
		// Resets the cursor and centres the dialog on this form, because the same form may have
		// served as the splash.
		aboutForm.Cursor = Cursors.Arrow;
		aboutForm.StartPosition = FormStartPosition.CenterParent;
		aboutForm.ShowDialog(this);
	}

	/// <summary>
	/// The File menu items delegate to the matching button handlers, so both paths behave the same.
	/// </summary>
	private void OutputPathMenuItem_Click(object sender, System.EventArgs e)
	{
		BrowseOutputButton_Click(sender, e);
	}

	private void OpenProjectMenuItem_Click(object sender, System.EventArgs e)
	{
		BrowseProjectButton_Click(sender, e);
	}

	private void ExitMenuItem_Click(object sender, System.EventArgs e)
	{
		ExitButton_Click(sender, e);
	}

	private void OnlineHelpMenuItem_Click(object sender, System.EventArgs e)
	{
		if (process == null)
		{
			process = new System.Diagnostics.Process();
		}
		process.EnableRaisingEvents = false;
		process.StartInfo.FileName = "iexplore";
		// Opens the online help page through the shared Process.
		process.StartInfo.Arguments = "http://www.vendor.example/Delphi2CS/index.htm";
		process.Start();
	}

	private void ParadoxMenuItem_Click(object sender, System.EventArgs e)
	{
		if (process == null)
		{
			process = new System.Diagnostics.Process();
		}
		process.EnableRaisingEvents = false;
		process.StartInfo.FileName = AppPaths.BaseDirectory + "pdx2mdb" + System.IO.Path.DirectorySeparatorChar + "pdx2mdb.exe";
		// Arguments are cleared because the shared Process may still hold the help page's
		// arguments.
		process.StartInfo.Arguments = null;
		process.Start();
		// Repaints this form after the tool has been started.
		Refresh();
	}

	private void OptionsMenuItem_Click(object sender, System.EventArgs e)
	{
		// Creates a new options dialog on each click and shows it modally without an owner.
		OptionsForm optionsForm = new OptionsForm();
		optionsForm.ShowDialog();
	}
}
