using System;
using System.Reflection;
using System.Threading;

// The main window, built once for all tests and loaded by its own Load handler, as the program
// starts: the load ends the splash thread, so no second thread draws while the tests run.
static class Started
{
    public static readonly ConverterForm Window = Start();

    static ConverterForm Start()
    {
        ConverterForm form = new ConverterForm();
        Thread splash = (Thread)typeof(ConverterForm).GetField("splashThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        typeof(ConverterForm).GetMethod("ConverterForm_Load", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(form, new object[] { form, EventArgs.Empty });
        if (splash != null)
            splash.Join(10000);
        return form;
    }
}
