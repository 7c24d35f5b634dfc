/*
 * Turns the layout of a sheet read from a PDF into the sizes an XLSX sheet needs, and supplies
 * shared conversion helpers. P2XSheet's constructor reads the PDF margins and lowers the top
 * margin to the first table row. It then computes left and top offsets that shift frames lying in
 * the margins into the printed area, and folds those offsets into the index-0 column width and row
 * height. GetColumnWidth and GetRowHeight return that index-0 size, then PDF sizes, then defaults.
 * Tools turns "#RRGGBB" strings into ARGB hex values, tests for white and gray, coarsens colors
 * through an HSL round trip, maps column numbers to and from letters, and truncates sizes.
 * UnitUtils converts points to inches and EMU.
 */
using System;
using BraviNix;
using DocumentFormat.OpenXml;

namespace Pdf2XlsxConverter
{
    /// <summary>
    /// XLSX変換用シートデータを保持するクラス
    /// </summary>
    public class P2XSheet
    {
        /// <summary>
        /// PDFから変換したシートデータ
        /// </summary>
        public EvsanoSheet OriginalSheet { get; set; }

        /// <summary>
        /// PDFシートで未定義な行の高さ(ポイント)
        /// </summary>
        public double DefaultRowHeightPoint { get; set; }

        /// <summary>
        /// PDFシートで未定義な列の幅(ポイント)
        /// </summary>
        public double DefaultColumnWidthPoint { get; set; }

        /// <summary>
        /// XLSXシートの左端と、PDFで実際に印字された左端の差
        /// </summary>
        public double MarginL { get; }

        /// <summary>
        /// XLSXシートの上端と、PDFで実際に印字された上端の差
        /// </summary>
        public double MarginT { get; }

        /// <summary>
        /// Excelの左端とPDFの実際の配置との差を求め、図形座標をオフセットする値
        /// </summary>
        public double OffsetL { get; }

        /// <summary>
        /// Excelの上端とPDFの実際の配置との差を求め、図形座標をオフセットする値
        /// </summary>
        public double OffsetT { get; }

        /// <summary>
        /// OffsetLを考慮した先頭列の左端座標
        /// </summary>
        public double FirstL { get; }

        /// <summary>
        /// OffsetTを考慮した先頭行の上端座標
        /// </summary>
        public double FirstT { get; }


        /// <summary>
        /// 規定のサイズでインスタンスを生成
        /// procXls.xlsxを参考に、余白、列幅、行の高さを考慮して表示領域の左端、上端を求める
        /// </summary>
        /// <param name="pdfSheet">PDFシートのデータ</param>
        public P2XSheet(EvsanoSheet pdfSheet)
        {
            DefaultRowHeightPoint = P2XConst.DefaultRowHeight;
            // The default width is given in Excel column units, so multiplying by WidthUnit turns
            // it into points, the reverse of GetXlsxColumnWidth; the result is truncated to one
            // decimal.
            DefaultColumnWidthPoint = Tools.AdjustDouble(P2XConst.DefaultColumnWidth * P2XConst.WidthUnit);

            OriginalSheet = pdfSheet;

            // MarginL and MarginT are get-only, so they can be set only here in the constructor;
            // everything computed below depends on them.
            EvsanoMargin evsanoMargin = pdfSheet.getMargin();
            MarginL = evsanoMargin.getL();
            MarginT = evsanoMargin.getT();

            // 表の先頭行の上端座標が余白Tに納まらない場合、余白Tを広げる
            if (pdfSheet.getTableRowCount() >= 1)
            {
                // Example: with a top margin of 20 and the first table row's top at 35, MarginT
                // becomes 35, so the first row's top is treated as the top of the printed area.
                EvsanoRect row0rect = pdfSheet.getRow(0).getRect();
                if (MarginT < row0rect.getT())
                {
                    MarginT = row0rect.getT();
                }
            }

            // 余白に表や罫線等がかかっている場合、すべてがExcelの表示領域で印字されるようシートを移動させるためのオフセットを算出
            OffsetL = 0;
            OffsetT = 0;
            // Each frame whose left or top lies further out than the current edge (margin minus
            // offset) grows the offset to reach it. Example: MarginL 30 with frames at L=25 then
            // L=10 gives OffsetL 5, then 20. OffsetL therefore ends as MarginL minus the smallest
            // frame left, or 0 if no frame reaches into the margin.
            for (int i = 0; i < pdfSheet.getNumberOfFrame(); i++) 
            {
                EvsanoRect frameRect = pdfSheet.getFrame(i).getRect();
                double frameL = frameRect.getL();
                double frameT = frameRect.getT();

                // Comparing against MarginL - OffsetL rather than MarginL keeps the offset from
                // shrinking when a later frame lies less far out than an earlier one.
                if (frameL < MarginL - OffsetL) 
                {
                    OffsetL = MarginL - frameL;
                }
                if (frameT < MarginT - OffsetT)
                {
                    OffsetT = MarginT - frameT;
                }
            }

            // 先頭の列の左端座標を求める
            FirstL = (pdfSheet.getTableColumnCount() >= 1) ? OffsetL + pdfSheet.getColumn(0) : OffsetL;

            // 先頭の行の上端座標を求める
            FirstT = (pdfSheet.getNumberOfRow() >= 1) ? OffsetT + pdfSheet.getRow(0).getRect().getHeight() : OffsetT;
        }

