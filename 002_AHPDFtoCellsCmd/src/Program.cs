/*
 * Command-line front end that turns arguments into a CmdOption, validates them, and runs
 * PDF-to-xlsx conversions through PdfToCellsObj. Main seeds the defaults, then ParseParameters
 * fills the options or ends the run early for help, version or bad input. CheckConflict and
 * CheckRequiredParameters then reject invalid settings, and Convert runs once per input file.
 * Convert copies the options onto a fresh converter, picks an output name that does not replace an
 * existing file unless -ow is given, runs the conversion, and prints warnings or the fatal error.
 * The exit code is 0 for success or help, -1 for any failure, and for -v it is the result of
 * DisplayVersion.
 */
using MiroRex;
using System;
using System.Collections.Generic;
using System.IO;

namespace AHPDFtoCellsCmd
{
    class Program
    {
        /// <summary>
        /// Returns the process exit code. With no arguments at all it only prints the help text and
        /// returns 0, so running the tool bare never touches any file.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                DisplayHelp();

                return 0;
            }
            // These defaults are what the converter sees for options not given: font width on,
            // white-text color 255/255/255, a 3.0 minimum for both ruled-line lengths, and empty
            // strings, which CheckRequiredParameters treats as "not given".
            CmdOption cmdOption = new CmdOption
            {
                PdfPath = "",
                XlsxPath = "",
                Password = "",
                XmlFile = "",
                FormatType = "",
                Page = "",
                OverWrite = false,
                UsefontW = true,
                FolderSpecification = false,
                ChangeWhiteTextColor = false,             // 白文字変換 色指定 //2016.11.08
                ChangeColorRed = 255,                     // 白文字変換 色指定 //2016.11.08
                ChangeColorGreen = 255,                   // 白文字変換 色指定 //2016.11.08
                ChangeColorBlue = 255,                    // 白文字変換 色指定 //2016.11.08
                IsClippingText = false,
                IsClippingTextAndAdd = false,
                IsNotUseAlignment = false,
                IsNotUseIndent = false,
                IsMinVlineLength = false,                 // パラメータ"minvline"が指定されているかどうか
                MinVlineValue = 3.0F,                     // 縦罫線の最小長さ
                IsMinHlineLength = false,                 // パラメータ"minhline"が指定されているかどうか
                MinHlineValue = 3.0F,                     // 横罫線の最小長さ
                NoImage = false,
                IsRightIndent = false,                    // パラメータ"rightindent" が指定されているか 2021.04.28
                IsNoAdjustLineHeight = false              // パラメータ"noadjustlineh" が指定されているか 221.11.25
            };
            int retValue;
            // ParseParameters returns 1 to continue, 0 after help, the DisplayVersion result after
            // -v, or -1 on error. Any value below 1 becomes the exit code at once, so -h or -v
            // stops the run even if later arguments are invalid.
            if ((retValue = ParseParameters(args, cmdOption)) < 1)
            {
                return retValue;
            }
            // The conflict check runs before the required-parameter check, so a clipping conflict
            // is reported even when -d, -o or -p is missing.
            if (!CheckConflict(cmdOption))
            {
                return -1;
            }
            if (!CheckRequiredParameters(cmdOption))
            {
                return -1;
            }
            // フォルダを指定しているかどうか
            if (cmdOption.FolderSpecification)
            {
                // 入力フォルダが存在するかどうか
                if (!Directory.Exists(cmdOption.PdfPath))
                {
                    // Folder mode checks both directories before any conversion, so a bad output
                    // folder fails before a single input file is read.
                    DisplayMessage(Constants.Fatal + "入力フォルダーが不正です。");
                    return -1;     // 異常処理
                }
                // フォルダが存在するかどうか
                if (!Directory.Exists(cmdOption.XlsxPath))
                {
                    DisplayMessage(Constants.Fatal + Constants.InvalidXlsxFolder);
                    return -1;     // 異常処理
                }
                // フォルダ内の全ファイルをループ
                retValue = 0;
                // Directory.GetFiles without a pattern lists every file directly in the input
                // folder, whatever its extension, and no subfolders. A failure in one file does
                // not stop the loop.
                foreach (string filePath in Directory.GetFiles(cmdOption.PdfPath))
                {
                    // The output is the input's base name plus .xlsx inside the output folder. For
                    // example, in\a.pdf and in\a.txt both target out\a.xlsx, and without -ow
                    // Convert writes the second one to out\a(1).xlsx.
                    string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
                    // 出力ファイル名（フルパス）
                    string xlsxFilePath = Path.Combine(cmdOption.XlsxPath, fileNameWithoutExtension + ".xlsx");

                    // Any failed file makes the exit code -1; an empty folder returns 0.
                    if (Convert(filePath, xlsxFilePath, cmdOption) != 0)
                    {
                        retValue = -1;
                    }
                }
            }
            else
            {
                // In single-file mode -d and -o are used as file paths directly, with no existence
                // check here.
                retValue = Convert(cmdOption.PdfPath, cmdOption.XlsxPath, cmdOption);
            }
            return retValue;
        }
        // パラメータの文字とチェック対象の文字を比較
        private static bool ParameterCheck(string cstr, string param)
        {
            // The length test stops a short name such as "d" from matching a longer argument. The
            // lowercased input is then compared exactly, so "-PAGE" and "-Page" both match "page".
            if (cstr.Length != param.Length) // 文字列の長さが異なる
            {
                return false;
            }
            // パラメータ文字列が"abcd"のとき OK "ABCD" "aBcD" NG 
            // パラメータ文字列は必ず 小文字と定義。
            if (cstr.ToLower() != param) // 小文字に変換して比較
            {
                return false;
            }
            return true;
        }

        //コマンドラインの解析
        private static int ParseParameters(string[] args, CmdOption cmdOption)
        {
            // Walks args left to right and returns at the first error. An option that takes a
            // value consumes the next argument by advancing i, so that value is taken verbatim
            // even if it starts with a dash; for example, "-d -o" stores "-o" as the PDF path. A
            // repeated option overwrites the earlier value.
            for (int i = 0; i < args.Length; i++)
            {
                string argString = args[i];
                string str;
                // Both - and / introduce an option. Any other argument, such as a stray value,
                // ends parsing with the error branch at the bottom.
                if (argString.Substring(0, 1) == "-" || argString.Substring(0, 1) == "/")
                {
                    // Only the prefix is stripped. The rest, such as "PWD" from "/PWD", is matched
                    // case-insensitively by ParameterCheck.
                    str = argString.Substring(1, argString.Length - 1);

                    if (ParameterCheck(str, Parameters.Input))
                    {
                        if (++i < args.Length)
                        {
                            cmdOption.PdfPath = args[i];
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.Input);
                            return -1;
                        }
                    }
                    else if (ParameterCheck(str, Parameters.Output))
                    {
                        if (++i < args.Length)
                        {
                            cmdOption.XlsxPath = args[i];
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.Output);
                            return -1;
                        }
                    }
                    else if (ParameterCheck(str, Parameters.Format))
                    {
                        if (++i < args.Length)
                        {
                            cmdOption.FormatType = args[i];
                            // Only the exact token @XLSX passes. Anything else prints an
                            // illegal-value message for -p and ends the run with -1.
                            if (cmdOption.FormatType != Constants.FormatTypeXlsx)
                            {
                                MessageParameterIllegalValue(Parameters.Format);
                                return -1;
                            }
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.Format);
                            return -1;
                        }
                    }
                    else if (ParameterCheck(str, Parameters.Imformation))
                    {
                        if (++i < args.Length)
                        {
                            cmdOption.XmlFile = args[i];
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.Imformation);
                            return -1;
                        }
                    }
                    else if (ParameterCheck(str, Parameters.Password))
                    {
                        if (++i < args.Length)
                        {
                            cmdOption.Password = args[i];
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.Password);
                            return -1;
                        }
                    }
                    else if (ParameterCheck(str, Parameters.Page))
                    {
                        if (++i < args.Length)
                        {
                            cmdOption.Page = args[i];
                            // ParsePage prints its own message on failure. Only the syntax is
                            // validated, and the original string is kept.
                            if (!ParsePage(cmdOption.Page))
                            {
                                return -1;  // "2-" , "abc400" を避けるためのチェック
                            }
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.Page);
                            return -1;
                        }
                    }
                    else if (ParameterCheck(str, Parameters.NotUseFontWidth))
                    {
                        cmdOption.UsefontW = false;
                    }
                    else if (ParameterCheck(str, Parameters.OverWride))
                    {
                        cmdOption.OverWrite = true;
                    }
                    else if (ParameterCheck(str, Parameters.Version))
                    {
                        // -v prints the version and ends parsing immediately. Its 0 or -1 result
                        // becomes the exit code through Main's "below 1" test.
                        return DisplayVersion();
                    }
                    else if (ParameterCheck(str, Parameters.Help1) ||
                                ParameterCheck(str, Parameters.Help2) ||
                                  ParameterCheck(str, Parameters.Help3))
                    {
                        // Returning 0 tells Main to stop, so nothing is converted after help is
                        // shown.
                        DisplayHelp();
                        return 0;
                    }
                    else if (ParameterCheck(str, Parameters.Folder))
                    {
                        // -f only sets a flag. Main then reads -d and -o as folders, whatever
                        // order the switches appear in.
                        cmdOption.FolderSpecification = true;
                    }
                    // 白文字変換 色指定 2016.11.08:ここから
                    else if (ParameterCheck(str, Parameters.ChangeWhiteText))
                    {
                        // -chwtxt always consumes exactly three following arguments, each parsed
                        // by ParseColor. The letter, not the position, picks the channel, so "b255
                        // r64 g128" works. A repeated letter keeps its last value; for example,
                        // "r1 r2 g0" leaves blue at its default 255.
                        if (++i < args.Length)
                        {
                            if (!ParseColor(args[i], cmdOption)) return -1;
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.ChangeWhiteText);
                            return -1;
                        }
                        if (++i < args.Length)
                        {
                            if (!ParseColor(args[i], cmdOption)) return -1;
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.ChangeWhiteText);
                            return -1;
                        }
                        if (++i < args.Length)
                        {
                            if (!ParseColor(args[i], cmdOption)) return -1;
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.ChangeWhiteText);
                            return -1;
                        }
                    }
                    // 白文字変換 色指定 2016.11.08:ここまで
                    // 文字クリップ(罫線生成しない)2016.11.08 
                    else if (ParameterCheck(str, Parameters.ClippingText))
                    {
                        cmdOption.IsClippingText = true;
                    }
                    // 文字クリップ(罫線生成する) 2016.11.08
                    else if (ParameterCheck(str, Parameters.ClippingTextAndAdd))
                    {
                        cmdOption.IsClippingTextAndAdd = true;
                    }
                    // 横方向整列とセル内インデントしない 2016.11.08
                    else if (ParameterCheck(str, Parameters.NotUseAlignment))
                    {
                        cmdOption.IsNotUseAlignment = true;
                    }
                    // セル内インデントしない 2017.06.21
                    else if (ParameterCheck(str, Parameters.NotUseIndent))
                    {
                        cmdOption.IsNotUseIndent = true;
                    }
                    // 縦罫線の最小長さ 2019.11.26
                    else if (ParameterCheck(str, Parameters.MinVerticalLine))
                    {
                        if (++i < args.Length)
                        {
                            try
                            {
                                // float.Parse uses the current culture, so the decimal separator
                                // depends on the machine's locale. Negative values are accepted.
                                cmdOption.MinVlineValue = float.Parse(args[i]);
                                // This flag, not the value, tells Convert whether to send a
                                // minimum at all. Without it the 3.0 default is never passed to
                                // the converter.
                                cmdOption.IsMinVlineLength = true;
                            }
                            catch (System.Exception e) when (e is System.FormatException || e is System.OverflowException)
                            {
                                MessageParameterIllegalValue(Parameters.MinVerticalLine);
                                return -1;
                            }
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.MinVerticalLine);
                            return -1;
                        }
                    }
                    // 横罫線の最小長さ 2019.11.26
                    else if (ParameterCheck(str, Parameters.MinHorizontalLine))
                    {
                        if (++i < args.Length)
                        {
                            try
                            {
                                // This is the same culture-dependent parse as -minvline.
                                // IsMinHlineLength decides whether Convert sends the value.
                                cmdOption.MinHlineValue = float.Parse(args[i]);
                                cmdOption.IsMinHlineLength = true;
                            }
                            catch (System.Exception e) when (e is System.FormatException || e is System.OverflowException)
                            {
                                MessageParameterIllegalValue(Parameters.MinHorizontalLine);
                                return -1;
                            }
                        }
                        else
                        {
                            MessageParameterNoValue(Parameters.MinHorizontalLine);
                            return -1;
                        }
                    }
                    // イメージ出力を抑止する 2021.03.02
                    else if (ParameterCheck(str, Parameters.NoImage))
                    {
                        cmdOption.NoImage = true;
                    }
                    // 右インデント 2021.04.08
                    else if (ParameterCheck(str, Parameters.RightIndent))
                    {
                        cmdOption.IsRightIndent = true;
                    }
                    // 221.11.25
                    else if (ParameterCheck(str, Parameters.NoAdjustLineHeight))
                    {
                        cmdOption.IsNoAdjustLineHeight = true;
                    }
                    else
                    {
                        // Any unknown option name, including a bare "-" or "/", is fatal, and the
                        // message echoes the whole argument.
                        DisplayMessage(Constants.Fatal + Constants.ParameterError + argString + " :" + Constants.ErrorParameterValue);
                        return -1;
                    }
                }
                else
                {
                    DisplayMessage(Constants.Fatal + Constants.ParameterError + argString + " :" + Constants.ErrorParameterValue);
                    return -1;
                }
            }
            return 1;
        }
        // 指定が重複または矛盾した場合
        private static bool CheckConflict(CmdOption cmdOption)
        {
            // Rejecting this pair here lets Convert assume that at most one clipping mode is set.
            if (cmdOption.IsClippingText && cmdOption.IsClippingTextAndAdd)
            {
                DisplayMessage(Constants.Fatal + Constants.ParameterError + Constants.ConflictParameter);
                return false; //処理終了  
            }
            return true;
        }
        private static bool CheckRequiredParameters(CmdOption cmdOption)
        {
            // The empty string is the "not given" marker set in Main. The checks run in this
            // order, and only the first missing parameter is reported.
            if (cmdOption.PdfPath == "")
            {
                DisplayMessage(Constants.Fatal + Constants.ParameterError + Constants.NotParameterPdf);
                return false; //処理終了  
            }
            if (cmdOption.XlsxPath == "")
            {
                DisplayMessage(Constants.Fatal + Constants.ParameterError + Constants.NotParameterExcel);
                return false; //処理終了  
            }
            if (cmdOption.FormatType == "")
            {
                DisplayMessage(Constants.Fatal + Constants.ParameterError + Constants.NotParameterFormat);
                return false; //処理終了  
            }
            return true;
        }
        //コマンドラインの指定されたページのチェック
        // "100-10"; "10-100" ; "abc300"
        // "100-15,20-30"; "3,-5"; "-1"; "0-45"
        // "7-";"1,2,4,abc"; "1,2-,4"
        private static bool ParsePage(string pages)
        {
            // Splits on commas and validates each piece. A piece with a hyphen must split into
            // exactly two parts that both parse as Int32; otherwise the piece must be a non-zero
            // Int32. For example, "1,3-5" passes, "7-" fails on its empty second part, "1-2-3"
            // fails for having three parts, and "3,-5" fails on the empty part before 5. An empty
            // -page value is one empty piece, so it fails too.
            string[] pstr = pages.Split(',');
            for (int i = 0; i < pstr.Length; i++)
            {
                string str = pstr[i];
                if (str.Contains("-"))
                {
                    string[] cstr = str.Split('-');
                    if (cstr.Length == 2) // ハイフンで分けて 1つもしくは2つのページ値が指定されているはず
                    {
                        // 数値でないページの指定はエラー
                        for (int j = 0; j < 2; j++)
                        {
                            try
                            {
                                // Range parts are checked only for being integers, with no test of
                                // order or zero, so "100-10" and "0-45" both pass here.
                                Int32.Parse(cstr[j]);
                            }
                            catch (System.Exception e) when (e is System.FormatException || e is System.OverflowException)
                            {
                                MessageParameterIllegalValue(Parameters.Page); //数値でない文字列
                                return false;
                            }
                        }
                    }
                    else
                    {
                        MessageParameterIllegalValue(Parameters.Page); //数値でない文字列
                        return false;
                    }
                }
                else  //ハイフンが含まれていないとき
                {
                    try
                    {
                        // Int32.Parse accepts surrounding spaces and a leading plus sign, so "1,
                        // 2" and "+3" pass.
                        int pagevalue = Int32.Parse(str);
                        // Zero is rejected only for single pages. A negative single value never
                        // reaches this branch, because its hyphen sends it down the range path.
                        if (pagevalue == 0)
                        {
                            MessageParameterIllegalValue(Parameters.Page);//指定値に0が含まれていた
                            return false;
                        }
                    }
                    catch (System.Exception e) when (e is System.FormatException || e is System.OverflowException)
                    {
                        MessageParameterIllegalValue(Parameters.Page); //数値でない文字列
                        return false;
                    }
                }
            }
            return true;
        }

        // 白文字変換時の色指定パラメータの解析 
        // r64 g128 b255 の形式で3つの引数が渡される
        // 2016.11.08
        private static bool ParseColor(string colorString, CmdOption cmdOption)
        {
            // Expects a lowercase r, g or b followed by at least one more character. For example,
            // "r64" gives len 3, letter "r" and numString "64", and sets red to 64. Uppercase
            // letters such as "R64" and a bare letter such as "r" are rejected.
            int len = colorString.Length;
            string firstAlphabet = colorString.Substring(0, 1);
            if (! (
                     (len > 1) && 
                   ((firstAlphabet == "r") || (firstAlphabet == "g") || (firstAlphabet == "b"))
                  )
               )
            {
                MessageParameterIllegalValue("chwtxt:red green blueの値を正しく指定してください。");
                return false;
            }
            string numString = colorString.Substring(1, len - 1);
            // The white-text switch is turned on before the number is parsed. A parse failure
            // still ends the whole run with -1, so turning it on early has no effect on a failed
            // run.
            cmdOption.ChangeWhiteTextColor = true;
            int num;
            try
            {
                num = int.Parse(numString);
            }
            catch (System.Exception e) when (e is System.FormatException || e is System.OverflowException)
            {
                MessageParameterIllegalValue("chwtxt:" + firstAlphabet);
                return false;
            }
            if (firstAlphabet == "r")
            {
                cmdOption.ChangeColorRed = num;
            }
            else if (firstAlphabet == "g")
            {
                cmdOption.ChangeColorGreen = num;
            }
            else if (firstAlphabet == "b")
            {
                cmdOption.ChangeColorBlue = num;
            }
            return true;
        }
        //変換処理
        private static int Convert(string pdfPath, string xlsxPath, CmdOption cmdOption)
        {
            // Each call builds a new converter, so in folder mode every file starts from a fresh
            // object. All the setters run before DoConvert.
            PdfToCellsObj ptc = new PdfToCellsObj();
            ptc.SetDocumentPath(pdfPath, cmdOption.Password);
            // 出力ファイルが存在し、強制上書きオプションが指定されていない場合
            // 出力ファイルに（数字）を付加する
            string outPath = xlsxPath;
            // Without -ow an existing output is never replaced. The loop tries name(1).ext,
            // name(2).ext and so on, and takes the first free one. For example, if out.xlsx and
            // out(1).xlsx exist, the result goes to out(2).xlsx.
            if ((!cmdOption.OverWrite) && (File.Exists(xlsxPath)))
            {
                int i = 1;
                string directoryName = Path.GetDirectoryName(xlsxPath);
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(xlsxPath);
                string extension = Path.GetExtension(xlsxPath);
                string newFilePath;
                while (true)
                {
                    newFilePath = Path.Combine(directoryName, fileNameWithoutExtension + "(" + i.ToString() + ")" + extension);
                    if (!File.Exists(newFilePath))
                    {
                        break;
                    }
                    i++;
                }
                outPath = newFilePath;
            }
            // outPath, not xlsxPath, is both what the converter writes and what BeginMessage
            // prints.
            ptc.SetOutputFilePath(outPath);
            ptc.SetOptionFilePath(cmdOption.XmlFile);
            ptc.SetFormatType(cmdOption.FormatType);
            // ページ特定が行われていない場合は単に"";
            ptc.SetPageRange(cmdOption.Page);
            // フォント幅を考慮しない変換かどうかの設定 
            ptc.SetConvFontW(cmdOption.UsefontW);
            // 白文字の色を変換する // 2016.11.08:ここから
            if (cmdOption.ChangeWhiteTextColor)
            {
                // Each optional setting from here on is sent only when switched on, so an option
                // that was not given is never sent as false. A channel not named in -chwtxt is
                // sent as 255.
                ptc.ChangeWhiteTextColor(cmdOption.ChangeWhiteTextColor, cmdOption.ChangeColorRed, cmdOption.ChangeColorGreen, cmdOption.ChangeColorBlue);
            }
            // 白文字の色を変換する// 2016.11.08:ここまで
            // 文字クリップ(罫線生成しない) 2016.11.08
            if (cmdOption.IsClippingText)
            {
                // Each clipping setter also clears the other mode, so the converter is left with
                // exactly one clipping mode active.
                ptc.SetClippingText(cmdOption.IsClippingText);
                ptc.SetClippingTextAndAdd(false);
            }
            // 文字クリップ(罫線生成する) 2016.11.08
            if (cmdOption.IsClippingTextAndAdd)
            {
                ptc.SetClippingTextAndAdd(cmdOption.IsClippingTextAndAdd);
                ptc.SetClippingText(false);
            }
            // 横方向整列とセル内インデントしない 2016.11.08
            if (cmdOption.IsNotUseAlignment)
            {
                ptc.SetNotUseAlignment(cmdOption.IsNotUseAlignment);
            }
            // セル内インデントしない 2017.06.21
            if (cmdOption.IsNotUseIndent)
            {
                ptc.SetNotUseIndent(cmdOption.IsNotUseIndent);
            }
            // 縦罫線の最小長さを設定する 2019.11.26
            if (cmdOption.IsMinVlineLength)
            {
                // Sent only when -minvline parsed successfully. The help text gives the unit as
                // millimeters.
                ptc.SetMinVerticalLineLength(cmdOption.IsMinVlineLength, cmdOption.MinVlineValue);
            }
            // 横罫線の最小長さを設定する 2019.11.26
            if (cmdOption.IsMinHlineLength)
            {
                ptc.SetMinHorizontalLineLength(cmdOption.IsMinHlineLength, cmdOption.MinHlineValue);
            }
            // イメージ出力を抑止する 2021.03.02
            if (cmdOption.NoImage)
            {
                ptc.SetNoImage(cmdOption.NoImage);
            }
            // 右インデント 2021.04.08
            if (cmdOption.IsRightIndent)
            {
                ptc.SetRightIndent(cmdOption.IsRightIndent);
            }
            // 221.11.25
            if (cmdOption.IsNoAdjustLineHeight)
            {
                ptc.SetNoAdjustLineHeight(cmdOption.IsNoAdjustLineHeight);
            }

            // Passes the executable's directory, with a trailing separator, as the converter
            // environment. DisplayVersion does the same before reading the version.
            ptc.SetEnvironment(GetProcessPath());

            // The Input/Output banner is printed before the conversion, so it appears even when
            // the conversion then fails.
            BeginMessage(pdfPath, outPath);
            try
            {
                ptc.DoConvert();
                List<WarningMessage> retWarn = new List<WarningMessage>();
                // Warnings are collected only after DoConvert returns. Each is printed as two
                // lines, code then message, and none of them changes the 0 result.
                ptc.GetConvertingError(retWarn);
                foreach (WarningMessage warnObj in retWarn)
                {
                    DisplayMessage(Constants.Warning + Constants.ErrorCode + warnObj.GetErrorCode().ToString());
                    DisplayMessage(Constants.Warning + warnObj.GetErrorMessage());
                }
            }
            catch (PtCException ptcException)
            {
                // Only PtCException is handled here. Its code and message are printed and Convert
                // returns -1, which Main uses as the exit code, or which makes the whole folder
                // run return -1.
                DisplayMessage(Constants.Fatal + Constants.ErrorCode + ptcException.GetErrorCode().ToString());
                DisplayMessage(Constants.Fatal + ptcException.GetErrorMessage());
                return -1;
            }

            DisplayMessage(Constants.NormalFinish);
            // Reaching this point means DoConvert did not throw, so a run with warnings still
            // counts as success.
            return 0;
        }

        private static void BeginMessage(string inPath, string outPath)
        {
            Console.WriteLine("----------");
            Console.WriteLine("Input            : " + inPath);
            Console.WriteLine("Output           : " + outPath);
        }
        private static void DisplayHelp()
        {
            // Prints the help lines in array order, one WriteLine each.
            string[] str = Constants.HelpMessage;
            for (int i = 0; i < str.Length; i++)
            {
                Console.WriteLine(str[i]);
            }
        }
        private static void DisplayMessage(string msg)
        {
            // Every message gets the command prefix with nothing between it and msg, giving lines
            // like "TblAHPDFtoCellsCmd :WARNING:...".
            Console.Write(Constants.CommandExe);
            Console.WriteLine(msg);
        }
        private static int DisplayVersion()
        {
            // Builds a converter only to read its version string.
            PdfToCellsObj ptc = new PdfToCellsObj();
            ptc.SetEnvironment(GetProcessPath());
            try
            {
                // The version text is written with Write and without the command prefix, so no
                // newline is added here.
                Console.Write(ptc.GetVersionString());
            }
            catch (PtCException ptcException)
            {
                DisplayMessage(Constants.Fatal + Constants.ErrorCode + ptcException.GetErrorCode().ToString());
                DisplayMessage(Constants.Fatal + ptcException.GetErrorMessage());
                return -1;
            }
            return 0;
        }
        private static void MessageParameterIllegalValue(string str)
        {
            // ParseColor passes free text such as "chwtxt:r" as str, which then appears after the
            // dash in place of an option name.
            DisplayMessage(Constants.Fatal + Constants.ParameterError + "-" + str + " :" + Constants.ErrorParameterValue);
        }
        private static void MessageParameterNoValue(string str)
        {
            DisplayMessage(Constants.Fatal + Constants.ParameterError + "-" + str + " :" + Constants.NotParameterValue);
        }
        /// <summary>
        /// Strips the file name from the full executable path, keeping the trailing separator.
        /// </summary>
        private static string GetProcessPath()
        {
            string mainPath = System.Reflection.Assembly.GetEntryAssembly().Location;
            return Path.GetDirectoryName(mainPath) + Path.DirectorySeparatorChar;
        }
    }
}
