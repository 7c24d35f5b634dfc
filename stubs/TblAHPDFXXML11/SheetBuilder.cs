// Part of the stand-in for the native PDF-to-XML engine: lays one PDF page out as a sheet. Ruled tables
// (Tabula) become bordered cells, with merges where a cell spans grid lines; other text becomes rows
// (one a line) and columns (one a block of words); images and, with option bit 256, vertical and
// upside-down text become frames. Coordinates are points from the top-left of the page as shown
// (PdfPig applies crop box and rotation).
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Tabula;
using Tabula.Extractors;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;

namespace TblAHPDFXXML11Engine
{
    class SheetBuilder
    {
        /// <summary>A piece of text with its place, style and size.</summary>
        private class Item
        {
            public double L, T, R, B, Size;
            public string Text = "", Style = "";
            public bool Vertical;
        }

        private class Cell
        {
            public double L, T, R, B;
            public bool Ruled;
            public int Row, EndRow, Column, EndColumn;
            public List<Item> Items = new List<Item>();
        }

        // 数値: 括弧またはマイナス、通貨記号、桁区切り、小数、パーセント
        private static readonly Regex NumberPattern = new Regex(@"^(?<open>\()?(?<minus>-)?(?<cur>[$¥\\])?(?<int>\d{1,3}(?:,\d{3})+|\d+)(?<dec>\.\d+)?(?<pct>%)?(?<close>\))?$");
        private static readonly Regex SubsetPrefix = new Regex(@"^[A-Z]{6}\+");

        private readonly PdfDocument document;
        private readonly Page page;
        private readonly int pageNo;
        private readonly EngineOptions options;
        private readonly Package package;
        private readonly XElement sheet = new XElement("sheet");

        public SheetBuilder(PdfDocument document, int pageNo, EngineOptions options, Package package)
        {
            this.document = document;
            this.page = document.GetPage(pageNo);
            this.pageNo = pageNo;
            this.options = options;
            this.package = package;
        }

