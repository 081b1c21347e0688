/*
 * A growable string list. m_ar is the store, m_nUB is the last used index (-1 when empty) and
 * m_nGrowBy is the number of slots added each time. Add, SetAtGrow and InsertAt grow the store
 * before writing past it, and RemoveAt shifts later elements down. GetUpperBound reports the last
 * used index, while GetSize reports capacity. GetAt and RemoveAt show a message box for an
 * out-of-range index instead of throwing.
 */
using System.Windows.Forms;

namespace e_NoteBook
{
    /// <summary>
    /// 文字列の可変長配列
    /// </summary>
    public class EnbStringArray
    {
        private int m_nGrowBy;	// 一度に増加する要素の数
        private int m_nUB;	// 配列の上限（最後の要素の添え字）
        private string[] m_ar;	// 要素

        // 構築

        public EnbStringArray() { init(); }

        private void init()
        {
            m_nGrowBy = 100;
            m_nUB = -1;
            m_ar = new string[100];
        }

        /// <summary>
        /// 領域を確保する
        /// </summary>
        /// <param name="nNewSize">配列のサイズ</param>
        public void SetSize(int nNewSize)
        {
            SetSize(nNewSize, m_nGrowBy);
        }

        /// <summary>
        /// 領域を確保する、増加するサイズを指定できる
        /// </summary>
        /// <param name="nNewSize">配列のサイズ</param>
        /// <param name="nGrowBy">増加単位</param>
        public void SetSize(int nNewSize, int nGrowBy)
        {
            // A step below 1 is raised to 1 so that Grow always adds room. Shrinking drops the
            // tail, so SetSize(2) on five elements leaves m_nUB at 1.
            m_nGrowBy = nGrowBy;
            if (m_nGrowBy < 1)
            {
                m_nGrowBy = 1;
            }

            string[] arN = new string[nNewSize];
            int nUB = nNewSize - 1;
            if (m_nUB > nUB)
            {
                m_nUB = nUB;
            }
            for (int i = 0; i <= m_nUB; i++)
            {
                arN[i] = m_ar[i];
            }
            m_ar = arN;
        }

        /// <summary>
        /// 配列の最後に要素を追加する
        /// </summary>
        /// <param name="newElement"></param>
        public void Add(string newElement)
        {
            // Grows once the last slot is in use, so the write at m_nUB+1 stays inside the store.
            if (m_nUB >= m_ar.GetUpperBound(0))
            {
                Grow(m_nGrowBy);
            }
            m_nUB++;
            m_ar[m_nUB] = newElement;
        }

        /// <summary>
        /// GetSizeを越えないならば同じだが、越えるならば配列を伸ばす
        /// </summary>
        /// <param name="nIndex">要素の位置</param>
        /// <param name="newElement">新しい要素</param>
        public void SetAtGrow(int nIndex, string newElement)
        {
            int nGetUB = m_ar.GetUpperBound(0);
            if (nIndex > nGetUB)
            {
                // Grows far enough to reach nIndex plus one step. With the last slot at 99 and a
                // step of 100, SetAtGrow(150) adds 151 slots. Any slots skipped over stay null but
                // count as used.
                Grow(nIndex - nGetUB + m_nGrowBy);
            }
            if (nIndex > m_nUB)
            {
                m_nUB = nIndex;
            }
            m_ar[nIndex] = newElement;
        }

        /// <summary>
        /// 位置nIndexから最後までの要素を後ろへずらし、nIndexに要素を挿入する
        /// </summary>
        /// <param name="nIndex">要素の位置</param>
        /// <param name="newElement">新しい要素</param>
        public void InsertAt(int nIndex, string newElement)
        {
            int nArUB = m_ar.GetUpperBound(0);
            // Inserting past the end behaves like SetAtGrow and leaves any gap null.
            if (nIndex > m_nUB)
            {
                if (nIndex > nArUB)
                {
                    Grow(nIndex - nArUB + m_nGrowBy);
                }
                m_nUB = nIndex;
            }
            else
            {
                // Shifting writes one slot past m_nUB, so a full store grows first.
                if (m_nUB == nArUB)
                {
                    Grow(m_nGrowBy);
                }
                for (int i = m_nUB; i >= nIndex; i--)
                {
                    m_ar[i + 1] = m_ar[i];
                }
                m_nUB++;
            }
            m_ar[nIndex] = newElement;
        }

        /// <summary>
        /// 位置(nIndex+1)以降の要素が、nIndex以降は(nIndex+1)以降の要素になる
        /// </summary>
        /// <param name="nIndex">要素の位置</param>
        public void RemoveAt(int nIndex)
        {
            if ((nIndex > m_nUB) || (nIndex < 0))
            {
                MessageBox.Show("Error in CStringArray:RemoveAt" +
                " nIndex=" + nIndex +
                " m_nUB=" + m_nUB);
                return;
            }
            // Each later element moves down one place, and the old last slot lies beyond m_nUB
            // afterwards.
            for (int i = nIndex; i < m_nUB; i++)
            {
                m_ar[i] = m_ar[i + 1];
            }
            m_nUB--;
        }

        /// <summary>
        /// 配列を0に初期化する
        /// </summary>
        public void RemoveAll()
        {
            // Also resets the step and capacity to 100.
            init();
        }

        /// <summary>
        /// 配列の添え字に一致する要素を返す
        /// </summary>
        /// <param name="nIndex">要素の位置</param>
        /// <returns>nIndexの位置にある文字列</returns>
        public string GetAt(int nIndex)
        {
            if ((nIndex > m_nUB) || (nIndex < 0))
            {
                MessageBox.Show("Error in CStringArray:GetAt" +
                    " nIndex=" + nIndex +
                    " m_nUB=" + m_nUB);
                // Callers such as IsBeginPrefix treat the "" returned here as neither a begin nor
                // an end.
                return "";
            }
            return m_ar[nIndex];
        }

        /// <summary>
        /// 配列の上限を返す
        /// </summary>
        /// <returns>配列の上限</returns>
        public int GetUpperBound()
        {
            return m_nUB;
        }

        /// <summary>
        /// 配列のサイズを返す
        /// </summary>
        /// <returns>配列のサイズ</returns>
        public int GetSize()
        {
            // This is capacity. The element count is GetUpperBound()+1.
            return m_ar.GetUpperBound(0) + 1;
        }

        /// <summary>
        /// 配列の領域をnGrowBy拡大する
        /// </summary>
        /// <param name="nGrowBy">拡大するサイズ</param>
        private void Grow(int nGrowBy)
        {
            // Copies only the used slots 0..m_nUB.
            string[] strArN = new string[m_ar.GetUpperBound(0) + 1 + nGrowBy];
            for (int i = 0; i <= m_nUB; i++)
            {
                strArN[i] = m_ar[i];
            }
            m_ar = strArN;
        }

        /// <summary>
        /// 配列を丸ごとコピーする 
        /// </summary>
        /// <param name="aAr">コピーする配列</param>
        public void Copy(EnbStringArray aAr)
        {
            // Clears first, so afterwards this holds exactly aAr's elements and its step.
            RemoveAll();
            m_nGrowBy = aAr.m_nGrowBy;
            for (int i = 0; i <= aAr.m_nUB; i++)
            {
                Add(aAr.GetAt(i));
            }
        }

        /// <summary>
        /// 配列に配列を追加する
        /// </summary>
        /// <param name="aAr">追加する配列</param>
        public void Append(EnbStringArray aAr)
        {
            // Adds aAr's elements in order after the current last element.
            for (int i = 0; i <= aAr.m_nUB; i++)
            {
                Add(aAr.GetAt(i));
            }
        }
    }
}
