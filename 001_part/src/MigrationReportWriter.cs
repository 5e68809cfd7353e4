/*
 * Writes an HTML migration report with one collapsible table row per converted source unit.
 * BeginReport resets the counters, copies the images and stylesheet the page uses, and writes the
 * page head, scripts and the opening of the outer table. WriteFileEntry, WriteGlobalWarnings and
 * WriteProjectEntry then append rows, and EndReport writes the footer and closes the table and the
 * writer. Every row-writing method uses reportWriter, so it must run between BeginReport and
 * EndReport. fileCount gives each expandable row a distinct element id, which the page script uses
 * to show or hide its details.
 */
using System.Collections;
using System;
using System.IO;
using System.Text;

public class MigrationReportWriter
{
	/// <summary>
	/// Directory of the input path without a trailing backslash. GetRelativePath strips it from
	/// source paths.
	/// </summary>
	private string                          rootPath = null;
	private StreamWriter                    reportWriter = null;
	/// <summary>
	/// Counts the units written since BeginReport. Each entry increments it and uses the new value
	/// in the element id of its detail row.
	/// </summary>
	private int                             fileCount = 0;
	public int                              warningCount = 0;
	/// <summary>
	/// Sum of the line counts reported by each written unit, shown in the footer.
	/// </summary>
	public int                              totalLines = 0;

	public MigrationReportWriter()
	{
	}


	/// <summary>
	/// 打开报表输出 
	/// </summary>
	/// <param name="inputPath"></param>
	/// <param name="outputpath"></param>
	public void BeginReport(string inputPath, string outputpath)
	{
		fileCount = 0;
		totalLines = 0;
		warningCount = 0;
		reportWriter = null; //每次都是一个新的开始。
		rootPath = Path.GetDirectoryName(inputPath);
		// The trailing separator is removed so that GetRelativePath can strip the root and then
		// exactly one leading separator.
		if (rootPath.EndsWith("\\"))
		{
			rootPath = rootPath.Substring(0, rootPath.Length - 1);
		}
		// outputpath is joined without a separator, so it must already end in one for the report
		// file and its asset folder to land inside that directory. The report file name is
		// outputpath plus a fixed suffix.
		FileInfo fileinfo = new FileInfo(outputpath + "_delphi2cs.htm");
		if (!Directory.Exists(outputpath + "delphi2cs"))
		{
			Directory.CreateDirectory(outputpath + "delphi2cs");
		}

		// Missing or locked asset files are ignored, and the report is still written, just without
		// its images or stylesheet.
		try
		{
			File.Copy(AppPaths.DefinitionsDirectory + "style/minus.gif", outputpath + "delphi2cs/minus.gif", true);
			File.Copy(AppPaths.DefinitionsDirectory + "style/plus.gif", outputpath + "delphi2cs/plus.gif", true);
			File.Copy(AppPaths.DefinitionsDirectory + "style/service.css", outputpath + "delphi2cs/service.css", true);

		}
		catch
		{
		}
		// Any earlier report is deleted first because OpenWrite does not truncate, so a shorter
		// new report would otherwise keep the old file's tail.
		if (fileinfo.Exists)
			fileinfo.Delete();
		reportWriter = new StreamWriter(fileinfo.OpenWrite(), System.Text.Encoding.Default);
		//开始写文件
		reportWriter.WriteLine("<html><head><META HTTP-EQUIV=\"Content-Type\" content=\"text/html;\">");
		reportWriter.WriteLine("<link rel=\"stylesheet\" href=\"delphi2cs\\service.css\">");
		reportWriter.WriteLine("<title>Migrates Information</title>");
		// on_off toggles the collapsed or expanded class of the element whose id is named in the
		// clicked element's child attribute. turn swaps the clicked image between plus.gif and
		// minus.gif. The body's onclick runs on_off on every click.
		reportWriter.WriteLine("<script language=\"javascript\">");
		reportWriter.WriteLine("function on_off () {");
		reportWriter.WriteLine("oMe = window.event.srcElement");
		reportWriter.WriteLine("var child = document.all[event.srcElement.getAttribute(\"child\",false)];");
		reportWriter.WriteLine("if (null != child)");
		reportWriter.WriteLine("child.className = child.className == \"collapsed\" ? \"expanded\" : \"collapsed\";");
		reportWriter.WriteLine("}");
		reportWriter.WriteLine("function turn() {");
		reportWriter.WriteLine("uMe = window.event.srcElement;");
		reportWriter.WriteLine("var check = uMe.src.toLowerCase();");
		reportWriter.WriteLine("if (check.lastIndexOf(\"plus.gif\") != -1)");
		reportWriter.WriteLine("{");
		reportWriter.WriteLine("uMe.src = \"delphi2cs/minus.gif\"");
		reportWriter.WriteLine("}");
		reportWriter.WriteLine("else");
		reportWriter.WriteLine("{");
		reportWriter.WriteLine("\tuMe.src = \"delphi2cs/plus.gif\"");
		reportWriter.WriteLine("}");
		reportWriter.WriteLine("}");
		reportWriter.WriteLine("</script>");
		reportWriter.WriteLine("</head>");
		reportWriter.WriteLine("<body topmargin=0 leftmargin=0 rightmargin=0 onclick=\"on_off();\">");
		reportWriter.WriteLine("<h1>Migration Report of " + inputPath + "</h1>");
		reportWriter.WriteLine("<h2>This report shows you which Delphi files can be converted successfully by delphi2cs. </h2><br>");

		reportWriter.WriteLine("<h2>Time:&nbsp;" + DateTime.Now + "</h2>");
		reportWriter.WriteLine("<h2>Converted Issues:</h2>");
		// This outer table stays open until EndReport closes it, and every entry row below belongs
		// to it.
		reportWriter.WriteLine("<table width=98% border=1 bordercolor=white class=firsttable>");
		reportWriter.WriteLine("<tr>");
		reportWriter.WriteLine("<td nowrap class=tabhd  width=\"30%\">Delphi Files</td>");
		reportWriter.WriteLine("<td nowrap class=tabhd  width=\"30%\">New C# Files</td>");
		reportWriter.WriteLine("<td nowrap class=tabhd width=\"30%\">Issues</td>");
		reportWriter.WriteLine("<td nowrap class=tabhd width=\"5%\">Total lines</td>");
		reportWriter.WriteLine("</tr>");
	}