        public void Build()
        {
            var items = new List<Item>();
            foreach (Word word in page.GetWords())
            {
                if (word.Letters[0].TextOrientation == TextOrientation.Horizontal && !string.IsNullOrWhiteSpace(word.Text))
                {
                    double baseline = word.Letters[0].StartBaseLine.Y;
                    double size = word.Letters[0].PointSize;
                    items.Add(NewItem(word.Text, word.Letters[0], word.BoundingBox.Left, baseline + size * 0.8, word.BoundingBox.Right, baseline - size * 0.2));
                }
            }
            var turned = TurnedItems();
            if (!options.Has(EngineOptions.VerticalTextBox))
            {
                items.AddRange(turned);
                turned.Clear();
            }
            items.RemoveAll(i => (i.L + i.R) / 2 < 0 || (i.L + i.R) / 2 > page.Width || (i.T + i.B) / 2 < 0 || (i.T + i.B) / 2 > page.Height);

            var cells = TableCells();
            var free = new List<Item>();
            foreach (Item item in items)
            {
                double x = (item.L + item.R) / 2, y = (item.T + item.B) / 2;
                Cell? cell = cells.FirstOrDefault(c => c.L <= x && x <= c.R && c.T <= y && y <= c.B);
                if (cell != null)
                {
                    cell.Items.Add(item);
                }
                else
                {
                    free.Add(item);
                }
            }

            // 罫線のない文字: 行ごとに、大きな間隔で区切ったブロックを1つのセルにする
            var blocks = new List<Cell>();
            foreach (List<Item> line in Lines(free))
            {
                Cell? block = null;
                foreach (Item item in line)
                {
                    if (block == null || item.L - block.R > item.Size)
                    {
                        block = new Cell { L = item.L, T = item.T, R = item.R, B = item.B };
                        blocks.Add(block);
                    }
                    block.Items.Add(item);
                    block.R = Math.Max(block.R, item.R);
                    block.T = Math.Min(block.T, item.T);
                    block.B = Math.Max(block.B, item.B);
                }
            }

            var xs = Grid(cells.SelectMany(c => new[] { c.L, c.R }).Concat(blocks.Select(b => b.L)), cells.Concat(blocks).Select(c => c.R), 3);
            var ys = Grid(cells.Concat(blocks).SelectMany(c => new[] { c.T, c.B }), cells.Concat(blocks).Select(c => c.B), 2);
            foreach (Cell cell in cells)
            {
                cell.Column = Nearest(xs, cell.L);
                cell.EndColumn = Math.Max(cell.Column, Nearest(xs, cell.R) - 1);
                cell.Row = Nearest(ys, cell.T);
                cell.EndRow = Math.Max(cell.Row, Nearest(ys, cell.B) - 1);
            }
            foreach (Cell block in blocks)
            {
                block.Column = block.EndColumn = Floor(xs, block.L + 3);
                block.Row = block.EndRow = Floor(ys, block.T + 2);
            }

            // 同じ行・列に入るブロックは1つのセルにまとめる
            var placed = new Dictionary<(int, int), Cell>();
            foreach (Cell cell in cells.Concat(blocks))
            {
                if (placed.TryGetValue((cell.Row, cell.Column), out Cell? first))
                {
                    first.Items.AddRange(cell.Items);
                }
                else
                {
                    placed.Add((cell.Row, cell.Column), cell);
                }
            }

            int columns = Math.Max(1, xs.Count - 1);
            double left = xs.Count > 1 ? xs[0] : 0;
            double right = xs.Count > 1 ? xs[xs.Count - 1] : page.Width;
            double top = ys.Count > 1 ? ys[0] : 0;
            double bottom = ys.Count > 1 ? ys[ys.Count - 1] : page.Height;
            sheet.Add(new XAttribute("width", Package.Number(page.Width)), new XAttribute("height", Package.Number(page.Height)),
                new XAttribute("margin-l", Package.Number(left)), new XAttribute("margin-r", Package.Number(page.Width - right)),
                new XAttribute("margin-t", Package.Number(top)), new XAttribute("margin-b", Package.Number(page.Height - bottom)),
                new XAttribute("table-column-count", columns), new XAttribute("table-row-count", Math.Max(0, ys.Count - 1)),
                new XAttribute("start-page-no", pageNo), new XAttribute("end-page-no", pageNo));
            for (int i = 0; i < columns; i++)
            {
                sheet.Add(new XElement("table-column", new XAttribute("width", Package.Number(xs.Count > 1 ? xs[i + 1] - xs[i] : page.Width))));
            }
            for (int row = 0; row < ys.Count - 1; row++)
            {
                var rowElement = new XElement("row", Rect(left, ys[row], right, ys[row + 1]), new XAttribute("page-no", pageNo));
                foreach (Cell cell in placed.Values.Where(c => c.Row == row).OrderBy(c => c.Column))
                {
                    rowElement.Add(CellElement(cell, xs, ys));
                }
                sheet.Add(rowElement);
            }
            if (!options.Has(EngineOptions.NotConvertShape))
            {
                AddImages();
            }
            foreach (Item item in turned)
            {
                sheet.Add(new XElement("frame", new XAttribute("frame-type", "textbox"), Rect(item.L, item.T, item.R, item.B), new XAttribute("page-no", pageNo),
                    new XAttribute("writing-mode", item.Vertical),
                    RunElement(item.Text, item.Style, item.L, item.T, item.R, item.B, null)));
            }
            package.AddSheet(sheet);
        }

        private XElement CellElement(Cell cell, List<double> xs, List<double> ys)
        {
            var lines = Lines(cell.Items);
            string text = string.Concat(cell.Items.Select(i => i.Text));
            Match number = NumberPattern.Match(text);
            bool isNumber = lines.Count == 1 && number.Success && number.Groups["open"].Success == number.Groups["close"].Success;
            string type = cell.Items.Count == 0 ? "general" : !isNumber ? "text" : number.Groups["cur"].Success ? "currency" : "no";
            string? format = isNumber ? Format(number) : null;

            var element = new XElement("cell",
                new XAttribute("start-row", cell.Row), new XAttribute("end-row", cell.EndRow),
                new XAttribute("start-column", cell.Column), new XAttribute("end-column", cell.EndColumn),
                new XAttribute("s-id", Package.CellStyle(cell.Ruled, isNumber)), new XAttribute("data-type", type),
                cell.Ruled ? Rect(cell.L, cell.T, cell.R, cell.B) : Rect(xs[cell.Column], ys[cell.Row], xs[cell.EndColumn + 1], ys[cell.EndRow + 1]));
            for (int n = 0; n < lines.Count; n++)
            {
                if (n > 0)
                {
                    // 改行
                    Item last = lines[n - 1].Last();
                    var lineBreak = RunElement(" \n", last.Style, last.R, last.T, last.R, last.B, null);
                    lineBreak.Add(new XAttribute("ope-no", -1));
                    element.Add(lineBreak);
                }
                // 同じスタイルが続く語は1つのrunにする
                var run = new List<Item>();
                foreach (Item item in lines[n].Append(null!))
                {
                    if (run.Count > 0 && (item == null || item.Style != run[0].Style))
                    {
                        string runText = run[0].Text;
                        for (int i = 1; i < run.Count; i++)
                        {
                            runText += (run[i].L - run[i - 1].R > run[i].Size * 0.1 ? " " : "") + run[i].Text;
                        }
                        element.Add(RunElement(runText, run[0].Style, run[0].L, run.Min(i => i.T), run.Last().R, run.Max(i => i.B), format));
                        run.Clear();
                    }
                    if (item != null)
                    {
                        run.Add(item);
                    }
                }
            }
            return element;
        }

