/*
 * Checks a license string held entirely in static state. Validate splits the string into a
 * customer number, a version and a key, and Initialize derives key words and hash seeds from a
 * dotted product code. genpass then reads a date from the key and picks four characters from the
 * version. ComputeLicenseKey serializes the key words, seeds, date and those characters into a
 * byte buffer, folds the buffer into an eight-byte hash, and interleaves its hex text with the
 * four characters; Validate sets LicResult to None only when that text equals the version. Every
 * member is static, so each call sees what earlier calls left behind, and Initialize must run
 * before ComputeLicenseKey.
 */
using System;

public  class LicenseManager
{
  private static string strVersion;
  private static string date;
  /// <summary>
  /// Today's date as an OLE Automation day number. Validate sets it and CheckLicense compares it
  /// with early.
  /// </summary>
  private static long stamp;
  private static string strLicResult;
  private static string strLicMsg;
  private static string strCustomerNo;
  private static string strLicKey;
  private static string nameHolder;
  private static ResultKind LicResult;
  public static long BuildNumber;
  /// <summary>
  /// Set by genpass to d*372 + m*31 + y from the key's date; for example 10-oct-2001 gives 3720 +
  /// 310 + 2001 = 6031.
  /// </summary>
  private static long early;
  private static char[] EvalArray    = "EVALUATION_ID_PLACEHOLDER".ToCharArray();
  private static char[] CorpLicArray = "CORPORATE_LICENSE_PLACEHOLDER".ToCharArray();

  /// <summary>
  /// Filled by setupMask from the dotted product code; InitData writes these values into the hash
  /// input.
  /// </summary>
  private static int[] key = new int[4];
  private static long[] mask = new long[4];

  /// <summary>
  /// Starting bytes of the hash state in bin2strSixteen; Initialize sets each one to a constant
  /// XORed with a fixed test value.
  /// </summary>
  private static int[] seed = new int[2];
  /// <summary>
  /// mconvert matches these without regard to case, and the matched index plus one becomes the
  /// month number.
  /// </summary>
  private static string[] myMonths  = {"jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec"};


  public static ResultKind Status
  {
    get
    {
      return LicResult;
    }
  }

  /// <summary>
  /// Runs only while LicResult is still default(ResultKind). The corporate key is always reported
  /// as licensed. Any other key is reported as expired, with LicResult set to Pair, when stamp is
  /// zero or greater than early.
  /// </summary>
  public static void CheckLicense()
  {
    
    if((LicResult == default(ResultKind))||(LicResult == default(ResultKind)))
    {
      if(strLicKey.Equals(new string(CorpLicArray)))
      {
        strLicMsg = "Licensed";
        return;
      }

      if((stamp == 0)||(stamp > early))
      {
        strLicMsg = "Expired";
        LicResult = ResultKind.Pair;
        return;
      }
      strLicMsg = "Expires " + strLicKey;
    }
  }

  /// <summary>
  /// Folds the first BitCount bytes of InPut into an eight-byte state, despite BitCount being a
  /// byte count. Each eight-byte block is XORed into the state, and RandomizeOut then mixes it. The
  /// final state is returned as 16 hex digits.
  /// </summary>
  private static string bin2strSixteen(byte[] InPut, int BitCount)
  {

    int wordCount = BitCount / 8;

    int bufferSize = 4104;
    byte[] tArray = new byte[bufferSize];   
    byte[] vData  = tArray;


    byte[] Data   = new byte[8];

    // A count that is not a multiple of eight is rounded up to whole blocks. The bytes are copied
    // into a zeroed buffer so the last block is padded with zeros; for example 20 bytes make three
    // blocks, the last holding 4 input bytes and 4 zeros.
    if(BitCount % 8 != 0)
    {
      wordCount = wordCount + 1;
      vData = tArray;
      if(bufferSize < (BitCount + 8)){
        vData = new byte[BitCount + 8];
      }
      for(int i=0; i<BitCount; i++){
        vData[i] = InPut[i];
      }
    }
    else
    {
      vData = InPut;
    }

    // The state starts from the serialized seeds, and rC is then reset so it indexes the input
    // blocks.
    int rC = 0;
    rC = SlideWord(seed[0], Data, rC);
    rC = SlideWord(seed[1], Data, rC);
    rC = 0;
    for(int i=0; i<wordCount; i++)
    {
      for(int j=0;j<8;j++)
      {
        Data[j] = (byte)(vData[j + rC] ^ Data[j]);
      }
      RandomizeOut(Data);
      rC = rC + 8;
    }
    return bin2str16(Data);

  }


