using System;
using System.Collections.Generic;
using System.IO;

namespace DrawingCompare.Example
{
    /// <summary>
    /// Plays the part of the Inventor add-in that calls DrawingCompare:
    /// compares the drawing that the user has open (args[0]) with an old
    /// revision of it (args[1]) and shows the results until they are closed.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Inventor.Application app = new Inventor.Application();
            Inventor.Document activeDrawing = app.Documents.Open(args[0], true);

            DrawingComparer comparer = new DrawingComparer(app);
            List<CompareResult> results = comparer.Compare(activeDrawing.FullFileName, Path.GetFullPath(args[1]));
            comparer.ReHighlight();

            using (CompareResultsForm form = new CompareResultsForm(results))
            {
                form.ShowDialog();
            }

            comparer.ClearHighlights();
        }
    }
}
