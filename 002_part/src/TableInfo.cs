using System;

/// <summary>
/// One source table file as listed in the UI, holding its parsed header once loaded.
/// </summary>
public class TableInfo {
   private System.String fileName;
   private System.String filePath;
   private bool isLoaded;
   private DatabaseHeader header;
   private String label = null;

   public TableInfo(String name) {
      isLoaded = false;
      filePath = name;
      // The file name without extension serves as the display text through ToString.
      fileName = System.IO.Path.GetFileNameWithoutExtension(name);
   }

   public String Label {
      get {
         return label;
      }
      set {
         label = value;
      }
   }

   public String FileName {
      get {
         return fileName;
      }
   }

   public String FilePath {
      get {
         return filePath;
      }
   }

   public DatabaseHeader Header {
      get {
         return header;
      }
      set {
         header = value;
      }
   }

   /// <summary>
   /// Header must be set before this call or header.Columns throws; each row has four cells
   /// matching ToDisplayRow.
   /// </summary>
   public void FillListView(System.Windows.Forms.ListView lvw) {
      lvw.Items.Clear();
      foreach (ColumnDefinition t in header.Columns) {
         lvw.Items.Add(new System.Windows.Forms.ListViewItem(t.ToDisplayRow()));
      }
   }

   public override System.String ToString() {
      return fileName;
   }

   public bool IsLoaded {
      get {
         return isLoaded;
      }
      set {
         isLoaded = value;
      }
   }
}