  /// <summary>
  /// Mixes the eight bytes in place. a to d keep the first four bytes because those are overwritten
  /// first. Bytes 4 to 7 are each read before the line that overwrites them, so reordering these
  /// assignments changes every hash.
  /// </summary>
  private static void RandomizeOut(byte[] Data)
  {
    byte a = Data[0]; byte b = Data[1];
    byte c = Data[2]; byte d = Data[3];

    Data[0] = (byte)(( Data[7] + Data[4] )&255);
    Data[1] = (byte)(( Data[5] + d )&255);
    Data[2] = (byte)( ~( Data[4] + c )&255);
    Data[3] = (byte)(( a + Data[5] )&255);
    Data[4] = (byte)(( Data[6] + d )&255);
    Data[5] = (byte)( ~( b + Data[6] )&255);
    Data[6] = (byte)(( a  + Data[7] )&255);
    Data[7] = (byte)(( b + c )&255);

  }



  /// <summary>
  /// Interleaves the first four characters of iD and cNo, then appends the rest of iD. For example,
  /// iD 0123456789ABCDEF and cNo WXYZ give 0W1X2Y3Z456789ABCDEF. Non-empty arguments need at least
  /// four characters, and an empty argument yields an empty string.
  /// </summary>
  private static string regout(string iD, string cNo)
  {
    char[] aTemp = new char[100];
    int rr = 0;
    if((iD.Length!=0)&&(cNo.Length!=0))
    {
      int i;
      for(i=0;i<4;i++)
      {
        aTemp[rr] = iD[i];
        rr = rr + 1;
        aTemp[rr] = cNo[i];
        rr = rr + 1;
      }
      for(i = 4;i<iD.Length;i++)
      {
        aTemp[rr] = iD[i];
        rr = rr + 1;
      }
    }
    string hold = new string(aTemp,0,rr);
    return hold.Trim();

  }

  /// <summary>
  /// Writes the eight bytes as 16 upper-case hex digits, high nibble first, so 0x3A becomes 3A.
  /// </summary>
  private static string bin2str16(byte[] InPut)
  {

    string Key="0123456789ABCDEF";
    char[] wArray = new char[16];
    int rr = 0;
    for(int i=0; i<8; i++)
    {
      wArray[rr] = Key[(InPut[i] >> 4) & 0xF];
      rr = rr + 1;
      wArray[rr] = Key[(InPut[i] & 0xF)];
      rr = rr + 1;
    }

    string hold = new string(wArray);
    return hold;

  }

  /// <summary>
  /// Appends InWord's bytes to Data from index rr, low byte first, and returns the next free index.
  /// The second and third bytes are added only past their thresholds. The last test is true for
  /// every value below 4278967296, so each call in this class also writes bits 24 to 31; for
  /// example 74 writes 74 and then 0, which advances rr by 2.
  /// </summary>
  private static int SlideWord(long InWord, byte[] Data, int rr)
  {
    Data[rr] = (byte)(InWord & 0xFF);
    rr = rr + 1;
    if((InWord > 255)||(InWord < -256))
    {
      Data[rr] = (byte)((InWord >> 8) & 0xFF);
      rr = rr + 1;
    }
    if((InWord > 32000)||(InWord < -32000))
    {
      Data[rr] = (byte)((InWord >> 16) & 0xFF);
      rr = rr + 1;
    }
    if((InWord > 16000000)||(InWord < 4278967296L))
    {
      Data[rr] = (byte)( ( InWord >> 24 ) & 0xFF );
      rr = rr + 1;
    }
    return rr;
  }

  /// <summary>
  /// Serializes a day-month-year string: day and year go through SlideWord, followed by the raw
  /// codes of the first three month characters. For 21-xxx-1978 the parts are 21, 1978 and xxx, and
  /// the year becomes 78.
  /// </summary>
  private static int DateConvert(string instrDate, byte[] Data, int rr)
  {
    int iDay = 1;
    int iYear = 1;
    string[] mDate = new string[3];
    DivStr(instrDate, mDate, 3,'-');
    // hold as string ie 10-OCT-2001

    try
    {

      // If the year text is not a number, the day is never parsed and both values stay 1.
      iYear = Convert.ToInt32(mDate[2]);
      iDay = Convert.ToInt32(mDate[0]);
    }
    catch
    {


    }

    if(iYear > 1900)
    {
      iYear = iYear - 1900;
    }



    // The month part needs at least three characters, and they are written as character codes, not
    // as a month number.
    int iMonth = mDate[1][0];
    int dMonth = mDate[1][1];
    int yMonth = mDate[1][2];

    rr = SlideWord(iDay, Data, rr);
    rr = SlideWord(iYear, Data, rr);
    Data[rr] = (byte)iMonth;
    rr = rr + 1;
    Data[rr] = (byte)dMonth;
    rr = rr + 1;
    Data[rr] = (byte)yMonth;
    rr = rr + 1;

    return rr;

  }

