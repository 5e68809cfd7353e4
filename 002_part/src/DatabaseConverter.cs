/*
 * Builds an Access database from a list of TableInfo items: it replaces the output file with a
 * copy of a blank template, opens an OLE DB connection to it, then for each table loads it if
 * needed, runs its CREATE TABLE statement, and copies its records through a data adapter. Progress
 * goes to a LogWriter and to labels on the ConvertForm, and the log file is opened in the shell
 * when the conversion finishes.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Collections;
using System.Diagnostics;

/// <summary>
/// Converts loaded Paradox tables into an Access MDB file.
/// </summary>
public class DatabaseConverter
{
	/// <summary>
	/// Blank template database, looked up in the application's base directory and copied over the
	/// output path before each run.
	/// </summary>
	private string db = AppDomain.CurrentDomain.BaseDirectory+"\\empty.mdb";
	private string mdbfile = null;
	private DataSet dsBlobs = null;
	private ArrayList oTables = null;

	#region Constructor
	/// <summary>
	/// Constructor of the DatabaseConverter class
	/// </summary>
	/// <param name="dsReference"></param>
	/// <param name="sMdbFile"></param>
	/// <param name="oListItems"></param>
	public DatabaseConverter(DataSet dsReference, string sMdbFile, ArrayList oListItems)
	{
		dsBlobs = dsReference;
		mdbfile = sMdbFile;
		oTables = oListItems;
	}
	#endregion
	/// <summary>
	/// Performs conversion from paradox table to Access MDB.
	/// </summary>
	/// <param name="oFormulario"></param>
	/// <param name="IsRegistered"></param>
	public void ConvertDatabase (ConvertForm oFormulario, bool IsRegistered)
	{
		// Any existing output is removed first; if the delete fails, the method stops before the
		// log is opened.
		if (File.Exists(mdbfile))
		{
			try
			{
				File.Delete(mdbfile);
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message,"Error-3001",MessageBoxButtons.OK,MessageBoxIcon.Error);
				oFormulario.Hide();
				return;
			}
		}
			
		LogWriter cLog = new LogWriter(mdbfile);
		cLog.Open();
		
		File.Copy(db, this.mdbfile, true);
		string sConector = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + this.mdbfile;
		OleDbConnection oConnection = null;
		OleDbDataAdapter oAdapterMDB = null;
		DataSet dsTabla = null;
		
		try
		{
			oConnection = new OleDbConnection(sConector);
			oConnection.Open();
		}
		catch(Exception ex)
		{
			MessageBox.Show(ex.Message ,"Error-3002",MessageBoxButtons.OK,MessageBoxIcon.Error);
			return;
		}
		OleDbCommand cmd = null;
		string sSelect = null;		
		dsTabla = new DataSet();		
			
		OleDbCommandBuilder builder = null;

		// A single DataSet, dsTabla, is shared by every table, with each table's data kept under
		// its FileName.
		foreach(TableInfo oItem in oTables) 
		{          	
        	cLog.Write(" ==========" + oItem.FileName + ".DB==============");
			if (!oItem.IsLoaded)
			{
				oFormulario.StatusLabel.Text = ("Loading ...");
				cLog.Write ("  Loading ...");
				
				TableLoader cLoad = new TableLoader();
				cLoad.LoadTable( oItem , null );
				
				oItem.IsLoaded = true;
			}
			
			/// Creacion de la tabla en la Base de Datos
			cLog.Write("  Creating Table ... ");
			try
			{
				String sqlCreateText = oItem.Header.CreateTableSql();
				cmd = new OleDbCommand(sqlCreateText, oConnection);
					
				cmd.ExecuteNonQuery();
				cmd = null;
			}			
			catch(Exception e)
			{
				cLog.Write("   Fail to create table " + oItem.Header.CreateTableSql());
				cLog.Write("   " + e.Message);
				cLog.Write(" ");
				// If table creation fails, the loop skips the data copy and also the cleanup at
				// the end of the loop, so that item keeps its Header and loaded state.
				continue;
			}
			/// Movimiento de datos
			cLog.Write("  Translating Data ... ");
			oFormulario.StatusLabel.Text = oItem.FileName;
			try
			{			
				// Any "]" is removed from the name so it cannot end the bracket quoting early.
				sSelect = ("select *  from [" + oItem.FileName.Replace("]", "") + "]");
				oAdapterMDB = new OleDbDataAdapter(sSelect, oConnection);
				builder = new OleDbCommandBuilder(oAdapterMDB);
				builder.QuotePrefix ="[";
				builder.QuoteSuffix = "]";
				
				// FillSchema gives the DataTable the target table's columns and keys before rows
				// are added.
				oAdapterMDB.FillSchema(dsTabla, SchemaType.Mapped, oItem.FileName);
				oAdapterMDB.Fill(dsTabla, oItem.FileName);
				
				DataTable tTableToUpdate = dsTabla.Tables[oItem.FileName];
				
				FixedList CurrentRecord = null;
				FieldValue CurrentColumn = null;
				DataRow myRow = null;
			
				for (int iRow = 0; iRow < oItem.Header.ColumnOrder.Length; iRow++) 
				{	
					// The loop runs over ColumnOrder, which is used as the row order: each entry
					// is an index into Records.
					CurrentRecord = ((FixedList)oItem.Header.Records[oItem.Header.ColumnOrder[iRow]]);
		
					/// Creates a new row
					myRow = tTableToUpdate.NewRow();
			
					/// Transfers row value to MDB.
					for (int iColumn = 0; iColumn < CurrentRecord.Items.Length; iColumn ++)  
					{							
						CurrentColumn = CurrentRecord.Items[iColumn];
						
						// Auto-increment and null fields are left unset, so the row keeps its
						// default for those columns.
						if (!CurrentColumn.IsAutoIncrement && !CurrentColumn.IsNull)
						{

							// Values are assigned by position, so the record's item order must
							// match the column order of the created table.
							myRow[iColumn] = CurrentColumn.Value;
						}
					}
					
					try { tTableToUpdate.Rows.Add(myRow);} 
					catch(Exception e)
					{ cLog.Write("  Error: " + e.Message); }
					/// Include only 10 first rows of the MDB. 
					if (!IsRegistered) 
					if (iRow >= 9)
					{
						cLog.Write("  Trial version lets you convert only 10 records. ");
						break;
					}
	
					oFormulario.RecordLabel.Text = "Record " + (iRow + 1) + " of " + oItem.Header.Records.Count;

					// An intermediate Update runs when iRow + 1 is 100, 201, 302 and so on.
					if ( ((iRow + 1) % 101) == 100) {
						oAdapterMDB.Update(dsTabla, oItem.FileName); 
					}
				}
				oAdapterMDB.Update(dsTabla, oItem.FileName); 
				// Clear removes the rows but keeps the table and its schema in the shared DataSet.
				dsTabla.Clear();
				
  				cLog.Write ("  Convert " + oItem.FileName + ".DB successfully");
  				cLog.Write ("");
  				
			}			
			catch( Exception e)
			{
				cLog.Write("  Error: " + e.Message); 
  				cLog.Write("  Fail to convert " + oItem.FileName + ".DB");
  				cLog.Write ("");
			}
			// Loaded records are released after both a successful and a failed copy, and IsLoaded
			// is reset so a later run loads the table again.
			oItem.Header.Records.Clear();
			oItem.Header.Records = null;
			oItem.Header = null;
			oItem.IsLoaded = false;
		}
		cLog.Close();
		oConnection.Close();
		oConnection = null;
        {
            // The log file is started through the shell so it opens in its associated program; a
            // failure to start it is ignored.
            Process browserProcess = new Process ();
                        browserProcess.EnableRaisingEvents = false;
                        browserProcess.StartInfo.FileName = cLog.FileName;
                        try 
                        {
                            browserProcess.Start ();
                        }
                        catch 
                        {
                        }

        }
	}
}