        /// <summary>
        /// PDFの近いレイアウトになるように、先頭の列の左端の座標をオフセットして返す
        /// </summary>
        /// <returns>XLSXの先頭列の左端とPDFで描画された先頭の左側のオフセット値</returns>
        public double GetMarginL()
        {
            // MarginL - OffsetL is the left of the furthest-out frame or the margin, whichever is
            // smaller (10 in the constructor example). It goes negative only when a frame starts
            // left of zero, and then 0 is returned.
            if (MarginL - OffsetL >= 0)
            {
                return MarginL - OffsetL;
            }

            return 0;
        }

        /// <summary>
        /// PDFの近いレイアウトになるように、先頭の行の上端の座標をオフセットして返す
        /// </summary>
        /// <returns>XLSXの先頭行の上端とPDFで描画された先頭の上側のオフセット値</returns>
        public double GetMarginT()
        {
            // Same rule as GetMarginL, using the top margin and OffsetT.
            if (MarginT - OffsetT >= 0)
            {
                return MarginT - OffsetT;
            }

            return 0;
        }

        /// <summary>
        /// 先頭列＋1以降の列の幅を求める
        /// </summary>
        /// <param name="index">列番号(0～)</param>
        /// <returns>列の幅</returns>
        public double GetColumnWidth(int index)
        {
            // 先頭列（表が無い場合は描画領域の先頭の列）の幅は、余白から線等と重ならないようにオフセットした幅で返す。
            if (index == 0)
            {
                // FirstL already includes OffsetL, so widening column 0 pushes every later column
                // right by the offset.
                return FirstL;
            }

            // 先頭列＋1以降の列は指定の値を返す
            if (index < OriginalSheet.getTableColumnCount())
            {
                // Indices inside the table use the PDF column width in points; indices past the
                // table get the default width.
                return OriginalSheet.getColumn(index);
            }

            return DefaultColumnWidthPoint;
        }

        /// <summary>
        /// 先頭行＋1以降の行の高さを求める
        /// </summary>
        /// <param name="index">行番号(0～)</param>
        /// <returns>行の高さ</returns>
        public double GetRowHeight(int index)
        {
            // 先頭行（表が無い場合は描画領域の先頭の行）の幅は、余白から線等と重ならないようにオフセットした幅で返す。
            if (index == 0)
            {
                // FirstT includes OffsetT; rows beyond the PDF row count get
                // DefaultRowHeightPoint.
                return FirstT;
            }

            // 先頭行＋1以降の行は指定の値を返す
            if (index < OriginalSheet.getNumberOfRow())
            {
                return OriginalSheet.getRow(index).getRect().getHeight();
            }

            return DefaultRowHeightPoint;
        }
    }

