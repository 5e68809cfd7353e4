using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Main window of pdx2mdb: pick Paradox tables, see a table's columns, choose the target MS Access
/// file and convert.
/// </summary>
public class ConvertForm : Form
{
	public System.Windows.Forms.Label StatusLabel;
	public System.Windows.Forms.Label RecordLabel;
	private System.Windows.Forms.Label tablesLabel;
	private System.Windows.Forms.ListBox tableListBox;
	private System.Windows.Forms.Button addButton;
	private System.Windows.Forms.ListView columnListView;
	private System.Windows.Forms.Label mdbLabel;
	private System.Windows.Forms.TextBox mdbTextBox;
	private System.Windows.Forms.Button browseButton;
	private System.Windows.Forms.Button convertButton;
	private System.Windows.Forms.OpenFileDialog openFileDialog;
	private System.Windows.Forms.SaveFileDialog saveFileDialog;
	/// <summary>
	/// Registration state of the program. Nothing sets it, so a conversion copies only 10 records a
	/// table.
	/// </summary>
	private bool isRegistered = false;

	public ConvertForm()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		tablesLabel = new System.Windows.Forms.Label();
		tableListBox = new System.Windows.Forms.ListBox();
		addButton = new System.Windows.Forms.Button();
		columnListView = new System.Windows.Forms.ListView();
		mdbLabel = new System.Windows.Forms.Label();
		mdbTextBox = new System.Windows.Forms.TextBox();
		browseButton = new System.Windows.Forms.Button();
		convertButton = new System.Windows.Forms.Button();
		StatusLabel = new System.Windows.Forms.Label();
		RecordLabel = new System.Windows.Forms.Label();
		openFileDialog = new System.Windows.Forms.OpenFileDialog();
		saveFileDialog = new System.Windows.Forms.SaveFileDialog();
		SuspendLayout();
		tablesLabel.Location = new System.Drawing.Point(12, 12);
		tablesLabel.Size = new System.Drawing.Size(160, 16);
		tablesLabel.Text = "Paradox tables (.DB):";
		tableListBox.Location = new System.Drawing.Point(12, 32);
		tableListBox.Size = new System.Drawing.Size(160, 212);
		tableListBox.SelectedIndexChanged += new System.EventHandler(TableListBox_SelectedIndexChanged);
		addButton.Location = new System.Drawing.Point(12, 252);
		addButton.Size = new System.Drawing.Size(160, 24);
		addButton.Text = "Add Tables...";
		addButton.Click += new System.EventHandler(AddButton_Click);
		columnListView.Location = new System.Drawing.Point(184, 32);
		columnListView.Size = new System.Drawing.Size(380, 244);
		columnListView.View = View.Details;
		columnListView.FullRowSelect = true;
		columnListView.Columns.Add("Field", 140, HorizontalAlignment.Left);
		columnListView.Columns.Add("Type", 130, HorizontalAlignment.Left);
		columnListView.Columns.Add("Size", 50, HorizontalAlignment.Right);
		columnListView.Columns.Add("Key", 40, HorizontalAlignment.Center);
		mdbLabel.Location = new System.Drawing.Point(12, 292);
		mdbLabel.Size = new System.Drawing.Size(110, 16);
		mdbLabel.Text = "MS Access file:";
		mdbTextBox.Location = new System.Drawing.Point(124, 289);
		mdbTextBox.Size = new System.Drawing.Size(350, 20);
		browseButton.Location = new System.Drawing.Point(484, 287);
		browseButton.Size = new System.Drawing.Size(80, 24);
		browseButton.Text = "Browse...";
		browseButton.Click += new System.EventHandler(BrowseButton_Click);
		convertButton.Location = new System.Drawing.Point(484, 322);
		convertButton.Size = new System.Drawing.Size(80, 24);
		convertButton.Text = "Convert";
		convertButton.Click += new System.EventHandler(ConvertButton_Click);
		StatusLabel.Location = new System.Drawing.Point(12, 320);
		StatusLabel.Size = new System.Drawing.Size(460, 16);
		RecordLabel.Location = new System.Drawing.Point(12, 340);
		RecordLabel.Size = new System.Drawing.Size(460, 16);
		openFileDialog.Filter = "Paradox tables (*.db)|*.db;*.DB";
		openFileDialog.Multiselect = true;
		saveFileDialog.Filter = "MS Access files (*.mdb)|*.mdb";
		saveFileDialog.OverwritePrompt = false;
		ClientSize = new System.Drawing.Size(576, 364);
		Controls.Add(tablesLabel);
		Controls.Add(tableListBox);
		Controls.Add(addButton);
		Controls.Add(columnListView);
		Controls.Add(mdbLabel);
		Controls.Add(mdbTextBox);
		Controls.Add(browseButton);
		Controls.Add(convertButton);
		Controls.Add(StatusLabel);
		Controls.Add(RecordLabel);
		FormBorderStyle = FormBorderStyle.FixedSingle;
		MaximizeBox = false;
		Name = "ConvertForm";
		StartPosition = FormStartPosition.CenterScreen;
		Text = "Paradox To MS Access";
		ResumeLayout(false);
	}

	[System.STAThread]
	private static void Main()
	{
		Application.Run(new ConvertForm());
	}

	private void AddButton_Click(object sender, System.EventArgs e)
	{
		if (openFileDialog.ShowDialog() == DialogResult.OK)
		{
			foreach (string sFile in openFileDialog.FileNames)
			{
				tableListBox.Items.Add(new TableInfo(sFile));
			}
		}
	}

	/// <summary>
	/// Loads the chosen table when it has no header yet and lists its columns.
	/// </summary>
	private void TableListBox_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		TableInfo oItem = (TableInfo)tableListBox.SelectedItem;
		if (oItem == null)
		{
			return;
		}
		if (!oItem.IsLoaded)
		{
			new TableLoader().LoadTable(oItem, StatusLabel);
			oItem.IsLoaded = true;
		}
		oItem.FillListView(columnListView);
		StatusLabel.Text = oItem.FilePath;
	}

	private void BrowseButton_Click(object sender, System.EventArgs e)
	{
		if (saveFileDialog.ShowDialog() == DialogResult.OK)
		{
			mdbTextBox.Text = saveFileDialog.FileName;
		}
	}

	private void ConvertButton_Click(object sender, System.EventArgs e)
	{
		if (tableListBox.Items.Count == 0 || mdbTextBox.Text.Trim().Length == 0)
		{
			MessageBox.Show("Choose the Paradox tables and the MS Access file first.", "Paradox To MS Access", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return;
		}
		Cursor = Cursors.WaitCursor;
		DatabaseConverter converter = new DatabaseConverter(new DataSet(), mdbTextBox.Text.Trim(), new ArrayList(tableListBox.Items));
		converter.ConvertDatabase(this, isRegistered);
		Cursor = Cursors.Default;
		StatusLabel.Text = "Done";
	}
}
