/*
 * Tests the results form on a real comparison of the sample drawings Rev1 and Rev0. One test
 * checks that the form's tcResults tab control has one page per distinct TabName, in first-seen
 * order, and that each page's single ListView lists that tab's results sorted by category, then
 * property, with a status text taken from Match. The other clicks Export CSV and uses a WinForms
 * timer to fill in and confirm the save dialog. It then reads the file back to check the header,
 * the line count and the quoting.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Inventor;
using Xunit;

namespace DrawingCompare.Tests
{
    public class CompareResultsFormTests
    {
        /// <summary>
        /// Each call builds a new application, so Rev1 always opens into an empty document list;
        /// the out document is not needed here.
        /// </summary>
        private static List<CompareResult> CompareSamples()
        {
            Inventor.Application app = new Inventor.Application();
            DrawingDocument rev1;
            return DrawingComparerTests.CompareSamples(new DrawingComparer(app), app, out rev1);
        }

        [Fact]
        public void Form_ShowsATabPerTabNameWithRowsOrderedAndTheirStatus()
        {
            List<CompareResult> results = CompareSamples();

            using (CompareResultsForm form = new CompareResultsForm(results))
            {
                TabControl tabs = (TabControl)form.Controls["tcResults"];
                // Assert.Equal compares sequences element by element, so the pages must follow the
                // order in which each TabName first occurs.
                Assert.Equal(results.Select(r => r.TabName).Distinct(), tabs.TabPages.Cast<TabPage>().Select(tab => tab.Text));
                foreach (TabPage tab in tabs.TabPages)
                {
                    var expected = results.Where(r => r.TabName == tab.Text)
                        .OrderBy(r => r.Category).ThenBy(r => r.Property)
                        .Select(r => new[] { r.Category, r.Property, r.Value1, r.Value2, r.Match ? "✓ Unchanged" : "✗ Changed" });
                    // Single throws unless each page holds exactly one ListView.
                    var shown = tab.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
                        .Select(item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray());
                    Assert.Equal(expected, shown);
                }
            }
        }

        [Fact]
        public void ExportCsv_WritesAHeaderAndALinePerRowEscaped()
        {
            List<CompareResult> results = CompareSamples();
            // The GUID keeps the name from clashing with a file left by another run.
            string path = Path.Combine(Path.GetTempPath(), string.Format("DrawingCompare{0}.csv", System.Guid.NewGuid()));

            using (CompareResultsForm form = new CompareResultsForm(results))
            using (Timer timer = new Timer { Interval = 200 })
            {
                // Fill in the save dialog's file name and save, then close the message box;
                // after ten seconds, close whatever is still open.
                int ticks = 0;
                timer.Tick += (s, e) =>
                {
                    // At 200 ms a tick, 50 ticks is the ten-second limit; from then on every other
                    // open form is closed and none is filled in.
                    ticks++;
                    foreach (Form open in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                    {
                        List<Control> controls = AllControls(open).ToList();
                        // The dialog is found by its file-name box holding the offered name; once
                        // that is replaced with path it no longer matches, so later ticks close
                        // the message box once the file exists.
                        ComboBox fileName = controls.OfType<ComboBox>().FirstOrDefault(box => box.Text == "DrawingCompareResults.csv");
                        if (fileName != null && ticks < 50)
                        {
                            fileName.Text = path;
                            controls.OfType<Button>().Single(button => button.Text == "Save").PerformClick();
                        }
                        else if (File.Exists(path) || ticks >= 50)
                        {
                            open.Close();
                        }
                    }
                };
                form.Show();
                timer.Start();
                // The timer is already running, so its ticks can reach the dialogs that this click
                // opens.
                form.Controls.OfType<Button>().Single(button => button.Text == "Export CSV").PerformClick();
            }

            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            Assert.Equal("Tab,Category,Property,Drawing 1,Drawing 2,Status", lines[0]);
            // One header line plus exactly one line per result.
            Assert.Equal(results.Count + 1, lines.Length);
            // A value that holds quotes is wrapped in quotes with its own quotes doubled, a value
            // with a comma is only wrapped, and other values stay bare.
            Assert.Contains("Sheet2Rev1 vs Sheet2Rev0,Annotations,Note 2,\"FINISH: \"\"BLACK OXIDE\"\"\",FINISH: ZINC PLATE,✗ Changed", lines);
            Assert.Contains("Sheet2Rev1 vs Sheet2Rev0,Parts List,Row 3 – DESCRIPTION (added),\"Nut M6, hex\",(not present),✗ Changed", lines);
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            // Walks the control tree depth-first, each parent before its children, because the
            // dialog's box and button can sit inside nested containers.
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(AllControls(child)));
        }
    }
}