  /// <summary>
  /// Builds the hash input in this order: InitData's words, a zero word, the bytes of nameHolder,
  /// the seeds 23 and 74, the date from DateConvert, and four characters of inKey. A key shorter
  /// than four characters is replaced with FFFF both in the input and in the final interleave.
  /// </summary>
  public static string ComputeLicenseKey(string inKey)
  {

    byte[] Data = new byte[4097];
    int rr = 0;

    int[] s = new int[2];
    int vsname = 0;
    string nn = inKey;

    s[0] = 23;
    s[1] = 74;

    rr = InitData(Data, rr);
    rr = SlideWord(vsname, Data, rr);


    int iUserNameLength = nameHolder.Length;
    int i = 0;
    for(i = 0; i<iUserNameLength; i++)
    {
      Data[rr] = (byte)nameHolder[i];   
      rr = rr + 1;
    }
    // rr moves on again by the name length, so that many untouched zero bytes are hashed between
    // the name and the seeds; the four key characters get the same skip. Changing either step
    // changes every computed key.
    rr = rr + iUserNameLength;


    rr = SlideWord(s[0], Data, rr);
    rr = SlideWord(s[1], Data, rr);
    rr = DateConvert(date, Data, rr);
    if(nn.Length < 4)
    {
      nn = "FFFF";
      inKey = "FFFF";
    }

    for(int j=0; j<4; j++)
    {
      Data[rr] = (byte)nn[j];
      rr = rr + 1;
    }
    rr = rr + 4;
    string outcome = regout(bin2strSixteen(Data, rr), inKey);
    return outcome.Trim();
  }

  /// <summary>
  /// Starts the buffer with a fixed constant followed by the four key values from setupMask.
  /// </summary>
  private static int InitData(byte[] Data, int rr)
  {

    rr = SlideWord(2996370953L, Data, rr);
    for(int lpp=0; lpp<4; lpp++)
    {
      rr = SlideWord(key[lpp], Data, rr);
    }
    return rr;
  }

  private static void setupMask(string productCode, int[] mask)
  {
    int vhold = 0;
    int vIn = 0;
    int[] tempArray = new int[4];
    vIn = 0;
    int p;
    byte dot = (byte)'.';
    while( (p = productCode.IndexOf((char)dot, vIn)) != -1)
    {
      try
      {
        string xx = productCode.Substring(vIn, p-vIn);
        // if wide open
        if(xx[0] == '*')
        {
          // set tempArray to wide open
          tempArray[vhold] = -1;
        }
        // else store the count
        else
        {
          tempArray[vhold] = int.Parse(xx);
        }
        vhold = vhold + 1;
        vIn = p + 1;
      }
      catch
      {
      }
    }

    try
    {
      string xx = productCode.Substring(vIn);
      if(xx[0] == '*')
      {
        tempArray[vhold] = -1;
      }
      else
      {
        tempArray[vhold] = int.Parse(xx);
      }
      vhold = vhold + 1;
    }
    catch
    {
    }



    int i;
    for(i = 0;i<vhold-1;i++)
    {
      mask[i] = (short)tempArray[i];
    }
    // check for * (wide open) values
    switch(vhold)
    {
      case 2:
        if(tempArray[1] == -1)
        {
          mask[3] = mask[2] = mask[1] = vhold = -1;
        }
        else
        {
          mask[1] = (short)(( tempArray[1] & 0xff0000 ) >> 16);
          mask[2] = (short)(( tempArray[1] & 0x00ff00 ) >> 8);
          mask[3] = (short)(  tempArray[1] & 0x0000ff);
        }
        break;
      case 3:
        if(tempArray[2] == -1)
        {
          mask[3] = mask[2] = vhold = -1;
        }
        else
        {
          mask[2] = (short)((tempArray[2] & 0x00ff00)>>8);
          mask[3] = (short)(tempArray[2] & 0x0000ff);
        }
        break;
      case 4:
        mask[3] = (short)(tempArray[3]);
        break;
      default:
        mask[0] = mask[1] = mask[2] = mask[3] = 0;
        break;

    }
  }


