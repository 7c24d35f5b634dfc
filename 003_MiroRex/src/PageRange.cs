/*
 * Turns a page string such as "1,3-5" into one OptPages entry per page, appended to PagesList. Bad
 * input adds a warning code to tblOption.WarningErrorList. Fixable values are corrected in place.
 * Input that cannot be parsed drops everything gathered so far and selects pages 1 to MaxPage.
 */
using System;
using System.Collections.Generic;

namespace MiroRex
{
    public class PageRange
    {
        /// <summary>
        /// This is never created here, so the caller must assign a list before calling RangeCheck.
        /// Entries are only appended, so a page named twice, as in "2,2", shows up twice.
        /// </summary>
        public List<OptPages> PagesList { get; set; }
        /// <summary>
        /// ページ指定モード
        /// </summary>
        /// <param name="tblOption">オプションクラス</param>
        /// <param name="docInfo">PDf情報</param>
        /// <param name="pageString">ページ指定</param>
        public void RangeCheck(TblOption tblOption, DocInfo docInfo, string pageString)
        {
            // An empty string splits to one empty token, which fails int.Parse below, so it falls
            // back to all pages.
            string[] set_page_strings = pageString.Split(',');
            int page_value;
            int page_start = 0;
            int page_no;
            int page_end = 0;
            int temp;

            foreach (string one_range in set_page_strings)
            {
                // A token that starts with a dash, such as "-3", splits into "" and "3". The empty
                // part fails to parse and causes the all-pages fallback.
                if (one_range.Contains("-"))
                {
                    string[] start_to_end = one_range.Split('-');
                    // "1-2-3" splits into three parts and goes to the else branch, which selects
                    // all pages.
                    if (start_to_end.Length == 2)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            try
                            {
                                // The first pass (i = 0) parses the start, kept in page_start. The
                                // second pass (i = 1) parses the end, kept in page_end.
                                page_value = int.Parse(start_to_end[i]);
                            }
                            catch (Exception e) when (e is FormatException || e is OverflowException)
                            {
                                AddWarningErrorList(tblOption, ErrorCode.IferrIllegalPageno);
                                // Clearing first stops pages added by earlier tokens from being
                                // duplicated by the all-pages list.
                                PagesList.Clear();
                                AllPagesList(docInfo.MaxPage);
                                return;
                            }

                            if (i == 0)
                            {
                                // A start of 0 means page 1, and an end of 0 means the last page.
                                // With MaxPage 10, "3-0" gives pages 3 to 10.
                                if (page_value == 0)
                                {
                                    page_start = 1;
                                }
                                else
                                {
                                    page_start = page_value;
                                }
                            }
                            if (i == 1)
                            {
                                if (page_value == 0)
                                {
                                    page_end = docInfo.MaxPage;
                                }
                                else
                                {
                                    page_end = page_value;
                                }
                            }
                        }
                        // A reversed range is swapped, not rejected. "8-2" is recorded as a
                        // warning and gives pages 2 to 8.
                        if (page_start > page_end)
                        {
                            AddWarningErrorList(tblOption, ErrorCode.IferrIllegalPageno);
                            temp = page_start;
                            page_start = page_end;
                            page_end = temp;
                        }
                        // The end is clamped before the start is checked. With MaxPage 10, "15-20"
                        // first gets end 10. The start of 15 is still past the end of the
                        // document, so it is reset to 1, giving pages 1 to 10.
                        if (page_end > docInfo.MaxPage)
                        {
                            AddWarningErrorList(tblOption, ErrorCode.IferrIllegalPageno);
                            page_end = docInfo.MaxPage;
                        }
                        if (page_start > docInfo.MaxPage)
                        {
                            AddWarningErrorList(tblOption, ErrorCode.IferrIllegalPageno);
                            page_start = 1;
                        }

                        for (int p = page_start; p <= page_end; p++)
                        {
                            OptPages opt_pages = new OptPages { PageNo = p };
                            PagesList.Add(opt_pages);
                        }
                    }
                    else
                    {
                        AddWarningErrorList(tblOption, ErrorCode.IferrIllegalPageno);
                        PagesList.Clear();
                        AllPagesList(docInfo.MaxPage);
                        return;

                    }
                }
                else
                {
                    try
                    {
                        page_no = int.Parse(one_range);
                    }
                    catch (Exception e) when (e is FormatException || e is OverflowException)
                    {
                        AddWarningErrorList(tblOption, ErrorCode.IferrIllegalPageno);
                        PagesList.Clear();
                        AllPagesList(docInfo.MaxPage);
                        return;
                    }

                    // A single page 0 becomes page 1 with no warning. A page past the end becomes
                    // the last page: with MaxPage 10, "12" adds page 10 and a warning.
                    if (page_no == 0)
                    {
                        page_no = 1;
                    }
                    if (page_no > docInfo.MaxPage)
                    {
                        AddWarningErrorList(tblOption, ErrorCode.IferrIllegalPageno);
                        page_no = docInfo.MaxPage;
                    }
                    OptPages opt_pages = new OptPages { PageNo = page_no };
                    PagesList.Add(opt_pages);
                }
            }

        }

        /// <summary>
        /// 全ページに適用する
        /// </summary>
        /// <param name="maxPage"></param>
        private void AllPagesList(int maxPage)
        {
            for (int i = 1; i <= maxPage; i++)
            {
                OptPages opt_pages = new OptPages { PageNo = i };
                PagesList.Add(opt_pages);
            }
        }

        /// <summary>
        /// Each warning code is stored at most once, however many tokens trigger it.
        /// </summary>
        private void AddWarningErrorList(TblOption tblOption, ErrorCode errorCode)
        {
            if (!tblOption.WarningErrorList.Contains(errorCode))
            {
                tblOption.WarningErrorList.Add(errorCode);
            }
        }
    }
}
