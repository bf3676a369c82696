// Stand-in for Autodesk Inventor's API, which can't be had here: only the members that
// DrawingCompare calls, working on drawings read from the XML format that README.md describes.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Inventor
{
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
            DrawingNotes = new InventorCollection<DrawingNote>(sheet.Elements("Note").Select(note => new DrawingNote(note.Value)));
            DrawingDimensions = new DrawingDimensions(sheet.Elements("Dimension").Select(dimension => new DrawingDimension((double)dimension)));
            PartsLists = new InventorCollection<PartsList>(sheet.Elements("PartsList").Select(partsList => new PartsList(partsList)));
            CustomTables = new InventorCollection<CustomTable>(sheet.Elements("CustomTable").Select(table => new CustomTable()));
        }

        public string Name { get; private set; }

        /// <summary>
        /// The sheet size's name as the file gives it, such as kA3DrawingSheetSize.
        /// </summary>
        public string Size { get; private set; }

        public InventorCollection<DrawingNote> DrawingNotes { get; private set; }

        public DrawingDimensions DrawingDimensions { get; private set; }

        public InventorCollection<PartsList> PartsLists { get; private set; }

        public InventorCollection<CustomTable> CustomTables { get; private set; }

        public void Activate()
        {
            m_document.ActiveSheet = this;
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

    public class PartsList
    {
        internal PartsList(XElement partsList)
        {
            PartsListColumns = new InventorCollection<PartsListColumn>(partsList.Elements("Column").Select(column => new PartsListColumn(column.Value)));
            PartsListRows = new InventorCollection<PartsListRow>(partsList.Elements("Row").Select(row => new PartsListRow(row)));
        }

        public InventorCollection<PartsListRow> PartsListRows { get; private set; }

        public InventorCollection<PartsListColumn> PartsListColumns { get; private set; }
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

    public class PartsListColumn
    {
        internal PartsListColumn(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }

    public class CustomTable
    {
    }
}