  /// <summary>
  /// For a key other than the corporate one, parses a day-month-year date such as 10-oct-2001 into
  /// early. In every case it returns characters 1, 3, 5 and 7 of the version, so A1B2C3D4 gives
  /// 1234. A version shorter than eight characters throws, and Validate's outer catch absorbs the
  /// exception.
  /// </summary>
  private static string genpass()
  {

    int mn = 0;

    if(!strLicKey.Equals(new string(CorpLicArray)))
    {

      mn = strLicKey.IndexOf("-");
      string day    = null;
      int MS = 0;

      if(mn != -1)
      {
        day = strLicKey.Substring(MS, mn);
        MS = mn + 1;
      }

      mn = strLicKey.IndexOf("-", MS);
      string month    = null;
      if(mn != -1)
      {
        month = strLicKey.Substring(MS, mn-MS);
        MS = mn + 1;
      }
      string year    = strLicKey.Substring(MS);

      month = mconvert( month);
      int y = Int32.Parse(year);
      int m = Int32.Parse(month); //number
      int d = Int32.Parse(day); //number
      early = d*372 + m*31 + y;
    }

    char[] ozz = new char[4];

    ozz[0] =  strVersion[1];
    ozz[1] =  strVersion[3];
    ozz[2] =  strVersion[5];
    ozz[3] =  strVersion[7];
    return new string(ozz);

  }

  /// <summary>
  /// Splits tekst at scheidChar into at most aantal parts, treating a run of separators as one and
  /// allowing a part in double quotes. It returns how many parts were stored. For example,
  /// 10-OCT-2001 with '-' stores 10, then OCT, then 2001 after the last separator, and returns 3.
  /// </summary>
  private static int DivStr(string tekst, string[] btekst, int aantal, char scheidChar)
  {
    int pt = 0;
    char tmp = tekst[0];
    char scheid;
    byte start;
    bool dubbel;
    int from;


    // start is the ScanStr mode: 1 looks for the next separator and 2 skips over separators.
    // dubbel is true while the end of a part is still being sought.
    if(tmp == '"')
    {
      scheid = '"'; start = 1; dubbel = true;
      from = 1;
    }
    else if( (scheidChar == ' ') && Char.IsWhiteSpace(tmp))
    {
      scheid = ' '; start = 2; dubbel = false;
      from = 0;
    }
    else if(tmp == scheidChar)
    {
      scheid = scheidChar; start = 2; dubbel = false;
      from = 0;
    }
    else
    {
      scheid = scheidChar; start = 1; dubbel = true;
      from = 0;
    }

    // Scanning starts at 1 because the first character has already been classified.
    int pos = 1;
    while(pt < aantal)
    {
      pos = ScanStr(tekst, pos, scheid, start);
      if(pos == -1)
      {
        // When no separator remains, an open part runs to the end of the text, but an unclosed
        // quoted part is dropped.
        if(dubbel && scheid!='"')
        {
          CopyStr(tekst, btekst, pt, from, tekst.Length-1);
          pt++;
        }
        break;
      }
      else
      {
        if(dubbel)
        {
          CopyStr(tekst, btekst, pt, from, pos-1);
          pt++;
          pos++;

          dubbel = false; start = 2;
          if(scheid=='"')
          {
            scheid = scheidChar;
          }
        }
        else
        {
          from = pos;
          dubbel = true; start = 1;
          if(tekst[pos]=='"')
          {
            scheid = '"';
            from = from + 1;
          }
          pos++;
        }
      }
    }

    return pt;
  }

  /// <summary>
  /// Returns the index of the first character from start onward that matches chr (mode 1) or
  /// differs from it (mode 2), with a space standing for any whitespace. Returns -1 when start is
  /// past the end or no character qualifies.
  /// </summary>
  private static int ScanStr(string s, int start, char chr, int mode)
  {
    int ss = s.Length;
    if(start > ss-1)
    {
      return -1;
    }
    else
    {

      for(int x = start; x< ss; x++)
      {
        char karP = s[x];
        if(mode == 1)
        {
          if(chr==' ')
          {
            if(Char.IsWhiteSpace(karP))
            {
              return x;
            }
          }
          else
          {
            if(karP == chr)
            {
              return x;
            }
          }
        }
        else if(mode == 2)
        {
          if(chr == ' ')
          {
            if(!Char.IsWhiteSpace(karP))
            {
              return x;
            }
          }
          else
          {
            if(karP!=chr)
            {
              return x;
            }
          }
        }
      }
    }
    return -1;
  }

  /// <summary>
  /// Stores the inclusive range from..to in slot pt, or null when the range is empty. An
  /// out-of-range substring leaves the slot unchanged.
  /// </summary>
  private static void CopyStr(string tekst, string[] btekst, int pt, int from, int to)
  {
    if(to-from < 0)
    {
      btekst[pt] = null;
    }
    else
    {
      try
      {
        btekst[pt] = tekst.Substring(from, to+1-from);
      }
      catch
      {
      }
    }
  }


