/*
 * Converts a binary form (DFM) stream into its textual form and writes the result to a .txt file
 * under AppPaths.pathOfOutput. Convert opens the input and skips the resource header with
 * ReadHeader. It then consumes the four signature bytes in dfmTo and lets parseDfmDataInFile write
 * the object tree. Reading relies on peeking: fetchByte looks at the next type tag without moving
 * the stream, and the reader chosen for that tag consumes it. All readers and writers share the
 * BinaryReader, the StreamWriter and the tabs counter, which nested lists, strings, binary blocks
 * and objects raise and lower to set indentation.
 */
using System;
using System.IO;
using System.Text;


	public partial class DfmConverter
	{
		private const string CRLF = "\r\n" ;

		// 枚举类型
		// Delphi5 associates a type tag (a single byte value) with the
		// binary type value in the DFM file.	The tag indicates the type
		// of value, and the format of data that encodes the value.
		public enum ValueTag : int
		{
			Null			 =  0,
			List			 =  1,
			Int8			 =  2,
			Int16			 =  3,
			Int32 			 =  4,
			Extended		 =  5,
			ShortString		 =  6,
			Ident			 =  7,
			False			 =  8,
			True			 =  9,
			Binary			 = 10,
			Set				 = 11,
			LongText		 = 12,
			Nil				 = 13,
			ItemList		 = 14,
			Single			 = 15,
			Currency		 = 16,
			Date			 = 17,
			WideText		 = 18,
			Int64			 = 19,
			Utf8Text		 = 20,
			Double			 = 21
		} ;

		/// <summary>
		/// Only used to choose the keyword WriteObjectHeader writes; GetInheritedKeyWord maps the
		/// prefix flags onto these values.
		/// </summary>
		public enum ObjectPrefix : int
		{
			Inherited		 = 0,
			Indexed			 = 1,
			Inline			 = 2,
			Object			 = 3
		}

		// DFM	File	Header
		// The object data begins with the four bytes $54 $50 $46 $30,
		// which spell the string "TPF0".
		private const UInt32 DFM_HEADER = 0x30465054;

		private string	dfmFileName ;
		BinaryReader	dfmfile = null;
		StreamWriter	dfmtxt = null;

		/// <summary>
		/// Nesting depth; WriteIndent writes one pair of spaces less than this value.
		/// </summary>
		int				tabs = 0 ;

		public string		outputPath = null ;

		public DfmConverter(string filePath)
		{
			dfmFileName = filePath ;
			tabs = 0;
		}

		public void	Convert()									// Convert	a DFM	to TXT
		{		
			try 
			{
				FileInfo	havedFile = new FileInfo(dfmFileName);
				dfmfile = new BinaryReader(havedFile.OpenRead(), Encoding.Default);

				// pathOfOutput is joined without a separator, so it has to end with one;
				// "Form1.dfm" becomes pathOfOutput + "Form1.dfm.txt".
				outputPath = AppPaths.pathOfOutput + Path.GetFileName(dfmFileName) + ".txt";
				if(File.Exists(outputPath)) File.Delete(outputPath);

				// Must come before dfmTo and the parse, because it positions the stream at the
				// start of the form data.
				ReadHeader() ;

				FileInfo	file = new	FileInfo(outputPath) ;
				if(file.Exists)	file.Delete() ;

				dfmtxt = new StreamWriter(file.OpenWrite(), Encoding.Default);
				dfmTo() ;
				parseDfmDataInFile() ;
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if (dfmfile != null)	 dfmfile.Close();
				if (dfmtxt !=	null)	 dfmtxt.Close();
			}
		}

		void GetInheritedKeyWord(ref ObjectPrefix bv,ref int imgIndex)
		{
			// The byte is only peeked, so an object with no prefix loses nothing and keeps the
			// caller's default.
			byte aByte ;
			aByte = fetchByte() ;
			// A high nibble of 0xF0 marks a prefix byte whose low nibble holds flags (1 inherited,
			// 2 child position, 4 inline); without it the caller's default of Object stays.
			if ((aByte & 0xF0) == 0xF0)
			{
				aByte = dfmfile.ReadByte() ;
				if((aByte & 0x02) != 0)
				{
					// A child-position flag means the position follows as a tagged integer right
					// after the prefix byte.
					imgIndex = getInt();
				}
				// Flags are checked in the order inherited, inline, indexed. 0xF2 yields Indexed
				// with its position, while 0xF3 reads the position but reports Inherited.
				if((aByte & 0x01) != 0) bv = ObjectPrefix.Inherited;
				else if((aByte & 0x04) != 0) bv = ObjectPrefix.Inline;
				else if((aByte & 0x02) != 0) bv = ObjectPrefix.Indexed;
			}
		}

		/// <summary>
		/// Writes one property as "Name = value"; the name is a length-prefixed string with no type
		/// tag.
		/// </summary>
		void ouputObject()
		{
			WriteIndent();
			string n ;
			n = getStr();
			stw(n);
			stw(" = ");
			getValue();
			stw(CRLF);
		}

		void dfmTo()								// Read the TPF0 signature
		{
			int pf0Offset = 0 ;
			// Reads and discards the signature, leaving the stream on the first object's prefix or
			// class name.
			pf0Offset = dfmfile.ReadInt32();
			if (pf0Offset == DFM_HEADER){}
		}

		// Program Functions
		private byte	fetchByte()
		{
			// Restoring the position turns the read into a peek; at end of stream ReadByte throws
			// EndOfStreamException.
			long	rp = dfmfile.BaseStream.Position ;
			byte	rb = dfmfile.ReadByte() ;
			dfmfile.BaseStream.Position = rp ;
			return rb ;
		}

		private byte	getByte()
		{
			return dfmfile.ReadByte();
		}

		private double decodeDouble(byte[] _data)
		{
			// The ten bytes are an 80-bit extended value: eight mantissa bytes, whose explicit
			// integer bit the mask clears (-129 is ~0x80), then a sign and 15-bit exponent.
			// Shifting right by 11 keeps the top 52 fraction bits.
			long num1 = (((long) _data[0]) << 0) | (((long) _data[1]) << 8) | (((long) _data[2]) << 16) | (((long) _data[3]) << 24) | (((long) _data[4]) << 0x20) | (((long) _data[5]) << 40) | (((long) _data[6]) << 0x30) | ((((long) _data[7]) & -129) << 0x38);
			long num2 = num1 >> 11;
			int num3 = (_data[8] | (_data[9] << 8));
			if ((num2 == 0) && (num3 == 0))
			{
				return 0.0;
			}
			int num4 = num3 >> 15;
			// Rebiases the exponent from 16383 to 1023. For 1.0 the mantissa is 0x8000000000000000
			// and the exponent 0x3FFF, so the fraction becomes 0 and the exponent 0x3FF, giving
			// bits 0x3FF0000000000000.
			num3 = (num3 & 0x7fff) - 0x3fff;
			long bitZero = ((((long) num4) << 0x3f) | (((long)(num3 + 0x3ff)) << 0x34)) | num2;
			return BitConverter.Int64BitsToDouble(bitZero);
		}

		public void	WriteIndent()
		{
			// The loop starts at 1, so tabs 1 writes nothing and tabs 3 writes four spaces.
			for (int	i = 1 ; i < tabs ; i	+= 1)
			{
				dfmtxt.Write("  ");
			}
		}
		private void	stw(string	rws)
		{
			dfmtxt.Write(rws);
		} 

		// Binary data as a text form writes it: upper-case hex digits, no separators
		private string	toHexText(byte[]	data)
		{
			return BitConverter.ToString(data).Replace("-", "");
		}

		private void	CRLFln()
		{
			dfmtxt.WriteLine("");
			WriteIndent();
		}

		// Read	a	float
		public double ReadExtended()
		{
			// Values not tagged Extended are read as integers through convert.
			ValueTag v = (ValueTag)fetchByte();
			if(ValueTag.Extended == v)
			{
				getByte() ;
				byte[] _data = dfmfile.ReadBytes(10);
				return decodeDouble(_data);
			}
			else
				return convert();

		}
		public float ReadSingle()
		{
			ValueTag v = (ValueTag)fetchByte();
			if(ValueTag.Single == v)
			{
				getByte() ;
				return dfmfile.ReadSingle();
			}
			else
				return convert();
		}
		public double ReadDouble()
		{
			ValueTag v = (ValueTag)fetchByte();
			if(ValueTag.Currency == v)
			{
				getByte() ;
				return dfmfile.ReadDouble();
			}
			else
				return convert();
		}

		public double ReadDate()
		{
			ValueTag v = (ValueTag)fetchByte();
			if(ValueTag.Date == v)
			{
				getByte() ;
				return dfmfile.ReadDouble();
			}
			else
				return convert();
		}

		/// <summary>
		/// Consumes the tag. An Ident is a length-prefixed name and the other listed tags are fixed
		/// words; any other tag returns null, which StreamWriter.Write writes as nothing.
		/// </summary>
		private string GetTrueFalseNull()
		{
			int _size = 0;
			ValueTag vt = (ValueTag)getByte();

			switch (vt)
			{
				case ValueTag.Ident:
					_size = dfmfile.ReadByte();
					char[] chars = dfmfile.ReadChars(_size);
					return new string(chars);
				case ValueTag.False: return "False";
				case ValueTag.True: return "True";
				case ValueTag.Nil: return "Nil";
				case ValueTag.Null: return "Null";
			}
			return null;
		}

		private int getInt()
		{
			// Int8 is sign-extended by hand, so 0xFF reads as -1; any unlisted tag returns 0 after
			// consuming only the tag.
			byte	bvt = getByte();
			switch ((ValueTag)bvt)
			{
				case ValueTag.Int8:
					int valueSMALLInt = dfmfile.ReadByte();
					if((valueSMALLInt & 0x80) != 0)
					{
						valueSMALLInt -= 256 ;
					}
					return valueSMALLInt;
				case ValueTag.Int16:
					return	dfmfile.ReadInt16();
				case ValueTag.Int32:
					return dfmfile.ReadInt32();
			}
			return 0;
		}
		
		private string	getStr() 
		{
			// A zero length yields "", which the Set reader uses as its end marker.
			int	len = dfmfile.ReadByte();
			char[]	step_1 = dfmfile.ReadChars(len);
			return	new string(step_1);
		}

		private string	getString() 
		{
			int	_size = 0 ;
			// getString and GetUTFData hand each other only the tags the other one handles, so
			// their mutual calls stop after one hop. Tags other than ShortString and LongText
			// leave the size at 0 and give an empty string.
			ValueTag rt = (ValueTag)fetchByte() ;
			if((rt == ValueTag.WideText)||(rt == ValueTag.Utf8Text))
			{
				return GetUTFData();
			}
			getByte() ;
			if(rt == ValueTag.ShortString)
			{
				_size = dfmfile.ReadByte();
			}
			else if(rt == ValueTag.LongText)
			{
				_size = dfmfile.ReadInt32();
			}

			byte[]	step_1 = dfmfile.ReadBytes(_size);
            return Encoding.Default.GetString(step_1, 0, _size);
		}

		private long	convert()
		{
			byte bvt = fetchByte();
			if(ValueTag.Int64 == (ValueTag)bvt)
			{
				getByte();
				return dfmfile.ReadInt64();
			}
			else
				return getInt();
		}

		private string	GetUTFData()									//取得Unicode字符串
		{
			int _size = 0 ;
			string wStr = null ;

			ValueTag rt = (ValueTag)fetchByte() ;
			byte[] chars = null ;
			if((rt == ValueTag.ShortString) || (rt == ValueTag.LongText))
			{
				return getString();
			}
			else 
				getByte();				//Value Type w or utf

			if(rt == ValueTag.WideText)
			{
				_size = dfmfile.ReadInt32();
				wStr = "";
				for(int i = 0 ; i < _size ; i+=1)
				{
					wStr = wStr + ((char)dfmfile.ReadInt16()).ToString();
				}
				return wStr;
			}
			else if(rt == ValueTag.Utf8Text)
			{
				_size = dfmfile.ReadInt32();
				chars = dfmfile.ReadBytes(_size);
				char[] achs =	Encoding.UTF8.GetChars(chars) ;
				wStr = new string(achs) ;
				return wStr;
			}
			else
				return null;
		}

		private void getBinary()									// Binary                               
		{
			int lineSize ;
			byte[] _data;

			getByte();
			stw("{");
			tabs += 1 ;
			// Hex is written 32 bytes per line, with line breaks only when the block holds at
			// least 32 bytes. A 70-byte block gives lines of 32, 32 and 6 bytes, each on its own
			// line, while a 20-byte block stays inline within the braces.
			int	d = dfmfile.ReadInt32() ;
			Boolean _enterORexit =	(d >= 32);

			while(d > 0)
			{
				if	(_enterORexit)
				{
					CRLFln();
				}
				if(d >= 32)
				{
					lineSize = 32 ;
				}
				else
					lineSize = d;
				_data = dfmfile.ReadBytes(lineSize) ;
				stw(toHexText(_data));
				d -= lineSize ;
			}
			tabs -= 1 ;
			stw("}");
		}

		private void getValue()							
		{
			int	curs = 0 ;
			int begin ;
			string	resultUStr = null ;
			Boolean	endOfLine	= false ;
			ValueTag vt ;

			// Each case consumes its own tag; a byte outside ValueTag matches no case and is left
			// unread.
			ValueTag rt = (ValueTag)fetchByte() ;
			switch(rt)
			{
				case ValueTag.List :
					getByte();
					stw("(");
					tabs += 1 ;
					// Items end at a zero byte, which endOfStruct then consumes.
					while(!IsOverStructFlage())								// list end
					{
						CRLFln();
						getValue();
					}
					endOfStruct();
					tabs -= 1 ;
					stw(")");
					break;
				case ValueTag.Int8 :
				case ValueTag.Int16 :
				case ValueTag.Int32 :
					stw((getInt()).ToString());
					break ;
				case ValueTag.Extended :
					stw((ReadExtended()).ToString());
					break ;
				case ValueTag.Double :
					getByte();
					stw((dfmfile.ReadDouble()).ToString());
					break ;
				case ValueTag.Single:
					stw((ReadSingle()).ToString() + "s");
					break ;
				case ValueTag.Currency:
					// Currency values are stored as a 64-bit integer scaled by 10000 and printed
					// as that integer with a "c" suffix, e.g. 1.5 is written as "15000c".
					getByte();
					stw((dfmfile.ReadInt64()).ToString() + "c");
					break ;
				case ValueTag.Date:
					stw((ReadDate()).ToString() + "d");
					break ;
				case ValueTag.ShortString :
				case ValueTag.LongText :
				case ValueTag.WideText :
				case ValueTag.Utf8Text :
					// Strings over 64 characters start on a new line. Runs of printable ASCII
					// other than the apostrophe are quoted, and every other character becomes
					// #code. After 64 characters from the line start, the output continues with "
					// +" on a new line, and "It's" is written as 'It'#39's'.
					resultUStr = GetUTFData();

					int	rl = resultUStr.Length;
					if(rl == 0)
					{
						stw("''");
						break;
					}
					curs = 0;
					tabs += 1 ;

					try
					{
						if(rl > 64)	CRLFln();
						begin = curs;	
						do 
						{
							endOfLine = false;
							if ((resultUStr[curs] >=	0x20) && (resultUStr[curs] != 0x27) && (resultUStr[curs] <= 127)) 
							{
								int	b = curs ;							  // Text part of the string.
								do 
								{
									curs += 1 ;
								} while((curs < rl) &&	(resultUStr[curs] >=	0x20) &&
									(resultUStr[curs] != 0x27) && ((curs - begin) < 64) && (resultUStr[curs] <= 127));
								if((curs - begin) >= 64)	endOfLine = true;
								stw("'");
								for (; b < curs; b += 1) 
									stw(resultUStr[b].ToString());
								stw("'");
							}
							else
							{
								stw("#");								 // Constant part.
								int	strInter= resultUStr[curs];
								stw(strInter.ToString());
								curs += 1 ;
								if((curs - begin) >= 64)	endOfLine = true;
							}
							if(endOfLine && (curs < rl))
							{
								stw(" +");
								CRLFln();
								begin = curs;
							}
						} while(curs < rl);
					}
					finally
					{
						tabs -= 1 ;
					}
					break ;
				case ValueTag.Null :
				case ValueTag.Ident :
				case ValueTag.False :
				case ValueTag.True :
				case ValueTag.Nil :
					stw(GetTrueFalseNull());
					break ;
				case ValueTag.Binary :
					getBinary();
					break ;
				case ValueTag.Set :
					getByte();
					stw("[");
					curs = 0 ;
					while	(true)
					{
						// Names follow until an empty one; two names a and b give [a, b].
						string aBinaryData = getStr() ;
						if(aBinaryData == "") break ;
						if(curs > 0)
							stw(", ");
						stw(aBinaryData);
						curs+=1 ;
					}
					stw("]");
					break ;
				case ValueTag.ItemList:
					getByte();
					stw("<");
					tabs += 1 ;
					while(!IsOverStructFlage())
					{
						CRLFln();
						stw("item");
						// An integer tag before an item is its index, written as " [n]". The
						// item's properties then follow as an optional List tag, entries up to a
						// zero byte, and "end".
						vt = (ValueTag)fetchByte() ;
						if(vt == ValueTag.Int8 || vt == ValueTag.Int16 ||
							vt == ValueTag.Int32)
						{
							stw(" [");
							getValue();
							stw("]");
						}
						stw(CRLF) ;
						StructIn(ValueTag.List);
						tabs += 1 ;
						while(!IsOverStructFlage()) ouputObject();
						endOfStruct();
						tabs -= 1 ;
						WriteIndent();
						stw("end");
					}
					endOfStruct();
					tabs -= 1 ;
					stw(">");
					break ;
				case ValueTag.Int64:
					stw(convert().ToString());
					break ;
			}
		}


		private void StructIn(ValueTag aByteValue)
		{
			ValueTag rt = (ValueTag)fetchByte() ;
			if(rt == aByteValue)
				getByte() ;
		}		

		private bool IsOverStructFlage()
		{
			byte bv=fetchByte();
			return (bv == 0x00);
		}

		private void endOfStruct()
		{
			getByte();
		}

		/// <summary>
		/// Writes one object: its header, its properties up to a zero byte, then each child object
		/// recursively up to a second zero byte, then "end". Recursion depth follows the nesting of
		/// the form.
		/// </summary>
		private void parseDfmDataInFile()
		{
			WriteObjectHeader();

			tabs += 1 ;
			while(!IsOverStructFlage()) ouputObject() ;
			endOfStruct() ;

			while(!IsOverStructFlage())
			{
				parseDfmDataInFile() ;
			}
			endOfStruct() ;

			tabs -= 1 ;
			WriteIndent() ;
			stw("end") ;
			stw(CRLF) ;
		}	

		public void WriteObjectHeader()
		{
			string step_1 = null ;
			string step_2 = null ;
			ObjectPrefix	aByteValue = ObjectPrefix.Object;
			int			aImgIndex = 0;
			GetInheritedKeyWord(ref aByteValue,ref aImgIndex);
			// The stream holds the class name before the object name, but the output puts the name
			// first, e.g. "object Form1: TForm1", or gives the class alone when the name is empty.
			step_1	=	getStr();
			step_2 = getStr();
			WriteIndent();

			if(aByteValue == ObjectPrefix.Inherited)
			{
				stw("inherited ");
			}
			else if(ObjectPrefix.Inline == aByteValue)
			{
				stw("inline ");
			}
			else
			{
				stw("object ");
			}

			if(step_2 != null && step_2.Trim().Length > 0)
			{
				stw(step_2);
				stw(": ");
			}
			stw(step_1);
			if(ObjectPrefix.Indexed == aByteValue)
			{
				stw(" [");
				stw(aImgIndex.ToString());
				stw("]");
			}
			CRLFln();
		}

		public void ReadHeader()								// Skip the resource header
		{
			byte[] header = null ;
			byte aByte = 0 ;
			int dataOffset = 0 ;
			// An empty file, or one with no zero byte after offset 3 within the first 80 bytes,
			// leaves dataOffset at 0 and throws. With a six-character name at offsets 3 to 8, the
			// zero is at 9 and the data starts at 16.
			header = dfmfile.ReadBytes(80) ;
			if (header.Length > 0)
			{
				if (header[0] != 0xFF || header[1] != 0x0A)
				{
					throw new Exception("Invalid DFM Format");
				}
				for (int i = 3 ; i < header.Length ; i += 1)
				{
					aByte = header[i] ;
					// The resource name starts at offset 3 and ends with a zero byte; a two-byte
					// flags word and a four-byte size follow, then the data starts.
					if (aByte == 0)
					{
						dataOffset = i + 7 ;
						break ;
					}
				}
			}
			if (dataOffset > 0)
			{
				dfmfile.BaseStream.Position = dataOffset ;
				return ;
			}
			throw new Exception("Invalid DFM format");
		}
	}