        /// <summary>The number format that shows the number as it was written.</summary>
        private static string Format(Match number)
        {
            string format = number.Groups["int"].Value.Contains(",") ? "#,##0" : "0";
            if (number.Groups["dec"].Success)
            {
                format += "." + new string('0', number.Groups["dec"].Value.Length - 1);
            }
            if (number.Groups["pct"].Success)
            {
                format += "%";
            }
            string currency = number.Groups["cur"].Value;
            if (currency.Length > 0)
            {
                format = (currency == "$" ? "$" : "\"" + currency + "\"") + format;
            }
            return number.Groups["open"].Success ? format + ";(" + format + ")" : format;
        }

        private XElement RunElement(string text, string style, double l, double t, double r, double b, string? format)
        {
            var run = new XElement("run", new XAttribute("s-id", style), Rect(l, t, r, b), new XAttribute("page-no", pageNo), text);
            if (format != null)
            {
                run.Add(new XAttribute("format-string", format));
            }
            return run;
        }

        private static IEnumerable<XAttribute> Rect(double l, double t, double r, double b)
        {
            yield return new XAttribute("l", Package.Number(l));
            yield return new XAttribute("r", Package.Number(r));
            yield return new XAttribute("t", Package.Number(t));
            yield return new XAttribute("b", Package.Number(b));
        }

        /// <summary>An item from PDF coordinates (y up) with the style of its first letter.</summary>
        private Item NewItem(string text, Letter letter, double left, double top, double right, double bottom)
        {
            string font = SubsetPrefix.Replace(letter.FontName ?? "", "");
            int cut = font.IndexOfAny(new[] { '-', ',' });
            string suffix = cut > 0 ? font.Substring(cut) : "";
            if (cut > 0)
            {
                font = font.Substring(0, cut);
            }
            bool bold = (letter.FontDetails?.IsBold ?? false) || suffix.Contains("Bold");
            bool italic = (letter.FontDetails?.IsItalic ?? false) || suffix.Contains("Italic") || suffix.Contains("Oblique");
            var (r, g, b) = letter.Color?.ToRGBValues() ?? (0, 0, 0);
            string rgb = string.Format("#{0:X2}{1:X2}{2:X2}", (int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255));
            if (options.ChangeWhite && rgb == "#FFFFFF")
            {
                rgb = string.Format("#{0:X2}{1:X2}{2:X2}", options.WhiteTo.R & 0xFF, options.WhiteTo.G & 0xFF, options.WhiteTo.B & 0xFF);
            }
            double size = Math.Round(letter.PointSize, 1);
            return new Item
            {
                Text = text,
                Size = size,
                Style = package.RunStyle(font, size, bold, italic, rgb),
                L = left,
                R = right,
                T = page.Height - top,
                B = page.Height - bottom,
            };
        }

        /// <summary>Letters turned by 90, 180 or 270 degrees, grouped into lines of text in reading order.</summary>
        private List<Item> TurnedItems()
        {
            // 行の位置と行に沿った位置: 縦書きはX・Y、逆さの文字はY・X
            double Across(Letter l) => l.TextOrientation == TextOrientation.Rotate180 ? l.StartBaseLine.Y : l.StartBaseLine.X;
            double Along(Letter l) => l.TextOrientation == TextOrientation.Rotate180 ? l.StartBaseLine.X : l.StartBaseLine.Y;
            var letters = page.Letters.Where(l => l.TextOrientation == TextOrientation.Rotate90 || l.TextOrientation == TextOrientation.Rotate180
                || l.TextOrientation == TextOrientation.Rotate270).OrderBy(Across).ThenByDescending(Along).ToList();
            var groups = new List<List<Letter>>();
            foreach (Letter letter in letters)
            {
                var group = groups.FirstOrDefault(g => g[0].TextOrientation == letter.TextOrientation
                    && Math.Abs(Across(g[0]) - Across(letter)) < letter.PointSize / 2
                    && g.Min(l => Math.Abs(Along(l) - Along(letter))) < letter.PointSize * 1.5);
                if (group == null)
                {
                    groups.Add(group = new List<Letter>());
                }
                group.Add(letter);
            }
            var items = new List<Item>();
            foreach (var group in groups.Where(g => g.Any(l => !string.IsNullOrWhiteSpace(l.Value))))
            {
                // 270度は上へ、90度は下へ、180度は左へ読む。余白は行に沿った向きに付ける
                TextOrientation turn = group[0].TextOrientation;
                var ordered = turn == TextOrientation.Rotate270 ? group.OrderBy(Along) : group.OrderByDescending(Along);
                double size = group[0].PointSize;
                double padX = turn == TextOrientation.Rotate180 ? size * 0.2 : 0;
                double padY = turn == TextOrientation.Rotate180 ? 0 : size * 0.2;
                Item item = NewItem(string.Concat(ordered.Select(l => l.Value)).Trim(), group.First(l => !string.IsNullOrWhiteSpace(l.Value)),
                    group.Min(l => l.BoundingBox.Left) - padX, group.Max(l => l.BoundingBox.Top) + padY,
                    group.Max(l => l.BoundingBox.Right) + padX, group.Min(l => l.BoundingBox.Bottom) - padY);
                item.Vertical = turn != TextOrientation.Rotate180;
                items.Add(item);
            }
            return items;
        }