  /// <summary>
  /// Two fixed customer values map to fixed dotted codes, and any other value uses
  /// getMachineAddress.
  /// </summary>
  private static string getProductId()
  {
    if(strCustomerNo.Equals("Delphi2CS"))
    {
      return "888.100.888.486";
    }
    else if(strCustomerNo.Equals(new string(EvalArray)))
    {
      return "127.0.0.4";
    }
    else
    {
      string ipAddress;
      ipAddress = getMachineAddress();
      if( ipAddress == null )
      {
        return null;
      }
      else
      {
        return ipAddress;
      }
    }
  }

  private static string getMachineAddress()
  {
    return "127.0.0.1";
  }

  /// <summary>
  /// Resets the key words, the default date and the seeds, all of which ComputeLicenseKey reads.
  /// </summary>
  public static void Initialize(string intProductId)
  {
    if(intProductId.Equals("Delphi2CS"))
    {
      intProductId = "888.100.888.486";
    }

    key = new int[4];

    setupMask(intProductId, key);

    mask = new long[4];
    mask[0] = 0L;
    mask[1] = 0L;
    mask[2] = 0L;
    mask[3] = 0L;

    date = "21-xxx-1978";

    int[] test = new int[2];
    seed = new int[2];
    test[0] = seed[0] = 112219556;
    test[1] = seed[1] = 212852737;
    int TestKey=809363331;
    seed[0] = 112219556 ^ TestKey;
    seed[1] = 212852737 ^ TestKey;
  }

  /// <summary>
  /// Text that is not a month abbreviation, such as 10, is returned unchanged so that numeric
  /// months still parse.
  /// </summary>
  private static string mconvert(string theMonth)
  {
    for(int month=0; month<12; month++)
    {
      if((theMonth.ToLower()).Equals(myMonths[month].ToLower()))
      {
        return (month+1).ToString();
      }
    }
    return theMonth;
  }

  /// <summary>
  /// ANY keeps Initialize's default date; any other stamp replaces it.
  /// </summary>
  public static void Activate(string intProductId, string intDateStamp)
  {

    System.DateTime dt = System.DateTime.Today;

    int t_day = dt.Day;
    int t_mon = dt.Month;
    int t_year = dt.Year;

    Initialize(intProductId);
    if(intDateStamp.Equals("ANY"))
    {
      return;
    }
    date = intDateStamp;
  }

  /// <summary>
  /// Expects a customer number, a version and a key separated by spaces, with the key being
  /// everything after the second space. Any exception is swallowed and leaves LicResult as it was.
  /// </summary>
  public static void Validate(string finalString)
  {
    try
    {
      stamp = (int)DateTime.Today.ToOADate();
      string estring = finalString.Trim();
      int as1 = estring.IndexOf(" ");
      if( as1 != -1 )
      {
        strCustomerNo = estring.Substring(0, as1);
        estring = estring.Substring(as1 + 1).Trim();
      }
      as1 = estring.IndexOf(" ");
      if( as1 != -1 )
      {
        strVersion = estring.Substring(0, as1);
        strLicKey = estring.Substring(as1 + 1).Trim();

      }
      // Because these fields are static, values left by an earlier call count as present here.
      if( ( strCustomerNo == null ) || ( strVersion == null ) || ( strLicKey == null ) ) 
      {
        LicResult = ResultKind.Single;
        return;
      }

      Initialize(getProductId());

      // A dated key doubles as the date serialized into the hash, while the corporate key keeps
      // the default date.
      if(!strLicKey.Equals(new string(CorpLicArray)))
      {
        date = strLicKey;
      }
      string trialDay = genpass();

      try
      {
        // The four version characters are read as hex, and any value above 46696 is rejected. Text
        // that is not hex only sets BuildNumber to zero, and checking continues.
        BuildNumber = Convert.ToInt32(trialDay, 16);
        if(BuildNumber > 46696)
        {
          LicResult = ResultKind.Single;
          return;
        }

      }
      catch
      {
        BuildNumber = 0; 
      }

      // The version must equal the hash computed from its own selected characters.
      strLicResult = ComputeLicenseKey(trialDay).Trim();
      if(strLicResult.Equals(strVersion))
      {
        LicResult = ResultKind.None;
        CheckLicense();
      }
      else
      {
        LicResult = ResultKind.Single;
      }
    }
    catch
    {
    }
  }
}
