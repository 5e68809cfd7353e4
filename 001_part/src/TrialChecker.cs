/*
 * Decides whether the evaluation period still holds by reading a binary file of 32-bit integers.
 * The file gives a start day, a date shown on the form and a last-run day. The check fails when
 * the file is empty or missing, when the clock is earlier than the last run, when more than 30
 * days have passed, or on any exception. On success it shows the days used, and it stores today as
 * the last-run day when today is later. A() must run first to set the file path; otherwise the
 * null path throws and the check fails.
 */
using System;
using System.IO;
using System.Windows.Forms;

public class TrialChecker
{
    public TrialChecker()
    {
    }
    public static bool CheckTrial(
        ConverterForm form)
    {
        try
        {
            trialStatus = 100;

            FileInfo trialFile = new FileInfo(trialFilePath);
            // Clears attributes such as read-only so that the later write can open the file.
            trialFile.Attributes = 0;
            if (File.Exists(trialFilePath))
            {
                
                long fileLength = trialFile.Length;
                if (fileLength == 0)
                {
                    trialStatus = 1000;

                }
                else
                {            
                    BinaryReader reader = new BinaryReader(trialFile.OpenRead());
                    reader.ReadInt32();
                    int startDay = reader.ReadInt32(); 
                    DateTime today = DateTime.Today;
                    int currentDay = (int) today.ToOADate();
                    // Both days are OLE Automation day numbers, so a start day of 45000 read on
                    // day 45031 gives 31 and fails, while day 45030 gives 30 and passes.
                    int daysUsed = currentDay - startDay;
                    reader.ReadInt32();
                    reader.ReadInt32();
                    int year = reader.ReadInt32();
                    int month = reader.ReadInt32();
                    int day = reader.ReadInt32();
                    int lastRunDay = reader.ReadInt32();
                    if (currentDay < lastRunDay)
                    {
                        trialStatus = 1000;
                    }
                    else if (daysUsed > 30 || daysUsed < 0)
                    {
                        trialStatus = 1000;
                    }
                    else
                    {
                        if (daysUsed == 0)
                        {
                            // The first day is shown as one day used rather than zero.
                            daysUsed = 1;

                        }
                        form.MiddleStatusPanel.Text = " Used: "+daysUsed.ToString()+" days";                            
                    }
                    form.LeftStatusPanel.Text = " "+year.ToString()+"-"+month.ToString()+"-"+day.ToString();
                    reader.Close();
                    trialFile = null;
                    if (currentDay > lastRunDay)
                    {
                        
                        trialFile= new FileInfo(trialFilePath);
                        BinaryWriter writer = new BinaryWriter(trialFile.Open(FileMode.Open,FileAccess.Write,FileShare.Write));
                        
                        // Writes to the file's final four bytes, which is where lastRunDay was
                        // read only when the file is exactly eight integers, 32 bytes, long.
                        int lastRunOffset = (int) fileLength - 4;
                        writer.Seek(lastRunOffset,SeekOrigin.Begin);
                        writer.Write(currentDay);
                        writer.Flush();
                        writer.Close();
                    }
                }                
            }else{
                trialStatus = 1000;
            }
            
        }
        catch (Exception ex)
        {
            System.Console.WriteLine(ex.Message);
            trialStatus = 1000;
        }
        if (trialStatus != 100)
        {
            form.EvalStatusPanel.Text = " Expired";
        }
        // trialStatus is reset to 100 on each call, so only this call's checks decide the result.
        return (trialStatus == 100);
    }
    /// <summary>
    /// Points the check at the trial file beside the program; the file itself is not created.
    /// </summary>
    public static void A()
    {
        trialFilePath = AppPaths.WorkDir + "Delphi2CS.dat";
    }
    private static string trialFilePath = null;
    public static int trialStatus = 100;
}
