using System;
using System.Collections;

/// <summary>
/// Parsed header and column layout of one table; feeds the Access DDL and insert statements built
/// below.
/// </summary>
public class DatabaseHeader {
   public short RecordSize;
   public short HeaderSize;
   public byte FileType;
   public byte MaxTableSize;
   public int NumRecords;
   public ushort NextBlock;
   public ushort FileBlocks;
   public ushort FirstBlock;
   public ushort LastBlock;
   public ushort Unknown12;
   public byte ModifiedFlags1;
   public byte IndexFieldNumber;
   public int PrimaryIndexWorkspace;
   public int UnknownPtr1A;
   public byte[] Unknown1E;
   public short NumFields;
   public short PrimaryKeyFields;
   public int Encryption1;
   public byte SortOrder;
   public byte ModifiedFlags2;
   public byte[] Unknown2B;
   public byte ChangeCount1;
   public byte ChangeCount2;
   public byte Unknown2F;
   public int TableNamePtrPtr;
   public int FieldInfoPtr;
   public byte WriteProtected;
   public byte FileVersionId;
   public ushort MaxBlocks;
   public byte Unknown3C;
   public byte AuxPasswords;
   public byte[] Unknown3E;
   public int CryptInfoStartPtr;
   public int CryptInfoEndPtr;
   public byte Unknown48;
   public int AutoIncValue;
   public byte[] Unknown4D;
   public byte IndexUpdateRequired;
   public byte[] Unknown50;
   public byte RefIntegrity;
   public byte[] Unknown56;
   public short FileVerId2;
   public short FileVerId3;
   public int Encryption2;
   public int FileUpdateTime;
   public ushort HiFieldId;
   public ushort HiFieldIdInfo;
   public short SometimesNumFields;
   public ushort DosCodePage;
   public byte[] Unknown6C;
   public short ChangeCount4;
   public byte[] Unknown72;
   public String TableName = null;

   public ColumnDefinition[] Columns;

   public DatabaseHeader() {
   }

   /// <summary>
   /// Version above 4 with file type 0, 2, 3 or 5 keeps its key in Encryption2; every other
   /// combination uses Encryption1.
   /// </summary>
   public int ActiveEncryption {
      get {
         if (FileVersionId > 4 && (FileType == 0 || FileType == 2 || FileType == 3 || FileType == 5))
            return Encryption2;
         return Encryption1;
      }
   }

   /// <summary>
   /// Uses the same version and file type test as ActiveEncryption, so the two always read the same
   /// field; a zero key means not encrypted.
   /// </summary>
   public bool IsEncrypted {
      get {
         if (FileVersionId > 4 && (FileType == 0 || FileType == 2 || FileType == 3 || FileType == 5))
            return Encryption2 != 0;
         return Encryption1 != 0;
      }
   }

   /// <summary>
   /// One "?" per column, comma separated, e.g. three columns give "?, ?, ?"; this must stay in
   /// step with ColumnNames so parameters line up with columns.
   /// </summary>
   public String CreateColumnPlaceholders() {
      String s = "";
      for (int i = 0; i < Columns.Length; i++) {
         s += "?";
         if (i != Columns.Length - 1) {
            s += ", ";
         }
      }
      return s;
   }

   /// <summary>
   /// Same order and separator as CreateColumnPlaceholders; an empty Columns array gives an empty
   /// string.
   /// </summary>
   public String ColumnNames() {
      String s = "";
      int i = 0;
      foreach (ColumnDefinition f in Columns) {
         s += f.QuotedName();
         if (i != Columns.Length - 1) {
            s += ", ";
         }
         i++;
      }
      return s;
   }

   public String CreateTableSql() {
      // Doubling "]" keeps a bracket in the table name from ending the quoted identifier early; a
      // null TableName throws here.
      String s = "Create table [" + this.TableName.Replace("]", "]]") + "](";
      int i = 0;
      foreach (ColumnDefinition f in Columns) {
         s += f.ToSqlDefinition();
         // Only the first column can get PRIMARY KEY inline, because Access allows one inline key;
         // a composite key is not expressed here.
         if (i == 0 && f.IsPrimaryKey) {
            s += " PRIMARY KEY ";
         }
         if (i != Columns.Length - 1) {
            s += ", ";
         }
         i++;
      }
      s += ")";
      return s;
   }

