// Stand-in for Autodesk Inventor's API, which can't be had here: only the members that
// DrawingCompare calls, working on drawings read from the XML format that README.md describes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Inventor
{
    public class Document
    {
        public string FullFileName { get; protected set; }
    }

    /// <summary>
    /// A drawing read from a file whose root element is Drawing.
    /// </summary>
    public class DrawingDocument : Document
    {
        private Application m_app;

        internal DrawingDocument(Application app, string fullFileName)
        {
            XElement drawing = XDocument.Load(fullFileName).Root;
            if (drawing.Name != "Drawing")
            {
                throw new ArgumentException(string.Format("{0} is not a drawing", fullFileName));
            }

            m_app = app;
            FullFileName = fullFileName;
            PropertySets = new PropertySets(drawing);
            UnitsOfMeasure = new UnitsOfMeasure();
            HighlightSets = new List<HighlightSet>();

            List<XElement> sheets = drawing.Elements("Sheet").ToList();
            Sheets = new InventorCollection<Sheet>(sheets.Select(sheet => new Sheet(this, sheet)));
            if (Sheets.Count > 0)
            {
                ActiveSheet = Sheets[Math.Max(sheets.FindIndex(sheet => (bool?)sheet.Attribute("Active") == true), 0) + 1];
            }
        }

        public Sheet ActiveSheet { get; internal set; }

        public InventorCollection<Sheet> Sheets { get; private set; }

        public PropertySets PropertySets { get; private set; }

        public UnitsOfMeasure UnitsOfMeasure { get; private set; }

        /// <summary>
        /// The highlight sets that this document has created.
        /// </summary>
        public List<HighlightSet> HighlightSets { get; private set; }

        public void Activate()
        {
            m_app.ActiveDocument = this;
        }

        public void Close(bool skipSave)
        {
            m_app.Documents.Remove(this);
        }

        public HighlightSet CreateHighlightSet()
        {
            HighlightSet highlightSet = new HighlightSet();
            HighlightSets.Add(highlightSet);
            return highlightSet;
        }
    }

    /// <summary>
    /// The drawing's property sets by name; a set that the file doesn't give is empty.
    /// </summary>
    public class PropertySets
    {
        private XElement m_drawing;

        internal PropertySets(XElement drawing)
        {
            m_drawing = drawing;
        }

        public PropertySet this[string name]
        {
            get
            {
                return new PropertySet(m_drawing.Elements("PropertySet")
                    .Where(set => (string)set.Attribute("Name") == name)
                    .Elements("Property"));
            }
        }
    }

    /// <summary>
    /// Properties by name; one that the file doesn't give reads as an empty string.
    /// </summary>
    public class PropertySet
    {
        private IEnumerable<XElement> m_properties;

        internal PropertySet(IEnumerable<XElement> properties)
        {
            m_properties = properties;
        }

        public Property this[string name]
        {
            get
            {
                XElement property = m_properties.FirstOrDefault(p => (string)p.Attribute("Name") == name);
                return new Property(property == null ? "" : property.Value);
            }
        }
    }

    public class Property
    {
        internal Property(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public enum UnitsTypeEnum
    {
        kDefaultDisplayLengthUnits
    }

    public class UnitsOfMeasure
    {
        /// <summary>
        /// A length in centimetres, Inventor's internal unit, as millimetres with their unit.
        /// </summary>
        public string GetStringFromValue(double value, UnitsTypeEnum unitsType)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} mm", value * 10);
        }
    }

    /// <summary>
    /// Objects shown highlighted in the set's color, each once.
    /// </summary>
    public class HighlightSet : IEnumerable<object>
    {
        private List<object> m_items = new List<object>();

        public Color Color { get; set; }

        public int Count
        {
            get { return m_items.Count; }
        }

        public void AddItem(object item)
        {
            if (!m_items.Contains(item))
            {
                m_items.Add(item);
            }
        }

        public void Clear()
        {
            m_items.Clear();
        }

        public IEnumerator<object> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
