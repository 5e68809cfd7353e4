/*
 * Loads fixture tables and checks what TableLoader parses: column names, type codes, sizes, scale,
 * primary-key flags, block count and row values, including nulls, memos, blobs and counters. Each
 * test goes through Load, which runs LoadTable on a TableInfo and returns its Header, then reads
 * records by position through Row.
 */
using System;
using System.Linq;
using Xunit;

public class TableLoaderTests
{
	/// <summary>
	/// Resolves names against the application base directory, so the fixtures folder has to sit
	/// beside the test assembly at run time.
	/// </summary>
	internal static string Fixture(string name)
	{
		return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fixtures", name);
	}

	static DatabaseHeader Load(string name)
	{
		TableInfo table = new TableInfo(Fixture(name));
		new TableLoader().LoadTable(table, null);
		return table.Header;
	}

	static FieldValue[] Row(DatabaseHeader header, int index)
	{
		// index is a position in ColumnOrder, which gives the key into Records; the cast throws if
		// that record is not a FixedList.
		return ((FixedList)header.Records[header.ColumnOrder[index]]).Items;
	}

	// alltypes.db was written by pxlib (fixtures/make.c): row 1 holds only its counter.
	[Fact]
	public void ReadsColumnsEveryFieldTypeAndNulls()
	{
		DatabaseHeader header = Load("alltypes.db");
		Assert.Equal("alltypes", header.TableName);
		Assert.Equal(new[] { "Id", "Name", "Small", "Big", "Num", "Money", "Flag", "Day", "Clock", "Stamp", "Note", "Data", "Amount", "Raw" }, header.Columns.Select(c => c.Name));
		Assert.Equal(new byte[] { 22, 1, 3, 4, 6, 5, 9, 2, 20, 21, 12, 13, 23, 24 }, header.Columns.Select(c => c.TypeCode));
		Assert.Equal(new byte[] { 4, 20, 2, 4, 8, 8, 1, 4, 4, 8, 15, 10, 17, 4 }, header.Columns.Select(c => c.Size));
		Assert.Equal(2, header.Columns[12].Scale);
		Assert.Equal(12, header.Records.Count);

		// Day comes back with no time part, while Clock is a time of day on 1899-12-30 that keeps
		// its milliseconds.
		Assert.Equal(new object[] { 1, "Zo\u00eb", (short)-3, 123456789, -2.25, 12.34, true, new DateTime(2024, 2, 29),
			new DateTime(1899, 12, 30, 13, 45, 30, 500), new DateTime(2024, 2, 29, 1, 2, 3), "short", new byte[] { 1, 2, 3, 0, 5 }, -1.25, new byte[] { 9, 8, 7, 6 } },
			Row(header, 0).Select(v => v.Value));
		Assert.True(Row(header, 0)[0].IsAutoIncrement);
		Assert.False(Row(header, 0)[1].IsAutoIncrement);

		Assert.Equal(2, Row(header, 1)[0].Value);
		// A null field has to report IsNull and a null Value together.
		Assert.All(Row(header, 1).Skip(1), v => Assert.True(v.IsNull && v.Value == null));

		// Zero values, false and the first day are not null.
		Assert.Equal(new object[] { "x", (short)0, -1, 0.75, -0.5, false, new DateTime(1, 1, 1), new DateTime(1899, 12, 30), new DateTime(1, 1, 1), 123456.7 },
			Row(header, 2).Skip(1).Take(9).Concat(Row(header, 2).Skip(12).Take(1)).Select(v => v.Value));
	}

	// The memo in row 0 fits its 5-byte leader; row 2's memo shares a .MB block, its blob has one of its own.
	[Fact]
	public void ReadsMemosAndBlobsFromTheRecordAndTheMemoFile()
	{
		FieldValue[] row = Row(Load("alltypes.db"), 2);
		Assert.Equal(new string('m', 300), row[10].Value);
		Assert.Equal(Enumerable.Repeat((byte)'b', 5000), (byte[])row[11].Value);
	}

	// second.db: 60 records in three blocks, keyed on its first field.
	[Fact]
	public void FollowsTheBlockChainOfAKeyedTable()
	{
		DatabaseHeader header = Load("second.db");
		Assert.Equal(new[] { true, false }, header.Columns.Select(c => c.IsPrimaryKey));
		Assert.Equal(3, header.FileBlocks);
		// Values 0 to 59 in order show that the rows of all three blocks are read in sequence.
		Assert.Equal(Enumerable.Range(0, 60).Cast<object>(), Enumerable.Range(0, 60).Select(i => Row(header, i)[0].Value));
		Assert.Equal("label 59", Row(header, 59)[1].Value);
	}
}