   /// <summary>
   /// Diagnostic dump to the console; the byte array fields print their type name, not their
   /// contents.
   /// </summary>
   public void PrintHeader() {
      Console.WriteLine("recordSize: " + RecordSize);
      Console.WriteLine("headerSize: " + HeaderSize);
      Console.WriteLine("fileType: " + FileType);
      Console.WriteLine("maxTableSize: " + MaxTableSize);
      Console.WriteLine("numRecords: " + NumRecords);
      Console.WriteLine("nextBlock: " + NextBlock);
      Console.WriteLine("fileBlocks: " + FileBlocks);
      Console.WriteLine("firstBlock: " + FirstBlock);
      Console.WriteLine("lastBlock: " + LastBlock);
      Console.WriteLine("unknown12x13: " + Unknown12);
      Console.WriteLine("modifiedFlags1: " + ModifiedFlags1);
      Console.WriteLine("indexFieldNumber: " + IndexFieldNumber);
      Console.WriteLine("primaryIndexWorkspace: " + PrimaryIndexWorkspace);
      Console.WriteLine("unknownPtr1A: " + UnknownPtr1A);
      Console.WriteLine("unknown1Ex20: " + Unknown1E);
      Console.WriteLine("numFields: " + NumFields);
      Console.WriteLine("primaryKeyFields: " + PrimaryKeyFields);
      Console.WriteLine("encryption1: " + Encryption1);
      Console.WriteLine("sortOrder: " + SortOrder);
      Console.WriteLine("modifiedFlags2: " + ModifiedFlags2);
      Console.WriteLine("unknown2Bx2C: " + Unknown2B);
      Console.WriteLine("changeCount1: " + ChangeCount1);
      Console.WriteLine("changeCount2: " + ChangeCount2);
      Console.WriteLine("unknown2F: " + Unknown2F);
      Console.WriteLine("tableNamePtrPtr: " + TableNamePtrPtr);
      Console.WriteLine("fldInfoPtr: " + FieldInfoPtr);
      Console.WriteLine("writeProtected: " + WriteProtected);
      Console.WriteLine("fileVersionID: " + FileVersionId);
      Console.WriteLine("maxBlocks: " + MaxBlocks);
      Console.WriteLine("unknown3C: " + Unknown3C);
      Console.WriteLine("auxPasswords: " + AuxPasswords);
      Console.WriteLine("unknown3Ex3F: " + Unknown3E);
      Console.WriteLine("cryptInfoStartPtr: " + CryptInfoStartPtr);
      Console.WriteLine("cryptInfoEndPtr: " + CryptInfoEndPtr);
      Console.WriteLine("unknown48: " + Unknown48);
      Console.WriteLine("autoIncVal: " + AutoIncValue);
      Console.WriteLine("unknown4Dx4E: " + Unknown4D);
      Console.WriteLine("indexUpdateRequired: " + IndexUpdateRequired);
      Console.WriteLine("unknown50x54:" + Unknown50);
      Console.WriteLine("refIntegrity: " + RefIntegrity);
      Console.WriteLine("unknown56x57: " + Unknown56);
      Console.WriteLine("fileVerID2: " + FileVerId2);
      Console.WriteLine("fileVerID3: " + FileVerId3);
      Console.WriteLine("encryption2: " + Encryption2);
      Console.WriteLine("fileUpdateTime: " + FileUpdateTime);
      Console.WriteLine("hiFieldID: " + HiFieldId);
      Console.WriteLine("hiFieldIDinfo: " + HiFieldIdInfo);
      Console.WriteLine("sometimesNumFields: " + SometimesNumFields);
      Console.WriteLine("dosCodePage: " + DosCodePage);
      Console.WriteLine("unknown6Cx6F: " + Unknown6C);
      Console.WriteLine("changeCount4: " + ChangeCount4);
      Console.WriteLine("unknown72x77: " + Unknown72);
   }
   /// <summary>
   /// Initial value 79 is kept as given; nothing in this class reads it.
   /// </summary>
   public int InitialSeed = 79;
   public int RowCounter = 0;
   public MemoFile IndexInfo = null;
   public ArrayList Records = new ArrayList();
   public int[] ColumnOrder = null;
}
