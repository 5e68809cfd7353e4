/*
 * Copies a Delphi source file to a new path and edits only its first non-blank line, replacing
 * ".pas" with the source's own extension plus ".cs". Blank lines before that line are copied as
 * they are, and everything after it is copied in one block. If closing the output fails, the
 * source file is copied over the target unchanged.
 */
using System;
using System.IO;

public class PasFileConverter 
{
    public static void ConvertPasToCs(string sourcePath, string targetPath) 
    {   
        FileInfo sourceFile = new FileInfo(sourcePath);
        FileInfo targetFile = new FileInfo(targetPath);
        if (targetFile.Exists)
        { 
            targetFile.Delete();
        }else{
            targetFile.Directory.Create();
        }
        System.Text.Encoding encoding = System.Text.Encoding.Default;
        StreamReader reader = new StreamReader(sourceFile.OpenRead(),encoding);
        StreamWriter writer = new StreamWriter(targetFile.OpenWrite(),encoding);
        string line=null;
        bool closeFailed=false;
        writer.AutoFlush=true;
        bool firstLine = true;
        // For a source named a.pas this gives ".pas.cs", so "a.pas" on the first non-blank line
        // becomes "a.pas.cs".
        string extension=Path.GetExtension(sourcePath)+".cs";
        while((line = reader.ReadLine()) != null) 
        {
            if (line.Trim().Length > 0)
            {
                if (firstLine)
                {
                    firstLine=false;
                    line=line.Replace(".pas",extension);
                    writer.WriteLine(line);         
                    break;
                }
            }
            writer.WriteLine(line);           
        }
        // Writes the rest of the file in one block once the first non-blank line has been handled.
        writer.WriteLine(reader.ReadToEnd());
        reader.Close();
        try
        {
            writer.Close(); 
        }
        catch{
            closeFailed=true;
        }
        // A failed close triggers a plain copy of the source, and any error from that copy is
        // ignored.
        if (closeFailed)
        {
            try
            {
                sourceFile.CopyTo(targetPath,true);
            }
            catch{}
        }
    }    
}
