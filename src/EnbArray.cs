/*
 * Keeps a note as a flat list of strings that encodes a tree. Each item is a begin element holding
 * four one-character flags and then its text, and its children come before its matching end
 * element. Every walk here counts begins up and ends down to find where a subtree stops.
 * StringToAr and ArToString convert between the list and text in which each element follows a
 * CRLF. Flag passes for selection, status, open state and find all go through IsFlag and SetFlag,
 * which expect a begin element. IsArrayModified ignores trailing empty items, and RemoveBlankLines
 * trims them.
 */
using System;
using System.Windows.Forms;

namespace e_NoteBook
{
	/// <summary>
	/// ノートの項目を区切付きの文字列として保持する配列
	/// </summary>
	public class EnbArray : EnbStringArray
	{
		public const string m_defaultExt="enb";
		public const string m_filter="ファイル(*."+m_defaultExt+")|*."+m_defaultExt+"|"+
			"バックアップファイル(*.$nb)|*.$nb||";
		public const string m_printFilter="ファイルへ出力(*.txt)|*.txt||";
		public const string m_completeButton="◎";
		public const string m_cancelButton="×";
		public const string m_emergencyButton="！";
		public const string m_questionButton="？";
		public const string m_noneButton="○";
		public const string m_crlf="\r\n";
		public const string m_speChar="\x80";
		/// <summary>
		/// The delimiter is five characters with the marker character at index 2 (m_speCharIndex).
		/// SpeCharIsInDelimiter rejects text that has the marker anywhere else, so item text cannot
		/// imitate a boundary.
		/// </summary>
		public const string m_delimiter="//"+m_speChar+"//";
		public const string m_beginDelimiter=m_delimiter+"{";
		/// <summary>
		/// A blank begin element has 13 characters, which is m_prefixLength. The delimiter and '{'
		/// take 6, the flags at 6 to 9 read closed, none, not selected and '/', then come one more
		/// '/' and CRLF. Text starts at index 13.
		/// </summary>
		public const string m_beginPrefix=m_beginDelimiter+"000//"+m_crlf;
		public const string m_endDelimiter=m_delimiter+"}";
		public const int m_speCharIndex=2;
		public const int m_openFlagIndex=6;
		public const int m_statusFlagIndex=m_openFlagIndex+1;
		public const int m_selectFlagIndex=m_statusFlagIndex+1;
		public const int m_findFlagIndex=m_selectFlagIndex+1;
		public const int m_prefixLength=13;
		public const int m_textBeginIndex=m_prefixLength;
		public const char m_openFlagClose='0';
		public const char m_openFlagOpen='1';
		public const char m_statusFlagNone='0';
		public const char m_statusFlagComplete='1';
		public const char m_statusFlagCancel='2';
		public const char m_statusFlagEmergency='3';
		public const char m_statusFlagQuestion='4';
		public const char m_selectFlagNotSelect='0';
		public const char m_selectFlagSelect='1';
		public const char m_selectFlagDrop='2';
		public const char m_findFlagFound='1';
		public const char m_findFlagNotFound='/';
		public const int m_trialDays=31;
		public const int m_passwordDef=58294;
		public const int m_maxTxLineUb=99;

        public enum m_buttonImageEnum
        {
            Undo,
            Redo,
            Copy,
            Cut,
            Paste,
            Delete,
            Add,
            Child,
            Complete,
            Cancel,
            Emergency,
            Question,
            None,
            Clear,
        }