	/// <summary>
	/// 生成报表。
	/// </summary>
	/// <param name="fileInfo">CSharpFileInfo 对象。</param>
	public void WriteFileEntry(UnitConverter fileInfo)
	{

		// Remembers lower-cased Unsupported and Undeclared titles already listed for this unit, so
		// each such title appears once per file. All other messages are listed.
		ArrayList tempCache = new ArrayList();
		ArrayList infos = fileInfo.Messages.Records;
		string fileName = this.GetRelativePath(fileInfo.SourcePath);
		string fileNameNew = fileInfo.OutputPathName;
		if (fileInfo.RelativeOutputPath != null)
		{
			fileNameNew += "<BR>" + fileInfo.RelativeOutputPath;
		}
		// Messages.Version is added as this unit's line count and is also shown in its Total lines
		// cell.
		this.totalLines+=fileInfo.Messages.Version;

		System.Text.StringBuilder output = new StringBuilder();

		// Units with messages get a plus icon and a hidden detail table. Units without messages
		// get a minus icon and 0 in the Issues column.
		if (infos.Count > 0)
		{
			this.fileCount++;
			Record eI=null;
			int index = 0;
			for (int i = 0; i < infos.Count; i++)
			{
				eI = (Record )infos[i];
				if (eI.Title.StartsWith("Unsupported ") || eI.Title.StartsWith("Undeclared "))
				{
					if (tempCache.Contains(eI.Title.ToLower()))
					{
						continue;
					} 
					else
					{
						tempCache.Add(eI.Title.ToLower());
					}
				}
				// index counts only the rows actually written, so it numbers the detail rows and
				// gives the issue count. Two records titled Undeclared Foo plus one other record
				// produce rows 1 and 2 and an Issues cell of 2.
				index++;
				
				//写文件到缓冲区
				if(eI.IsEnabled)
				{
					output.Append("<tr class=errorhd>\r\n");
				}
				else
				{
					output.Append("<tr class=inc_con>\r\n");
				}
				output.Append("<td  width=10>"+index+"</td>\r\n");
				// IsEnabled decides both the row class above and whether the row reads Error or
				// Warning.
				if(eI.IsEnabled)
				{
					output.Append("<td>Error</td>\r\n");
				}
				else
				{
					output.Append("<td>Warning</td>\r\n");
				}
				// An Id of 0 means no line number and leaves the Line No. cell empty.
				if(eI.Id ==0)
				{
					output.Append("<td></td>\r\n");
				}
				else
				{
					output.Append("<td>"+eI.Id+"</td>\r\n");
				}
	
				output.Append("<td>"+eI.Title+"</td>\r\n");
				output.Append("</tr>\r\n");
			}

			//写文件到磁盘
			reportWriter.WriteLine("<tr>");
			// The detail rows were buffered because this header row, which shows the final index,
			// has to be written before them. The child attribute names the file id given to the
			// hidden row that follows.
			reportWriter.WriteLine("<td><IMG class=\"expandable\" height=11 onclick=turn() src=\"delphi2cs/plus.gif\" width=9 child=\"file"+fileCount+"\">&nbsp;"+fileName + "</td>");
			// fileNameNew is null only when OutputPathName was null and no relative path was
			// appended; that case is shown as a red ERROR cell.
			if (fileNameNew == null)
			{
				reportWriter.WriteLine("<td><font color=red>ERROR</font></td>");
			}
			else
			{
				reportWriter.WriteLine("<td>" + fileNameNew  + "</td>");
			}

			reportWriter.WriteLine("<td>"+index+"</td>");
			reportWriter.WriteLine("<td>" + fileInfo.Messages.Version + "</td>");
			reportWriter.WriteLine("</tr>");
			reportWriter.WriteLine("<tr class=collapsed id=file" + fileCount + "  bgcolor=\"#ffffff\"><td colspan=4>");
			this.WriteTableHeader();
			reportWriter.Write(output.ToString());
			reportWriter.WriteLine("</table>");
			reportWriter.WriteLine("</td>");
			reportWriter.WriteLine("</tr>");
		}
		else 
		{
			// fileCount also advances for units without messages, so the footer counts every unit
			// written.
			fileCount++;
			reportWriter.WriteLine(" <tr>");
			reportWriter.WriteLine("<td><IMG src=\"delphi2cs/minus.gif\" width=9>&nbsp;" + fileName + "</td>");
			reportWriter.WriteLine(" <td>" + fileNameNew + "</td>");
			reportWriter.WriteLine(" <td>0</td>");
			reportWriter.WriteLine(" <td>" + fileInfo.Messages.Version + " </td>");
			reportWriter.WriteLine("</tr>");
		}
		infos.Clear();
		infos = null;
	}

