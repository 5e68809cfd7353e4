/*
 * Shows an options dialog that loads conversion settings from Config.xml and DynRules.xml in
 * AppPaths.WorkDir into its check boxes, radio buttons and text box, and writes them back when
 * Apply is pressed. On Load, LoadConfig parses Config.xml into the controls and into two shared
 * collections, appendUsings and rules. It then calls LoadDynamicRules, which merges DynRules.xml
 * into rules. bnOK_Click copies each existing file to a .bak file, rebuilds Config.xml from the
 * controls plus appendUsings, and rebuilds DynRules.xml from rules when rules is not empty. Errors
 * while reading or writing are shown in message boxes instead of being thrown.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.Diagnostics;

public class OptionsForm : System.Windows.Forms.Form
{
    private System.Windows.Forms.Panel mainPanel;
    private System.Windows.Forms.Panel topPanel;
    private System.Windows.Forms.GroupBox generalGroupBox;
    private System.Windows.Forms.Panel initFieldsPanel;
    private System.Windows.Forms.Panel char2StrPanel;
    private System.Windows.Forms.CheckBox ckChar2Str;
    private System.Windows.Forms.CheckBox ckInitFields;
    private System.Windows.Forms.Panel destroyPanel;
    private System.Windows.Forms.CheckBox ckDestroy;
    private System.Windows.Forms.Panel prefixLabelPanel;
    private System.Windows.Forms.Label lblFieldsPrefix;
    private System.Windows.Forms.Panel prefixTextPanel;
    private System.Windows.Forms.TextBox txtFieldsPrefix;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.Panel optionsPanel;
    private System.Windows.Forms.GroupBox indexerGroupBox;
    private System.Windows.Forms.Panel indexerPanel;
    private System.Windows.Forms.RadioButton ckIndexer3;
    private System.Windows.Forms.RadioButton ckIndexer2;
    private System.Windows.Forms.RadioButton ckIndexer1;
    private System.Windows.Forms.GroupBox stubGroupBox;
    /// <summary>
    /// Holds the two method-body radio buttons. It starts disabled and is enabled only while ckStub
    /// is checked, either through ckStub_CheckedChanged or while loading.
    /// </summary>
    private System.Windows.Forms.GroupBox grpStub;
    private System.Windows.Forms.Panel methodStatusPanel;
    private System.Windows.Forms.RadioButton ckComments;
    private System.Windows.Forms.RadioButton ckEmpty;
    private System.Windows.Forms.Panel stubPanel;
    private System.Windows.Forms.Panel stubCheckPanel;
    private System.Windows.Forms.CheckBox ckStub;
    private System.Windows.Forms.GroupBox projectGroupBox;
    private System.Windows.Forms.Panel projectPanel;
    /// <summary>
    /// rbVS2003 is hidden by the designer code, but LoadConfig can still check it, and bnOK_Click
    /// still reads it.
    /// </summary>
    private System.Windows.Forms.RadioButton rbVS2005;
    private System.Windows.Forms.RadioButton rbVS2003;
    private System.Windows.Forms.RadioButton rbVS2008;
    private System.Windows.Forms.RadioButton rbVS2010;
    private System.Windows.Forms.Panel buttonPanel;
    private System.Windows.Forms.Button bnHelp;
    private System.Windows.Forms.Button bnNo;
    private System.Windows.Forms.Button bnOK;
    private System.Windows.Forms.Label separatorLabel;
    /// <summary>
    /// Owns the toolTip, so disposing this container also releases the tooltip.
    /// </summary>
    private System.ComponentModel.IContainer components;

    public OptionsForm()
    {
        //
        // Required for Windows Form Designer support
        //
        this.InitializeComponent();
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Child components are released only on an explicit Dispose, not when called from a
        // finalizer.
        if (disposing)
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    // NOTE: The following procedure is required by the Windows Form Designer
    // It can be modified using the Windows Form Designer.
    // Do not modify it using the code editor.
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptionsForm));
        this.mainPanel = new System.Windows.Forms.Panel();
        this.optionsPanel = new System.Windows.Forms.Panel();
        this.projectGroupBox = new System.Windows.Forms.GroupBox();
        this.projectPanel = new System.Windows.Forms.Panel();
        this.rbVS2003 = new System.Windows.Forms.RadioButton();
        this.rbVS2005 = new System.Windows.Forms.RadioButton();
        this.indexerGroupBox = new System.Windows.Forms.GroupBox();
        this.indexerPanel = new System.Windows.Forms.Panel();
        this.ckIndexer3 = new System.Windows.Forms.RadioButton();
        this.ckIndexer2 = new System.Windows.Forms.RadioButton();
        this.ckIndexer1 = new System.Windows.Forms.RadioButton();
        this.topPanel = new System.Windows.Forms.Panel();
        this.stubGroupBox = new System.Windows.Forms.GroupBox();
        this.grpStub = new System.Windows.Forms.GroupBox();
        this.methodStatusPanel = new System.Windows.Forms.Panel();
        this.ckComments = new System.Windows.Forms.RadioButton();
        this.ckEmpty = new System.Windows.Forms.RadioButton();
        this.stubPanel = new System.Windows.Forms.Panel();
        this.stubCheckPanel = new System.Windows.Forms.Panel();
        this.ckStub = new System.Windows.Forms.CheckBox();
        this.generalGroupBox = new System.Windows.Forms.GroupBox();
        this.prefixTextPanel = new System.Windows.Forms.Panel();
        this.txtFieldsPrefix = new System.Windows.Forms.TextBox();
        this.prefixLabelPanel = new System.Windows.Forms.Panel();
        this.lblFieldsPrefix = new System.Windows.Forms.Label();
        this.destroyPanel = new System.Windows.Forms.Panel();
        this.ckDestroy = new System.Windows.Forms.CheckBox();
        this.initFieldsPanel = new System.Windows.Forms.Panel();
        this.ckInitFields = new System.Windows.Forms.CheckBox();
        this.char2StrPanel = new System.Windows.Forms.Panel();
        this.ckChar2Str = new System.Windows.Forms.CheckBox();
        this.toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.rbVS2008 = new System.Windows.Forms.RadioButton();
        this.rbVS2010 = new System.Windows.Forms.RadioButton();
        this.buttonPanel = new System.Windows.Forms.Panel();
        this.bnHelp = new System.Windows.Forms.Button();
        this.bnNo = new System.Windows.Forms.Button();
        this.bnOK = new System.Windows.Forms.Button();
        this.separatorLabel = new System.Windows.Forms.Label();
        this.mainPanel.SuspendLayout();
        this.optionsPanel.SuspendLayout();
        this.projectGroupBox.SuspendLayout();
        this.projectPanel.SuspendLayout();
        this.indexerGroupBox.SuspendLayout();
        this.indexerPanel.SuspendLayout();
        this.topPanel.SuspendLayout();
        this.stubGroupBox.SuspendLayout();
        this.grpStub.SuspendLayout();
        this.methodStatusPanel.SuspendLayout();
        this.stubPanel.SuspendLayout();
        this.stubCheckPanel.SuspendLayout();
        this.generalGroupBox.SuspendLayout();
        this.prefixTextPanel.SuspendLayout();
        this.prefixLabelPanel.SuspendLayout();
        this.destroyPanel.SuspendLayout();
        this.initFieldsPanel.SuspendLayout();
        this.char2StrPanel.SuspendLayout();
        this.buttonPanel.SuspendLayout();
        this.SuspendLayout();
        
        //
        // panel1
        //
        this.mainPanel.Controls.Add(this.optionsPanel);
        this.mainPanel.Controls.Add(this.topPanel);
        this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.mainPanel.DockPadding.All = 5;
        this.mainPanel.Location = new System.Drawing.Point(8, 8);
        this.mainPanel.Name = "panel1";
        this.mainPanel.Size = new System.Drawing.Size(522, 339);
        this.mainPanel.TabIndex = 0;
        //
        // panel14
        //
        this.optionsPanel.Controls.Add(this.indexerGroupBox);
        this.optionsPanel.Controls.Add(this.projectGroupBox);
        this.optionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.optionsPanel.DockPadding.Bottom = 5;
        this.optionsPanel.DockPadding.Top = 5;
        this.optionsPanel.Location = new System.Drawing.Point(5, 165);
        this.optionsPanel.Name = "panel14";
        this.optionsPanel.Size = new System.Drawing.Size(512, 169);
        this.optionsPanel.TabIndex = 4;
        //
        // groupBox4
        //
        this.projectGroupBox.Controls.Add(this.projectPanel);
        this.projectGroupBox.Dock = System.Windows.Forms.DockStyle.Left;
        this.projectGroupBox.Location = new System.Drawing.Point(0, 5);
        this.projectGroupBox.Name = "groupBox4";
        this.projectGroupBox.Size = new System.Drawing.Size(240, 159);
        this.projectGroupBox.TabIndex = 3;
        this.projectGroupBox.TabStop = false;
        this.projectGroupBox.Text = "C# Project";
        //
        // panel7
        //
        this.projectPanel.Controls.Add(this.rbVS2010);
        this.projectPanel.Controls.Add(this.rbVS2008);
        this.projectPanel.Controls.Add(this.rbVS2005);
        this.projectPanel.Controls.Add(this.rbVS2003);
        this.projectPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.projectPanel.DockPadding.All = 10;
        this.projectPanel.Location = new System.Drawing.Point(3, 19);
        this.projectPanel.Name = "panel7";
        this.projectPanel.Size = new System.Drawing.Size(234, 137);
        this.projectPanel.TabIndex = 0;
        //
        // V1
        //
        this.rbVS2003.Dock = System.Windows.Forms.DockStyle.Top;
        this.rbVS2003.Location = new System.Drawing.Point(10, 10);
        this.rbVS2003.Name = "V1";
        this.rbVS2003.Size = new System.Drawing.Size(214, 28);
        this.rbVS2003.TabIndex = 2;
        this.rbVS2003.Text = "VS 2003";
        this.rbVS2003.Checked = false;
        this.rbVS2003.Visible = false;
        //
        // V2
        //
        this.rbVS2005.Dock = System.Windows.Forms.DockStyle.Top;
        this.rbVS2005.Location = new System.Drawing.Point(10, 40);
        this.rbVS2005.Name = "V2";
        this.rbVS2005.Size = new System.Drawing.Size(214, 28);
        this.rbVS2005.TabIndex = 1;
        this.rbVS2005.Text = "VS 2005";
        //
        // groupBox2
        //
        this.indexerGroupBox.Controls.Add(this.indexerPanel);
        this.indexerGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.indexerGroupBox.Location = new System.Drawing.Point(240, 5);
        this.indexerGroupBox.Name = "groupBox2";
        this.indexerGroupBox.Size = new System.Drawing.Size(272, 159);
        this.indexerGroupBox.TabIndex = 2;
        this.indexerGroupBox.TabStop = false;
        this.indexerGroupBox.Text = "Indexer Properties";
        //
        // panel5
        //
        this.indexerPanel.Controls.Add(this.ckIndexer3);
        this.indexerPanel.Controls.Add(this.ckIndexer2);
        this.indexerPanel.Controls.Add(this.ckIndexer1);
        this.indexerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.indexerPanel.DockPadding.Left = 10;
        this.indexerPanel.DockPadding.Right = 5;
        this.indexerPanel.DockPadding.Top = 5;
        this.indexerPanel.Location = new System.Drawing.Point(3, 19);
        this.indexerPanel.Name = "panel5";
        this.indexerPanel.Size = new System.Drawing.Size(266, 137);
        this.indexerPanel.TabIndex = 0;
        //
        // ckIndexer3
        //
        this.ckIndexer3.Dock = System.Windows.Forms.DockStyle.Top;
        this.ckIndexer3.Location = new System.Drawing.Point(10, 80);
        this.ckIndexer3.Name = "ckIndexer3";
        this.ckIndexer3.Size = new System.Drawing.Size(251, 40);
        this.ckIndexer3.TabIndex = 2;
        this.ckIndexer3.Text = "Remove NODEFAULT indexer properties";
        //
        // ckIndexer2
        //
        this.ckIndexer2.Dock = System.Windows.Forms.DockStyle.Top;
        this.ckIndexer2.Location = new System.Drawing.Point(10, 48);
        this.ckIndexer2.Name = "ckIndexer2";
        this.ckIndexer2.Size = new System.Drawing.Size(251, 32);
        this.ckIndexer2.TabIndex = 1;
        this.ckIndexer2.Text = "All indexer properties to this[index]";
        //
        // ckIndexer1
        //
        this.ckIndexer1.Checked = true;
        this.ckIndexer1.Dock = System.Windows.Forms.DockStyle.Top;
        this.ckIndexer1.Location = new System.Drawing.Point(10, 5);
        this.ckIndexer1.Name = "ckIndexer1";
        this.ckIndexer1.Size = new System.Drawing.Size(251, 43);
        this.ckIndexer1.TabIndex = 0;
        this.ckIndexer1.TabStop = true;
        this.ckIndexer1.Text = "Only DEFAULT indexer property to this[index]";
        //
        // panel2
        //
        this.topPanel.Controls.Add(this.stubGroupBox);
        this.topPanel.Controls.Add(this.generalGroupBox);
        this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.topPanel.Location = new System.Drawing.Point(5, 5);
        this.topPanel.Name = "panel2";
        this.topPanel.Size = new System.Drawing.Size(512, 160);
        this.topPanel.TabIndex = 0;
        //
        // groupBox3
        //
        this.stubGroupBox.Controls.Add(this.grpStub);
        this.stubGroupBox.Controls.Add(this.stubPanel);
        this.stubGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.stubGroupBox.Location = new System.Drawing.Point(240, 0);
        this.stubGroupBox.Name = "groupBox3";
        this.stubGroupBox.Size = new System.Drawing.Size(272, 160);
        this.stubGroupBox.TabIndex = 1;
        this.stubGroupBox.TabStop = false;
        //
        // grpStub
        //
        this.grpStub.Controls.Add(this.methodStatusPanel);
        this.grpStub.Dock = System.Windows.Forms.DockStyle.Fill;
        this.grpStub.Enabled = false;
        this.grpStub.Location = new System.Drawing.Point(3, 48);
        this.grpStub.Name = "grpStub";
        this.grpStub.Size = new System.Drawing.Size(266, 109);
        this.grpStub.TabIndex = 8;
        this.grpStub.TabStop = false;
        //
        // panel8
        //
        this.methodStatusPanel.Controls.Add(this.ckComments);
        this.methodStatusPanel.Controls.Add(this.ckEmpty);
        this.methodStatusPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.methodStatusPanel.DockPadding.Left = 10;
        this.methodStatusPanel.Location = new System.Drawing.Point(3, 19);
        this.methodStatusPanel.Name = "panel8";
        this.methodStatusPanel.Size = new System.Drawing.Size(260, 87);
        this.methodStatusPanel.TabIndex = 2;
        //
        // ckComments
        //
        this.ckComments.Dock = System.Windows.Forms.DockStyle.Top;
        this.ckComments.Location = new System.Drawing.Point(10, 24);
        this.ckComments.Name = "ckComments";
        this.ckComments.Size = new System.Drawing.Size(250, 24);
        this.ckComments.TabIndex = 3;
        this.ckComments.Text = "Comment the method body";
        //
        // ckEmpty
        //
        this.ckEmpty.Checked = true;
        this.ckEmpty.Dock = System.Windows.Forms.DockStyle.Top;
        this.ckEmpty.Location = new System.Drawing.Point(10, 0);
        this.ckEmpty.Name = "ckEmpty";
        this.ckEmpty.Size = new System.Drawing.Size(250, 24);
        this.ckEmpty.TabIndex = 2;
        this.ckEmpty.TabStop = true;
        this.ckEmpty.Text = "Empty the method body";
        //
        // panel16
        //
        this.stubPanel.Controls.Add(this.stubCheckPanel);
        this.stubPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.stubPanel.DockPadding.Left = 10;
        this.stubPanel.Location = new System.Drawing.Point(3, 19);
        this.stubPanel.Name = "panel16";
        this.stubPanel.Size = new System.Drawing.Size(266, 29);
        this.stubPanel.TabIndex = 7;
        //
        // panel19
        //
        this.stubCheckPanel.Controls.Add(this.ckStub);
        this.stubCheckPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.stubCheckPanel.Location = new System.Drawing.Point(10, 0);
        this.stubCheckPanel.Name = "panel19";
        this.stubCheckPanel.Size = new System.Drawing.Size(256, 24);
        this.stubCheckPanel.TabIndex = 0;
        //
        // ckStub
        //
        this.ckStub.Dock = System.Windows.Forms.DockStyle.Top;
        this.ckStub.Location = new System.Drawing.Point(0, 0);
        this.ckStub.Name = "ckStub";
        this.ckStub.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.ckStub.Size = new System.Drawing.Size(256, 24);
        this.ckStub.TabIndex = 4;
        this.ckStub.Text = "Generate the hierarchy stub";
        this.ckStub.CheckedChanged += new System.EventHandler(this.ckStub_CheckedChanged);
        //
        // groupBox1
        //
        this.generalGroupBox.Controls.Add(this.prefixTextPanel);
        this.generalGroupBox.Controls.Add(this.prefixLabelPanel);
        this.generalGroupBox.Controls.Add(this.destroyPanel);
        this.generalGroupBox.Controls.Add(this.initFieldsPanel);
        this.generalGroupBox.Controls.Add(this.char2StrPanel);
        this.generalGroupBox.Dock = System.Windows.Forms.DockStyle.Left;
        this.generalGroupBox.Location = new System.Drawing.Point(0, 0);
        this.generalGroupBox.Name = "groupBox1";
        this.generalGroupBox.Size = new System.Drawing.Size(240, 160);
        this.generalGroupBox.TabIndex = 0;
        this.generalGroupBox.TabStop = false;
        //
        // panel18
        //
        this.prefixTextPanel.Controls.Add(this.txtFieldsPrefix);
        this.prefixTextPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.prefixTextPanel.DockPadding.Left = 10;
        this.prefixTextPanel.DockPadding.Right = 10;
        this.prefixTextPanel.Location = new System.Drawing.Point(3, 120);
        this.prefixTextPanel.Name = "panel18";
        this.prefixTextPanel.Size = new System.Drawing.Size(234, 24);
        this.prefixTextPanel.TabIndex = 7;
        //
        // txtFieldsPrefix
        //
        this.txtFieldsPrefix.Dock = System.Windows.Forms.DockStyle.Fill;
        this.txtFieldsPrefix.Location = new System.Drawing.Point(10, 0);
        this.txtFieldsPrefix.Name = "txtFieldsPrefix";
        this.txtFieldsPrefix.Size = new System.Drawing.Size(214, 23);
        this.txtFieldsPrefix.TabIndex = 0;
        this.txtFieldsPrefix.Text = "";
        this.toolTip.SetToolTip(this.txtFieldsPrefix, "If you want to add a prefix for all of the fields, please input the prefix here.");
        //
        // panel10
        //
        this.prefixLabelPanel.Controls.Add(this.lblFieldsPrefix);
        this.prefixLabelPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.prefixLabelPanel.DockPadding.Left = 10;
        this.prefixLabelPanel.Location = new System.Drawing.Point(3, 96);
        this.prefixLabelPanel.Name = "panel10";
        this.prefixLabelPanel.Size = new System.Drawing.Size(234, 24);
        this.prefixLabelPanel.TabIndex = 6;
        //
        // label6
        //
        this.lblFieldsPrefix.Dock = System.Windows.Forms.DockStyle.Left;
        this.lblFieldsPrefix.Location = new System.Drawing.Point(10, 0);
        this.lblFieldsPrefix.Name = "label6";
        this.lblFieldsPrefix.Size = new System.Drawing.Size(126, 24);
        this.lblFieldsPrefix.TabIndex = 0;
        this.lblFieldsPrefix.Text = "Fields Prefix:";
        this.lblFieldsPrefix.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
        //
        // panel4
        //
        this.destroyPanel.Controls.Add(this.ckDestroy);
        this.destroyPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.destroyPanel.DockPadding.Left = 10;
        this.destroyPanel.Location = new System.Drawing.Point(3, 67);
        this.destroyPanel.Name = "panel4";
        this.destroyPanel.Size = new System.Drawing.Size(234, 29);
        this.destroyPanel.TabIndex = 5;
        //
        // ckDestory
        //
        this.ckDestroy.Dock = System.Windows.Forms.DockStyle.Left;
        this.ckDestroy.Location = new System.Drawing.Point(10, 0);
        this.ckDestroy.Name = "ckDestory";
        this.ckDestroy.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.ckDestroy.Size = new System.Drawing.Size(182, 29);
        this.ckDestroy.TabIndex = 1;
        this.ckDestroy.Text = "Destroy to Destructor";
        //
        // panel3
        //
        this.initFieldsPanel.Controls.Add(this.ckInitFields);
        this.initFieldsPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.initFieldsPanel.DockPadding.Left = 10;
        this.initFieldsPanel.Location = new System.Drawing.Point(3, 43);
        this.initFieldsPanel.Name = "panel3";
        this.initFieldsPanel.Size = new System.Drawing.Size(234, 24);
        this.initFieldsPanel.TabIndex = 0;
        //
        // ckInitFields
        //
        this.ckInitFields.Checked = true;
        this.ckInitFields.CheckState = System.Windows.Forms.CheckState.Checked;
        this.ckInitFields.Dock = System.Windows.Forms.DockStyle.Left;
        this.ckInitFields.Location = new System.Drawing.Point(10, 0);
        this.ckInitFields.Name = "ckInitFields";
        this.ckInitFields.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.ckInitFields.Size = new System.Drawing.Size(166, 24);
        this.ckInitFields.TabIndex = 1;
        this.ckInitFields.Text = "Initialize Fields";
        //
        // panel15
        //
        this.char2StrPanel.Controls.Add(this.ckChar2Str);
        this.char2StrPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.char2StrPanel.DockPadding.Left = 10;
        this.char2StrPanel.Location = new System.Drawing.Point(3, 19);
        this.char2StrPanel.Name = "panel15";
        this.char2StrPanel.Size = new System.Drawing.Size(234, 24);
        this.char2StrPanel.TabIndex = 4;
        //
        // ckChar2Str
        //
        this.ckChar2Str.Dock = System.Windows.Forms.DockStyle.Left;
        this.ckChar2Str.Location = new System.Drawing.Point(10, 0);
        this.ckChar2Str.Name = "ckChar2Str";
        this.ckChar2Str.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.ckChar2Str.Size = new System.Drawing.Size(206, 24);
        this.ckChar2Str.TabIndex = 3;
        this.ckChar2Str.Text = "Char to String";
        this.toolTip.SetToolTip(this.ckChar2Str, "Force to convert char constant to string");

        //
        // V4
        //
        this.rbVS2010.Dock = System.Windows.Forms.DockStyle.Top;
        this.rbVS2010.Location = new System.Drawing.Point(10, 72);
        this.rbVS2010.Name = "V4";
        this.rbVS2010.Size = new System.Drawing.Size(214, 28);
        this.rbVS2010.TabIndex = 3;
        this.rbVS2010.Text = "VS 2010";
        //
        // V3
        //
        this.rbVS2008.Dock = System.Windows.Forms.DockStyle.Top;
        this.rbVS2008.Location = new System.Drawing.Point(10, 72);
        this.rbVS2008.Name = "V3";
        this.rbVS2008.Size = new System.Drawing.Size(214, 28);
        this.rbVS2008.TabIndex = 3;
        this.rbVS2008.Text = "VS 2008";
        //
        // panel9
        //
        this.buttonPanel.Controls.Add(this.bnOK);
        this.buttonPanel.Controls.Add(this.bnNo);
        this.buttonPanel.Controls.Add(this.bnHelp);
        this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.buttonPanel.DockPadding.All = 8;
        this.buttonPanel.Location = new System.Drawing.Point(8, 349);
        this.buttonPanel.Name = "panel9";
        this.buttonPanel.Size = new System.Drawing.Size(522, 48);
        this.buttonPanel.TabIndex = 1;
        //
        // bnHelp
        //
        this.bnHelp.Dock = System.Windows.Forms.DockStyle.Left;
        this.bnHelp.Location = new System.Drawing.Point(8, 8);
        this.bnHelp.Name = "bnHelp";
        this.bnHelp.Size = new System.Drawing.Size(70, 32);
        this.bnHelp.TabIndex = 1;
        this.bnHelp.Text = "&Help";
        this.bnHelp.Click += new System.EventHandler(this.bnHelp_Click);
        //
        // bnNo
        //
        this.bnNo.Dock = System.Windows.Forms.DockStyle.Right;
        this.bnNo.Location = new System.Drawing.Point(444, 8);
        this.bnNo.Name = "bnNo";
        this.bnNo.Size = new System.Drawing.Size(70, 32);
        this.bnNo.TabIndex = 2;
        this.bnNo.Text = "&Cancel";
        this.bnNo.Click += new System.EventHandler(this.bnNo_Click);
        //
        // bnOK
        //
        this.bnOK.Dock = System.Windows.Forms.DockStyle.Right;
        this.bnOK.Location = new System.Drawing.Point(374, 8);
        this.bnOK.Name = "bnOK";
        this.bnOK.Size = new System.Drawing.Size(70, 32);
        this.bnOK.TabIndex = 3;
        this.bnOK.Text = "&Apply";
        this.bnOK.Click += new System.EventHandler(this.bnOK_Click);
        //
        // label1
        //
        this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.separatorLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.separatorLabel.Location = new System.Drawing.Point(8, 347);
        this.separatorLabel.Name = "label1";
        this.separatorLabel.Size = new System.Drawing.Size(522, 2);
        this.separatorLabel.TabIndex = 2;
        //
        // Configs
        //
        this.AutoScaleBaseSize = new System.Drawing.Size(7, 16);
        this.ClientSize = new System.Drawing.Size(538, 405);
        this.Controls.Add(this.mainPanel);
        this.Controls.Add(this.separatorLabel);
        this.Controls.Add(this.buttonPanel);
        this.DockPadding.All = 8;
        this.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MinimumSize = new System.Drawing.Size(546, 432);
        this.Name = "Configs";
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Options";
        this.Load += new System.EventHandler(this.OptionsForm_Load);
        this.mainPanel.ResumeLayout(false);
        this.optionsPanel.ResumeLayout(false);
        this.projectGroupBox.ResumeLayout(false);
        this.projectPanel.ResumeLayout(false);
        this.indexerGroupBox.ResumeLayout(false);
        this.indexerPanel.ResumeLayout(false);
        this.topPanel.ResumeLayout(false);
        this.stubGroupBox.ResumeLayout(false);
        this.grpStub.ResumeLayout(false);
        this.methodStatusPanel.ResumeLayout(false);
        this.stubPanel.ResumeLayout(false);
        this.stubCheckPanel.ResumeLayout(false);
        this.generalGroupBox.ResumeLayout(false);
        this.prefixTextPanel.ResumeLayout(false);
        this.prefixLabelPanel.ResumeLayout(false);
        this.destroyPanel.ResumeLayout(false);
        this.initFieldsPanel.ResumeLayout(false);
        this.char2StrPanel.ResumeLayout(false);
        this.buttonPanel.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    /// <summary>
    /// Settings are applied on Load rather than in the constructor, so every control already exists
    /// and has its designer defaults before file values replace them.
    /// </summary>
    private void OptionsForm_Load(object sender, System.EventArgs e)
    {
        this.LoadConfig();
    }


    /// <summary>
    /// Using names read from Config.xml. This form has no control to edit them; bnOK_Click writes
    /// them back unchanged so they survive the rewrite of Config.xml.
    /// </summary>
    ArrayList appendUsings = new ArrayList();

    /// <summary>
    /// Maps a Delphi name (the "d" attribute) to a replacement name. A later assignment to the same
    /// key wins: Config.xml rules are loaded first and DynRules.xml second, so DynRules.xml takes
    /// precedence. Apply saves every entry to DynRules.xml only.
    /// </summary>
    Hashtable rules = new Hashtable();




    private void LoadConfig()
    {
        // The file name is appended directly, so WorkDir is expected to end with a path separator.
        String configPath = AppPaths.WorkDir + "Config.xml";

        #region loadXML

        try
        {
            string value = null;
            // Without the file, the designer defaults stay: Initialize Fields checked, the first
            // indexer option, Empty method body, and no project radio button selected.
            // LoadDynamicRules still runs afterwards.
            if (File.Exists(configPath))
            {

                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the document, such as a DTD,
                // are not fetched while loading.
                doc.XmlResolver = null;
                doc.Load(configPath);
                XmlNode root = doc.DocumentElement;

                if (root.HasChildNodes)
                {
                    // The leading "//" searches from the document root at any depth, so a Configs
                    // element is found wherever it sits.
                    XmlNode node = root.SelectSingleNode("//Configs/InitFields");

                    if (node != null)
                    {
                        value = node.InnerText;
                        // The check is case-insensitive and trims spaces, so "True" as written by
                        // bnOK_Click matches. Any other text, including an empty element, clears
                        // the box.
                        if (value != null && value.Trim().ToLower().Equals("true"))
                        {
                            this.ckInitFields.Checked = true;
                        }
                        else
                        {
                            this.ckInitFields.Checked = false;
                        }
                    }

                    node = root.SelectSingleNode("//Configs/FieldsPrefix");

                    if (node != null)
                    {
                        value = node.InnerText;
                        // A blank prefix leaves the text box as it was instead of clearing it.
                        if (value != null && value.Trim().Length > 0)
                        {
                            this.txtFieldsPrefix.Text = value.Trim();
                        }								
                    }

                    node = root.SelectSingleNode("//Configs/DestroyToDestructor");

                    if (node != null)
                    {
                        value = node.InnerText;
                        if (value != null && value.Trim().ToLower().Equals("true"))
                        {
                            this.ckDestroy.Checked = true;
                        }
                        else
                        {
                            this.ckDestroy.Checked = false;
                        }
                    }



                    // Entries are stored untrimmed and duplicates are kept; only blank entries are
                    // skipped.
                    XmlNodeList usingNodes = root.SelectNodes("//AppendUsing/Using");

                    if (usingNodes != null && usingNodes.Count > 0)
                    {
                        foreach (XmlNode usingNode in usingNodes)
                        {
                            value = usingNode.InnerText;
                            if (value != null && value.Trim().Length > 0)
                            {
                                this.appendUsings.Add(value);
                            }
                        }
                    }





                    // An older true/false form of the indexer choice. The IndexerProperties
                    // element read next can override it, because the three radio buttons share one
                    // panel and checking one unchecks the others.
                    node = root.SelectSingleNode("//Configs/DefaultIndexerToThis");

                    if (node != null)
                    {
                        value = node.InnerText;
                        if (value != null && value.Trim().ToLower().Equals("true"))
                        {
                            this.ckIndexer1.Checked = true;
                        }
                        else
                        {
                            this.ckIndexer1.Checked = false;
                        }
                    }

                    // 3 selects ckIndexer3, 2 selects ckIndexer2, and any other integer selects
                    // ckIndexer1. Text that Convert.ToInt32 cannot parse throws; the empty catch
                    // swallows it and the earlier selection stays.
                    node = root.SelectSingleNode("//Configs/IndexerProperties");
                    if (node != null)
                    {
                        value = node.InnerText;
                        try
                        {
                            int indexerMode = Convert.ToInt32(value);
                            if (indexerMode == 3)
                            {
                                this.ckIndexer3.Checked = true;
                            }
                            else if (indexerMode == 2)
                            {
                                this.ckIndexer2.Checked = true;
                            }
                            else
                            {
                                this.ckIndexer1.Checked = true;
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // RemoveIndexerProperty is consulted only when IndexerProperties is
                        // absent. True selects ckIndexer3; anything else selects ckIndexer1.
                        node = root.SelectSingleNode("//Configs/RemoveIndexerProperty");
                        if (node != null)
                        {
                            value = node.InnerText;
                            if (value != null && value.Trim().ToLower().Equals("true"))
                            {
                                this.ckIndexer3.Checked = true;
                            }
                            else
                            {
                                this.ckIndexer1.Checked = true;
                            }
                        }
                    }

                    #region MyRegion


                    // These rules take their replacement from the "to" attribute, unlike
                    // DynRules.xml, which uses "c". Rules whose d or to value is empty are
                    // skipped, and a repeated d overwrites the earlier value.
                    XmlNodeList ruleNodes = root.SelectNodes("//DynamicRules/rule");

                    if (ruleNodes != null)
                    {
                        foreach (XmlNode ruleNode in ruleNodes)
                        {
                            if (ruleNode.Attributes["d"].Value != null
                                && ruleNode.Attributes["to"].Value != null
                                && ruleNode.Attributes["d"].Value != ""
                                && ruleNode.Attributes["to"].Value != "")
                            {
                                this.rules[ruleNode.Attributes["d"].Value] = ruleNode.Attributes["to"].Value;
                            }
                        }
                    }

                    node = root.SelectSingleNode("//Configs/ForceString");


                    if (node != null)
                    {
                        value = node.InnerText;
                        if (value != null && value.Trim().ToLower().Equals("true"))
                        {
                            this.ckChar2Str.Checked = true;
                        }
                        else
                        {
                            this.ckChar2Str.Checked = false;
                        }
                    }

                    // Values 1 to 4 select the matching project button. 0 means choose
                    // automatically from the running runtime and ConfigLoader's installed-version
                    // flags. Any other value leaves the selection unchanged.
                    node = root.SelectSingleNode("//Configs/TONETVersion");
                    if (node != null)
                    {
                        value = node.InnerText;
                        if (value != null && value.Trim().ToLower().Equals("1"))
                        {
                            this.rbVS2003.Checked = true;
                        }
                        else if (value != null && value.Trim().ToLower().Equals("2"))
                        {
                            this.rbVS2005.Checked = true;
                        }
                        else if (value != null && value.Trim().ToLower().Equals("3"))
                        {
                            this.rbVS2008.Checked = true;
                        }
                        else if (value != null && value.Trim().ToLower().Equals("4"))
                        {
                            this.rbVS2010.Checked = true;
                        } 
                        else if (value != null && value.Trim().ToLower().Equals("0"))
                        {
                            // Environment.Version is the version of the runtime executing this
                            // program. For example, a major version of 4 with HasVisualStudio10
                            // false and HasVisualStudio9 true selects rbVS2008.
                            if (Environment.Version.Major >= 2)
                            {
								if (ConfigLoader.HasVisualStudio10)
								{
									this.rbVS2010.Checked = true;
								}
								else if (ConfigLoader.HasVisualStudio9)
								{
									this.rbVS2008.Checked = true;
								}
								else
								{
									this.rbVS2005.Checked = true;
								}
							}
							else
							{
								this.rbVS2003.Checked = true;
							}
                        }
                    }
                    else if (Environment.Version.Major >= 2)
                    {
                        if (ConfigLoader.HasVisualStudio10)
                        {
                            this.rbVS2010.Checked = true;
                        }
                        else if (ConfigLoader.HasVisualStudio9)
                        {
                            this.rbVS2008.Checked = true;
                        }
                        else
                        {
                            this.rbVS2005.Checked = true;
                        }
                    }
					else
					{
						this.rbVS2003.Checked = true;
					}

                    // Children are matched by trimmed element name; any name other than the two
                    // handled below is ignored.
                    XmlNode stubNode = root.SelectSingleNode("//Configs/HierarchyStub");


                    if (stubNode != null && stubNode.HasChildNodes)
                    {
                        IEnumerator children = stubNode.ChildNodes.GetEnumerator();

                        while (children.MoveNext())
                        {
                            XmlNode child;
                            child = (XmlNode)children.Current;
                            switch (child.Name.Trim())
                            {
                                case "GeneratedStub":
                                    value = child.InnerText;

                                    if (value != null && value.Trim().ToLower().Equals("true"))
                                    {
                                        this.ckStub.Checked = true;
                                        // Enables the method-body group here as well, so the group
                                        // matches the check box even when setting Checked raises
                                        // no CheckedChanged.
                                        this.grpStub.Enabled = true;
                                    }
                                    else
                                    {
                                        this.ckStub.Checked = false;
                                    }
                                    continue;
                                case "MethodStatus":
                                    int methodStatus = 0;
                                    value = child.InnerText;
                                    if (value != null && value.Trim() != "")
                                    {
                                        // 1 selects Empty and any other number selects Comments.
                                        // Non-numeric text throws here; the outer catch shows it
                                        // and stops reading the rest of Config.xml, but
                                        // LoadDynamicRules still runs.
                                        methodStatus = Convert.ToInt32(value.Trim());
                                        if (methodStatus == 1)
                                        {
                                            this.ckEmpty.Checked = true;
                                        }
                                        else
                                        {
                                            this.ckComments.Checked = true;
                                        }
                                    }
                                    else
                                    {
                                        this.ckEmpty.Checked = true;
                                    }
                                    continue;
                            }
                        }
                    }
                    #endregion


                }
                doc = null;
            }
        }
        catch (Exception ex)
        {
            // Shows the full exception text, including the stack trace. Loading then continues
            // with the dynamic rules.
            MessageBox.Show(ex.ToString());
        }
        #endregion


        // Runs after Config.xml so that entries in DynRules.xml overwrite same-named rules taken
        // from Config.xml.
        this.LoadDynamicRules();
    }


    private void LoadDynamicRules()
    {
        String rulesPath = AppPaths.WorkDir + "DynRules.xml";

        try
        {
            if (File.Exists(rulesPath))
            {

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(rulesPath);
                XmlNode root = doc.DocumentElement;

                if (root.HasChildNodes)
                {
                    XmlNodeList ruleNodes = root.SelectNodes("//Rules/rule");

                    if (ruleNodes != null && ruleNodes.Count > 0)
                    {
                        foreach (XmlNode ruleNode in ruleNodes)
                        {
                            // Rules without a d attribute, or with an empty one, are skipped. If d
                            // is present but c is missing, reading c throws; the catch below shows
                            // the message and the remaining rules are not read.
                            if (ruleNode.Attributes["d"] != null && ruleNode.Attributes["d"].Value != "")
                            {
                                this.rules[ruleNode.Attributes["d"].Value] = ruleNode.Attributes["c"].Value;
                            }
                        }
                    }
                }

            }
        }
        catch (System.Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }

    /// <summary>
    /// Keeps the method-body choices usable only while stub generation is on. Their checked state
    /// is kept while disabled, and bnOK_Click still saves it.
    /// </summary>
    private void ckStub_CheckedChanged(object sender, System.EventArgs e)
    {
        if (this.ckStub.Checked)
        {
            this.grpStub.Enabled = true;
        }
        else
        {
            this.grpStub.Enabled = false;
        }
    }

    private void bnNo_Click(object sender, System.EventArgs e)
    {
        // Cancel discards changes by closing the form without writing anything.
        this.Close();
    }

    /// <summary>
    /// Returns true for null, empty or whitespace-only text.
    /// </summary>
    private bool IsEmpty(String text)
    {
        if (text == null || text.Trim().Length == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Saves the two files in separate try blocks, so a failure writing Config.xml does not stop
    /// DynRules.xml from being written. The form closes in either case.
    /// </summary>
    private void bnOK_Click(object sender, System.EventArgs e)
    {
        #region save config.xml

        String configPath = AppPaths.WorkDir + "Config.xml";

        FileInfo fileInfo = new FileInfo(configPath);

        XmlTextWriter writer = null;

        try
        {
            if (File.Exists(configPath))
            {
                // Each save overwrites the previous .bak, so only one backup level is kept.
                File.Copy(configPath, configPath + ".bak", true);
            }
            // CreateText creates the file or truncates an existing one, then writes UTF-8 text.
            StreamWriter streamWriter = fileInfo.CreateText();
            writer = new XmlTextWriter(streamWriter);
            writer.Formatting = System.Xml.Formatting.Indented;

            // The D2C root with a Configs child is what LoadConfig's //Configs/... queries expect.
            writer.WriteStartElement("D2C");

            writer.WriteStartElement("Configs");



            writer.WriteComment("Add the prefix here for the field name.");

            String fieldsPrefix = this.txtFieldsPrefix.Text.Trim();
            writer.WriteElementString("FieldsPrefix", fieldsPrefix);

            writer.WriteComment("if ture, generate the field initializtion codes.");
            // Boolean.ToString writes "True" or "False", which LoadConfig's case-insensitive
            // comparison reads back.
            writer.WriteElementString("InitFields", this.ckInitFields.Checked.ToString());

            writer.WriteComment("convert the destroy() to ~myclass() if true.");
            writer.WriteElementString("DestroyToDestructor", this.ckDestroy.Checked.ToString());


            writer.WriteComment("1. Only convert the DEFAULT indexer properties to this[index]");
            writer.WriteComment("2. Convert all indexer properties to this[index]");
            writer.WriteComment("3. Remove the NODEFAULT indexer properties");

            // ckIndexer3 is the fallback, so a state with none checked is saved as 3.
            if (this.ckIndexer1.Checked)
            {
                writer.WriteElementString("IndexerProperties", "1");
            }
            else if (this.ckIndexer2.Checked)
            {
                writer.WriteElementString("IndexerProperties", "2");
            }
            else
            {
                writer.WriteElementString("IndexerProperties", "3");
            }

            writer.WriteComment("Alway append the following namespace to the C# using part");
            writer.WriteStartElement("AppendUsing");
            foreach (String usingName in this.appendUsings)
            {
                writer.WriteElementString("Using", usingName);
            }
            writer.WriteEndElement();

            writer.WriteComment("If true, all Delphi strings/chars will be translated to strings.");
            writer.WriteElementString("ForceString", this.ckChar2Str.Checked.ToString());

            writer.WriteStartElement("HierarchyStub");
            writer.WriteComment("Generated the hierarchy stub if true ");
            writer.WriteElementString("GeneratedStub", this.ckStub.Checked.ToString());
            writer.WriteComment("1. Empty the method codes");
            writer.WriteComment("2. Comments the method codes");
            // Any state other than Empty checked is saved as 2.
            if (this.ckEmpty.Checked)
            {
                writer.WriteElementString("MethodStatus", "1");
            }
            else
            {
                writer.WriteElementString("MethodStatus", "2");
            }
            writer.WriteEndElement();



            writer.WriteComment(" Convert the Delphi codes to .NET 1.1,  .NET2.0, 3.5 or 4.0 ");
            writer.WriteComment(" if the .net version is 0. the delphi2cs will check the installed .net version automatically ");

            // For each project button, 0 is written when the running runtime already matches that
            // choice, so the next load picks automatically. Otherwise a fixed number is written.
            // For example, rbVS2010 with a runtime major of 4 writes 0, but with a major of 2
            // writes 4. If no button is checked, 0 is written.
            int runtimeMajor = Environment.Version.Major;
            int targetVersion = 0;
			
            if (this.rbVS2010.Checked)
            {
                if (runtimeMajor > 3)
                {
                    targetVersion = 0;
                }
                else
                {
                    targetVersion = 4; //vs 2010
                }
            }
            if (this.rbVS2008.Checked)
            {
                if (runtimeMajor >= 3 && runtimeMajor < 4)
                {
                    targetVersion = 0;
                }
                else
                {
                    targetVersion = 3; //vs2008
                }

            }
            if (this.rbVS2005.Checked)
            {
                if (runtimeMajor >= 2 && runtimeMajor < 3)
                {
                    targetVersion = 0;
                }
                else
                {
                    targetVersion = 2;
                }
            }
            else if (this.rbVS2003.Checked)
            {
                if (runtimeMajor < 2)
                {
                    targetVersion = 0;
                }
                else
                {
                    targetVersion = 1;
                }
            }


            writer.WriteElementString("TONETVersion", targetVersion.ToString());

            // Closes Configs and then the D2C root.
            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.Flush();
            // Closing the XmlTextWriter also closes the StreamWriter underneath it, which releases
            // the file.
            writer.Close();
        }
        catch (System.Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
        #endregion

        try
        {
            #region save dynRules.xml	
            // When no rules were loaded, DynRules.xml is left untouched rather than replaced with
            // an empty list.
            if (rules.Count > 0)
            {
                configPath = AppPaths.WorkDir + "DynRules.xml";
                if (File.Exists(configPath))
                {
                    File.Copy(configPath, configPath + ".bak", true);
                }
                fileInfo = new FileInfo(configPath);
                writer = new XmlTextWriter(fileInfo.CreateText());
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("D2C");
                writer.WriteStartElement("Rules");
                writer.WriteComment("<rule d='Delphi name'' c='C# Name' />");
                // Rules read from Config.xml's "to" attributes are written here under "c", which
                // moves them into DynRules.xml. Hashtable enumeration order is not defined, so
                // rule order in the file can change between saves.
                foreach (String delphiName in rules.Keys)
                {
                    writer.WriteStartElement("rule");
                    writer.WriteAttributeString("d", delphiName);
                    writer.WriteAttributeString("c", rules[delphiName].ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
            #endregion

        }
        catch (System.Exception ex)
        {
            MessageBox.Show(ex.Message);
        }

        // Closes even after an error, once the message box has been dismissed.
        this.Close();
    }



    private void bnHelp_Click(object sender, System.EventArgs e)
    {
        // Starting a process with a web address as FileName depends on shell execution opening the
        // default handler, which is the default for Process on the .NET Framework.
        Process helpProcess = new Process();
        helpProcess.EnableRaisingEvents = false;
        helpProcess.StartInfo.FileName = "http://www.converter.example/delphi2cs/options.htm";
        try
        {
            helpProcess.Start();
        }
        catch (System.Exception ex)
        {
            // The error message includes the target that failed to open.
            MessageBox.Show(ex.Message + ": '" + helpProcess.StartInfo.FileName + "'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
    }
}
