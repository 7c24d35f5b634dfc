/*
 * Accumulates text together with a list of font ids indexed by position; reads past the list's end
 * return 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pdf2XlsxConverter
{
    public class GALBEVANRichText
    {
        public string String { get; set; }
        public List<int> fontIDList;

        public GALBEVANRichText()
        {
            this.String = "";
            this.fontIDList = new List<int>();
        }

        public void Addstring(string s)
        {
            this.String += s;
        }

        public int GetFontIndex(int i)
        {
            if (i >= this.fontIDList.Count)
            {
                return 0;
            }
            return this.fontIDList[i];
        }

        /// <summary>
        /// Any index at or past the count appends, so setting index 5 on a two-entry list stores
        /// the id at position 2.
        /// </summary>
        public void SetFontIndex(int i, int fontId)
        {
            if (i < this.fontIDList.Count)
            {
                this.fontIDList[i] = fontId;
            }
            else {
                this.fontIDList.Add(fontId);
            }
        }
    }
}