    /// <summary>
    /// XLSXドキュメント作成時に共通で使用する計算処理等を定義した静的クラス
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Color math below works on integer scales: hue, saturation and lightness run 0..HSLMAX
        /// and channels 0..RGBMAX. UNDEFINED (666 by integer division) is the hue given to colors
        /// with no saturation.
        /// </summary>
        public static readonly int HSLMAX = 1000;
        public static readonly int RGBMAX = 255;
        public static readonly int UNDEFINED = HSLMAX * 2 / 3;

        /// <summary>
        /// HTML形式のカラーコードをExcel形式のカラーに変換する
        /// 指定がない場合は黒色を返す
        /// </summary>
        /// <param name="pdfColor">HTML形式のカラーコード</param>
        /// <returns>Excel形式のカラーコード</returns>
        public static HexBinaryValue ConvertRgb(string pdfColor)
        {
            HexBinaryValue rgb = new() { Value = P2XConst.ColorBlack };

            // Input is expected as "#RRGGBB". Shorter strings give the black constant; otherwise
            // the six digits after '#' get an "FF" alpha prefix, e.g. "#1A2B3C" becomes
            // "FF1A2B3C".
            if (pdfColor.Length < 7)
            {
                return rgb;
            }

            rgb.Value = "FF" + pdfColor.Substring(1, 6);
            return rgb;
        }

