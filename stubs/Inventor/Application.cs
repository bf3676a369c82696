// Stand-in for Autodesk Inventor's API, which can't be had here: only the members that
// DrawingCompare calls, working on drawings read from the XML format that README.md describes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Inventor
{
    /// <summary>
    /// The running Inventor: its open documents, its view and its transient objects.
    /// </summary>
    public class Application
    {
        public Application()
        {
            Documents = new Documents(this);
            ActiveView = new View(this);
            TransientObjects = new TransientObjects();
        }

        public Documents Documents { get; private set; }

        public View ActiveView { get; private set; }

        public TransientObjects TransientObjects { get; private set; }

        /// <summary>
        /// The document shown in the view: the last one opened visibly or activated.
        /// </summary>
        internal DrawingDocument ActiveDocument { get; set; }
    }

    /// <summary>
    /// The documents open in the application.
    /// </summary>
    public class Documents : InventorCollection<Document>
    {
        private Application m_app;

        internal Documents(Application app) : base(Enumerable.Empty<Document>())
        {
            m_app = app;
        }

        /// <summary>
        /// Reads the drawing file at fullFileName and adds it to the open documents;
        /// a visible open makes it the active document.
        /// </summary>
        public Document Open(string fullFileName, bool openVisible)
        {
            DrawingDocument document = new DrawingDocument(m_app, Path.GetFullPath(fullFileName));
            m_items.Add(document);
            if (openVisible)
            {
                m_app.ActiveDocument = document;
            }
            return document;
        }

        internal void Remove(Document document)
        {
            m_items.Remove(document);
            if (m_app.ActiveDocument == document)
            {
                m_app.ActiveDocument = null;
            }
        }
    }

    /// <summary>
    /// The stand-in's screen: each update prints one line for the active document.
    /// </summary>
    public class View
    {
        private Application m_app;

        internal View(Application app)
        {
            m_app = app;
        }

        public void Update()
        {
            DrawingDocument document = m_app.ActiveDocument;
            if (document == null)
            {
                return;
            }
            Console.WriteLine(string.Format("{0}: {1}, {2} highlighted",
                Path.GetFileName(document.FullFileName),
                document.ActiveSheet == null ? "no sheet" : document.ActiveSheet.Name,
                document.HighlightSets.Sum(set => set.Count)));
        }
    }

    public class TransientObjects
    {
        /// <summary>
        /// The stand-in draws nothing, so a color holds no values.
        /// </summary>
        public Color CreateColor(byte red, byte green, byte blue, double opacity)
        {
            return new Color();
        }
    }

    public class Color
    {
    }

    /// <summary>
    /// An Inventor collection: Count, and a 1-based Item that throws out of range.
    /// </summary>
    public class InventorCollection<T> : IEnumerable<T>
    {
        protected List<T> m_items;

        internal InventorCollection(IEnumerable<T> items)
        {
            m_items = items.ToList();
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public T this[int index]
        {
            get { return m_items[index - 1]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