	/// <summary>
	/// 把单元文件中的缓冲进行处理输出。
	/// </summary>
	/// <param name="fileInfo"></param>
	public void WriteFileEntry(ProgramUnit fileInfo)
	{
		// Uses the same layout as the UnitConverter overload, with three differences: records come
		// from a Hashtable, so their order follows hash enumeration rather than insertion; the
		// output-file cell is always empty; and only the bare file name is shown.
		ArrayList tempCache = new ArrayList();
		Hashtable infos = fileInfo.GetEntries();
		string fileName = System.IO.Path.GetFileName(fileInfo.Name);
		string fileNameNew = "";
		// fileInfo.Version serves as this unit's line count.
		this.totalLines=this.totalLines+fileInfo.Version;
		if (infos.Count > 0)
		{
			this.fileCount++;
			int index = 0;

			System.Text.StringBuilder output = new StringBuilder();
			Record eI=null;
			foreach (string sKey in infos.Keys)
			{
				eI = (Record)infos[sKey];
				if (eI.Title.StartsWith("Unsupported ") || eI.Title.StartsWith("Undeclared "))
				{
					if (tempCache.Contains(eI.Title.ToLower()))
					{
						continue;
					}
					else
					{
						tempCache.Add(eI.Title.ToLower());
					}
				}

				//写文件到缓冲区
				if (eI.IsEnabled)
				{
					output.Append("<tr class=errorhd>\r\n");
				}
				else
				{
					output.Append("<tr class=inc_con>\r\n");
				}
				output.Append("<td  width=10>" + (index+1) + "</td>\r\n");
				index++;
				if (eI.IsEnabled)
				{
					output.Append("<td>Error</td>\r\n");
				}
				else
				{
					output.Append("<td>Warning</td>\r\n");
				}
				if (eI.Id == 0)
				{
					output.Append("<td></td>");
				}
				else
				{
					output.Append("<td>" + eI.Id + "</td>\r\n");
				}
				output.Append("<td>" + eI.Title + "</td>\r\n");
				output.Append("</tr>\r\n");

			}



			//写文件到磁盘
			reportWriter.WriteLine("<tr>");
			reportWriter.WriteLine("<td><IMG class=\"expandable\" height=11 onclick=turn() src=\"delphi2cs/plus.gif\" width=9 child=\"file" + fileCount+ "\">&nbsp;" + fileName + "</td>");
			reportWriter.WriteLine("<td>" + fileNameNew + "</td>");
			reportWriter.WriteLine("<td>" + index + "</td>");
			reportWriter.WriteLine("<td>" + fileInfo.Version + "</td>");
			reportWriter.WriteLine("</tr>");
			reportWriter.WriteLine("<tr class=collapsed id=file" + fileCount + "  bgcolor=\"#ffffff\"><td colspan=4>");
			this.WriteTableHeader();
			reportWriter.Write(output.ToString());
			reportWriter.WriteLine("</table>");
			reportWriter.WriteLine("</td>");
			reportWriter.WriteLine("</tr>");
		}
		else
		{
			fileCount++;
			reportWriter.WriteLine(" <tr>");
			reportWriter.WriteLine("<td><IMG src=\"delphi2cs/minus.gif\" width=9>&nbsp;" + fileName + "</td>");
			reportWriter.WriteLine(" <td>" + fileNameNew + "</td>");
			reportWriter.WriteLine(" <td>0</td>");
			reportWriter.WriteLine(" <td>" + fileInfo.Version +" </td>");
			reportWriter.WriteLine("</tr>");
		}
		infos.Clear();
		infos = null;
	}

