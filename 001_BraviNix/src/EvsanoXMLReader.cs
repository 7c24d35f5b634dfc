/*
 * Reads a styled document package from XML: EvsanoXMLReader.load takes a manifest path, reads it
 * through ContentXml, then resolves the STYLE, optional OUTLINE and DOCUMENT entries to files in
 * the manifest's directory and hands each path to its reader. Styles come back as EvsanoStyles,
 * whose load sorts each style child element by its style-type attribute into one of nine
 * name-keyed dictionaries and builds the matching EvsanoStyle* object. Each style class first
 * loads the shared border attributes through borderLoad from its base, then reads its own
 * attributes and recognised child elements. Copy constructors and Clone share nested objects
 * instead of duplicating them, so edits made through one copy are seen by the others.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BraviNix
{
    /// <summary>
    /// Cell style: besides the base border data it keeps alignment, data type and format strings
    /// read verbatim from attributes, plus a mesh and two extra borders filled from child elements
    /// named mesh, border-ru and border-rd.
    /// </summary>
    public class EvsanoStyleCell : EvsanoStyleBorder
    {
        /// <summary>
        /// Created in the default constructor, so load and dump do not meet a null mesh; load fills
        /// this object in place rather than replacing it.
        /// </summary>
        private EvsanoMesh              m_mesh;
        /// <summary>
        /// These strings hold raw attribute text with no validation; a missing attribute leaves an
        /// empty string, because XmlElement.GetAttribute returns empty rather than null when the
        /// attribute is absent.
        /// </summary>
        private string                m_align;
        private string                m_vertical_align;
        private string                m_data_type;
        private string                m_format_string;
        /// <summary>
        /// Both border objects exist from construction and are filled in place by load; copies made
        /// by the copy constructor or Clone share them.
        /// </summary>
        private EvsanoBorder            m_border_ru;
        private EvsanoBorder            m_border_rd;
        /// <summary>
        /// Writes this style as an indented tree: the type name at level, then the base border data
        /// and each field one level deeper. Nested objects print their own entries at level+1. A
        /// label line is written just before each of the ru and rd borders so the two can be told
        /// apart in the output.
        /// </summary>
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoStyleCell");
            borderDump(level+1);
            DumpHelper.dump(level+1, "m_align:" + m_align);
            DumpHelper.dump(level+1, "m_vertical_align:" + m_vertical_align);
            DumpHelper.dump(level+1, "m_data_type:" + m_data_type);
            DumpHelper.dump(level+1, "m_format_string:" + m_format_string);
            m_mesh.dump(level+1);
            DumpHelper.dump(level+1, "m_border_ru:");    m_border_ru.dump(level+1);
            DumpHelper.dump(level+1, "m_border_rd:");    m_border_rd.dump(level+1);
        }
        /// <summary>
        /// Every string starts empty and every nested object is a fresh instance, so a style that
        /// is never loaded still dumps without null references.
        /// </summary>
        public EvsanoStyleCell()
        {
            m_mesh = new EvsanoMesh();
            m_align = "";
            m_vertical_align = "";
            m_data_type = "";
            m_format_string = "";
            m_border_ru = new EvsanoBorder();
            m_border_rd = new EvsanoBorder();
        }
        /// <summary>
        /// The base constructor copies its part from val first; the mesh and both borders are then
        /// assigned by reference, so the new style and val share them and changes made through
        /// getMesh, getBorderRU or getBorderRD on either are seen by both.
        /// </summary>
        public EvsanoStyleCell(EvsanoStyleCell val) : base(val)
        {
            m_mesh = val.m_mesh;
            m_align = val.m_align;
            m_vertical_align = val.m_vertical_align;
            m_data_type = val.m_data_type;
            m_format_string = val.m_format_string;
            m_border_ru = val.m_border_ru;
            m_border_rd = val.m_border_rd;
        }
        /// <summary>
        /// borderClone runs on this instance before the copy is taken; MemberwiseClone then copies
        /// every field value, so the clone shares the mesh and both borders with this style, just
        /// as the copy constructor does.
        /// </summary>
        public EvsanoStyleCell Clone()
        {
            borderClone();
            return (EvsanoStyleCell)this.MemberwiseClone();
        }
        /// <summary>
        /// Base border data is loaded first, then four attributes are read as plain strings, then
        /// direct children are scanned. Attributes are looked up in the element's own namespace
        /// URI, so for an element with no namespace they match unprefixed attributes.
        /// </summary>
        public void load(System.Xml.XmlElement currentElem)
        {
            borderLoad(currentElem);

            string attrStr = currentElem.GetAttribute("align", currentElem.NamespaceURI);
            m_align = attrStr;
            attrStr = currentElem.GetAttribute("vertical-align", currentElem.NamespaceURI);
            m_vertical_align = attrStr;
            attrStr = currentElem.GetAttribute("data-type", currentElem.NamespaceURI);
            m_data_type = attrStr;
            attrStr = currentElem.GetAttribute("format-string", currentElem.NamespaceURI);
            m_format_string = attrStr;
            // Walks direct children only; text, whitespace and comment nodes fail the cast to
            // XmlElement and are skipped. Names are matched by LocalName, so any prefix is
            // ignored, and unrecognised children are ignored. A repeated child name calls load
            // again on the same object.
            System.Xml.XmlNode node = currentElem.FirstChild;
            for (; node != null; node = node.NextSibling)
            {
                System.Xml.XmlElement childElem = node as System.Xml.XmlElement;
                if (childElem == null)
                    continue;
                string localName = childElem.LocalName;
                if (localName == "border-ru")
                {
                    m_border_ru.load(childElem);
                }
                else if (localName == "border-rd")
                {
                    m_border_rd.load(childElem);
                }
                else if (localName == "mesh")
                {
                    m_mesh.load(childElem);
                }
            }
        }
        /// <summary>
        /// Returns the live mesh rather than a copy, so changes made through it alter this style
        /// and every copy that shares it.
        /// </summary>
        public EvsanoMesh getMesh()
        {
            return m_mesh;
        }
        public string getAlign()
        {
            return m_align;
        }
        public string getVerticalAlign()
        {
            return m_vertical_align;
        }
        public string getDataType()
        {
            return m_data_type;
        }
        public string getFormatString()
        {
            return m_format_string;
        }
        /// <summary>
        /// Returns the stored border object itself; for styles built through these constructors it
        /// is not null, since it is created up front and load only fills it.
        /// </summary>
        public EvsanoBorder getBorderRU()
        {
            return m_border_ru;
        }
        public EvsanoBorder getBorderRD()
        {
            return m_border_rd;
        }
    }

    /// <summary>
    /// Frame style carrying only the base border data; every member delegates to the base helpers.
    /// </summary>
    public class EvsanoStyleFrame : EvsanoStyleBorder
    {
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoStyleFrame");
            borderDump(level+1);
        }
        public EvsanoStyleFrame()
        {
        }
        public EvsanoStyleFrame(EvsanoStyleFrame val) : base(val)
        {
        }
        /// <summary>
        /// borderClone runs on this instance first, then MemberwiseClone copies the field values,
        /// including those held in the base class.
        /// </summary>
        public EvsanoStyleFrame Clone()
        {
            borderClone();
            return (EvsanoStyleFrame)this.MemberwiseClone();
        }
        /// <summary>
        /// Only border attributes are read; child elements are not examined for a frame.
        /// </summary>
        public void load(System.Xml.XmlElement currentElem)
        {
            borderLoad(currentElem);
        }
    }

    /// <summary>
    /// Page style carrying only the base border data, loaded and dumped through the base helpers.
    /// </summary>
    public class EvsanoStylePage : EvsanoStyleBorder
    {
        public void dump(int level)
        { 
            DumpHelper.dump(level, "EvsanoStylePage"); 
            borderDump(level+1);
        }
        public EvsanoStylePage()
        {
        }
        public EvsanoStylePage(EvsanoStylePage val) : base(val)
        {
        }
        public EvsanoStylePage Clone()
        {
            borderClone();
            return (EvsanoStylePage)this.MemberwiseClone();
        }
        public void load(System.Xml.XmlElement currentElem)
        {
            borderLoad(currentElem);
        }
    }

    /// <summary>
    /// Page-number style: a start number, two format strings and a flag read from attributes, plus
    /// a font and a stroke border read from child elements named font and stroke.
    /// </summary>
    public class EvsanoStylePageNo : EvsanoStyleBorder
    {
        private int m_start_no;
        private string m_no_type;
        private string m_no_format;
        private EvsanoFont m_font;
        private EvsanoBorder m_stroke;
        private bool m_list_text_result;
        /// <summary>
        /// Unlike the cell dump, the font and stroke are printed with no label line ahead of them.
        /// </summary>
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoStylePageNo");
            borderDump(level + 1);
            DumpHelper.dump(level + 1, "m_start_no:" + m_start_no.ToString());
            DumpHelper.dump(level + 1, "m_no_type:" + m_no_type);
            DumpHelper.dump(level + 1, "m_no_format:" + m_no_format);
            m_font.dump(level + 1);
            m_stroke.dump(level + 1);
            DumpHelper.dump(level + 1, "m_list_text_result:" + m_list_text_result.ToString());
        }
        /// <summary>
        /// Font and stroke are created here so load can fill them in place; m_start_no, m_no_type
        /// and m_no_format keep their language defaults of 0, null and null until load runs, and a
        /// null string prints as empty in dump.
        /// </summary>
        public EvsanoStylePageNo()
        {   
            m_font = new EvsanoFont();
            m_stroke = new EvsanoBorder(); 
            m_list_text_result = false;
        }
        /// <summary>
        /// Font and stroke are taken by reference, so the copy and val share them; the number,
        /// strings and flag are copied by value.
        /// </summary>
        public EvsanoStylePageNo(EvsanoStylePageNo val) : base(val)
        {
            m_start_no = val.m_start_no;
            m_no_type = val.m_no_type;
            m_no_format = val.m_no_format;
            m_font = val.m_font;
            m_stroke = val.m_stroke;
            m_list_text_result = val.m_list_text_result;
        }
        /// <summary>
        /// The clone shares font and stroke with this style because MemberwiseClone copies
        /// references, not the objects behind them.
        /// </summary>
        public EvsanoStylePageNo Clone()
        {
            borderClone();
            return (EvsanoStylePageNo)this.MemberwiseClone();
        }
        /// <summary>
        /// One NoExcptionParse instance serves every conversion in this method; the type of the
        /// second argument picks the overload, so 0 selects the int version and false the bool
        /// version.
        /// </summary>
        public void load(System.Xml.XmlElement currentElem)
        {
            NoExcptionParse stringParse = new NoExcptionParse();

            borderLoad(currentElem);
            string attrStr = currentElem.GetAttribute("start-no", currentElem.NamespaceURI);
            m_start_no = stringParse.Parse(attrStr, 0);
            attrStr = currentElem.GetAttribute("no-type", currentElem.NamespaceURI);
            m_no_type = attrStr;
            attrStr = currentElem.GetAttribute("no-format", currentElem.NamespaceURI);
            m_no_format = attrStr;
            attrStr = currentElem.GetAttribute("list-text-result", currentElem.NamespaceURI);
            m_list_text_result = stringParse.Parse(attrStr, false);
            // Only font and stroke children are recognised here; a mesh child or any other element
            // is skipped.
            System.Xml.XmlNode node = currentElem.FirstChild;
            for (; node != null; node = node.NextSibling)
            {
                System.Xml.XmlElement childElem = node as System.Xml.XmlElement;
                if (childElem == null)
                    continue;
                string localName = childElem.LocalName;
                if (localName == "font")
                {
                    m_font.load(childElem);
                }
                else if (localName == "stroke")
                {
                    m_stroke.load(childElem);
                }
            }
        }
        public int getStartNo()
        {
            return m_start_no;
        }
        public string getNoType()
        {
            return m_no_type;
        }
        public string getNoFormat()
        {
            return m_no_format;
        }
        public EvsanoFont getFont()
        {
            return m_font;
        }
        public EvsanoBorder getStroke()
        {
            return m_stroke;
        }
        public bool getListTextResult()
        {
            return m_list_text_result;
        }
    }

    /// <summary>
    /// Paragraph style: six float measures, an integer list level and two strings come from
    /// attributes, and a mesh comes from a child element.
    /// </summary>
    public class EvsanoStyleParagraph : EvsanoStyleBorder
    {
        private EvsanoMesh              m_mesh;
        /// <summary>
        /// The six measures hold the values produced by the float overload of Parse; they are 0.0f
        /// until load runs.
        /// </summary>
        private float                 m_indent_first;
        private float                 m_indent_start;
        private float                 m_indent_end;
        private float                 m_line_height;
        private float                 m_space_before;
        private float                 m_space_after;
        private string                m_align;
        private string                m_list_override;
        private int                   m_list_level;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoStyleParagraph");
            borderDump(level+1);
            DumpHelper.dump(level+1, "m_indent_first:"  + m_indent_first.ToString());
            DumpHelper.dump(level+1, "m_indent_start:"  + m_indent_start.ToString());
            DumpHelper.dump(level+1, "m_indent_end:"    + m_indent_end.ToString());
            DumpHelper.dump(level+1, "m_line_height:"   + m_line_height.ToString());
            DumpHelper.dump(level+1, "m_space_before:"  + m_space_before.ToString()); 
            DumpHelper.dump(level+1, "m_space_after:"   + m_space_after.ToString());
            DumpHelper.dump(level+1, "m_align:"         + m_align);
            DumpHelper.dump(level+1, "m_list_override:" + m_list_override);
            DumpHelper.dump(level+1, "m_list_level:"    + m_list_level.ToString());
            m_mesh.dump(level+1);
        }
        /// <summary>
        /// Sets every field explicitly, so a paragraph style that never sees load dumps as zeros
        /// and empty strings.
        /// </summary>
        public EvsanoStyleParagraph()
        {
            m_mesh = new EvsanoMesh();
            m_indent_first = 0.0f;
            m_indent_start = 0.0f;
            m_indent_end = 0.0f;
            m_line_height = 0.0f;
            m_space_before = 0.0f;
            m_space_after = 0.0f;
            m_align = "";
            m_list_override = "";
            m_list_level = 0;
        }
        /// <summary>
        /// The mesh is shared with val by reference; the numeric and string fields are plain value
        /// or reference copies of val's current values.
        /// </summary>
        public EvsanoStyleParagraph(EvsanoStyleParagraph val) : base(val)
        {
            m_mesh = val.m_mesh;
            m_indent_first = val.m_indent_first;
            m_indent_start = val.m_indent_start;
            m_indent_end = val.m_indent_end;
            m_line_height = val.m_line_height;
            m_space_before = val.m_space_before;
            m_space_after = val.m_space_after;
            m_align = val.m_align;
            m_list_override = val.m_list_override;
            m_list_level = val.m_list_level;
        }
        /// <summary>
        /// As with the other styles, the clone shares its mesh with this instance.
        /// </summary>
        public EvsanoStyleParagraph Clone()
        {
            borderClone();
            return (EvsanoStyleParagraph)this.MemberwiseClone();
        }
        /// <summary>
        /// After the base border data, nine attributes are read in a fixed order: the measures go
        /// through Parse with 0.0f as the second argument, list-level with 0, and align and
        /// list-override are kept as raw text.
        /// </summary>
        public void load(System.Xml.XmlElement currentElem)
        {
            NoExcptionParse stringParse = new NoExcptionParse();

            borderLoad(currentElem);
            string attrStr = currentElem.GetAttribute("indent-first", currentElem.NamespaceURI);
            m_indent_first = stringParse.Parse(attrStr, 0.0f);
            attrStr = currentElem.GetAttribute("indent-start", currentElem.NamespaceURI);
            m_indent_start = stringParse.Parse(attrStr, 0.0f);
            attrStr = currentElem.GetAttribute("indent-end", currentElem.NamespaceURI);
            m_indent_end = stringParse.Parse(attrStr, 0.0f);
            attrStr = currentElem.GetAttribute("line-height", currentElem.NamespaceURI);
            m_line_height = stringParse.Parse(attrStr, 0.0f);
            attrStr = currentElem.GetAttribute("space-before", currentElem.NamespaceURI);
            m_space_before = stringParse.Parse(attrStr, 0.0f);
            attrStr = currentElem.GetAttribute("space-after", currentElem.NamespaceURI);
            m_space_after = stringParse.Parse(attrStr, 0.0f);
            attrStr = currentElem.GetAttribute("align", currentElem.NamespaceURI);
            m_align = attrStr;
            attrStr = currentElem.GetAttribute("list-override", currentElem.NamespaceURI);
            m_list_override = attrStr;
            attrStr = currentElem.GetAttribute("list-level", currentElem.NamespaceURI);
            m_list_level = stringParse.Parse(attrStr, 0);
            // Only a mesh child is recognised; any other child element is ignored.
            System.Xml.XmlNode node = currentElem.FirstChild;
            for (; node != null; node = node.NextSibling)
            {
                System.Xml.XmlElement childElem = node as System.Xml.XmlElement;
                if (childElem == null)
                    continue;
                if (childElem.LocalName == "mesh")
                {
                    m_mesh.load(childElem);
                }
            }
        }
        public EvsanoMesh getMesh()
        {
            return m_mesh;
        }
        public float getIndentFirst()
        {
            return m_indent_first;
        }
        public float getIndentStart()
        {
            return m_indent_start;
        }
        public float getIndentEnd()
        {
            return m_indent_end;
        }
        public float getLineHeight()
        {
            return m_line_height;
        }
        public float getSpaceBefore()
        {
            return m_space_before;
        }
        public float getSpaceAfter()
        {
            return m_space_after;
        }
        public string getAlign()
        {
            return m_align;
        }
        public string getListOverride()
        {
            return m_list_override;
        }
        public int getListLevel()
        {
            return m_list_level;
        }
    }

    /// <summary>
    /// Row style: base border data plus one mesh filled from a mesh child element.
    /// </summary>
    public class EvsanoStyleRow : EvsanoStyleBorder
    {
        private EvsanoMesh              m_mesh;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoStyleRow");
            borderDump(level+1);
            m_mesh.dump(level+1);
        }
        public EvsanoStyleRow()
        {
            m_mesh = new EvsanoMesh();
        }
        /// <summary>
        /// The mesh is shared with val, not duplicated.
        /// </summary>
        public EvsanoStyleRow(EvsanoStyleRow val) : base(val)
        {
            m_mesh = val.m_mesh;
        }
        /// <summary>
        /// The clone shares its mesh with this style.
        /// </summary>
        public EvsanoStyleRow Clone()
        {
            borderClone();
            return (EvsanoStyleRow)this.MemberwiseClone();
        }
        /// <summary>
        /// Border attributes first, then the first and any later mesh children are loaded into the
        /// same mesh object.
        /// </summary>
        public void load(System.Xml.XmlElement currentElem)
        {
            borderLoad(currentElem);
            System.Xml.XmlNode node = currentElem.FirstChild;
            for (; node != null; node = node.NextSibling)
            {
                System.Xml.XmlElement childElem = node as System.Xml.XmlElement;
                if (childElem == null)
                    continue;
                if (childElem.LocalName == "mesh")
                {
                    m_mesh.load(childElem);
                }
            }
        }
        public EvsanoMesh getMesh()
        {
            return m_mesh;
        }
    }

    /// <summary>
    /// Run style: base border data, a list-text-result flag attribute, and mesh, font and stroke
    /// objects filled from child elements of those names.
    /// </summary>
    public class EvsanoStyleRun : EvsanoStyleBorder
    {
        private EvsanoMesh m_mesh;
        private EvsanoFont m_font;
        private EvsanoBorder m_stroke;
        private bool m_list_text_result;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoStyleRun");
            borderDump(level + 1);
            m_mesh.dump(level + 1);
            m_font.dump(level+1);
            m_stroke.dump(level+1);
            DumpHelper.dump(level + 1, "m_list_text_result:" + m_list_text_result.ToString());
        }
        public EvsanoStyleRun()
        {
            m_mesh = new EvsanoMesh();
            m_font = new EvsanoFont();
            m_stroke = new EvsanoBorder();
            m_list_text_result = false;
        }
        /// <summary>
        /// Mesh, font and stroke are shared with val by reference; only the flag is an independent
        /// copy.
        /// </summary>
        public EvsanoStyleRun(EvsanoStyleRun val) : base(val)
        {
            m_mesh = val.m_mesh;
            m_font = val.m_font;
            m_stroke = val.m_stroke;
            m_list_text_result = val.m_list_text_result;
        }
        /// <summary>
        /// The clone shares mesh, font and stroke with this style.
        /// </summary>
        public EvsanoStyleRun Clone()
        {
            borderClone();
            return (EvsanoStyleRun)this.MemberwiseClone();
        }
        /// <summary>
        /// The flag goes through the bool overload of Parse; children are then matched by local
        /// name, with anything other than mesh, font or stroke skipped.
        /// </summary>
        public void load(System.Xml.XmlElement currentElem)
        {
            NoExcptionParse stringParse = new NoExcptionParse();
            borderLoad(currentElem);
            string attrStr = currentElem.GetAttribute("list-text-result", currentElem.NamespaceURI);
            m_list_text_result = stringParse.Parse(attrStr, false);
            System.Xml.XmlNode node = currentElem.FirstChild;
            for (; node != null; node = node.NextSibling)
            {
                System.Xml.XmlElement childElem = node as System.Xml.XmlElement;
                if (childElem == null)
                    continue;
                string localName = childElem.LocalName;
                if (localName == "mesh")
                {
                    m_mesh.load(childElem);
                }
                else if (localName == "font")
                {
                    m_font.load(childElem);
                }
                else if (localName == "stroke")
                {
                    m_stroke.load(childElem);
                }
            }
        }
        public EvsanoMesh getMesh()
        {
            return m_mesh;
        }
        public EvsanoFont getFont()
        {
            return m_font;
        }
        public EvsanoBorder getStroke()
        {
            return m_stroke;
        }
        public bool getListTextResult()
        {
            return m_list_text_result;
        }
    }

    /// <summary>
    /// Registry of named styles with one dictionary per style kind, each keyed by the style's name
    /// attribute; the get methods return null for names not present.
    /// </summary>
    public class EvsanoStyles
    {
        private Dictionary<string, EvsanoStylePage> m_stylePageDic;
        private Dictionary<string, EvsanoStyleSection> m_styleSectionDic;
        private Dictionary<string, EvsanoStyleFrame> m_styleFrameDic;
        private Dictionary<string, EvsanoStyleParagraph> m_styleParagraphDic;
        private Dictionary<string, EvsanoStyleRun> m_styleRunDic;
        private Dictionary<string, EvsanoStyleTable> m_styleTableDic;
        private Dictionary<string, EvsanoStyleRow> m_styleRowDic;
        private Dictionary<string, EvsanoStyleCell> m_styleCellDic;
        private Dictionary<string, EvsanoStylePageNo> m_stylePageNoDic;
        private EvsanoStyle m_null_style;
        /// <summary>
        /// For each kind, prints the count and then each style's own dump one level deeper, in the
        /// dictionary's enumeration order.
        /// </summary>
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoStyles");
            DumpHelper.dump(level+1, "m_stylePageDic.Count:" + m_stylePageDic.Count.ToString());
            foreach (EvsanoStylePage p in m_stylePageDic.Values)
            {
                p.dump(level+1);
            }
            DumpHelper.dump(level+1, "m_styleSectionDic.Count:" + m_styleSectionDic.Count.ToString());
            foreach (EvsanoStyleSection s in m_styleSectionDic.Values)
            {
                s.dump(level+1);
            }
            DumpHelper.dump(level+1, "m_styleFrameDic.Count:" + m_styleFrameDic.Count.ToString());
            foreach (EvsanoStyleFrame f in m_styleFrameDic.Values)
            {
                f.dump(level+1);
            }
            DumpHelper.dump(level+1, "m_styleParagraphDic.Count:" + m_styleParagraphDic.Count.ToString());
            foreach (EvsanoStyleParagraph p in m_styleParagraphDic.Values)
            {
                p.dump(level+1);
            }
            DumpHelper.dump(level+1, "m_styleRunDic.Count:" + m_styleRunDic.Count.ToString());
            foreach (EvsanoStyleRun r in m_styleRunDic.Values)
            {
                r.dump(level+1);
            }
            DumpHelper.dump(level+1, "m_styleTableDic.Count:" + m_styleTableDic.Count.ToString());
            foreach (EvsanoStyleTable t in m_styleTableDic.Values)
            {
                t.dump(level+1);
            }
            DumpHelper.dump(level+1, "m_styleRowDic.Count:" + m_styleRowDic.Count.ToString());
            foreach (EvsanoStyleRow r in m_styleRowDic.Values)
            {
                r.dump(level+1);
            }
            DumpHelper.dump(level+1, "m_styleCellDic.Count:" + m_styleCellDic.Count.ToString());
            foreach (EvsanoStyleCell c in m_styleCellDic.Values)
            {
                c.dump(level+1);
            }
            DumpHelper.dump(level+1, "m_stylePageNoDic.Count:" + m_stylePageNoDic.Count.ToString());
            foreach (EvsanoStylePageNo p in m_stylePageNoDic.Values)
            {
                p.dump(level+1);
            }
        }
        /// <summary>
        /// Starts with nine empty dictionaries, so lookups before load return null rather than
        /// throwing.
        /// </summary>
        public EvsanoStyles()
        {
            m_stylePageDic = new Dictionary<string, EvsanoStylePage>();
            m_styleSectionDic = new Dictionary<string, EvsanoStyleSection>();
            m_styleFrameDic = new Dictionary<string, EvsanoStyleFrame>();
            m_styleParagraphDic = new Dictionary<string, EvsanoStyleParagraph>();
            m_styleRunDic = new Dictionary<string, EvsanoStyleRun>();
            m_styleTableDic = new Dictionary<string, EvsanoStyleTable>();
            m_styleRowDic = new Dictionary<string, EvsanoStyleRow>();
            m_styleCellDic = new Dictionary<string, EvsanoStyleCell>();
            m_stylePageNoDic = new Dictionary<string, EvsanoStylePageNo>();
            m_null_style = new EvsanoStyle(); 
        }
        /// <summary>
        /// Builds fresh dictionaries holding the same keys and the same style objects: adding or
        /// removing a name in the copy leaves val untouched, but changing a style object is seen
        /// through both.
        /// </summary>
        public EvsanoStyles(EvsanoStyles val)
        {
            m_stylePageDic = new Dictionary<string, EvsanoStylePage>();
            foreach (KeyValuePair<string, EvsanoStylePage> pair in val.m_stylePageDic)
            {
                m_stylePageDic.Add(pair.Key, pair.Value);
            }
            m_styleSectionDic = new Dictionary<string, EvsanoStyleSection>();
            foreach (KeyValuePair<string, EvsanoStyleSection> pair in val.m_styleSectionDic)
            {
                m_styleSectionDic.Add(pair.Key, pair.Value);
            }
            m_styleFrameDic = new Dictionary<string, EvsanoStyleFrame>();
            foreach (KeyValuePair<string, EvsanoStyleFrame> pair in val.m_styleFrameDic)
            {
                m_styleFrameDic.Add(pair.Key, pair.Value);
            }
            m_styleParagraphDic = new Dictionary<string, EvsanoStyleParagraph>();
            foreach (KeyValuePair<string, EvsanoStyleParagraph> pair in val.m_styleParagraphDic)
            {
                m_styleParagraphDic.Add(pair.Key, pair.Value);
            }
            m_styleRunDic = new Dictionary<string, EvsanoStyleRun>();
            foreach (KeyValuePair<string, EvsanoStyleRun> pair in val.m_styleRunDic)
            {
                m_styleRunDic.Add(pair.Key, pair.Value);
            }
            m_styleTableDic = new Dictionary<string, EvsanoStyleTable>();
            foreach (KeyValuePair<string, EvsanoStyleTable> pair in val.m_styleTableDic)
            {
                m_styleTableDic.Add(pair.Key, pair.Value);
            }
            m_styleRowDic = new Dictionary<string, EvsanoStyleRow>();
            foreach (KeyValuePair<string, EvsanoStyleRow> pair in val.m_styleRowDic)
            {
                m_styleRowDic.Add(pair.Key, pair.Value);
            }
            m_styleCellDic = new Dictionary<string, EvsanoStyleCell>();
            foreach (KeyValuePair<string, EvsanoStyleCell> pair in val.m_styleCellDic)
            {
                m_styleCellDic.Add(pair.Key, pair.Value);
            }
            m_stylePageNoDic = new Dictionary<string, EvsanoStylePageNo>();
            foreach (KeyValuePair<string, EvsanoStylePageNo> pair in val.m_stylePageNoDic)
            {
                m_stylePageNoDic.Add(pair.Key, pair.Value);
            }
        }
        /// <summary>
        /// MemberwiseClone copies only the dictionary references, so the clone and this object
        /// share all nine dictionaries and a load on either clears and refills both. The copy
        /// constructor, by contrast, gives each copy its own dictionaries.
        /// </summary>
        public EvsanoStyles Clone()
        {
            return (EvsanoStyles)this.MemberwiseClone();
        }
        /// <summary>
        /// Every dictionary is cleared first, so a reload replaces the previous set instead of
        /// merging with it. Each direct child element whose local name is style is then routed by
        /// its style-type attribute; other children and unrecognised style types are skipped.
        /// </summary>
        public void load(System.Xml.XmlElement currentElem)
        {
            m_stylePageDic.Clear();
            m_styleSectionDic.Clear();
            m_styleFrameDic.Clear();
            m_styleParagraphDic.Clear();
            m_styleRunDic.Clear();
            m_styleTableDic.Clear();
            m_styleRowDic.Clear();
            m_styleCellDic.Clear();
            m_stylePageNoDic.Clear();
            System.Xml.XmlNode node = currentElem.FirstChild;
            for (; node != null; node = node.NextSibling)
            {
                System.Xml.XmlElement childElem = node as System.Xml.XmlElement;
                if (childElem == null)
                    continue;
                if (childElem.LocalName != "style")
                    continue;
                // A missing name attribute yields an empty string, which is used as a key like any
                // other name. Both attributes are looked up in the child element's own namespace.
                string styleType = childElem.GetAttribute("style-type", childElem.NamespaceURI);
                string styleName = childElem.GetAttribute("name", childElem.NamespaceURI);
                // Style-type values are compared case-sensitively. Dictionary.Add throws
                // ArgumentException when a name repeats within one kind, which ends the load with
                // the dictionaries only partly filled; the same name may appear under different
                // kinds, since each kind has its own dictionary. Each style is loaded before it is
                // added, so a failing style load leaves that style out.
                if (styleType == "page")
                {
                    EvsanoStylePage page = new EvsanoStylePage();
                    page.load(childElem);
                    m_stylePageDic.Add(styleName, page);
                }
                else if (styleType == "section")
                {
                    EvsanoStyleSection section = new EvsanoStyleSection();
                    section.load(childElem);
                    m_styleSectionDic.Add(styleName, section);
                }
                else if (styleType == "frame")
                {
                    EvsanoStyleFrame frame = new EvsanoStyleFrame();
                    frame.load(childElem);
                    m_styleFrameDic.Add(styleName, frame);
                }
                else if (styleType == "p")
                {
                    EvsanoStyleParagraph p = new EvsanoStyleParagraph();
                    p.load(childElem);
                    m_styleParagraphDic.Add(styleName, p);
                }
                else if (styleType == "run")
                {
                    EvsanoStyleRun run = new EvsanoStyleRun();
                    run.load(childElem);
                    m_styleRunDic.Add(styleName, run);
                }
                else if (styleType == "table")
                {
                    EvsanoStyleTable table = new EvsanoStyleTable();
                    table.load(childElem);
                    m_styleTableDic.Add(styleName, table);
                }
                else if (styleType == "row")
                {
                    EvsanoStyleRow row = new EvsanoStyleRow();
                    row.load(childElem);
                    m_styleRowDic.Add(styleName, row);
                }
                else if (styleType == "cell")
                {
                    EvsanoStyleCell cell = new EvsanoStyleCell();
                    cell.load(childElem);
                    m_styleCellDic.Add(styleName, cell);
                }
                else if (styleType == "pageno")
                {
                    EvsanoStylePageNo pageno = new EvsanoStylePageNo();
                    pageno.load(childElem);
                    m_stylePageNoDic.Add(styleName, pageno);
                }
            }
        }
        /// <summary>
        /// ContainsKey followed by the indexer means two lookups; an unknown name returns null and
        /// a null name makes ContainsKey throw ArgumentNullException. Names match case-sensitively
        /// because the dictionaries use the default string comparer. The other eight getters follow
        /// the same rule.
        /// </summary>
        public EvsanoStylePage getPage(string name)
        {
            if (m_stylePageDic.ContainsKey(name))
            {
                return m_stylePageDic[name];
            }
            return null;
        }
        public EvsanoStyleSection getSection(string name)
        {
            if (m_styleSectionDic.ContainsKey(name))
            {
                return m_styleSectionDic[name];
            }
            return null;
        }
        public EvsanoStyleFrame getFrame(string name)
        {
            if (m_styleFrameDic.ContainsKey(name))
            {
                return m_styleFrameDic[name];
            }
            return null;
        }
        public EvsanoStyleParagraph getParagraph(string name)
        {
            if (m_styleParagraphDic.ContainsKey(name))
            {
                return m_styleParagraphDic[name];
            }
            return null;
        }
        public EvsanoStyleRun getRun(string name)
        {
            if (m_styleRunDic.ContainsKey(name))
            {
                return m_styleRunDic[name];
            }
            return null;
        }
        public EvsanoStyleTable getTable(string name)
        {
            if (m_styleTableDic.ContainsKey(name))
            {
                return m_styleTableDic[name];
            }
            return null;
        }
        public EvsanoStyleRow getRow(string name)
        {
            if (m_styleRowDic.ContainsKey(name))
            {
                return m_styleRowDic[name];
            }
            return null;
        }
        public EvsanoStyleCell getCell(string name)
        {
            if (m_styleCellDic.ContainsKey(name))
            {
                return m_styleCellDic[name];
            }
            return null;
        }
        public EvsanoStylePageNo getPageNo(string name)
        {
            if (m_stylePageNoDic.ContainsKey(name))
            {
                return m_stylePageNoDic[name];
            }
            return null;
        }
    }

    /// <summary>
    /// Section style carrying only the base border data, loaded and dumped through the base
    /// helpers.
    /// </summary>
    public class EvsanoStyleSection : EvsanoStyleBorder
    {
        public void dump(int level)
        { 
            DumpHelper.dump(level, "EvsanoStyleSection"); 
            borderDump(level+1);
        }
        public EvsanoStyleSection()
        {
        }
        public EvsanoStyleSection(EvsanoStyleSection val) : base(val)
        {
        }
        public EvsanoStyleSection Clone()
        {
            borderClone();
            return (EvsanoStyleSection)this.MemberwiseClone();
        }
        public void load(System.Xml.XmlElement currentElem)
        {
            borderLoad(currentElem);
        }
    }

    /// <summary>
    /// Table style: base border data plus one mesh filled from a mesh child element.
    /// </summary>
    public class EvsanoStyleTable : EvsanoStyleBorder
    {
        private EvsanoMesh              m_mesh;
        public void dump(int level)
        {
            DumpHelper.dump(level, "EvsanoStyleTable");
            borderDump(level+1);
            m_mesh.dump(level+1);
        }
        public EvsanoStyleTable()
        {
            m_mesh = new EvsanoMesh();
        }
        /// <summary>
        /// The mesh is shared with val by reference.
        /// </summary>
        public EvsanoStyleTable(EvsanoStyleTable val) : base(val)
        {
            m_mesh = val.m_mesh;
        }
        public EvsanoStyleTable Clone()
        {
            borderClone();
            return (EvsanoStyleTable)this.MemberwiseClone();
        }
        /// <summary>
        /// Border attributes first, then every mesh child is loaded into the same mesh object;
        /// other children are ignored.
        /// </summary>
        public void load(System.Xml.XmlElement currentElem)
        {
            borderLoad(currentElem);
            System.Xml.XmlNode node = currentElem.FirstChild;
            for (; node != null; node = node.NextSibling)
            {
                System.Xml.XmlElement childElem = node as System.Xml.XmlElement;
                if (childElem == null)
                    continue;
                if (childElem.LocalName == "mesh")
                {
                    m_mesh.load(childElem);
                }
            }
        }
        public EvsanoMesh getMesh()
        {
            return m_mesh;
        }
    }

    /// <summary>
    /// Loads a whole package through four per-file readers and exposes their results; the readers
    /// are created once and reused, so a second load refills the same objects.
    /// </summary>
    public class EvsanoXMLReader
    {
        private ContentXml m_ContentXml;
        private StyleXml m_StyleXml;
        private DocumentXml m_DocumentXml;
        private OutlineXml m_OutlineXml;
        /// <summary>
        /// Directory of the manifest file, set by load; every other file named in the manifest is
        /// resolved against it.
        /// </summary>
        string m_dir;
        public EvsanoXMLReader()
        {
            m_ContentXml = new ContentXml();
            m_StyleXml = new StyleXml();
            m_DocumentXml = new DocumentXml();
            m_OutlineXml = new OutlineXml();
        }
        /// <summary>
        /// Shares the four reader objects with val, so a load through either instance changes what
        /// both return.
        /// </summary>
        public EvsanoXMLReader(EvsanoXMLReader val)
        {
            m_ContentXml = val.m_ContentXml;
            m_StyleXml = val.m_StyleXml;
            m_DocumentXml = val.m_DocumentXml;
            m_OutlineXml = val.m_OutlineXml;
        }
        /// <summary>
        /// MemberwiseClone copies m_dir as well as the reader references, which stay shared with
        /// this instance.
        /// </summary>
        public EvsanoXMLReader Clone()
        {
            return (EvsanoXMLReader)this.MemberwiseClone();
        }
        /// <summary>
        /// The manifest must be read first because the other three paths come from its entries;
        /// then styles, the optional outline and the document follow in that order. A failure in
        /// any step stops the remaining steps. Example: path C:\pkg\contents.xml with STYLE href
        /// style.xml resolves to C:\pkg\style.xml, while an href that is already rooted replaces
        /// m_dir, as Path.Combine does.
        /// </summary>
        public void load(string path)
        {
            // For a bare file name GetDirectoryName returns an empty string, and the combined
            // paths are then relative to the process working directory.
            m_dir = Path.GetDirectoryName(path);
            m_ContentXml.load(path);
            EvsanoContents contents = getContents();
            EvsanoContent contentStyle = contents.getContentFileType("STYLE");
            string styleFilePath = Path.Combine(m_dir, contentStyle.getHref());
            m_StyleXml.load(styleFilePath);
            EvsanoContent contentOutline = contents.getContentFileType("OUTLINE");
            // The outline file is optional: an empty href means m_OutlineXml is not loaded in this
            // call.
            if (contentOutline.getHref().Length > 0)
            {
                string outlineFilePath = Path.Combine(m_dir, contentOutline.getHref());
                m_OutlineXml.load(outlineFilePath);
            }
            EvsanoContent contentDocument = contents.getContentFileType("DOCUMENT");
            string documentFilePath = Path.Combine(m_dir, contentDocument.getHref());
            m_DocumentXml.load(documentFilePath);
        }

        /// <summary>
        /// Returns the manifest object held by ContentXml; load calls this to look up the STYLE,
        /// OUTLINE and DOCUMENT entries.
        /// </summary>
        public EvsanoContents getContents()
        {
            return m_ContentXml.getContents();
        }
        public EvsanoStyles getStyles()
        {
            return m_StyleXml.getStyles();
        }
        public EvsanoOutlines getOutlines()
        {
            return m_OutlineXml.getOutlines();
        }
        /// <summary>
        /// Returns the EvsanoDocument created in DocumentXml's constructor and filled by its load;
        /// each call returns the same object.
        /// </summary>
        public EvsanoDocument getDocument()
        {
            return m_DocumentXml.getDocument();
        }
    }

    /// <summary>
    /// Holds the parsed contents manifest. The same EvsanoContents object is reused across loads
    /// rather than replaced.
    /// </summary>
    public class ContentXml
    {
        private EvsanoContents m_contents;
        public ContentXml()
        {
            m_contents = new EvsanoContents();
        }
        /// <summary>
        /// Shares m_contents with val, so a load through either updates the manifest that both
        /// return.
        /// </summary>
        public ContentXml(ContentXml val)
        {
            m_contents = val.m_contents;
        }
        public ContentXml Clone()
        {
            return (ContentXml)this.MemberwiseClone();
        }
        /// <summary>
        /// Parses the file through XmlStreamHelper.GetDocument into a fresh XmlDocument and loads
        /// the manifest only when the root's local name is contents; any other root leaves
        /// m_contents unchanged and raises no error. Any exception is rethrown as a plain Exception
        /// whose text is the prefix followed by the original message, and only that message is
        /// carried into the new exception.
        /// </summary>
        public void load(string path)
        {
            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                XmlStreamHelper.GetDocument(path, ref xmlDoc);
                System.Xml.XmlElement contentsElem = xmlDoc.DocumentElement;
                if (contentsElem.LocalName == "contents")
                {
                    m_contents.load(contentsElem);
                }
            }
            catch (Exception e)
            {
                throw new Exception("ContentXml.load exception:" + e.Message);
            }
        }
        public EvsanoContents getContents()
        {
            return m_contents;
        }
    }
    
    /// <summary>
    /// Reader for the document file, built like ContentXml: one EvsanoDocument is created in the
    /// constructor and filled by each load.
    /// </summary>
    public class DocumentXml
    {
        private EvsanoDocument m_document;
        public DocumentXml()
        {
            m_document = new EvsanoDocument();
        }
        /// <summary>
        /// Shares m_document with val, so loading through either changes the document both return.
        /// </summary>
        public DocumentXml(DocumentXml val)
        {
            m_document = val.m_document;
        }
        public DocumentXml Clone()
        {
            return (DocumentXml)this.MemberwiseClone();
        }
        /// <summary>
        /// Requires a root element named document; any other root means nothing is loaded and no
        /// error is raised. Exceptions are rethrown as a plain Exception with the DocumentXml.load
        /// prefix, carrying only the original message.
        /// </summary>
        public void load(string path)
        {
            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                XmlStreamHelper.GetDocument(path, ref xmlDoc);
                System.Xml.XmlElement documentElem = xmlDoc.DocumentElement;
                if (documentElem.LocalName == "document")
                {
                    m_document.load(documentElem);
                }
            }
            catch (Exception e)
            {
                throw new Exception("DocumentXml.load exception:" + e.Message);
            }
        }
        public EvsanoDocument getDocument()
        {
            return m_document;
        }
    }
}
