/*
 * Reads the option XML file named by tblOption.XmlPath and writes the conversion settings it finds
 * into the shared TblOption object. DocInfo is used only as input to PageRange.RangeCheck when
 * page lists are expanded. AnalyzerXml first checks the root name and that xlsx-option and
 * rotations each occur at most once, then walks the root's children a second time to apply them.
 * Flag attributes go through GetOnOff, numbers are parsed in place, and page-based entries fan out
 * into one record per page in PagesList, TrimmingList or RotateList. Every failure leaves as a
 * PtCException, either one thrown below with its own code or a new one carrying
 * IferrOptInputFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MiroRex
{
    /// <summary>
    /// オプション解析用XMLファイルを解析し、変換オプションを設定する
    /// </summary>
    public class ReadXml {
        /// <summary>
        /// オプション解析用XMLファイルを解析し、変換オプションを設定する
        /// </summary>
        /// <param name="tblOption">オプション設定クラス</param>
        public void AnalyzerXml(TblOption tblOption , DocInfo docInfo)
        {
            // The outer try turns loader, parser and missing-attribute failures into the option
            // error. For example, a rotate element without an angle attribute makes .Value throw
            // NullReferenceException, which the final catch maps to IferrOptInputFailed.
            try {
                // xmlファイル読込
                XElement root = XElement.Load(tblOption.XmlPath);

                // Only a root named tbl-interface is accepted. Any other root rejects the whole
                // file before any option is written, so tblOption stays unchanged in that case.
                if (root.Name != Tags.TableInterface) {
                    PtCException ptcException = new PtCException();
                    ptcException.SetError(ErrorCode.IferrOptInputFailed);
                    throw ptcException;
                }

                // This child sequence is enumerated twice, once to count and once to apply, so the
                // validation pass sees the same elements the second pass will process.
                var elements = root.Elements();

                // Validation pass: xlsx-option and rotations are counted here so a duplicate can
                // reject the file before any setting is written. Children with other names are
                // neither counted nor rejected.
                int cntTableXlsxOpt = 0;
                int cntRotations = 0;
                foreach (var element in elements)
                {
                    if(element.Name == Tags.XlsxOption)
                    {
                        cntTableXlsxOpt++;
                    }
                    else if (element.Name == Tags.Rotations)
                    {
                        cntRotations++;
                    }
                }
                // Two xlsx-option blocks would overwrite each other's flags and append twice to
                // the lists, so more than one of either block is an input error.
                if(cntTableXlsxOpt>1 || cntRotations > 1)
                {
                    PtCException ptcException = new PtCException();
                    ptcException.SetError(ErrorCode.IferrOptInputFailed);
                    throw ptcException;
                }
                //option設定
                foreach (var element in elements)
                {
                    // Children with any other name are skipped silently in this pass.
                    if (element.Name == Tags.XlsxOption)
                    {

                        // When tblOption already has IsSetPages true, the page attribute here is
                        // ignored entirely, even if it is present or malformed.
                        if (!tblOption.IsSetPages)
                        {
                            // page attr
                            if (element.Attribute(Tags.Page) != null)
                            {
                                // RangeCheck fills this fresh list from the page attribute text.
                                // Its entries are then appended to tblOption.PagesList, so pages
                                // already there are kept rather than replaced.
                                PageRange pageRange = new PageRange { PagesList = new List<OptPages>() };
                                try
                                {
								    pageRange.RangeCheck(tblOption, docInfo, element.Attribute(Tags.Page).Value);
                                }
                                catch (PtCException ex)
                                {
                                    throw ex;
                                }
                                for (int i = 0; i < pageRange.PagesList.Count; i++)
								{
									tblOption.PagesList.Add(pageRange.PagesList[i]);
								}
                            }
                        }

						// sheet merge attr
						if (element.Attribute(Tags.SheetMerge) != null)
                        {
                            // Each flag is written only when its attribute exists, so an absent
                            // attribute leaves the value tblOption already held. A present
                            // attribute gives true only for "1"; "0" and any other text give
                            // false.
                            tblOption.IsSheetMerge = GetOnOff(element.Attribute(Tags.SheetMerge).Value);
                        }
                        // noimg attr
						if (element.Attribute(Tags.NoImage) != null)
                        {
                            tblOption.IsNoImage = GetOnOff(element.Attribute(Tags.NoImage).Value);
                        }
                        // cptxt attr
						if (element.Attribute(Tags.IsClippingText) != null)
                        {
                            tblOption.IsClippingText = GetOnOff(element.Attribute(Tags.IsClippingText).Value);
                        }
						// cptxtadd attr
						if (element.Attribute(Tags.IsClippingTextAndAdd) != null)
                        {
                            tblOption.IsClippingTextAndAdd = GetOnOff(element.Attribute(Tags.IsClippingTextAndAdd).Value);
                        }
						// noindent attr
						if (element.Attribute(Tags.IsNotUseIndent) != null)
                        {
                            tblOption.IsNotUseIndent = GetOnOff(element.Attribute(Tags.IsNotUseIndent).Value);
                        }
						// noalign attr
						if (element.Attribute(Tags.IsNotUseAlignment) != null)
                        {
                            tblOption.IsNotUseAlignment = GetOnOff(element.Attribute(Tags.IsNotUseAlignment).Value);
                        }
						// chwtxt attr
						if (element.Attribute(Tags.IsChangeWhiteChar) != null)
                        {
                            tblOption.IsChangeWhiteChar = GetOnOff(element.Attribute(Tags.IsChangeWhiteChar).Value);
                        }
						// minvline attr
						if (element.Attribute(Tags.IsMinVarticalLine) != null)
                        {
                            tblOption.IsSetMinVlineLength = GetOnOff(element.Attribute(Tags.IsMinVarticalLine).Value);
                        }
						// minhline attr
						if (element.Attribute(Tags.IsMinHorizontalLine) != null)
                        {
                            tblOption.IsSetMinHlineLength = GetOnOff(element.Attribute(Tags.IsMinHorizontalLine).Value);
                        }
                        // vcmerge attr
						if (element.Attribute(Tags.VerticalMerge) != null)
                        {
                            tblOption.IsVerticalCellMerge = GetOnOff(element.Attribute(Tags.VerticalMerge).Value);
                        }
                        // vertbox attr
                        if (element.Attribute(Tags.VerticalTextbox) != null)
                        {
                            tblOption.IsTextBox = GetOnOff(element.Attribute(Tags.VerticalTextbox).Value);
                        }
						// nfw attr
						if (element.Attribute(Tags.NotUseFontWidth) != null)
                        {
                            // This flag is stored inverted: nfw="1" sets IsConvFontW to false and
                            // nfw="0" sets it to true. Because GetOnOff maps unknown text to
                            // false, an unrecognized nfw value also yields true.
                            tblOption.IsConvFontW = !GetOnOff(element.Attribute(Tags.NotUseFontWidth).Value);
                        }
						// chwcolor tag
						foreach (var chwcolor in element.Elements(Tags.ChangeWhiteColor))
                        {
                            // Each chwcolor child overwrites Red, Green and Blue in turn, so with
                            // several children the last one wins. All three attributes are
                            // required once the element exists. A value too large for int escapes
                            // as OverflowException and is mapped by the final catch.
                            try {
                                tblOption.Red = int.Parse(chwcolor.Attribute(Tags.Red).Value);
                            }
                            catch (FormatException) {
                                PtCException ptcException = new PtCException();
                                ptcException.SetError(ErrorCode.IferrOptInputFailed);
                                throw ptcException;
                            }
                            try {
                                tblOption.Green = int.Parse(chwcolor.Attribute(Tags.Green).Value);
                            }
                            catch (FormatException) {
                                PtCException ptcException = new PtCException();
                                ptcException.SetError(ErrorCode.IferrOptInputFailed);
                                throw ptcException;
                            }
                            try {
                                tblOption.Blue = int.Parse(chwcolor.Attribute(Tags.Blue).Value);
                            }
                            catch (FormatException) {
                                PtCException ptcException = new PtCException();
                                ptcException.SetError(ErrorCode.IferrOptInputFailed);
                                throw ptcException;
                            }
                        }
                        // minline tag
						foreach (var minline in element.Elements(Tags.MinLineLength))
                        {
                            // As with the colour, several minline children overwrite each other
                            // and the last vvalue and hvalue pair stands. Both attributes are
                            // required once the element exists.
                            try {
                                tblOption.MinVlineValue = float.Parse(minline.Attribute(Tags.VValue).Value);
                            }
                            catch (FormatException) {
                                PtCException ptcException = new PtCException();
                                ptcException.SetError(ErrorCode.IferrOptInputFailed);
                                throw ptcException;
                            }
                            try {
                                tblOption.MinHlineValue = float.Parse(minline.Attribute(Tags.HValue).Value);
                            }
                            catch (FormatException) {
                                PtCException ptcException = new PtCException();
                                ptcException.SetError(ErrorCode.IferrOptInputFailed);
                                throw ptcException;
                            }
                        }
						// rightindent attr
						if (element.Attribute(Tags.RightIndent) != null)
						{
							tblOption.IsRightIndent = GetOnOff(element.Attribute(Tags.RightIndent).Value);
						}
						// noadjustlineh attr
						if (element.Attribute(Tags.NoAdjustLineHeight) != null)
						{
							tblOption.IsNoAdjustLineHeight = GetOnOff(element.Attribute(Tags.NoAdjustLineHeight).Value);
						}
						// tables
						if (element.Elements(Tags.Tables) != null)
                        {
							var tables = element.Elements(Tags.Tables);
							// At most one tables element is allowed. When there is none, the loop
							// below runs zero times and TrimmingList is untouched.
							if (tables.ToList().Count > 1)
							{
								PtCException ptcException = new PtCException();
								ptcException.SetError(ErrorCode.IferrOptInputFailed);
								throw ptcException;
							}

							foreach (var tableslist in tables) 
							{
								// num caps how many table children are read. When num is absent,
								// pNum stays 0, so the first table already exceeds it and no
								// trimming is recorded.
								int pNum = 0;
	                            // tables num
								if (tableslist.Attribute(Tags.Number) != null)
								{
									try 
									{
										pNum = int.Parse(tableslist.Attribute(Tags.Number).Value);
									}
									catch (FormatException) 
									{
										PtCException ptcException = new PtCException();
										ptcException.SetError(ErrorCode.IferrOptInputFailed);
										throw ptcException;
									}
								}

								// table tag
								var tableList = tableslist.Elements(Tags.Table);
								int cntTable = 0;
								foreach (var table in tableList)
								{
									cntTable++;
									// Worked example: with num="2" and three table children,
									// cntTable reaches 1 and then 2 for the first two tables. The
									// third makes it 3, which is greater than 2, so the loop ends
									// and the extra table is ignored rather than rejected.
									if (cntTable > pNum) {
										break;
									}

									// range tag
									var ranges = table.Elements(Tags.Range);
									// A table may have at most one range child. With none, top,
									// bottom, left and right keep the zero defaults set below.
									if (ranges.ToList().Count > 1) {
										PtCException ptcException = new PtCException();
										ptcException.SetError(ErrorCode.IferrOptInputFailed);
										throw ptcException;
									}

									float top = 0;
									float bottom = 0;
									float left = 0;
									float right = 0;
									foreach (var range in ranges) 
									{
										try 
										{
											// All four edges are required once a range exists, and
											// each is parsed as a float. A missing edge surfaces
											// through the final catch as the same option error.
											top = float.Parse(range.Attribute(Tags.Top).Value);
										}
										catch (FormatException) 
										{
											PtCException ptcException = new PtCException();
											ptcException.SetError(ErrorCode.IferrOptInputFailed);
											throw ptcException;
										}
										try 
										{
											bottom = float.Parse(range.Attribute(Tags.Bottom).Value);											
										}
										catch (FormatException) 
										{
											PtCException ptcException = new PtCException();
											ptcException.SetError(ErrorCode.IferrOptInputFailed);
											throw ptcException;
										}
										try 
										{
											left = float.Parse(range.Attribute(Tags.Left).Value);
										}
										catch (FormatException) 
										{
											PtCException ptcException = new PtCException();
											ptcException.SetError(ErrorCode.IferrOptInputFailed);
											throw ptcException;
										}
										try 
										{
											right = float.Parse(range.Attribute(Tags.Right).Value);
										}
										catch (FormatException) 
										{
											PtCException ptcException = new PtCException();
											ptcException.SetError(ErrorCode.IferrOptInputFailed);
											throw ptcException;
										}
									}
									// page attr
									if (table.Attribute(Tags.Page) == null) 
                        			{
                            			// Unlike the page attribute on xlsx-option, the page
                            			// attribute of a table is mandatory.
                            			PtCException ptcException = new PtCException();
                                		ptcException.SetError(ErrorCode.IferrOptInputFailed);
                                		throw ptcException;
                        			}
									var pRange = new PageRange { PagesList = new List<OptPages>() };
									try 
									{
										pRange.RangeCheck(tblOption, docInfo, table.Attribute(Tags.Page).Value);
									}
									catch (PtCException ex) 
									{
										throw ex;
									}
									// The one rectangle is copied into an OptTrimming for every
									// page the range expands to. For example, page text that
									// RangeCheck expands to three pages adds three entries with
									// identical edges.
									for (int i = 0; i < pRange.PagesList.Count; i++) 
									{
										var optTrimming = new OptTrimming { Top = top, Bottom = bottom, Left = left, Right = right, PageNo = pRange.PagesList[i].PageNo };
										tblOption.TrimmingList.Add(optTrimming);
									}
								}
							}
                        }
                    }
                    else if (element.Name == Tags.Rotations)
                    {
						// rotations takes its own num attribute, and here it is required. Without
						// it, .Value throws and the final catch reports the option error.
						int rNum = 0;
						// rotations num
						try
						{
							rNum = int.Parse(element.Attribute(Tags.Number).Value);
						}
						catch (FormatException)
						{
							PtCException ptcException = new PtCException();
							ptcException.SetError(ErrorCode.IferrOptInputFailed);
							throw ptcException;
						}
						// A num of zero or less disables the block, so no rotate child is read and
						// RotateList is untouched.
						if (rNum > 0)
						{
							// rotate tag
							int cntRotate = 0;
							foreach (var rotate in element.Elements(Tags.Rotate))
							{
								cntRotate++;
								// Counting happens before the angle is checked, so a rotate with
								// an unsupported angle still uses up one slot. With num="2" and
								// angles 45, 90 and 180, the 45 is skipped, the 90 is added and
								// the 180 is cut off.
								if (cntRotate > rNum)
								{
									break;
								}
								int angle = 0;
								try
								{
									angle = int.Parse(rotate.Attribute(Tags.Angle).Value);
								}
								catch (FormatException)
								{
									PtCException ptcException = new PtCException();
									ptcException.SetError(ErrorCode.IferrOptInputFailed);
									throw ptcException;
								}
								// Only quarter turns are accepted. Any other angle, including
								// negative values or 360, makes continue skip this rotate with no
								// error and without checking its page attribute.
								switch (angle)
								{
									case 0:case 90:case 180:case 270:
										break;
									default:
										continue;
								}

                        		// page attr
                        		if (rotate.Attribute(Tags.Page) == null) 
                        		{
                            		PtCException ptcException = new PtCException();
                                	ptcException.SetError(ErrorCode.IferrOptInputFailed);
                                	throw ptcException;
                        		}
								PageRange pageRange = new PageRange { PagesList = new List<OptPages>() };
								// RangeCheck is called without a local catch here. A PtCException
								// from it reaches the outer catch and is rethrown unchanged.
								pageRange.RangeCheck(tblOption, docInfo, rotate.Attribute(Tags.Page).Value);
								// Each expanded page gets its own OptRotate with the same angle.
								// Pages already present in RotateList are not compared against the
								// new ones.
								for (int i = 0; i < pageRange.PagesList.Count; i++)
								{
									var optRotate = new OptRotate { Angle = angle, PageNo = pageRange.PagesList[i].PageNo };
									tblOption.RotateList.Add(optRotate);
								}
							}
						}
                    }
                }
            }
            catch (PtCException ptcEx)
            {
                // PtCExceptions raised in this method or by RangeCheck are passed on with their
                // error code intact rather than being remapped.
                throw ptcEx;
            }
            catch (Exception) {
                // Any other exception, such as a missing file, malformed XML, a missing attribute
                // or a number out of range, is reported uniformly as IferrOptInputFailed.
                PtCException ptcException = new PtCException();
                ptcException.SetError(ErrorCode.IferrOptInputFailed);
                throw ptcException;
            }
        }

        /// <summary>
        /// Converts on/off attribute text to bool by exact, case-sensitive comparison with "0" and
        /// "1". Surrounding spaces or words like "true" are not recognized.
        /// </summary>
        private bool GetOnOff(string value)
        {
            if (value == Tags.Off)
            {
                return false;
            }
            if (value == Tags.On)
            {
                return true;
            }
            // Unrecognized text falls back to false, the same as "0", so a mistyped value turns an
            // option off instead of raising an error.
            return false;
        }

        /// <summary>
        /// XMLの各タグ名,属性名,定数取得
        /// </summary>
        private static class Tags
        {
            /// <summary>オプション解析用XMLファイルのルート要素</summary>
			public const string TableInterface = "tbl-interface";

            /// <summary>属性値：OFF</summary>
			public const string Off = "0";
            /// <summary>属性値：ON</summary>
			public const string On = "1";

			// ★★共通属性
			/// <summary>属性名：数</summary>
			public const string Number = "num";

			/// <summary>属性名：範囲</summary>
			public const string Page = "page";

            /// <summary>属性名：各ページ領域</summary>
			public const string Range = "range";
            /// <summary>属性名：上</summary>
			public const string Top = "top";
            /// <summary>属性名：下</summary>
			public const string Bottom = "bottom";
            /// <summary>属性名：左</summary>
			public const string Left = "left";
            /// <summary>属性名：右</summary>
			public const string Right = "right";
            /// <summary>要素名：Excel出力オプション</summary>
			public const string XlsxOption = "xlsx-option";
            /// <summary>要素名：表回転指定操作</summary>
			public const string Rotations = "rotations";
            /// <summary>要素名：ページ指定回転</summary>
			public const string Rotate = "rotate";
            /// <summary>属性名：回転角度</summary>
			public const string Angle = "angle";
            /// <summary>要素名：ページ毎の表領域</summary>
			public const string Tables = "tables";
            /// <summary>要素名：表範囲</summary>
			public const string Table = "table";
            /// <summary>属性名：複数枚のワークシートマージ</summary>
			public const string SheetMerge = "shmerge";
            /// <summary>属性名：画像出力抑止</summary>
			public const string NoImage = "noimg";
            /// <summary>属性名：垂直方向結合</summary>
			public const string VerticalMerge = "vcmerge";
            /// <summary>属性名：垂直方向テキストボックス</summary>
            public const string VerticalTextbox = "vertbox";
            /// <summary>属性名：フォント幅非補正</summary>
			public const string NotUseFontWidth = "nfw";
            /// <summary>属性名：テキスト位置補正</summary>
			public const string IsClippingText = "cptxt";
            /// <summary>属性名：テキスト位置と付加項目</summary>
			public const string IsClippingTextAndAdd = "cptxtadd";
            /// <summary>属性名：配置情報抑止</summary>
			public const string IsNotUseAlignment = "noalign";
            /// <summary>属性名：インデント情報抑止</summary>
			public const string IsNotUseIndent = "noindent";
            /// <summary>属性名：白文字色変更</summary>
			public const string IsChangeWhiteChar = "chwtxt";
            /// <summary>要素名：白文字色変更後のRGB</summary>
			public const string ChangeWhiteColor = "chwcolor";
            /// <summary>属性名：R値</summary>
			public const string Red = "r";
            /// <summary>属性名：G値</summary>
			public const string Green = "g";
            /// <summary>属性名：B値</summary>
			public const string Blue = "b";
            /// <summary>属性名：指定長さ以下の垂直罫線を削除</summary>
			public const string IsMinVarticalLine = "minvline";
            /// <summary>属性名：指定長さ以下の水平罫線を削除</summary>
			public const string IsMinHorizontalLine = "minhline";
            /// <summary>要素名：罫線の最小値</summary>
            public const string MinLineLength = "minline";
            /// <summary>属性名：垂直罫線の最小長さ</summary>
			public const string VValue = "vvalue";
            /// <summary>属性名：水平罫線の最小長さ</summary>
			public const string HValue = "hvalue";
			// ★★共通属性

			/// <summary>属性名：表レイアウト外右側インデント</summary>
            public const string RightIndent = "rightindent";
			/// <summary>属性名：出力テキスト高さの行間補正</summary>
			public const string NoAdjustLineHeight = "noadjustlineh";
        }
    }
}
