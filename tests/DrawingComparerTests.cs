/*
 * Tests DrawingComparer against the sample drawings Rev1.xml and Rev0.xml in the working
 * directory. CompareSamples opens Rev1 visibly, which makes it the active document, and compares
 * it with Rev0; the form tests reuse it. The first test checks the changed and matching rows, the
 * order of the tab names, that only objects on Rev1's active sheet are highlighted, and that only
 * Rev1 stays open. The others check that ReHighlight after ClearHighlights restores the same
 * objects, and that a missing old drawing gives one error row.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Inventor;
using Xunit;

namespace DrawingCompare.Tests
{
    public class DrawingComparerTests
    {
        /// <summary>
        /// Opens Rev1 visibly, as the drawing the user has open, and compares it with Rev0.
        /// </summary>
        internal static List<CompareResult> CompareSamples(DrawingComparer comparer, Inventor.Application app, out DrawingDocument rev1)
        {
            // Open passes the name through Path.GetFullPath, so the relative name resolves against
            // the current directory; the cast holds because Open returns a DrawingDocument.
            rev1 = (DrawingDocument)app.Documents.Open("Rev1.xml", true);
            return comparer.Compare(rev1.FullFileName, Path.GetFullPath("Rev0.xml"));
        }

        private static CompareResult Find(List<CompareResult> results, string tabName, string property)
        {
            // Single throws if no row, or more than one row, has this tab and property, so each
            // property named below must be unique within its tab.
            return results.Single(r => r.TabName == tabName && r.Property == property);
        }

        private static List<object> Highlighted(DrawingDocument document)
        {
            // Gathers the objects of every set the document has created, in the order the sets
            // were created, into one new list.
            return document.HighlightSets.SelectMany(set => set).ToList();
        }

        [Fact]
        public void Compare_ListsDifferencesAndHighlightsThemOnTheActiveSheet()
        {
            Inventor.Application app = new Inventor.Application();
            DrawingDocument rev1;
            List<CompareResult> results = CompareSamples(new DrawingComparer(app), app, out rev1);

            const string pair = "Sheet2Rev1 vs Sheet2Rev0";
            // Each entry gives the tab, the property, Rev1's value and Rev0's value; because
            // GetStringFromValue multiplies centimetres by ten, "55 mm" comes from a ModelValue of
            // 5.5.
            var changed = new[]
            {
                new[] { "General", "Revision", "B", "A" },
                new[] { pair, "Note 2", "FINISH: \"BLACK OXIDE\"", "FINISH: ZINC PLATE" },
                new[] { pair, "Dimension 2 Value", "55 mm", "50 mm" },
                new[] { pair, "Row 2 – QTY", "6", "4" },
                new[] { pair, "Row 3 – DESCRIPTION (added)", "Nut M6, hex", "(not present)" },
            };
            foreach (string[] expected in changed)
            {
                CompareResult result = Find(results, expected[0], expected[1]);
                Assert.Equal(expected.Skip(2), new[] { result.Value1, result.Value2 });
                Assert.False(result.Match);
            }
            Assert.True(Find(results, "General", "Sheet Count").Match);
            Assert.Equal("1", Find(results, "Parts List & Tables", "Total Parts List Count").Value1);
            Assert.All(results.Where(r => r.TabName == "Sheet1Rev1 vs Sheet1Rev0"), r => Assert.True(r.Match));
            // The tab order is General, then the parts-list summary, then the sheet pairs, with
            // Rev1's second sheet ahead of its first.
            Assert.Equal(new[] { "General", "Parts List & Tables", pair, "Sheet1Rev1 vs Sheet1Rev0" }, results.Select(r => r.TabName).Distinct());

            // Only the active sheet's changed objects are in the live highlight set.
            Sheet active = rev1.Sheets[2];
            // Sheets is 1-based, so Sheets[2] is the second sheet, and the comparison must leave
            // it active.
            Assert.Same(active, rev1.ActiveSheet);
            PartsList partsList = active.PartsLists[1];
            List<object> highlighted = Highlighted(rev1);
            Assert.Contains(active.DrawingNotes[2], highlighted);
            Assert.Contains(active.DrawingDimensions[2], highlighted);
            Assert.Contains(partsList.PartsListRows[2], highlighted);
            Assert.Contains(partsList.PartsListRows[3], highlighted);
            // Row 1 and dimension 1 are unchanged, and sheet 1 is not active, so none of these may
            // be highlighted.
            Assert.DoesNotContain(partsList.PartsListRows[1], highlighted);
            Assert.DoesNotContain(active.DrawingDimensions[1], highlighted);
            Assert.DoesNotContain(rev1.Sheets[1].DrawingNotes[1], highlighted);

            // The old drawing, opened by the comparison, is closed again; the active one stays open.
            Assert.Equal(new Document[] { rev1 }, app.Documents);
        }

        [Fact]
        public void ClearHighlights_LeavesNoneAndReHighlightBringsBackTheActiveSheets()
        {
            Inventor.Application app = new Inventor.Application();
            DrawingComparer comparer = new DrawingComparer(app);
            DrawingDocument rev1;
            CompareSamples(comparer, app, out rev1);
            // This copied list keeps its objects whatever later happens to the sets.
            List<object> highlighted = Highlighted(rev1);

            comparer.ClearHighlights();
            Assert.Empty(Highlighted(rev1));

            comparer.ReHighlight();
            // Without this check, two empty lists would pass the equality below.
            Assert.NotEmpty(highlighted);
            // The same objects must return in the same order.
            Assert.Equal(highlighted, Highlighted(rev1));
        }

        [Fact]
        public void Compare_WithAMissingOldDrawing_GivesTheCompareFailedRow()
        {
            Inventor.Application app = new Inventor.Application();
            Document rev1 = app.Documents.Open("Rev1.xml", true);

            List<CompareResult> results = new DrawingComparer(app).Compare(rev1.FullFileName, Path.GetFullPath("Missing.xml"));

            // A failed comparison gives exactly one row and doesn't throw; Value1 holds the
            // message, which names the missing file.
            CompareResult result = Assert.Single(results);
            Assert.Equal(new[] { "Error", "Compare Failed", "General" }, new[] { result.Category, result.Property, result.TabName });
            Assert.Contains("Missing.xml", result.Value1);
        }
    }
}