	/// <summary>
	/// 写表格的头部
	/// </summary>
	private void  WriteTableHeader()
	{
		// Opens a nested table for detail rows. The caller writes the rows and closes it with
		// </table>.
		reportWriter.WriteLine("<table width=97% border=1 bordercolor=\"#dcdcdc\" class=tablestyle>");
		reportWriter.WriteLine("<tr nowrap class=attrhdr>");
		reportWriter.WriteLine("<td>#</td>");
		reportWriter.WriteLine("<td>Type</td>");
		reportWriter.WriteLine("<td>Line No.</td>");
		reportWriter.WriteLine("<td>Description</td>");
		reportWriter.WriteLine("</tr>");
	}


	/// <summary>
	/// 把全局的输出加以处理
	/// </summary>
	/// <param name="infos"></param>
	public void WriteGlobalWarnings(ArrayList infos)
	{
		// Writes one expandable Global Warning row with the fixed id global_0 and numbers each
		// warning string from 1. The caller's list is cleared afterwards, even when it was already
		// empty.
		if (infos.Count > 0)
		{
			reportWriter.WriteLine("<tr>");
			reportWriter.WriteLine("<td><IMG class=\"expandable\" height=11 onclick=turn() src=\"delphi2cs/plus.gif\" width=9 child=\"global_0\">&nbsp;<b>Global Warning</b></td>");
			reportWriter.WriteLine("<td></td>");
			reportWriter.WriteLine("<td>" + infos.Count + "</td>");
			reportWriter.WriteLine("<td></td>");
			reportWriter.WriteLine("</tr>");
			reportWriter.WriteLine("<tr class=collapsed id=global_0  bgcolor=\"#ffffff\"><td colspan=4>");
			this.WriteTableHeader();

			int order=0;
			foreach (string content in infos)
			{
				order++;
				reportWriter.WriteLine("<tr class=inc_con>");
				reportWriter.WriteLine("<td  width=10>"+order+"</td>");
				reportWriter.WriteLine("<td>Warning</td>");
				reportWriter.WriteLine("<td></td>");
				reportWriter.WriteLine("<td>" + content + "</td>");
				reportWriter.WriteLine("</tr>");
			}
			reportWriter.WriteLine("</table>");
			reportWriter.WriteLine("</td>");
			reportWriter.WriteLine("</tr>");
		}
		infos.Clear();
	}


