/*
 * Tests that convert table files into an .mdb and then read the result back through SQLite
 * queries. Each test gets its own temporary folder, made in the constructor and removed in
 * Dispose, which holds the output database and the out.log the converter writes beside it. Query
 * opens a new connection for each call, so it sees whatever the converter has committed by then.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

// The .mdb that the OleDb stand-in (stubs/) writes is an SQLite database.
public class DatabaseConverterTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so no two tests share this folder or its output.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "pdx2mdb-" + Guid.NewGuid().ToString("N"));
	readonly string mdb;

	public DatabaseConverterTests()
	{
		Directory.CreateDirectory(dir);
		mdb = Path.Combine(dir, "out.mdb");
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	string Query(string sql)
	{
		using (SqliteConnection connection = new SqliteConnection("Data Source=" + mdb))
		{
			connection.Open();
			// ExecuteScalar gives the first column of the first row, and Convert.ToString turns a
			// null result into "".
			return Convert.ToString(new SqliteCommand(sql, connection).ExecuteScalar());
		}
	}

	static ArrayList Tables(params string[] files)
	{
		// The converter and the window's list box both take these TableInfo objects inside an
		// ArrayList.
		return new ArrayList(files.Select(f => new TableInfo(f)).ToArray());
	}

	// Unregistered, as the program is: the window lists a table's columns, and each Convert copies
	// 10 records a table, the second run in the same window too.
	[Fact]
	public void WindowListsColumnsAndConvertsTenRecordsATableEachRun()
	{
		using (ConvertForm form = new ConvertForm())
		{
			form.Show();
			ListBox tables = form.Controls.OfType<ListBox>().Single();
			tables.Items.AddRange(Tables(TableLoaderTests.Fixture("alltypes.db"), TableLoaderTests.Fixture("second.db")).ToArray());
			// Selecting the second table fills the ListView, and each row is compared as its
			// subitem texts joined with "|".
			tables.SelectedIndex = 1;
			Assert.Equal(new[] { "Code|Long Integer|4|*", "Label|Alpha|120| " },
				form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
			form.Controls.OfType<TextBox>().Single().Text = mdb;
			// The count stays at 10 after the second click, so a rerun into the same .mdb does not
			// add rows to the first run's tables.
			for (int run = 0; run < 2; run++)
			{
				form.Controls.OfType<Button>().Single(b => b.Text == "Convert").PerformClick();
				Assert.Equal("10", Query("select count(*) from [alltypes]"));
				Assert.Equal("10", Query("select count(*) from [second]"));
			}
			Assert.Contains("Trial version lets you convert only 10 records.", File.ReadAllText(Path.Combine(dir, "out.log")));
		}
	}

	[Fact]
	public void RegisteredConversionCopiesEveryRecordAndValue()
	{
		// With true the counts below are 12 and 60, where the window run above stopped at 10.
		new DatabaseConverter(new DataSet(), mdb, Tables(TableLoaderTests.Fixture("alltypes.db"), TableLoaderTests.Fixture("second.db")))
			.ConvertDatabase(new ConvertForm(), true);
		Assert.Equal("12", Query("select count(*) from [alltypes]"));
		Assert.Equal("60", Query("select count(*) from [second]"));
		Assert.Equal("1770", Query("select sum(Code) from [second]"));
		Assert.Equal("Zo\u00eb|-3|123456789|-2.25|12.34|1|2024-02-29 00:00:00|short|5|-1.25|4",
			Query("select Name||'|'||Small||'|'||Big||'|'||Num||'|'||Money||'|'||Flag||'|'||Day||'|'||Note||'|'||length(Data)||'|'||Amount||'|'||length(Raw) from [alltypes] where Id = 1"));
		// The database numbers the counter; the null fields stay empty.
		Assert.Equal("2|0", Query("select Id||'|'||count(Name) from [alltypes] where Name is null"));
		Assert.Equal("5000", Query("select length(Data) from [alltypes] where Id = 3"));
	}

	// SQLite, like Jet, refuses a "]" inside a bracketed name.
	[Fact]
	public void TableWhoseCreateFailsIsLoggedAndSkipped()
	{
		// The table is copied together with its .mb file under a name containing "]", so creating
		// its table fails.
		File.Copy(TableLoaderTests.Fixture("alltypes.db"), Path.Combine(dir, "bad]x.db"));
		File.Copy(TableLoaderTests.Fixture("alltypes.mb"), Path.Combine(dir, "bad]x.mb"));
		new DatabaseConverter(new DataSet(), mdb, Tables(Path.Combine(dir, "bad]x.db"), TableLoaderTests.Fixture("second.db")))
			.ConvertDatabase(new ConvertForm(), true);
		string log = File.ReadAllText(Path.Combine(dir, "out.log"));
		Assert.Contains("Fail to create table Create table [bad]]x]", log);
		// The failure stops only that table, and the next one in the list is still converted in
		// full.
		Assert.Contains("Convert second.DB successfully", log);
		Assert.DoesNotContain("Convert bad]x.DB successfully", log);
		Assert.Equal("60", Query("select count(*) from [second]"));
	}
}
