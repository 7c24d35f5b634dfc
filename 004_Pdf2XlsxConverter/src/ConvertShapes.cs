/*
 * Writes one PDF frame, either an image or a text box, into a worksheet's DrawingML drawing part.
 * Transform reads the frame at Index and dispatches on its type. Both paths make sure the sheet
 * has a DrawingsPart and a Drawing element, build the shape XML, let ConvertAnchor fill a
 * TwoCellAnchor from the frame rectangle, then append and save that anchor. PdfWorkbook, P2xSheet,
 * WorksheetPart and Index must be set before Transform, and the PdfShape field carries the frame
 * to every helper. The result is ConvertAnchor's next cell index, or 0 when the frame is skipped.
 */
using System;
using System.Drawing;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using A = DocumentFormat.OpenXml.Drawing;
using DSP = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using BraviNix;

namespace Pdf2XlsxConverter
{
    /// <summary>
    /// 図形・テキストボックスをExcelファイルに書き出すクラス
    /// </summary>
    public class ConvertShapes
    {
        /// <summary>
        /// 変換するPdfWorkbookを返します。
        /// </summary>
        public GALBEVANWorkbook? PdfWorkbook { get; set; }

        /// <summary>
        /// 現在処理中のP2XSheetを返します。
        /// </summary>
        public P2XSheet? P2xSheet { get; set; }

        /// <summary>
        /// 図形インデックスを返します
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// WorksheetPartを返します
        /// </summary>
        public WorksheetPart? WorksheetPart { get; set; }

        /// <summary>
        /// ImagePartを返します
        /// </summary>
        ImagePart? ImagePart { get; set; }

        /// <summary>
        /// 変換するPdf図形要素
        /// </summary>
        private EvsanoFrame? PdfShape;

        /// <summary>
        /// 変換する画像IDの上限
        /// </summary>
        private const int MAX_IMAGE_COUNT = 40;

        /// <summary>
        /// 変換処理を行います
        /// </summary>
        public int Transform()
        {
            // Loads the frame into the PdfShape field, which every helper below reads, so this
            // must run before either branch.
            PdfShape = P2xSheet!.OriginalSheet!.getFrame(Index);

            // Dispatches on the exact type string; any other value, including different casing,
            // throws with a message key rather than readable text.
            return PdfShape!.getFrameType() switch
            {
                "image" => TransformImage(),
                "textbox" => TransformTextBox(),
                _ => throw new Exception("pdf2xlsx.error.unknown_shape_type"),
            };
        }

        /// <summary>
        /// 画像形式を返します
        /// </summary>
        /// <param name="content">画像コンテンツ</param>
        private ImagePartType GetImageType(EvsanoContent content)
        {
            // An unmatched file type falls through the switch and returns this initial value
            // unchanged.
            var imageType = new ImagePartType();

            // Only the lower-case and all-upper-case spellings match, so "Png" or "jpg" fall
            // through to the initial value.
            switch (content.getFileType())
            {
                case "png":
                case "PNG":
                    imageType = ImagePartType.Png;
                    break;
                case "jpeg":
                case "JPEG":
                    imageType = ImagePartType.Jpeg;
                    break;
                case "bmp":
                case "BMP":
                    imageType = ImagePartType.Bmp;
                    break;
                case "emf":
                case "EMF":
                    imageType = ImagePartType.Emf;
                    break;
            }
            return imageType;
        }