	/// <summary>
	/// summary
	/// </summary>
	private void  WriteSummary()
	{
		// Writes a summary row with fileCount, totalLines and warningCount.
		reportWriter.WriteLine("<tr>");
		reportWriter.WriteLine("<td><IMG class=\"expandable\" height=11 onclick=turn() src=\"delphi2cs/plus.gif\" width=9 child=\"summary0\">&nbsp;<b>Summary(" + fileCount + "  files)</b></td>");
		reportWriter.WriteLine("<td>" + totalLines + "</td>");
		reportWriter.WriteLine("<td>" + 0 + "</td>");
		reportWriter.WriteLine("<td></td>");
		reportWriter.WriteLine("<td></td>");
		reportWriter.WriteLine("<td>" + warningCount + "</td>");
		reportWriter.WriteLine("</tr>");
	}


	/// <summary>
	/// 生成.csproj 文件信息
	/// </summary>
	/// <param name="path"></param>
	public void WriteProjectEntry(string path)
	{
		// The project row spans two columns, and its label comes from ConfigLoader. The
		// modern-runtime flags are tested in the order TargetsVersion2, TargetsVersion3,
		// TargetsVersion4. If TargetsModernRuntime is set but none of those is, no label cell is
		// written.
		reportWriter.WriteLine("<tr>");
		reportWriter.WriteLine("<td colspan=2><IMG height=11 src=\"delphi2cs/minus.gif\" width=9><font color=red>&nbsp;" + path + ".csproj</font></td>");

		if (ConfigLoader.TargetsModernRuntime)
		{
			if (ConfigLoader.TargetsVersion2)
			{
				reportWriter.WriteLine("<td colspan=2>The project for VS 2005</td>");
			}
			else if (ConfigLoader.TargetsVersion3)
			{
				reportWriter.WriteLine("<td colspan=2>The project for VS 2008</td>");
			}
			else if (ConfigLoader.TargetsVersion4)
			{
				reportWriter.WriteLine("<td colspan=2>The project for VS 2010</td>");
			}
		}
		else
		{
			reportWriter.WriteLine("<td colspan=2>the project for VS 2003</td>");
		}


		reportWriter.WriteLine("</tr>");
	}



	/// <summary>
	/// 关闭
	/// </summary>
	public void EndReport()
	{
		// Writes the footer, closes the outer table and the page, then closes the writer. Any
		// exception, including a null writer when BeginReport never ran, is swallowed after a
		// best-effort Close. reportWriter is then null unless that Close itself throws.
		try
		{
			this.WriteFooter();
			reportWriter.WriteLine("</table>");
			reportWriter.WriteLine("</body>");
			reportWriter.WriteLine("</html>");
			reportWriter.Close();
			reportWriter = null;
		}
		catch
		{
			try
			{
				if (reportWriter != null)
				{
					reportWriter.Close();
				}
				reportWriter = null;
			}
			catch
			{
			}
		}
	}


	/// <summary>
	/// 页脚显示
	/// </summary>
	private void  WriteFooter()
	{

		reportWriter.WriteLine("<tr valign=top class=foot >");
		reportWriter.WriteLine("<td colspan=4>File(s): " + this.fileCount + "&nbsp;&nbsp;&nbsp;&nbsp; ");
		// The runtime and OS versions are written in white text inside the footer cell.
		reportWriter.WriteLine(" Total Lines: " + this.totalLines + "<Br /><font color=white> .NET Ver: " + Environment.Version.ToString() + " <Br />OS Ver: " + Environment.OSVersion.ToString() + "</font></td>");
		reportWriter.WriteLine("</tr>");
	}


	/// <summary>
	/// 得到文件名
	/// </summary>
	private string GetFileName(string x)
	{
		return System.IO.Path.GetFileName(x);
	}



	/// <summary>
	/// 得到目录名 截去 根目录
	/// </summary>
	/// <param name="x"></param>
	/// <returns></returns>
	private string GetRelativePath(string x)
	{
		// Returns the path relative to rootPath, compared case-insensitively. With root C:\src,
		// the path C:\src\a\b.pas becomes a\b.pas. A path equal to the root is returned as given,
		// a path outside the root only loses one leading slash, and null gives an empty string.
		// rootPath must be set by BeginReport first.
		if (x == null)
		{
			return "";
		}
		if (x.ToLower().Equals(rootPath.ToLower()))
		{
			return x;
		}
		if (x.ToLower().StartsWith(rootPath.ToLower()))
		{
			x = x.Substring(rootPath.Length);
		}
		if (x.StartsWith("\\") || x.StartsWith("/"))
		{
			return x.Substring(1);
		}
		return x;
	}

}
