// Stand-in for Autodesk Inventor's API, which can't be had here: only the members that
// DrawingCompare calls, working on drawings read from the XML format that README.md describes.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Inventor
{
    public class Sheets : InventorCollection<Sheet>
    {
        internal Sheets(IEnumerable<Sheet> sheets) : base(sheets)
        {
        }
    }

    /// <summary>
    /// A sheet with its notes, dimensions, parts lists and custom tables.
    /// </summary>
    public class Sheet
    {
        private DrawingDocument m_document;

        internal Sheet(DrawingDocument document, XElement sheet)
        {
            m_document = document;
            Name = (string)sheet.Attribute("Name");
            Size = (string)sheet.Attribute("Size");
            DrawingNotes = new DrawingNotes(sheet.Elements("Note").Select(note => new DrawingNote(note.Value)));
            DrawingDimensions = new DrawingDimensions(sheet.Elements("Dimension").Select(dimension => new DrawingDimension((double)dimension)));
            PartsLists = new PartsLists(sheet.Elements("PartsList").Select(partsList => new PartsList(partsList)));
            CustomTables = new CustomTables(sheet.Elements("CustomTable").Select(table => new CustomTable()));
        }

        public string Name { get; private set; }

        /// <summary>
        /// The sheet size's name as the file gives it, such as kA3DrawingSheetSize.
        /// </summary>
        public string Size { get; private set; }

        public DrawingNotes DrawingNotes { get; private set; }

        public DrawingDimensions DrawingDimensions { get; private set; }

        public PartsLists PartsLists { get; private set; }

        public CustomTables CustomTables { get; private set; }

        public void Activate()
        {
            m_document.ActiveSheet = this;
        }
    }

    public class DrawingNotes : InventorCollection<DrawingNote>
    {
        internal DrawingNotes(IEnumerable<DrawingNote> notes) : base(notes)
        {
        }
    }

    public class DrawingNote
    {
        internal DrawingNote(string formattedText)
        {
            FormattedText = formattedText;
        }

        public string FormattedText { get; private set; }
    }

    public class DrawingDimensions : InventorCollection<DrawingDimension>
    {
        internal DrawingDimensions(IEnumerable<DrawingDimension> dimensions) : base(dimensions)
        {
        }
    }

    public class DrawingDimension
    {
        internal DrawingDimension(double modelValue)
        {
            ModelValue = modelValue;
        }

        /// <summary>
        /// The dimension's value in centimetres.
        /// </summary>
        public double ModelValue { get; private set; }
    }

    public class PartsLists : InventorCollection<PartsList>
    {
        internal PartsLists(IEnumerable<PartsList> partsLists) : base(partsLists)
        {
        }
    }

    public class PartsList
    {
        internal PartsList(XElement partsList)
        {
            PartsListColumns = new PartsListColumns(partsList.Elements("Column").Select(column => new PartsListColumn(column.Value)));
            PartsListRows = new PartsListRows(partsList.Elements("Row").Select(row => new PartsListRow(row)));
        }

        public PartsListRows PartsListRows { get; private set; }

        public PartsListColumns PartsListColumns { get; private set; }
    }

    public class PartsListRows : InventorCollection<PartsListRow>
    {
        internal PartsListRows(IEnumerable<PartsListRow> rows) : base(rows)
        {
        }
    }

    /// <summary>
    /// A parts-list row: its cells by 1-based column index.
    /// </summary>
    public class PartsListRow : InventorCollection<PartsListCell>
    {
        internal PartsListRow(XElement row) : base(row.Elements("Cell").Select(cell => new PartsListCell(cell.Value)))
        {
        }
    }

    public class PartsListCell
    {
        internal PartsListCell(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public class PartsListColumns : InventorCollection<PartsListColumn>
    {
        internal PartsListColumns(IEnumerable<PartsListColumn> columns) : base(columns)
        {
        }
    }

    public class PartsListColumn
    {
        internal PartsListColumn(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }

    public class CustomTables : InventorCollection<CustomTable>
    {
        internal CustomTables(IEnumerable<CustomTable> tables) : base(tables)
        {
        }
    }

    public class CustomTable
    {
    }
}
