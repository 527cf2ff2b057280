/*
 * Parses tab-indented text into nested dictionaries. A line whose only content is in its last cell
 * is a key that opens a child dictionary. Any other line is a row whose cells go into a list,
 * stored in the current dictionary under that dictionary's own key. Two stacks track the open
 * dictionaries and their keys, and the column of the previous content line decides how far to pop.
 */
using System;
using System.Collections.Generic;

namespace Aid.Utility
{
    public static class TabSeparatedValuesHandler
    {
        const char _TabChar = '\t';
        const char _CRChar = '\r';
        const char _LFChar = '\n';

        const string _TabString = "\t";

        /// <summary>
        /// Lines with no non-empty cell from the start column on are skipped without changing the
        /// tracked column. Example, when scanning starts at column 0: "Key" then "\tA\tB" gives
        /// {"Key": {"Key": [["A","B"]]}}.
        /// </summary>
        public static Dictionary<string, object> DecodeTsvStringToRestore(string text, int startColumn)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            int pLineTop = -1;
            bool pLineIsKey = false;

            string[] lines = text.Split(new char[] { _LFChar });
            Dictionary<string, object> topDic = new Dictionary<string, object>();

            var dicStack = new Stack<object>();
            var keyStack = new Stack<object>();
            dicStack.Push(topDic);
            keyStack.Push("");

            for (int lineno = 0; lineno < lines.Length; ++lineno)
            {
                // 有効なカラム番号を記憶するため用意しておく
                int pos = -1;

                // 行末の「\r」を削除
                string line = lines[lineno].TrimEnd(new char[] { _CRChar });

                // 先頭からタブ文字で分割
                string[] columns = line.Split(new char[] { _TabChar });

                string[] words;

                // 左端以外をさも左端かのように取り扱っている場合は無効とする
                for (int column = Calc.TrimValue(startColumn - 1, 0, columns.Length); column < columns.Length; ++column)
                {
                    if (columns[column] != null && columns[column].Length > 0)
                    {
                        pos = column;
                        break;
                    }
                }

                if (pos >= 0)
                {   // 有効な文字を検出していたら、

                    // Leading and trailing tabs are trimmed, but empty cells between values stay
                    // as empty strings.
                    words = line.Trim(new char[] { _TabChar }).Split(new char[] { _TabChar });

                    // 直上行とカラム位置で異なっているか？
                    if (pos != pLineTop)
                    {   // カラム位置の差異あり
                        // Otherwise the line is a row that starts a new list; Dictionary.Add
                        // throws ArgumentException if that key already holds one.
                        if (pos == columns.Length - 1)
                        {   // 最後のカラム位置であれば行ブロック開始

                            // Stops the whole parse and returns the dictionaries built so far.
                            if (pos - pLineTop > 1 && pLineTop >= 0)
                                break;   // 最後のカラム位置となるのはありえない

                            // A shallower key pops one level per column of outdent, and one more
                            // when the line above was itself a key, before it is added to the parent.
                            if (pos < pLineTop)
                            {
                                // Example: after keys at columns 0, 1 and 2, a key at column 0
                                // pops three levels, leaving the top dictionary current.
                                for (int index = 0; index < pLineTop - pos + (pLineIsKey ? 1 : 0); ++index)
                                {
                                    dicStack.Pop();
                                    keyStack.Pop();
                                }
                            }

                            // A repeated key keeps its first dictionary. The new one is still
                            // pushed, so rows under the repeat are not reachable from the result.
                            var dic = new Dictionary<string, object>();
                            string key = columns[pos];
                            Dictionary<string, object> lastDic = (Dictionary<string, object>)dicStack.Peek();

                            if (!lastDic.ContainsKey(key))
                            {
                                lastDic.Add(key, dic);
                            }

                            dicStack.Push(dic);
                            keyStack.Push(key);
                        }
                        else
                        {
                            ((Dictionary<string, object>)dicStack.Peek()).Add((string)keyStack.Peek(), new List<object>());
                            ((List<object>)((Dictionary<string, object>)dicStack.Peek())[((string)keyStack.Peek())]).Add(words);
                        }

                        pLineTop = pos;
                        pLineIsKey = pos == columns.Length - 1;
                    }
                    else
                    {   // カラム位置が同じである
                        // A key at the same column as the previous line is its sibling, so one
                        // level is popped before it is added. A row at the same column appends to
                        // the list an earlier row created. Directly after a key line that list
                        // does not exist yet, and the lookup throws KeyNotFoundException.
                        if (pos == columns.Length - 1)
                        {   // 最後のカラム位置
                            dicStack.Pop();
                            keyStack.Pop();

                            var dic = new Dictionary<string, object>();
                            string key = columns[pos];
                            Dictionary<string, object> lastDic = (Dictionary<string, object>)dicStack.Peek();

                            if (!lastDic.ContainsKey(key))
                            {
                                lastDic.Add(key, dic);
                            }

                            dicStack.Push(dic);
                            keyStack.Push(key);
                        }
                        else
                        {
                            ((List<object>)((Dictionary<string, object>)dicStack.Peek())[((string)keyStack.Peek())]).Add(words);
                        }
                    }
                }
            }

            return topDic;
        }
    }
}