        // 検証
        public bool IsValidAr()
		{
			// Accepts only a nonempty list in which every element is a begin or an end, and a
			// running depth never drops below zero and ends at zero. Each failure shows its own
			// message box. For example, begin, begin, end, end passes, while begin, end, end fails
			// at the third element.
			int arUB=GetUpperBound();
			if(arUB<0)
			{
				MessageBox.Show("ファイルが空です。");
				return false;
			}

			int beginPrefix=0;
			for(int i=0;i<=arUB;i++)
			{
				if(IsBeginPrefix(i))
				{
					beginPrefix++;
				}
				else if(IsEndDelimiter(i))
				{
					beginPrefix--;
					if(beginPrefix<0)
					{
						MessageBox.Show("ファイルの閉じる区切が多すぎます。");
						return false;
					}
				}
				else
				{
					MessageBox.Show("ファイルの区切に問題があります。");
					return false;
				}
			}
			if(beginPrefix>0)
			{
				MessageBox.Show("ファイルの開く区切が多すぎます。");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Counts the items that stay visible when closed items hide their descendants. isCut is
		/// the depth inside the nearest closed counted item, and nothing is counted until it
		/// returns to 0. For example, A (open) containing B (closed) containing C, followed by D,
		/// counts A, B and D for a total of 3.
		/// </summary>
		public int GetArActiveLines()
		{
			int arUB=GetUpperBound();
			int nActiveLines=0;
			int isCut=0;
			for(int i=0;i<=arUB;i++)
			{
				if(IsBeginPrefix(i))
				{
					if(isCut==0)
					{
						nActiveLines++;
						if(!IsFlag(i,m_openFlagIndex,m_openFlagOpen))
						{
							isCut++; 
						}
					}
					else
					{
						isCut++;
					}
				}
				else if(IsEndDelimiter(i))
				{
					if(isCut>0)
					{
						isCut--; 
					}
				}
				else
				{
					MessageBox.Show("Error:GetArActiveLines");
				}
			}
			return nActiveLines;
		}
		/// <summary>
		/// Leaves out trailing blank items, two elements each, so padding alone never counts as a
		/// change. Begin elements must match in their text from index 13 on and in their status
		/// flag. The select and find flags are not compared either.
		/// </summary>
		public bool IsArrayModified(EnbArray aAr)
		{
			int arUB=GetUpperBound()-CountBlankLines()*2;
			if(arUB!=(aAr.GetUpperBound()-aAr.CountBlankLines()*2))
			{
				return true;
			}
			for(int i=0;i<=arUB;i++)
			{
				if(IsBeginPrefix(i))
				{
					if(!aAr.IsBeginPrefix(i))
					{
						return true;
					}
					if((GetAt(i).Substring(m_textBeginIndex))
						!=(aAr.GetAt(i).Substring(m_textBeginIndex)))
					{
						return true;
					}
					if((GetAt(i).Substring(m_statusFlagIndex,1))
						!=(aAr.GetAt(i).Substring(m_statusFlagIndex,1)))
					{
						return true;
					}
					// 開閉は書き込みの対象には含まない
				}
				else if(IsEndDelimiter(i))
				{
					if(!aAr.IsEndDelimiter(i))
					{
						return true;
					}
				}
				else
				{
					MessageBox.Show("Error:IsArrayModified");
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Writes every selected item together with its whole subtree, putting CRLF before each
		/// element so that StringToAr can split the text again, and clears the select flag in the
		/// copies. With bCut the copied elements are removed, so i stays where it is because
		/// RemoveAt shifts the next element into it. Descendants are consumed by the inner loop, so
		/// they are written once even though they are also marked selected.
		/// </summary>
		public string ArToString(bool bCut)
		{
			string buffStr="";
			int i=0;
			while(true)
			{
				if(i>GetUpperBound())
				{
					break;
				}
		
				if(!IsBeginPrefix(i)||!IsFlag(i,m_selectFlagIndex,m_selectFlagSelect))
				{
					i++;
					continue;
				}
				buffStr+=m_crlf+GetAtNotSelect(i);
				if(bCut)
				{
					RemoveAt(i);
				}
				else
				{
					i++;
				}
				if(i>GetUpperBound())
				{
					break;
				}
				// The selected begin is already written, so depth starts at 1 and the loop stops
				// after the end that brings it back to 0.
				int nDebt=1;
				while(true)
				{
					if(IsBeginPrefix(i))
					{
						buffStr+=m_crlf+GetAtNotSelect(i);
						nDebt++;
					}
					else if(IsEndDelimiter(i))
					{
						buffStr+=m_crlf+GetAt(i);
						nDebt--;
					}
					else
					{
						buffStr+=GetAt(i);
						MessageBox.Show("Error in Copy");
					}
					if(bCut)
					{
						RemoveAt(i);
					}
					else
					{
						i++;
					}
					if(i>GetUpperBound())
					{
						break;
					}
					if(nDebt==0)
					{
						break;
					}
				}
			}
			return buffStr;
		}
		/// <summary>
		/// Sets index 8 to '0' in the copy. A begin element is required, because end elements are
		/// only six characters long.
		/// </summary>
		private string GetAtNotSelect(int nArIndex)
		{
			string str=GetAt(nArIndex);
			return str.Substring(0,m_selectFlagIndex)+
                m_selectFlagNotSelect+
				str.Substring(m_selectFlagIndex+1);
		}
		/// <summary>
		/// For a marker at position index, the seven characters starting four places earlier must
		/// be CRLF followed by the delimiter. A marker within the first four characters is
		/// therefore always rejected.
		/// </summary>
		private bool SpeCharIsInDelimiter(string sBuff)
		{
			string ermTitle="読み込み・貼り付け";
			string crlfSpe=m_crlf+m_delimiter;
			int crlfLength=m_crlf.Length+m_speCharIndex;
			int sBuffUb=sBuff.Length-1;
			int startIndex=0;
			int index=-1;
			while(startIndex<=sBuffUb)
			{
				// startIndex以降で区切文字を探す
				index=sBuff.IndexOf(m_speChar,startIndex);
				if(index>=startIndex)
				{
					// 区切文字が改行に続く区切の中にあるかどうかを確認する
					if(index<crlfLength
						||sBuff.Substring(index-crlfLength,crlfSpe.Length)!=crlfSpe)
					{
						MessageBox.Show("余分な区切文字があります。",ermTitle);
						return false; 
					}
				}
				else
				{
					break;
				}
				startIndex=index+m_speChar.Length;
			}
			return true;
		}

		/// <summary>
		/// Empties the array first, so it stays empty when either check fails. Elements are cut
		/// only at a CRLF that is followed by the delimiter, so line breaks inside item text stay
		/// inside the element.
		/// </summary>
		public bool StringToAr(string sBuff)
		{
			string ermTitle="読み込み・貼り付け";

			RemoveAll();
			if(!SpeCharIsInDelimiter(sBuff))
			{
				return false; 
			}
	
			string buffPrefix=m_crlf+m_delimiter;
			if(sBuff.Length<buffPrefix.Length
				||sBuff.Substring(0,buffPrefix.Length)!=buffPrefix)
			{
				MessageBox.Show("データの最初に改行と区切文字がありません。",ermTitle);
				return false; 
			}

			int nUB=sBuff.Length-1;
			int	nBgn=m_speCharIndex;
			int nPos=-1;
			while(true)
			{
				if(nBgn>nUB)
				{
					break;
				}

				nPos=sBuff.IndexOf(buffPrefix,nBgn);
				if(nPos>=nBgn)
				{
					Add(sBuff.Substring(nBgn,nPos-nBgn));
					// Skip the CRLF so the next element starts at its delimiter.
					nBgn=nPos+2;
				}
				else
				{
					if (nBgn <= nUB)
					{
						Add(sBuff.Substring(nBgn));
					}
					break;
				}
			}
			return true;
		}
		/// <summary>
		/// Inserts the elements only if they parse and pass IsValidAr. Inserting from the last
		/// element back to the first at the same index keeps their order, and on failure the array
		/// is left unchanged.
		/// </summary>
		public void Paste(int nArIndex,string sBuff)
		{
			EnbArray arBuff=new EnbArray();
			if(arBuff.StringToAr(sBuff))
			{
				if(arBuff.IsValidAr())
				{
					int nArBuffUb=arBuff.GetUpperBound();
					for(int i=nArBuffUb; i >= 0; --i)
					{
						InsertAt(nArIndex,arBuff.GetAt(i));
					}
				}
			}
		}
		
		/// <summary>
		/// An out-of-range index gets "" from GetAt, which gives false.
		/// </summary>
		public bool IsBeginPrefix(int nArIndex)
		{
			string str=GetAt(nArIndex);
			if((str.Length>=m_prefixLength)
				&&(str.Substring(0,m_beginDelimiter.Length)
				==m_beginDelimiter))
			{
				return true;
			}
			return false;
		}
		public bool IsEndDelimiter(int nArIndex)
		{
			string str=GetAt(nArIndex);
			if((str.Length>=m_endDelimiter.Length)
				&&(str.Substring(0,m_endDelimiter.Length)
				==m_endDelimiter))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the matching end of the begin element at nArIndex, or -1 if none is found. With
		/// begin(0), begin(1), end(2), end(3), index 0 gives 3.
		/// </summary>
		public int MyEndDelimiterIndex(int nArIndex)
		{
			int nDebt=0;
			for(int arUB=GetUpperBound(),i=nArIndex;i<=arUB;i++)
			{
				if(IsBeginPrefix(i))
				{
					nDebt++;
				}
				else if(IsEndDelimiter(i))
				{
					nDebt--;
				}
				else
				{
					MessageBox.Show("Error:MyEndDelimiterIndex");
				}
				if(nDebt==0)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Returns the first end that closes an item opened before nArIndex, or -1 if there is
		/// none. With begin(0), begin(1), end(2), begin(3), end(4), end(5), index 3 gives 5.
		/// </summary>
		public int ParentEndDelimiterIndex(int nArIndex)
		{
			int nDebt=0;
			for(int arUB=GetUpperBound(),i=nArIndex;i<=arUB;i++)
			{
				if(IsBeginPrefix(i))
				{
					nDebt++;
				}
				else if(IsEndDelimiter(i))
				{
					nDebt--;
				}
				else
				{
					MessageBox.Show("Error:ParentEndDelimiterIndex");
				}
				if(nDebt==-1)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// nFlagIndex must fall inside the string, so flag positions are valid only on begin
		/// elements.
		/// </summary>
		public bool IsFlag(int nArIndex,int nFlagIndex,char cFlag)
		{
			return GetAt(nArIndex).Substring(nFlagIndex,1)
				==System.Convert.ToString(cFlag);
		}
		public void SetFlag(int nArIndex,int nFlagIndex,char cFlag)
		{
			string str=GetAt(nArIndex);
			str=str.Substring(0,nFlagIndex)+cFlag
				+str.Substring(nFlagIndex+1);
			SetAtGrow(nArIndex,str);
			
		}
		/// <summary>
		/// An item has a child when its begin is followed directly by another begin. The first pass
		/// sets every such item to cancel, the lowest rank. Because the second pass runs top-down,
		/// parents lower in the subtree still hold cancel and do not affect the result, so each
		/// parent's status comes from its leaves.
		/// </summary>
		public void SetParentsStatusFlag()
		{
			int arUB=GetUpperBound();
			for(int i=0;i<arUB;i+=1)
			{
				if(IsBeginPrefix(i)&&IsBeginPrefix(i+1))
				{
					SetFlag(i,m_statusFlagIndex,m_statusFlagCancel);
				}
			}
			for(int i=0;i<arUB;i+=1)
			{
				if(IsBeginPrefix(i)&&IsBeginPrefix(i+1))
				{
					SetFlag(i,m_statusFlagIndex,FamiliesStatusFlag(i));
				}
			}
		}
		/// <summary>
		/// Keeps the highest-ranked status in the subtree: emergency, then question, then none,
		/// then complete, with cancel as the starting value. For example, children with complete
		/// and cancel give complete, adding a child with none gives none, and any emergency gives
		/// emergency.
		/// </summary>
		private char FamiliesStatusFlag(int nArIndex)
		{
			int arUB=GetUpperBound();
			char currentStatus=m_statusFlagCancel;
			int nDebt=1;
			for(int i=nArIndex+1;i<=arUB;i++)
			{
				if(IsBeginPrefix(i))
				{
					nDebt++;
					char newStatus=GetAt(i)[m_statusFlagIndex];
					if(newStatus==m_statusFlagEmergency)
					{
						currentStatus=newStatus;
					}
					else if(newStatus==m_statusFlagQuestion)
					{
						if(currentStatus!=m_statusFlagEmergency)
						{
							currentStatus=newStatus;
						}
					}
					else if(newStatus==m_statusFlagNone)
					{
						if(currentStatus!=m_statusFlagEmergency
							&&currentStatus!=m_statusFlagQuestion)
						{
							currentStatus=newStatus;
						}
					}
					else if(newStatus==m_statusFlagComplete)
					{
						if(currentStatus==m_statusFlagCancel)
						{
							currentStatus=newStatus;
						}
					}
				}
				else if(IsEndDelimiter(i))
				{
					nDebt--;
				}
				else
				{
					MessageBox.Show("Error:FamiliesStatusFlag");
				}
				if(nDebt==0)
				{
					break;
				}
			}
			return currentStatus;
		}
		/// <summary>
		/// If MyEndDelimiterIndex returns -1, nothing changes.
		/// </summary>
		public void ClearFamiliesStatusFlags(int nArIndex)
		{
			int endIndex=MyEndDelimiterIndex(nArIndex);
			for(int i=nArIndex;i<endIndex;i++)
			{
				if(IsBeginPrefix(i))
				{
					SetFlag(i,m_statusFlagIndex,m_statusFlagNone);
				}
			}
		}
		/// <summary>
		/// The modifier keys are compared for exact equality, so Ctrl+Shift falls to the plain
		/// case. Ctrl adds the item without clearing the others. Shift also selects every begin
		/// between the item and the topmost selected item above it, and between the item and the
		/// bottommost selected item below it. Any other click leaves only this item selected.
		/// Descendants are then added.
		/// </summary>
		public void SetSelectFlags(int nArIndex)
		{
			int arUB=GetUpperBound();
			if(Control.ModifierKeys==Keys.Control)
			{
				SetSelectFlagPrivate(nArIndex);
			}
			else if(Control.ModifierKeys==Keys.Shift)
			{
				SetSelectFlagPrivate(nArIndex);
				int i=0;
				for(;i<nArIndex;i++)
				{
					if(!IsSelectFlagPrivate(i))
					{
						continue;
					}
					for(int j=i+1;j<nArIndex;j++)
					{
						if(IsBeginPrefix(j))
						{
							SetSelectFlagPrivate(j);
						}
					}
					break;
				}
				for(i=arUB;i>nArIndex;i--)
				{
					if(!IsSelectFlagPrivate(i))
					{
						continue;
					}
					for(int j=i-1;j>nArIndex;j--)
					{
						if(IsBeginPrefix(j))
						{
							SetSelectFlagPrivate(j);
						}
					}
					break;
				}
			}
			else
			{
				RemoveSelectFlags();
				SetSelectFlagPrivate(nArIndex);
			}
			
			SetFamiliesSelectFlag();
		}
		/// <summary>
		/// After marking a subtree, the walk resumes past its end, so nested selections are not
		/// walked again.
		/// </summary>
		public void SetFamiliesSelectFlag()
		{
			int i=-1;
			int arUB=GetUpperBound();
			while(i<arUB)
			{
				i++;
				if(!IsSelectFlagPrivate(i))
				{
					continue;
				}
				int nDebt=1;
				while(i<arUB)
				{
					i++;
					if(IsBeginPrefix(i))
					{
						SetSelectFlagPrivate(i);
						nDebt++;
					}
					else if(IsEndDelimiter(i))
					{
						nDebt--;
					}
					else
					{
						MessageBox.Show("Error:SetFamiliesSelectFlag");
					}
					if(nDebt==0)
					{
						break;
					}
				}
			}
		}
		public void RemoveSelectFlags()
		{
			int arUB=GetUpperBound();
			for(int i=0;i<=arUB;i++)
			{
				if(IsSelectFlagPrivate(i))
				{
					SetFlag(i,m_selectFlagIndex,m_selectFlagNotSelect);
				}
			}
		}
		private bool IsSelectFlagPrivate(int nArIndex)
		{
			return IsBeginPrefix(nArIndex)
				&&IsFlag(nArIndex,m_selectFlagIndex,m_selectFlagSelect);
		}
		private void SetSelectFlagPrivate(int nArIndex)
		{
			SetFlag(nArIndex,m_selectFlagIndex,m_selectFlagSelect);
		}
		public void AppendBlankLines(int nCount)
		{
			for(int i=0;i<nCount;i++)
			{
				Add(m_beginPrefix);
				Add(m_endDelimiter);
			}
		}
		/// <summary>
		/// Removes begin-and-end pairs from the end and stops at the first pair that has text, has
		/// a status other than none, or is selected while bPaint is set. The first pair is never
		/// removed. For example, in a 10-element list whose first two items have text, the pairs at
		/// 8, 6 and 4 are removed.
		/// </summary>
		public void RemoveBlankLines(bool bPaint)
		{
			int arUB=GetUpperBound();
			for(int i=arUB-1;i>=2;i-=2)
			{
				if(!IsBeginPrefix(i)||GetAt(i).Length!=m_prefixLength
					||!IsEndDelimiter(i+1))
				{
					break;
				}
				if(bPaint&&IsFlag(i,m_selectFlagIndex,m_selectFlagSelect))
				{
					break; 
				}
				if(!IsFlag(i,m_statusFlagIndex,m_statusFlagNone))
				{
					break;
				}
				// Removing the end first keeps index i on the begin.
				RemoveAt(i+1);
				RemoveAt(i);
			}
		}
		/// <summary>
		/// Unlike RemoveBlankLines, it ignores selection and can count the first pair.
		/// </summary>
		public int CountBlankLines()
		{
			int nBlankLines=0;
			int arUB=GetUpperBound();
			for(int i=arUB-1;i>=0;i-=2)
			{
				if(!IsBeginPrefix(i)||GetAt(i).Length!=m_prefixLength
					||!IsFlag(i,m_statusFlagIndex,m_statusFlagNone)
					||!IsEndDelimiter(i+1))
				{
					break;
				}
				nBlankLines++;
			}
			return nBlankLines;
		}
		/// <summary>
		/// Also closes every item.
		/// </summary>
		public void RemoveFindFlags()
		{
			int arUB=GetUpperBound();
			for(int i=0;i<=arUB;i++)
			{
				if(IsBeginPrefix(i))
				{
					SetFlag(i,m_openFlagIndex,m_openFlagClose);
					if(IsFlag(i,m_findFlagIndex,m_findFlagFound))
					{
						SetFlag(i,m_findFlagIndex,m_findFlagNotFound); 
					}
				}
			}
		}
		/// <summary>
		/// Only items followed by something other than an end are changed, so leaves keep their
		/// open flag.
		/// </summary>
		public void OpenItemAll(bool bOpen)
		{
			int arUB=GetUpperBound();
			for(int i=0;i<arUB;i++)
			{
				if(IsBeginPrefix(i)&&!IsEndDelimiter(i+1))
				{
					if(bOpen)
					{
						SetFlag(i,m_openFlagIndex,m_openFlagOpen);
					}
					else
					{
						SetFlag(i,m_openFlagIndex,m_openFlagClose);
					}
				}
			}
		}
		public bool IsMokuziShrinked()
		{
			int arUB=GetUpperBound();
			for(int i=0;i<arUB;i++)
			{
				if(IsBeginPrefix(i)&&!IsEndDelimiter(i+1))
				{
					if(IsFlag(i,m_openFlagIndex,m_openFlagOpen))
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// The element at arIndex itself is not checked.
		/// </summary>
		public bool IsParent(int arIndex)
		{
			if(arIndex>=0&&arIndex<GetUpperBound()
				&&!IsEndDelimiter(arIndex+1))
			{
				return true;
			}
			return false;
		}
	}
}