        /// <summary>
        /// HTML形式のカラーが白かどうかチェック
        /// 白の場合はtrueを返す
        /// </summary>
        /// <param name="pdfColor">HTML形式のカラーコード</param>
        /// <returns>白判定</returns>
        public static bool IsWhite(string pdfColor)
        {
            if (pdfColor.Length < 7)
            {
                return false;
            }

            // The three two-digit pairs after '#' are parsed as red, green and blue; only exact
            // 255,255,255 counts as white.
            int R = HexBinaryToInt(pdfColor.Substring(1, 2));
            int G = HexBinaryToInt(pdfColor.Substring(3, 2));
            int B = HexBinaryToInt(pdfColor.Substring(5, 2));

            if (R == 255 && G == 255 && B == 255)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// HTML形式のカラーがグレーかどうかチェック
        /// グレー(黒、白を除く)の場合はtrueを返す
        /// </summary>
        /// <param name="pdfColor">HTML形式のカラーコード</param>
        /// <param name="grayValue">グレースケールの数値(カラーコードのR値)</param>
        /// <returns>グレー判定</returns>
        public static bool IsGray(string pdfColor, ref int grayValue)
        {
            if (pdfColor.Length < 7)
            {
                return false;
            }

            int R = HexBinaryToInt(pdfColor.Substring(1, 2));
            int G = HexBinaryToInt(pdfColor.Substring(3, 2));
            int B = HexBinaryToInt(pdfColor.Substring(5, 2));

            // 白、黒の場合は除外する
            if (R == 255 && G == 255 && B == 255)
            {
                return false;
            }

            // Pure black is excluded, just like pure white above.
            if (R == 0 && G == 0 && B == 0)
            {
                return false;
            }

            // カラー(RGB)が近い値ならグレーと判定する
            if (R >= G - 20 && R <= G + 20 &&
                R >= B - 20 && R <= B + 20)
            {
                grayValue = R;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hex値をInt値に変換
        /// </summary>
        /// <param name="str">Hex文字列</param>
        /// <returns>Int値</returns>
        public static int HexBinaryToInt(string str)
        {
            int result = 0;

            // Each character shifts the total one hex digit left. Example: "1F" gives 1*16+15 =
            // 31. Any character that is not a digit or 'A'..'F' takes the lowercase branch.
            for (int i = 0; i < str.Length; i++)
            {
                result *= 16;
                int c;
                if ((str[i] >= '0') && (str[i] <= '9'))
                {
                    c = str[i] - '0';
                }
                else if ((str[i] >= 'A') && (str[i] <= 'F'))
                {
                    c = str[i] - 'A' + 10;
                }
                else
                {
                    c = str[i] - 'a' + 10;
                }
                result += c;
            }

            return result;
        }

        /// <summary>
        /// HTML形式のカラーコードをExcel形式のカラーに変換する
        /// 指定がない場合は黒色を返す。
        /// Excelの仕様に起因するグラデーションの表示、保存時の挙動を抑制　Web変換の時のみ
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static HexBinaryValue ConvertRgbRestrict(string color)
        {
            // ConvertRgb first yields an "FF"-prefixed ARGB string (or the black constant), which
            // RestrictColor then coarsens.
            return RestrictColor(ConvertRgb(color));
        }

        private static HexBinaryValue RestrictColor(HexBinaryValue rgb)
        {

            // Index 0-1 of the string is the alpha pair, so channel i is read from characters 2i+2
            // and 2i+3.
            string rgbStr = rgb.ToString();
            byte[] bytes = new byte[3];

            for (int i = 0; i < 3; i++)
            {
                int high = ColorByteToInt((byte)rgbStr[i * 2 + 2]);
                int low = ColorByteToInt((byte)rgbStr[i * 2 + 3]);
                bytes[i] = (byte)(high * 16 + low);
            }

            if (bytes[0] == bytes[1] && bytes[1] == bytes[2])
            {
                if (bytes[0] != 255)
                {
                    // Grays other than white snap down to a multiple of 32 by clearing the low
                    // five bits. Example: 0x9A (154) becomes 128.
                    bytes[0] = bytes[1] = bytes[2] = (byte)((int)bytes[0] >> 5 << 5);
                }
            }
            else
            {
                float[] hsl = new float[3];
                RGBtoHSL(bytes, hsl);
                // Saturation and lightness are truncated to one decimal on the 0..1 scale, e.g.
                // 0.46 becomes 0.4; hue is left as is. The color is then rebuilt from the reduced
                // values.
                float newS = ((int)(hsl[1] * 10)) / 10f;
                hsl[1] = newS;
                float newL = ((int)(hsl[2] * 10)) / 10f;
                hsl[2] = newL;
                HSLtoRGB(hsl, bytes);

                // 若干の誤差が出るので調整
                if (bytes[0] == bytes[1] && bytes[1] == bytes[2])
                {
                    if (bytes[0] != 255)
                    {
                        bytes[0] = bytes[1] = bytes[2] = (byte)((int)bytes[0] >> 5 << 5);
                    }
                }
            }

            HexBinaryValue binaryValue = new HexBinaryValue()
            {
                Value = "FF" + BitConverter.ToString(bytes).Replace("-", "")
            };

            return binaryValue;
        }

        private static void RGBtoHSL(byte[] rgb, float[] hsl)
        {
            double h, sl, l;
            int R, G, B;
            R = rgb[0] & 0xff;
            G = rgb[1] & 0xff;
            B = rgb[2] & 0xff;
            int cMax = Math.Max(Math.Max(R, G), B);
            int cMin = Math.Min(Math.Min(R, G), B);
            float Cdelta = cMax - cMin;
            float Csum = cMax + cMin;

            // Lightness is the average of the largest and smallest channel scaled to 0..HSLMAX,
            // e.g. 255 and 0 give 500.
            l = (Csum) / 2.0f / RGBMAX * HSLMAX;

            if (cMax == cMin)
            {
                sl = 0f;
                h = UNDEFINED;
            }
            else
            {
                // Saturation uses the sum of the extremes up to mid lightness and the room left
                // above them past it. Adding half the divisor rounds the quotient. Pure red gives
                // (255*1000+127.5)/255, about 1000.5.
                sl = l <= (HSLMAX / 2) ?
                    ((Cdelta * HSLMAX) + Csum / 2.0f) / Csum :
                        ((Cdelta * HSLMAX) + ((RGBMAX * 2 - Csum) / 2.0f)) / (RGBMAX * 2 - Csum);

                int hue;
                // Each delta is how far a channel is from the maximum, in sixths of the hue
                // circle, rounded by adding half of Cdelta before the integer division.
                int Rdelta = ((cMax - R) * HSLMAX / 6 + ((int)Cdelta / 2)) / (int)Cdelta;
                int Gdelta = ((cMax - G) * HSLMAX / 6 + ((int)Cdelta / 2)) / (int)Cdelta;
                int Bdelta = ((cMax - B) * HSLMAX / 6 + ((int)Cdelta / 2)) / (int)Cdelta;

                // The largest channel picks the hue sector: red starts at 0, green at one third
                // and blue at two thirds of HSLMAX. Pure red gives Bdelta - Gdelta = 167 - 167 =
                // 0.
                if (R == cMax)
                    hue = Bdelta - Gdelta;
                else if (G == cMax)
                    hue = HSLMAX / 3 + Rdelta - Bdelta;
                else
                    hue = HSLMAX * 2 / 3 + Gdelta - Rdelta;

                // Wraps the hue back into 0..HSLMAX.
                if (hue < 0)
                    hue += HSLMAX;
                if (hue > HSLMAX)
                    hue -= HSLMAX;
                h = hue;
            }

            // The array receives values scaled to 0..1, which RestrictColor truncates before
            // converting back.
            hsl[0] = (float)h / HSLMAX;
            hsl[1] = (float)sl / HSLMAX;
            hsl[2] = (float)l / HSLMAX;
        }

        private static void HSLtoRGB(float[] hsl, byte[] rgb)
        {
            // Values are scaled back to 0..HSLMAX so the integer formulas below match the ones in
            // RGBtoHSL.
            double h = hsl[0] * HSLMAX;
            double s = hsl[1] * HSLMAX;
            double l = hsl[2] * HSLMAX;

            int r, g, b;
            if (s == 0)
            {
                // With no saturation every channel is the lightness scaled to 0..255, truncated
                // toward zero.
                r = g = b = (int)(l / HSLMAX * RGBMAX);
            }
            else
            {
                // Magic2 is the upper channel value and Magic1 the lower, mirrored around the
                // lightness. Adding HSLMAX/2 before dividing rounds to the nearest integer.
                int Magic2 = l <= (HSLMAX / 2) ? (int)((l * (HSLMAX + s) + (HSLMAX / 2)) / HSLMAX) : (int)(l + s - (((l * s) + (HSLMAX / 2)) / HSLMAX));
                int Magic1 = (int)(2 * l - Magic2);
                // Red and blue read the hue curve one third of the circle ahead of and behind
                // green; HueToRGB wraps the shifted hue.
                r = (int)(((HueToRGB(Magic1, Magic2, (int)(h + (HSLMAX / 3))) * RGBMAX) + (HSLMAX / 2)) / HSLMAX);
                g = (int)(((HueToRGB(Magic1, Magic2, (int)h) * RGBMAX) + (HSLMAX / 2)) / HSLMAX);
                b = (int)(((HueToRGB(Magic1, Magic2, (int)(h - (HSLMAX / 3))) * RGBMAX) + (HSLMAX / 2)) / HSLMAX);
            }
            rgb[0] = (byte)r;
            rgb[1] = (byte)g;
            rgb[2] = (byte)b;
        }

        private static int HueToRGB(int minV, int maxV, int hue)
        {
            // One wrap is enough because callers shift the hue by at most a third of HSLMAX.
            if (hue < 0)
                hue += HSLMAX;
            if (hue > HSLMAX)
                hue -= HSLMAX;

            int Vdelta = maxV - minV;

            // Piecewise hue curve: rising from minV to maxV below one sixth, flat at maxV below
            // one half, falling back below two thirds, and minV for the rest of the circle.
            if (hue < HSLMAX / 6)
            {
                return minV + ((Vdelta * hue + (HSLMAX / 12)) / HSLMAX) * 6;
            }
            if (hue < HSLMAX / 2)
                return maxV;
            if (hue < HSLMAX * 2 / 3)
                return minV + ((Vdelta * (HSLMAX * 2 / 3 - hue) + (HSLMAX / 12)) / HSLMAX) * 6;
            else
                return minV;
        }

        private static int ColorByteToInt(byte c)
        {
            // Expects a hex digit character; letters are mapped by case, anything below 'A' is
            // read as a digit.
            if (c >= 'a')
            {
                return c - 'a' + 10;
            }
            else if (c >= 'A')
            {
                return c - 'A' + 10;
            }
            else
            {
                return c - '0';
            }
        }

        /// <summary>
        /// Excelの列番号をAlphabetに変換する
        /// </summary>
        /// <param name="columnNo">Excelの列番号</param>
        /// <returns>Excel列のアルファべット</returns>
        public static string ColumnNo2Alphabet(int columnNo)
        {
            // Numbers are 1-based; anything outside 0..520 yields "A".
            if (columnNo < 0 || columnNo > 520)
            {
                return "A";
            }

            // A 1
            // Z 26
            // AZ 52
            // BZ 78
            // CZ 104
            // DZ 130
            // EZ 156
            // FZ 182
            // GZ 208
            // HZ 234
            // IZ 260
            // JZ 286
            // KZ 312
            // LZ 338
            // MZ 364
            // NZ 390
            // OZ 416
            // PZ 442
            // QZ 468
            // RZ 494
            // SZ 520

            for (int i = 0; i < 20; i++)
            {
                // Each pass covers one block of 26 numbers, and a shared boundary matches the
                // earlier block: 26 gives "Z", 27 gives "AA", 52 gives "AZ" and 520 gives "SZ".
                // The last letter is '@' plus the remainder, since '@' sits just before 'A'.
                if (columnNo >= 26 * i && columnNo <= 26 * (i + 1))
                {
                    char lastChar = (char)('@' + columnNo - 26 * (i));
                    if (i == 0)
                    {
                        return Convert.ToString(lastChar);
                    }

                    if (i == 1)
                    {
                        return "A" + Convert.ToString(lastChar);
                    }

                    if (i == 2)
                    {
                        return "B" + Convert.ToString(lastChar);
                    }

                    if (i == 3)
                    {
                        return "C" + Convert.ToString(lastChar);
                    }

                    if (i == 4)
                    {
                        return "D" + Convert.ToString(lastChar);
                    }

                    if (i == 5)
                    {
                        return "E" + Convert.ToString(lastChar);
                    }

                    if (i == 6)
                    {
                        return "F" + Convert.ToString(lastChar);
                    }

                    if (i == 7)
                    {
                        return "G" + Convert.ToString(lastChar);
                    }

                    if (i == 8)
                    {
                        return "H" + Convert.ToString(lastChar);
                    }

                    if (i == 9)
                    {
                        return "I" + Convert.ToString(lastChar);
                    }

                    if (i == 10)
                    {
                        return "J" + Convert.ToString(lastChar);
                    }

                    if (i == 11)
                    {
                        return "K" + Convert.ToString(lastChar);
                    }

                    if (i == 12)
                    {
                        return "L" + Convert.ToString(lastChar);
                    }

                    if (i == 13)
                    {
                        return "M" + Convert.ToString(lastChar);
                    }

                    if (i == 14)
                    {
                        return "N" + Convert.ToString(lastChar);
                    }

                    if (i == 15)
                    {
                        return "O" + Convert.ToString(lastChar);
                    }

                    if (i == 16)
                    {
                        return "P" + Convert.ToString(lastChar);
                    }

                    if (i == 17)
                    {
                        return "Q" + Convert.ToString(lastChar);
                    }

                    if (i == 18)
                    {
                        return "R" + Convert.ToString(lastChar);
                    }

                    if (i == 19)
                    {
                        return "S" + Convert.ToString(lastChar);
                    }
                }
            }
            return "A";
        }

        /// <summary>
        /// Excelの列アルファべットを列番号に変換する
        /// </summary>
        /// <param name="alphabet">Excel列のアルファべット</param>
        /// <returns>Excelの列番号</returns>
        public static int Alphabet2ColumnNo(string alphabet)
        {
            int r = 0;

            switch (alphabet.Length)
            {
                case 1:
                    // Letters count from '@', so 'A' is 1. Example: "AB" gives 1*26+2 = 28, the
                    // reverse of ColumnNo2Alphabet.
                    r = alphabet[0] - '@';
                    break;
                case 2:
                    r = (alphabet[0] - '@') * 26 + (alphabet[1] - '@');
                    break;
                default:
                    // Empty strings and strings of three or more letters fall back to column 1.
                    r = 1;
                    break;
            }

            return r;
        }

        /// <summary>
        /// セル参照(reference等)に設定されたアルファベットから列番号を求める
        /// </summary>
        /// <param name="reference">"A5"等のExcelのセル参照指定値</param>
        /// <returns>Excelの列番号</returns>
        public static int GetColumnNoFromCellReference(string reference)
        {
            // referenceにはA5等が格納されている
            int pos = 0;
            // Scanning stops at the first character below 'A', which includes every digit, so
            // "AB12" yields "AB" and then column 28.
            for (; pos < reference.Length; pos++)
            {
                if (reference[pos] < 'A')
                {
                    break;
                }
            }

            return Alphabet2ColumnNo(reference.Substring(0, pos));
        }

        /// <summary>
        /// PDFの列幅よりExcelの列幅を求める
        /// </summary>
        /// <param name="width">列幅(ポイント)</param>
        /// <returns>Excelシートの列幅</returns>
        public static double GetXlsxColumnWidth(double width)
        {
            // Excelの列幅に変換し、小数点第2位で切り捨てる
            double newWidth = AdjustDouble(width / P2XConst.WidthUnit);

            // After truncation to one decimal the width is clamped to the range from
            // ColumnWidthMin to ColumnWidthMax.
            if (newWidth > P2XConst.ColumnWidthMax)
            {
                newWidth = P2XConst.ColumnWidthMax;
            }
            if (newWidth < P2XConst.ColumnWidthMin)
            {
                newWidth = P2XConst.ColumnWidthMin;
            }

            return newWidth;
        }

        /// <summary>
        /// 指定高さの小数点第2位まで左詰切り捨て＋1を返す。Excelのセルの高さは小数点第2位まで
        /// </summary>
        /// <param name="height">行の高さ(ポイント)</param>
        /// <returns>小数点第2位が切り捨て＋1された行の高さ</returns>
        public static double AdjustHeightValue(double height)
        {
            // Truncates toward zero to two decimals and adds one point. Example: 15.678 gives 1567
            // / 100.0 + 1 = 16.67.
            return (int)(height * 100) / 100.0 + 1;
        }

        /// <summary>
        /// 小数点第2位まで左詰切り捨てした値を返す
        /// </summary>
        /// <param name="value">任意の実数</param>
        /// <returns>小数点第2位までに切り捨てた値</returns>
        public static double AdjustDouble(double value)
        {
            // Multiplying by 10 before the int cast truncates toward zero at one decimal, e.g.
            // 12.38 becomes 12.3 and -1.26 becomes -1.2.
            return (int)(value * 10) / 10.0;
        }

        /// <summary>
        /// テキストボックスのフォント定義を小数点第2以下切り捨ての整数値に変換する
        /// </summary>
        /// <param name="value">任意の実数</param>
        /// <returns>小数点以下切り捨てた値</returns>
        public static int TextboxFontSize(double value)
        {
            // Scales by 100 and drops the rest, e.g. 10.5 becomes 1050.
            return (int)(value * 100);
        }
    }

    /// <summary>
    /// ExcelとPDFでの単位の差分を調整する静的クラス
    /// </summary>
    public static class UnitUtils
    {
        /// <summary>
        /// ポイントをインチに変換
        /// </summary>
        /// <param name="pointValue">ポイント</param>
        /// <returns>インチ</returns>
        public static double GetAsInch(double pointValue)
        {
            return pointValue / P2XConst.PointPerInch;
        }

        /// <summary>
        /// ポイントをEMUに変換
        /// </summary>
        /// <param name="pointValue">ポイント</param>
        /// <returns>EMU</returns>
        public static int GetAsEMU(double pointValue)
        {
            // The product is truncated toward zero when cast to int.
            return (int)(pointValue * P2XConst.EmuPerPoint);
        }
    }
}