        /// <summary>The cells of the ruled tables that Tabula finds on the page.</summary>
        private List<Cell> TableCells()
        {
            var cells = new List<Cell>();
            PageArea area = ObjectExtractor.ExtractPage(document, pageNo);
            foreach (Table table in new SpreadsheetExtractionAlgorithm().Extract(area))
            {
                foreach (Tabula.Cell cell in table.Cells)
                {
                    if (cell.Width > 1 && cell.Height > 1)
                    {
                        cells.Add(new Cell { L = cell.Left, R = cell.Right, T = page.Height - cell.Top, B = page.Height - cell.Bottom, Ruled = true });
                    }
                }
            }
            return cells;
        }

        private void AddImages()
        {
            foreach (IPdfImage image in page.GetImages())
            {
                byte[] bytes;
                bool png = image.TryGetPng(out bytes);
                if (!png)
                {
                    bytes = image.RawBytes.ToArray();
                    if (bytes.Length < 2 || bytes[0] != 0xFF || bytes[1] != 0xD8)
                    {
                        continue;
                    }
                }
                string? id = package.AddImage(bytes, png);
                if (id == null)
                {
                    return;
                }
                PdfRectangle box = image.BoundingBox;
                sheet.Add(new XElement("frame", new XAttribute("frame-type", "image"), new XAttribute("file-id", id),
                    Rect(box.Left, page.Height - box.Top, box.Right, page.Height - box.Bottom), new XAttribute("page-no", pageNo)));
            }
        }

        /// <summary>Items in lines from top to bottom, each line from left to right.</summary>
        private static List<List<Item>> Lines(IEnumerable<Item> items)
        {
            var lines = new List<List<Item>>();
            foreach (Item item in items.OrderBy(i => i.T))
            {
                var line = lines.FirstOrDefault(l => Math.Abs((l[0].T + l[0].B) / 2 - (item.T + item.B) / 2) < Math.Min(l[0].B - l[0].T, item.B - item.T) / 2);
                if (line == null)
                {
                    lines.Add(line = new List<Item>());
                }
                line.Add(item);
            }
            foreach (var line in lines)
            {
                line.Sort((a, b) => a.L.CompareTo(b.L));
            }
            return lines;
        }

        /// <summary>Grid lines: the edges, those closer than the tolerance joined, closed by the farthest end.</summary>
        private static List<double> Grid(IEnumerable<double> edges, IEnumerable<double> ends, double tolerance)
        {
            var grid = new List<double>();
            foreach (double edge in edges.OrderBy(e => e))
            {
                if (grid.Count == 0 || edge - grid[grid.Count - 1] > tolerance)
                {
                    grid.Add(edge);
                }
            }
            if (grid.Count > 0)
            {
                double end = ends.Max();
                if (end - grid[grid.Count - 1] > tolerance)
                {
                    grid.Add(end);
                }
            }
            return grid;
        }

        private static int Nearest(List<double> grid, double value)
        {
            int best = 0;
            for (int i = 1; i < grid.Count; i++)
            {
                if (Math.Abs(grid[i] - value) < Math.Abs(grid[best] - value))
                {
                    best = i;
                }
            }
            return best;
        }

        private static int Floor(List<double> grid, double value)
        {
            int index = 0;
            while (index + 2 < grid.Count && grid[index + 1] <= value)
            {
                index++;
            }
            return index;
        }
    }
}
