/*
 * Turns a colour name from form or source text into the C# expression text for the same colour.
 * Two parallel string arrays, filled once by the static constructor, hold lower-case names and, at
 * the same index, the replacement text. MapColorName scans the first array and returns the
 * matching entry of the second. Names that match nothing come back unchanged, so callers can pass
 * any identifier through it.
 */
using System;
using System.Drawing;
using D2CS.Vcl.Controls;
using D2CS.Vcl.StdConvs;
using D2CS.Vcl.Graphics;
using D2CS.Vcl.Forms;
using D2CS.Vcl.Windows;
using D2CS;

public class ColorNameMapper {
  public ColorNameMapper() {
  }
  /// <summary>
  /// Matching ignores case because the input is lowered and every stored name is lower case. For
  /// example "clRed" becomes "clred", matches index 17 and yields "System.Drawing.Color.Red". A
  /// null name throws on the ToLower call.
  /// </summary>
  public static string MapColorName(string name) {
    string lowered = name.ToLower();
    // The scan runs in table order and the first match wins, so for a name stored twice the
    // earlier index decides the result.
    for(int i = 0; i < colorNames.Length; i++) {
      if(lowered.Equals( colorNames[i])) {
        return colorValues[i];
      }
    }
    // When nothing matches, the caller's own text is returned with its own casing; for example
    // "clFoo" stays "clFoo".
    return name;
  }
  /// <summary>
  /// Lower-case source names. Position i pairs with colorValues[i], so both arrays must keep the
  /// same length and order.
  /// </summary>
  private static string[] colorNames;
  /// <summary>
  /// Replacement expressions as C# source text, not Color values; each is emitted exactly as
  /// written.
  /// </summary>
  private static string[] colorValues;
  /// <summary>
  /// Runs once before the first use of MapColorName and builds both tables. A name added to one
  /// array needs its partner at the same index in the other, with both sizes raised to match.
  /// </summary>
  static ColorNameMapper() {
    string[] values = new string[51];
    values[0] = "clnone";
    values[1] = "claqua";
    values[2] = "clblack";
    values[3] = "clblue";
    values[4] = "clcream";
    values[5] = "cldkgray";
    values[6] = "clfuchsia";
    values[7] = "clgray";
    values[8] = "clgreen";
    values[9] = "cllime";
    values[10] = "clltgray";
    values[11] = "clmaroon";
    values[12] = "clmedgray";
    values[13] = "clmoneygreen";
    values[14] = "clnavy";
    values[15] = "clolive";
    values[16] = "clpurple";
    values[17] = "clred";
    values[18] = "clsilver";
    values[19] = "clskyblue";
    values[20] = "clteal";
    values[21] = "clwhite";
    values[22] = "clyellow";
    // From here the names are system colours, which map to SystemColors members and so follow the
    // system's settings rather than a fixed value.
    values[23] = "clscrollbar";
    values[24] = "clbackground";
    values[25] = "clactivecaption";
    values[26] = "clinactivecaption";
    values[27] = "clmenu";
    values[28] = "clwindow";
    values[29] = "clwindowframe";
    values[30] = "clmenutext";
    values[31] = "clwindowtext";
    values[32] = "clcaptiontext";
    values[33] = "clactiveborder";
    values[34] = "clinactiveborder";
    values[35] = "clappworkspace";
    values[36] = "clhighlight";
    values[37] = "clhighlighttext";
    values[38] = "clbtnface";
    values[39] = "clbtnshadow";
    values[40] = "clgraytext";
    values[41] = "clbtntext";
    values[42] = "clinactivecaptiontext";
    values[43] = "clbtnhighlight";
    values[44] = "clinfotext";
    values[45] = "clinfobk";
    values[46] = "clgradientactivecaption";
    values[47] = "clactivecaption";
    values[48] = "clgradientinactivecaption";
    values[49] = "clinactivecaption";
    values[50] = "cldefault";
    colorNames = values;
    values = new string[51];
    values[0] = "System.Drawing.Color.Empty";
    values[1] = "System.Drawing.Color.Aqua";
    values[2] = "System.Drawing.Color.Black";
    values[3] = "System.Drawing.Color.Blue";
    values[4] = "System.Drawing.Color.MintCream";
    values[5] = "System.Drawing.Color.DarkGray";
    values[6] = "System.Drawing.Color.Fuchsia";
    values[7] = "System.Drawing.Color.Gray";
    values[8] = "System.Drawing.Color.Green";
    values[9] = "System.Drawing.Color.Lime";
    values[10] = "System.Drawing.Color.LightGray";
    values[11] = "System.Drawing.Color.Maroon";
    // clMedGray has no named .NET colour, so it is given by its red, green and blue.
    values[12] = "System.Drawing.Color.FromArgb(160, 160, 164)";
    values[13] = "System.Drawing.Color.MediumSeaGreen";
    values[14] = "System.Drawing.Color.Navy";
    values[15] = "System.Drawing.Color.Olive";
    values[16] = "System.Drawing.Color.Purple";
    values[17] = "System.Drawing.Color.Red";
    values[18] = "System.Drawing.Color.Silver";
    values[19] = "System.Drawing.Color.SkyBlue";
    values[20] = "System.Drawing.Color.Teal";
    values[21] = "System.Drawing.Color.White";
    values[22] = "System.Drawing.Color.Yellow";
    values[23] = "System.Drawing.SystemColors.ScrollBar";
    values[24] = "System.Drawing.SystemColors.Desktop";
    values[25] = "System.Drawing.SystemColors.ActiveCaption";
    values[26] = "System.Drawing.SystemColors.InactiveCaption";
    values[27] = "System.Drawing.SystemColors.Menu";
    values[28] = "System.Drawing.SystemColors.Window";
    values[29] = "System.Drawing.SystemColors.WindowFrame";
    values[30] = "System.Drawing.SystemColors.MenuText";
    values[31] = "System.Drawing.SystemColors.WindowText";
    values[32] = "System.Drawing.SystemColors.CaptionText";
    values[33] = "System.Drawing.SystemColors.ActiveBorder";
    values[34] = "System.Drawing.SystemColors.InactiveBorder";
    values[35] = "System.Drawing.SystemColors.AppWorkspace";
    values[36] = "System.Drawing.SystemColors.Highlight";
    values[37] = "System.Drawing.SystemColors.HighlightText";
    values[38] = "System.Drawing.SystemColors.Control";
    values[39] = "System.Drawing.SystemColors.ControlDark";
    values[40] = "System.Drawing.SystemColors.GrayText";
    values[41] = "System.Drawing.SystemColors.ControlText";
    values[42] = "System.Drawing.SystemColors.InactiveCaptionText";
    values[43] = "System.Drawing.SystemColors.ControlHighlight";
    values[44] = "System.Drawing.SystemColors.InfoText";
    values[45] = "System.Drawing.SystemColors.Info";
    values[46] = "System.Drawing.SystemColors.GradientActiveCaption";
    values[47] = "System.Drawing.SystemColors.ActiveCaption";
    values[48] = "System.Drawing.SystemColors.GradientInactiveCaption";
    values[49] = "System.Drawing.SystemColors.InactiveCaption";
    // clDefault maps to itself in mixed case, so any casing of that name comes back as "clDefault"
    // rather than as a .NET colour.
    values[50] = "clDefault";
    colorValues = values;
  }
}