        /// <summary>
        /// 画像系の変換を行います
        /// </summary>
        /// <returns>新規セルインデックス</returns>
        private int TransformImage()
        {
            // Linear search of the workbook catalog for the entry whose id equals the frame's file
            // id; the first match wins.
            EvsanoContent? content = null;
            var id = PdfShape!.getFileId();
            ImagePartType imageType = new ImagePartType();

            for (var i = 0; i < PdfWorkbook!.GetNumberOfCatalogContents(); i++)
            {
                content = PdfWorkbook.GetCatalogContent(i);
                // On a match the loop breaks with content still set; on every miss content is
                // reset to null, so after the loop it is non-null only if some entry matched.
                if (content.getId() == id)
                {
                    imageType = GetImageType(content);
                    break;
                }
                content = null;
            }

            // IDが大きすぎる場合は何もしない
            if (id.Length > 1 && int.Parse(id.Substring(1)) > MAX_IMAGE_COUNT)
            {
                return 0;
            }

            // A frame whose file id is not in the catalog produces no drawing and returns 0.
            if (content != null)
            {
                // A3を超える場合
                if ((PdfShape.getRect().getR() - PdfShape.getRect().getL()) *
                    (PdfShape.getRect().getB() - PdfShape.getRect().getT()) >
                    P2XConst.WidthA3 * P2XConst.HeightA3 * 1.2)
                {
                    return 0;
                }

                var imagePath = PdfWorkbook.GetCatalogContentPath(content.getHref());
                try
                {
                    // The first drawing on a sheet creates the DrawingsPart and an empty
                    // WorksheetDrawing root; later calls reuse that part and add one more image
                    // part to it.
                    if (WorksheetPart!.DrawingsPart == null)
                    {
                        // 図形パートとリレーションシップを作成
                        WorksheetPart!.AddNewPart<DrawingsPart>();
                        ImagePart = WorksheetPart!.DrawingsPart!.AddImagePart(imageType);
                        WorksheetPart.DrawingsPart.WorksheetDrawing = new DSP.WorksheetDrawing();
                    }
                    else
                    {
                        // 図形パートとリレーションシップを作成
                        ImagePart = WorksheetPart!.DrawingsPart!.AddImagePart(imageType);
                        WorksheetPart!.DrawingsPart!.CreateRelationshipToPart(ImagePart);
                    }
                    // FeedData copies the file's bytes into the image part; the stream is closed
                    // as soon as the copy ends.
                    using (FileStream fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
                    {
                        ImagePart!.FeedData(fileStream);
                    }
                    // Drawingがない場合追加
                    if (WorksheetPart.Worksheet.GetFirstChild<Drawing>() == null)
                    {
                        Drawing drawing = new Drawing() { Id = WorksheetPart.GetIdOfPart(WorksheetPart.DrawingsPart!) };
                        WorksheetPart.Worksheet.Append(drawing);
                    }
                    // CreateBlipFill reads ImagePart, so the image part must already be assigned
                    // above before these builders run.
                    var nonVisualPictureProperties = CreateNonVisualPictureProperties();
                    var shapeProperties = CreateShapeProperties(imagePath);
                    var blipFill = CreateBlipFill();
                    var picture = new DSP.Picture()
                    {
                        NonVisualPictureProperties = nonVisualPictureProperties,
                        BlipFill = blipFill,
                        ShapeProperties = shapeProperties
                    };

                    // The frame rectangle is copied into the workbook's anchor type so
                    // ConvertAnchor can map page coordinates to cells.
                    var pdfRect = PdfShape.getRect();
                    var left = pdfRect.getL();
                    var right = pdfRect.getR();
                    var top = pdfRect.getT();
                    var bottom = pdfRect.getB();

                    var anchor = new GALBEVANAnchor
                    {
                        X1 = left,
                        X2 = right,
                        Y1 = top,
                        Y2 = bottom
                    };
                    var twoAnchor = new DSP.TwoCellAnchor();
                    var convertAnchor = new ConvertAnchor()
                    {
                        PdfAnchor = anchor,
                        P2xSheet = P2xSheet,
                        TwoAnchor = twoAnchor
                    };
                    // ConvertAnchor runs on the empty TwoCellAnchor before the picture and
                    // ClientData are appended, so whatever it adds comes first in the anchor.
                    var nextCellIndex = convertAnchor.Transform();
                    twoAnchor.Append(picture);
                    twoAnchor.Append(new DSP.ClientData());

                    // Saving after each append writes the whole drawing XML back to the part, so
                    // the part is current after every call.
                    WorksheetPart.DrawingsPart!.WorksheetDrawing!.Append(twoAnchor);
                    WorksheetPart.DrawingsPart.WorksheetDrawing.Save(WorksheetPart.DrawingsPart!);
                    return nextCellIndex;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    throw;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// NonVisualPicturePropertiesを作成します
        /// </summary>
        private DSP.NonVisualPictureProperties CreateNonVisualPictureProperties()
        {
            // Index is used as the drawing object id, and the display name is one-based: Index 0
            // gives "図形1".
            var nonVisualDrawingProperties = new DSP.NonVisualDrawingProperties
            {
                Id = (UInt32)Index,
                Name = $"図形{Convert.ToString(Index + 1)}"
            };
            // Locking the aspect ratio keeps the picture from being distorted when resized in
            // Excel.
            var pictureLocks = new PictureLocks
            {
                NoChangeAspect = true,
                NoChangeArrowheads = true
            };

            var nonVisualPictureDrawingProperties = new DSP.NonVisualPictureDrawingProperties
            {
                PictureLocks = pictureLocks
            };

            return new DSP.NonVisualPictureProperties
            {
                NonVisualDrawingProperties = nonVisualDrawingProperties,
                NonVisualPictureDrawingProperties = nonVisualPictureDrawingProperties
            };
        }

        /// <summary>
        /// ShapePropertiesを作成します
        /// </summary>
        private DSP.ShapeProperties CreateShapeProperties(string imagePath)
        {
            // The bitmap is opened only to read its pixel size and resolution; it is disposed
            // before returning.
            var image = new Bitmap(imagePath);
            // Converts pixels to EMU at 914400 per inch: at 96 dpi, 914400 / 96 = 9525 per pixel,
            // so a 200-pixel width becomes 1,905,000. The per-pixel factor is cast to long, so a
            // fractional factor is truncated.
            var extents = new Extents
            {
                Cx = image.Width * (long)(914400 / image.HorizontalResolution),
                Cy = image.Height * (long)(914400 / image.VerticalResolution)
            };

            // The offset stays at zero; the cell anchor built by ConvertAnchor positions the
            // picture.
            var offset = new Offset
            {
                X = 0L,
                Y = 0L,
            };

            var transform2D = new Transform2D
            {
                Extents = extents,
                Offset = offset
            };
            // Flip and rotation attributes are written only when set, leaving the XML without them
            // for an unflipped, unrotated frame.
            if (PdfShape!.getFlipHorizontal())
            {
                transform2D.HorizontalFlip = true;
            }
            if (PdfShape!.getFlipVertical())
            {
                transform2D.VerticalFlip = true;
            }
            if (PdfShape!.getRotation() != 0)
            {
                transform2D.Rotation = PdfShape.getRotation();
            }

            var shapeProperties = new DSP.ShapeProperties
            {
                BlackWhiteMode = A.BlackWhiteModeValues.Auto,
                Transform2D = transform2D,
            };

            var presetGeometry = new PresetGeometry
            {
                Preset = A.ShapeTypeValues.Rectangle,
                AdjustValueList = new AdjustValueList()
            };

            // The preset rectangle geometry is appended after the transform, giving the child
            // order the shape properties element expects.
            shapeProperties.Append(presetGeometry);
            image.Dispose();

            return shapeProperties;
        }

        /// <summary>
        /// BlipFillを作成します
        /// </summary>
        private DSP.BlipFill CreateBlipFill()
        {
            // Embed is the relationship id from the drawings part to the image part assigned in
            // TransformImage, so it points at the image fed just before.
            var blip = new A.Blip
            {
                Embed = WorksheetPart!.DrawingsPart!.GetIdOfPart(ImagePart!),
                CompressionState = A.BlipCompressionValues.Print
            };

            // Stretch with an empty fill rectangle scales the image to fill the whole anchored
            // frame.
            var stretch = new A.Stretch
            {
                FillRectangle = new A.FillRectangle()
            };

            var blipFill = new DSP.BlipFill
            {
                Blip = blip,
                SourceRectangle = new A.SourceRectangle()
            };

            blipFill.Append(stretch);

            return blipFill;
        }
        /// <summary>
        /// テキストボックスの変換を行います
        /// </summary>
        /// <returns>新規セルインデックス</returns>
        private int TransformTextBox()
        {
            // Same setup as for images but without an image part: create the drawings part and
            // root on first use, then add the sheet's Drawing element if absent.
            if (WorksheetPart!.DrawingsPart == null)
            {
                WorksheetPart.AddNewPart<DrawingsPart>();
                WorksheetPart.DrawingsPart!.WorksheetDrawing = new DSP.WorksheetDrawing();
            }

            if (WorksheetPart.Worksheet.GetFirstChild<Drawing>() == null)
            {
                var drawing = new Drawing() { Id = WorksheetPart.GetIdOfPart(WorksheetPart.DrawingsPart) };
                WorksheetPart.Worksheet.Append(drawing);
            }
            // Macro and TextLink are set to empty strings so both attributes are written on the
            // shape.
            var shape = new DSP.Shape()
            {
                Macro = "",
                TextLink = ""
            };

            // Children are appended in the order non-visual properties, shape properties, style,
            // text body, which is the order the shape element requires.
            var nonVisualDrawingProperties = CreateNonVisualDrawingProperties();
            shape.NonVisualShapeProperties = nonVisualDrawingProperties;

            var shapeProperties = CreateShapePropertiesForTextbox();
            shape.Append(shapeProperties);

            var shapeStyle = CreateShapeStyle();
            shape.Append(shapeStyle);

            var textBody = CreateTextBoxBody();
            shape.Append(textBody);

            // Reads the frame rectangle for the anchor, as in TransformImage.
            var anchor = new GALBEVANAnchor
            {
                X1 = PdfShape!.getRect().getL(),
                X2 = PdfShape!.getRect().getR(),
                Y1 = PdfShape!.getRect().getT(),
                Y2 = PdfShape!.getRect().getB()
            };

            var twoAnchor = new DSP.TwoCellAnchor();
            var convertAnchor = new ConvertAnchor()
            {
                PdfAnchor = anchor,
                P2xSheet = P2xSheet,
                TwoAnchor = twoAnchor
            };
            // As with pictures, the anchor is filled before the shape and ClientData are appended.
            var nextCellIndex = convertAnchor.Transform();
            twoAnchor.Append(shape);
            twoAnchor.Append(new DSP.ClientData());
            WorksheetPart.DrawingsPart.WorksheetDrawing!.Append(twoAnchor);
            WorksheetPart.DrawingsPart.WorksheetDrawing.Save(WorksheetPart.DrawingsPart);
            return nextCellIndex;
        }

        /// <summary>
        /// Returns the frame height enlarged by 10 percent: top 100 and bottom 120 give (120 - 100)
        /// * 1.1 = 22.
        /// </summary>
        private double CalucTextBoxHeight()
        {
            var r = PdfShape!.getRect();

            return (r.getB() - r.getT()) * 1.1;
        }

        // NonVisualDrawingPropertiesを作成します
        private DSP.NonVisualShapeProperties CreateNonVisualDrawingProperties()
        {
            // Text boxes share the Index-based id and get a one-based name, e.g. Index 2 gives
            // "テキスト ボックス3".
            var nonVisualDrawingProperties = new DSP.NonVisualDrawingProperties
            {
                Id = (UInt32)Index,
                Name = $"テキスト ボックス{Convert.ToString(Index + 1)}"
            };

            // Flags the shape as a text box.
            var nonVisualShapeDrawingProperties = new DSP.NonVisualShapeDrawingProperties
            {
                TextBox = true
            };

            return new DSP.NonVisualShapeProperties
            {
                NonVisualDrawingProperties = nonVisualDrawingProperties,
                NonVisualShapeDrawingProperties = nonVisualShapeDrawingProperties
            };
        }

        /// <summary>
        /// テキストボックスのShapePropertiesを作成します
        /// </summary>
        private DSP.ShapeProperties CreateShapePropertiesForTextbox()
        {
            // The int cast applies before multiplying by EmuPerPoint, so fractional points are
            // dropped: a width of 100.7 becomes 100 points. The height uses the 10 percent
            // enlarged value from CalucTextBoxHeight.
            var extents = new Extents
            {
                Cx = (int)(PdfShape!.getRect().getR() - PdfShape!.getRect().getL()) * P2XConst.EmuPerPoint,
                Cy = (int)CalucTextBoxHeight() * P2XConst.EmuPerPoint
            };

            // Offset is the frame's left and top in whole points, converted with the same
            // constant.
            var offset = new Offset
            {
                X = (int)PdfShape!.getRect().getL() * P2XConst.EmuPerPoint,
                Y = (int)PdfShape!.getRect().getT() * P2XConst.EmuPerPoint
            };

            var transform2D = new Transform2D
            {
                Extents = extents,
                Offset = offset
            };
            var shapeProperties = new DSP.ShapeProperties
            {
                BlackWhiteMode = A.BlackWhiteModeValues.Auto,
                Transform2D = transform2D,
            };

            var presetGeometry = new PresetGeometry
            {
                Preset = A.ShapeTypeValues.Rectangle,
                AdjustValueList = new AdjustValueList()
            };

            shapeProperties.Append(presetGeometry);

            return shapeProperties;
        }

        /// <summary>
        /// ShapeStyleを作成します
        /// </summary>
        private DSP.ShapeStyle CreateShapeStyle()
        {
            // Line, fill and effect references all use index 0 with a zero-percent RGB colour,
            // i.e. black.
            var lineReference = new LineReference { Index = (UInt32)0 };
            lineReference.Append(new RgbColorModelPercentage()
            {
                RedPortion = 0,
                GreenPortion = 0,
                BluePortion = 0
            });

            var fillReference = new FillReference { Index = (UInt32)0 };
            fillReference.Append(new RgbColorModelPercentage()
            {
                RedPortion = 0,
                GreenPortion = 0,
                BluePortion = 0
            });

            var effectReference = new EffectReference { Index = (UInt32)0 };
            effectReference.Append(new RgbColorModelPercentage()
            {
                RedPortion = 0,
                GreenPortion = 0,
                BluePortion = 0
            });

            // Text defaults to the theme's minor font in the Dark1 scheme colour; runs that are
            // not black override this with their own fill.
            var fontReference = new FontReference { Index = A.FontCollectionIndexValues.Minor };
            fontReference.Append(new SchemeColor()
            {
                Val = A.SchemeColorValues.Dark1
            });

            var shapeStyle = new DSP.ShapeStyle();
            shapeStyle.Append(lineReference);
            shapeStyle.Append(fillReference);
            shapeStyle.Append(effectReference);
            shapeStyle.Append(fontReference);
            return shapeStyle;
        }

        /// <summary>
        /// TextBodyを作成します
        /// </summary>
        private DSP.TextBody CreateTextBoxBody()
        {
            var textBody = new DSP.TextBody();
            // Vertical East Asian text is chosen when the frame reports a vertical writing mode.
            // Overflow is clipped and all insets are zero, so text starts at the frame's top-left
            // edge.
            var bodyProperties = new BodyProperties
            {
                VerticalOverflow = A.TextVerticalOverflowValues.Clip,
                HorizontalOverflow = A.TextHorizontalOverflowValues.Clip,
                Vertical = PdfShape!.getWritingMode() ? A.TextVerticalValues.EastAsianVetical : A.TextVerticalValues.Horizontal,
                Wrap = A.TextWrappingValues.Square,
                RightToLeftColumns = false,
                Anchor = TextAnchoringTypeValues.Top,
                LeftInset = 0,
                RightInset = 0,
                TopInset = 0,
                BottomInset = 0
            };
            textBody.Append(bodyProperties);

            var listStyle = new ListStyle();
            textBody.Append(listStyle);

            // All runs of the frame go into this single paragraph; no paragraph breaks are
            // created.
            var paragraph = new A.Paragraph();

            for (var i = 0; i < PdfShape!.getNumberOfRun(); i++)
            {
                var pdfRun = PdfShape!.getRun(i);
                // Null runs are skipped and add nothing to the paragraph.
                if (pdfRun != null)
                {
                    var runText = pdfRun.getCharacters();
                    var text = new A.Text
                    {
                        Text = runText
                    };

                    // When no style is found for the run's style id, the run keeps only these
                    // defaults: Japanese language and the default font size.
                    var pdfStyleRun = PdfWorkbook!.FindRunStyle(pdfRun.getSid());

                    var runProperties = new A.RunProperties()
                    {
                        Kumimoji = false,
                        Language = "ja-JP",
                        AlternativeLanguage = "en-US",
                        FontSize = Tools.TextboxFontSize(P2XConst.DefaultFontSize)
                    };

                    if (pdfStyleRun != null)
                    {
                        var pdfRunFont = pdfStyleRun.getFont();
                        // フォント名設定
                        string fontName;
                        // An empty font name falls back to the default Japanese font; the chosen
                        // name is used for both Latin and East Asian typefaces.
                        if (pdfRunFont.getName().Length == 0)
                        {
                            fontName = P2XConst.DefaultJapaneseFont;
                        }
                        else
                        {
                            fontName = pdfRunFont.getName();
                        }

                        var latinFont = new A.LatinFont()
                        {
                            Typeface = fontName,
                            PitchFamily = (SByteValue)50,
                            CharacterSet = (SByteValue)(-128),
                        };
                        var eastAsianFont = new A.EastAsianFont()
                        {
                            Typeface = fontName,
                            PitchFamily = (SByteValue)50,
                            CharacterSet = (SByteValue)(-128),
                        };
                        runProperties.Append(latinFont);
                        runProperties.Append(eastAsianFont);

                        // フォントスタイル
                        if (pdfRunFont.getBold())
                        {
                            runProperties.Bold = new BooleanValue(true);
                        }
                        if (pdfRunFont.getItalic())
                        {
                            runProperties.Italic = new BooleanValue(true);
                        }

                        // 文字色
                        var color = pdfRunFont.getColor().getRgb();
                        var colorHex = Tools.ConvertRgbRestrict(color);
                        // Black gets no fill, so the run uses the Dark1 font colour from the shape
                        // style. Only other colours are written, as an RRGGBB fill without the alpha pair.
                        if (colorHex != P2XConst.ColorBlack)
                        {
                            var solidFill = new A.SolidFill
                            {
                                RgbColorModelHex = new A.RgbColorModelHex()
                                {
                                    Val = colorHex.Value!.Substring(2)
                                }
                            };
                            runProperties.Append(solidFill);
                        }
                        // フォントサイズ
                        runProperties.FontSize = Tools.TextboxFontSize(pdfRunFont.getSize());
                    }
                    var run = new A.Run();
                    run.Append(runProperties);
                    run.Append(text);
                    paragraph.Append(run);
                }
            }

            // End-of-paragraph properties use the default font size, so the paragraph mark matches
            // the default runs even when the text is empty.
            var endParagraphRunProperties = new A.EndParagraphRunProperties()
            {
                Kumimoji = false,
                Language = "ja-JP",
                AlternativeLanguage = "en-US",
                FontSize = Tools.TextboxFontSize(P2XConst.DefaultFontSize)
            };

            paragraph.Append(endParagraphRunProperties);

            textBody.Append(paragraph);

            return textBody;
        }
    }
}
