using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Form load, the trial check in front of Convert, Convert from the window, and Options writing what
// a conversion reads.
[Collection("program folder")]
public class StartTests
{
    static void Call(object target, string handler)
    {
        target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(target, new object[] { target, EventArgs.Empty });
    }

    [Fact]
    public void FormLoadLoadsTypesAndShowsTheTrialExpiredWithoutATrialFile()
    {
        ConverterForm form = Started.Window;
        form.EvalStatusPanel.Text = "";
        TypeRegistry.LoadAssemblies(form);
        Assert.False(File.Exists(AppPaths.WorkDir + "Delphi2CS.dat"));
        Assert.NotEqual(100, TrialChecker.trialStatus);
        Assert.Equal(" Expired", form.EvalStatusPanel.Text);
        Assert.NotNull(TypeRegistry.UnitFolders);
    }

    [Theory]
    [InlineData(0, 0)]     // an empty file
    [InlineData(-40, 0)]   // started over 30 days ago
    [InlineData(-2, 5)]    // the clock set back before the last run
    public void TrialRefusesAnInvalidTrialFile(int startOffset, int lastRunOffset)
    {
        string path = AppPaths.WorkDir + "Delphi2CS.dat";
        int today = (int)DateTime.Today.ToOADate();
        using (BinaryWriter w = new BinaryWriter(File.Create(path)))
        {
            if (startOffset != 0)
            {
                foreach (int v in new int[] { 0, today + startOffset, 0, 0, 2026, 1, 1, today + lastRunOffset })
                    w.Write(v);
            }
        }
        try
        {
            ConverterForm form = Started.Window;
            form.EvalStatusPanel.Text = "";
            TrialChecker.A();
            Assert.False(TrialChecker.CheckTrial(form));
            Assert.Equal(" Expired", form.EvalStatusPanel.Text);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void OptionsApplySavesWhatTheConverterReads()
    {
        string config = AppPaths.WorkDir + "Config.xml", rules = AppPaths.WorkDir + "DynRules.xml";
        string oldConfig = File.ReadAllText(config), oldRules = File.ReadAllText(rules);
        File.WriteAllText(rules, "<D2C><Rules><rule d='ShowMessage' c='MessageBox.Show' /></Rules></D2C>");
        try
        {
            OptionsForm options = new OptionsForm();
            Call(options, "OptionsForm_Load");
            Field<System.Windows.Forms.TextBox>(options, "txtFieldsPrefix").Text = "m_";
            Field<System.Windows.Forms.CheckBox>(options, "ckDestroy").Checked = true;
            Field<System.Windows.Forms.RadioButton>(options, "ckIndexer2").Checked = true;
            Field<System.Windows.Forms.RadioButton>(options, "rbVS2003").Checked = true;
            Call(options, "bnOK_Click");

            ConfigLoader.LoadConfig();
            Assert.Equal("m_", ConfigLoader.FieldsPrefix);
            Assert.True(ConfigLoader.DestroyToDestructor);
            Assert.True(ConfigLoader.IsIndexerPropertiesMode);
            Assert.True(ConfigLoader.TargetsLegacyRuntime);
            Assert.True(File.Exists(config + ".bak"));
            Assert.Equal("MessageBox.Show", ConfigLoader.TranslateName("showmessage"));

            // The next conversion writes the prefixed field and the rule's call.
            string dir = Path.Combine(Path.GetTempPath(), "d2cs-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + "u.pas", "unit u;\ninterface\ntype\n  TA = class\n  private\n    FCount: Integer;\n" +
                "    procedure Run;\n  end;\nimplementation\nprocedure TA.Run;\nbegin\n  FCount := 1;\n  ShowMessage('Hi');\nend;\nend.\n");
            TypeRegistry.LoadAssemblies(Started.Window);
            TrialChecker.trialStatus = 100;
            new ProjectConverter(dir + "u.pas", dir + "out", new ConversionProgressForm(null)).RunConversion();
            string unit = File.ReadAllText(dir + "out" + Path.DirectorySeparatorChar + "u.cs");
            Assert.Contains("private int m_FCount", unit);
            Assert.Contains("m_FCount = 1;", unit);
            Assert.Contains("MessageBox.Show(\"Hi\");", unit);
        }
        finally
        {
            File.WriteAllText(config, oldConfig);
            File.WriteAllText(rules, oldRules);
            ConfigLoader.LoadConfig();
        }
    }

    // About ends by a click on the box and Options by Cancel; after each the window answers again,
    // and About can be shown a second time.
    [Fact]
    public void AboutAndOptionsCancelLeaveTheWindowEnabled()
    {
        ConverterForm form = Started.Window;
        form.Show();
        for (int i = 0; i < 2; i++)
        {
            WhenShown(delegate { Call(Field<AboutForm>(form, "aboutForm"), "OnFormClick"); });
            Call(form, "AboutMenuItem_Click");
            Assert.True(form.Enabled);
        }
        WhenShown(delegate { Call(Application.OpenForms.OfType<OptionsForm>().First(), "bnNo_Click"); });
        Call(form, "OptionsMenuItem_Click");
        Assert.True(form.Enabled);
        form.Hide();
    }

    // Convert from the window, behind the trial check: the conversion runs on its own thread while
    // the progress dialog shows and writes to the dialog only on the dialog's thread. Cancel in the
    // middle and Close at "Done" both leave the window answering, and Convert works again.
    [Fact]
    public void ConvertFromTheWindowCancelThenConvertAgain()
    {
        string dir = Path.Combine(Path.GetTempPath(), "d2cs-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + "p.dpr", "program p;\nuses\n  u1 in 'u1.pas', u2 in 'u2.pas', u3 in 'u3.pas';\nbegin\nend.\n");
        for (int i = 1; i <= 3; i++)
            File.WriteAllText(dir + "u" + i + ".pas", "unit u" + i + ";\ninterface\nfunction F(X: Integer): Integer;\n" +
                "implementation\nfunction F(X: Integer): Integer;\nbegin\n  Result := X + 1;\nend;\nend.\n");
        ConverterForm form = Started.Window;
        Field<TextBox>(form, "projectPathTextBox").Text = dir + "p.dpr";
        form.CsPathTextBox.Text = dir + "out";
        form.Show();
        TrialChecker.trialStatus = 100;
        try
        {
            Assert.StartsWith("Cancel: ", ConvertFromTheWindow(form, true));
            Assert.True(form.Enabled);
            Assert.Equal("Close: Done ", ConvertFromTheWindow(form, false));
            Assert.True(form.Enabled);
        }
        finally
        {
            form.Hide();
        }
        Assert.True(File.Exists(dir + "out" + Path.DirectorySeparatorChar + "u3.cs"));
        Assert.Contains("Parsing u3.pas", File.ReadAllText(AppPaths.LogDirectory + "debug.log"));
    }

    // Clicks Convert and checks the progress dialog every 100 ms: its button is pressed at the
    // first check when cancel is set, else once it reads "Close". While the dialog is up, a write
    // to a control from another thread throws. Gives the button's and the status text at the press.
    static string ConvertFromTheWindow(ConverterForm form, bool cancel)
    {
        string pressed = null;
        int ticks = 0;
        Timer timer = new Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            ConversionProgressForm dialog = Application.OpenForms.OfType<ConversionProgressForm>().FirstOrDefault();
            if (dialog == null)
                return;
            Control.CheckForIllegalCrossThreadCalls = true;
            if (cancel || dialog.cancelButton.Text == "Close" || ++ticks > 300)
            {
                timer.Stop();
                Control.CheckForIllegalCrossThreadCalls = false;
                pressed = dialog.cancelButton.Text + ": " + dialog.titleLabel.Text;
                dialog.cancelButton.PerformClick();
            }
        };
        timer.Start();
        try
        {
            Call(form, "ConvertButton_Click");
        }
        finally
        {
            timer.Stop();
            Control.CheckForIllegalCrossThreadCalls = false;
        }
        return pressed;
    }

    static void WhenShown(Action action)
    {
        Timer timer = new Timer();
        timer.Interval = 300;
        timer.Tick += delegate { timer.Stop(); action(); };
        timer.Start();
    }

    static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }
}
