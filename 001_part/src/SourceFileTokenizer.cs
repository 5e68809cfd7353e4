/*
 * Reads one source file into memory and turns it into a TokenBuffer, patching the token stream
 * along the way. The constructor loads the whole file at once, so Tokenize works only on the
 * in-memory text. Tokenize pulls tokens from OperandParser until it gets null or a token with
 * position 0. On the way it inserts missing semicolon tokens, relabels some identifiers and drops
 * reference tokens.
 */
using System;
using System.IO;
using System.Text;


public class SourceFileTokenizer
{
	private string                          source;
	private string                          path = null;
	/// <summary>
	/// Number of lines LoadFile read, stored as the buffer's Marker.
	/// </summary>
	private int lineCount = 0;
	/// <summary>
	/// 记录上一个类型的词法单元
	/// </summary>
	private ArgumentSlot                    lastToken = null;


	/// <summary>
	/// 需要补上分号的计数器
	/// </summary>
	private int                             pendingSemicolons = 0;

	public SourceFileTokenizer(string path)
	{

		source = null;
		this.path = path;
		this.lineCount = 0;
		LoadFile();
		


	}

	public TokenBuffer Tokenize()
	{

		TokenBuffer TokenCacheList = new TokenBuffer();
		TokenCacheList.Marker = this.lineCount;
		TokenCacheList.label = path;
		ISourceProvider lexer =null;

			string content = source;
			lexer = new OperandParser(content);

		
		ArgumentSlot NextToken = null;
		ArgumentSlot tempNextToken = null;
		TypeDetails temp = null;

		while (true)
		{
			NextToken = lexer.GetSource();
			if(NextToken==null)
			{
				break;
			}
			if(NextToken.Position ==  Parser2.TableValueGC)
			{
				// Each TableValueGC token adds one pending semicolon. A later ErrorState token
				// uses one up and inserts a ; token built from the last token's descriptor, offset
				// and length, unless the last token already had position 59 or TableValueGC. The
				// ErrorState token itself is still added below.
				this.pendingSemicolons++;
			}

			if(NextToken.Position == Parser2.ErrorState && this.pendingSemicolons > 0)
			{
				
				this.pendingSemicolons--;

				if(this.lastToken.Position!= 59 && this.lastToken.Position!= Parser2.TableValueGC)
				{
					temp = (TypeDetails)this.lastToken.Descriptor.Copy();
					temp.Name = ";";
					tempNextToken = new ArgumentSlot(59,temp,this.lastToken.Offset,this.lastToken.Length);
					TokenCacheList.Add(tempNextToken);
				}





			}
			// A token with a position above 256 that comes directly before a TableValueEF token is
			// relabelled TableValueJF.
			if(NextToken.Position == Parser2.TableValueEF && (this.lastToken != null)  && this.lastToken.Position > 256)//Identify
			{
				this.lastToken.Position = Parser2.TableValueJF;
			}

			//对reference做特殊处理
            if (NextToken.Position == Parser2.TableValuePC && this.lastToken.Descriptor.Name.ToLower() == "reference")
            {
				// A TableValuePC token that follows a token named reference, in any letter case,
				// removes that reference token, found by identity, and is not added itself.
				// lastToken then moves back to the nearest earlier token that is not TableValueRF,
				// stopping at index 0.
				int refIndex = TokenCacheList.Count - 1;
				while (!object.ReferenceEquals(TokenCacheList.At(refIndex), this.lastToken))
				{
					refIndex--;
				}
				TokenCacheList.RemoveRange(refIndex, 1);
				int prevIndex = refIndex - 1;
				while (prevIndex > 0 && TokenCacheList.At(prevIndex).Position == Parser2.TableValueRF)
				{
					prevIndex--;
				}
				this.lastToken = TokenCacheList.At(prevIndex);

				
			}
			else
			{
				// TableValueRF tokens are stored in the buffer but never become lastToken.
				if(NextToken.Position != Parser2.TableValueRF)
				{
					this.lastToken = NextToken;
				}

				TokenCacheList.Add(NextToken);
				if (NextToken.Position == 0)
				{
					break;
				}
			}
		}
		//释放
		source = null;
		//设为转换完成
		TokenCacheList.IsSuccess = true;
		// The loaded text was dropped above, so tokenizing the file again needs a new instance.
		return TokenCacheList;



	}




	/// <summary>
	/// 完成文件加载
	/// </summary>
	private void  LoadFile()
	{
		FileInfo fileInfo = new FileInfo(path);
		// The file is read with Encoding.Default. ReadLine accepts any line ending, and each line
		// is rejoined with \n, so the lexer always sees \n line ends.
		StreamReader reader = new StreamReader(fileInfo.OpenRead(), System.Text.Encoding.Default);
		StringBuilder buffer = new StringBuilder();
		string tempLine = null;
		while ((tempLine = reader.ReadLine()) != null)
		{
			this.lineCount++;
			buffer.Append(tempLine + "\n");
		}
		source = buffer.ToString();
		reader.Close();
	}
}
