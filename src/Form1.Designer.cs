using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace DrawingCompare
{
    public class CompareResultsForm : Form
    {
        #region Designer Code

        private System.ComponentModel.IContainer components = null;

        public CompareResultsForm(List<CompareResult> results)
        {
            InitializeComponent();
            PopulateResults(results);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Text = "Drawing Compare Results";
            this.Size = new System.Drawing.Size(850, 600);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.BackColor = System.Drawing.Color.FromArgb(45, 45, 48);
            this.ForeColor = System.Drawing.Color.White;

            // Header
            Label lblHeader = new Label();
            lblHeader.Text = "Comparison Results";
            lblHeader.Font = new System.Drawing.Font("Segoe UI", 12, System.Drawing.FontStyle.Bold);
            lblHeader.ForeColor = System.Drawing.Color.White;
            lblHeader.Location = new System.Drawing.Point(20, 10);
            lblHeader.Size = new System.Drawing.Size(400, 28);

            // Tab Control
            TabControl tabControl = new TabControl();
            tabControl.Name = "tcResults";
            tabControl.Location = new System.Drawing.Point(20, 55);
            tabControl.Size = new System.Drawing.Size(780, 460);
            tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl.BackColor = System.Drawing.Color.FromArgb(45, 45, 48);
            tabControl.ForeColor = System.Drawing.Color.White;

            // Close Button
            Button btnClose = new Button();
            btnClose.Text = "Close";
            btnClose.Location = new System.Drawing.Point(690, 525);
            btnClose.Size = new System.Drawing.Size(80, 30);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.BackColor = System.Drawing.Color.FromArgb(80, 80, 80);
            btnClose.ForeColor = System.Drawing.Color.White;
            btnClose.FlatStyle = FlatStyle.Flat;
            btnClose.Click += (s, e) => Close();

            // Export Excel Button
            Button btnExportExcel = new Button();
            btnExportExcel.Text = "Export Excel";
            btnExportExcel.Location = new System.Drawing.Point(420, 525);
            btnExportExcel.Size = new System.Drawing.Size(120, 30);
            btnExportExcel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnExportExcel.BackColor = System.Drawing.Color.FromArgb(0, 160, 80);
            btnExportExcel.ForeColor = System.Drawing.Color.White;
            btnExportExcel.FlatStyle = FlatStyle.Flat;
            btnExportExcel.Click += (s, e) => ExportToExcel(tabControl);

            // Export CSV Button
            Button btnExportCSV = new Button();
            btnExportCSV.Text = "Export CSV";
            btnExportCSV.Location = new System.Drawing.Point(550, 525);
            btnExportCSV.Size = new System.Drawing.Size(120, 30);
            btnExportCSV.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnExportCSV.BackColor = System.Drawing.Color.FromArgb(0, 122, 204);
            btnExportCSV.ForeColor = System.Drawing.Color.White;
            btnExportCSV.FlatStyle = FlatStyle.Flat;
            btnExportCSV.Click += (s, e) => ExportToCSV(tabControl);

            this.Controls.Add(lblHeader);
            this.Controls.Add(tabControl);
            this.Controls.Add(btnClose);
            this.Controls.Add(btnExportExcel);
            this.Controls.Add(btnExportCSV);
        }

        #endregion

        private void PopulateResults(List<CompareResult> results)
        {
            TabControl tabControl = (TabControl)this.Controls["tcResults"];
            tabControl.TabPages.Clear();

            // Group by TabName
            var grouped = results.GroupBy(r => r.TabName).ToList();

            foreach (var group in grouped)
            {
                TabPage tabPage = new TabPage(group.Key);
                tabPage.BackColor = System.Drawing.Color.FromArgb(30, 30, 30);
                tabPage.ForeColor = System.Drawing.Color.White;

                ListView listView = new ListView();
                listView.View = View.Details;
                listView.FullRowSelect = true;
                listView.GridLines = true;
                listView.BackColor = System.Drawing.Color.FromArgb(30, 30, 30);
                listView.ForeColor = System.Drawing.Color.White;
                listView.Font = new System.Drawing.Font("Segoe UI", 9);
                listView.Dock = DockStyle.Fill;
                listView.Columns.Add("Category", 120);
                listView.Columns.Add("Property", 150);
                listView.Columns.Add("Active Drawing", 150);
                listView.Columns.Add("Old Drawing", 150);
                listView.Columns.Add("Status", 90);

                foreach (CompareResult result in group.OrderBy(r => r.Category).ThenBy(r => r.Property))
                {
                    ListViewItem item = new ListViewItem(result.Category);
                    item.SubItems.Add(result.Property);
                    item.SubItems.Add(result.Value1);
                    item.SubItems.Add(result.Value2);
                    item.SubItems.Add(result.Match ? "✓ Unchanged" : "✗ Changed");

                    if (result.Match)
                    {
                        // Green tint for unchanged
                        item.BackColor = System.Drawing.Color.FromArgb(20, 60, 20);
                    }
                    else
                    {
                        // Red tint for changed
                        item.BackColor = System.Drawing.Color.FromArgb(80, 20, 20);
                    }
                    item.ForeColor = System.Drawing.Color.White;
                    listView.Items.Add(item);
                }

                tabPage.Controls.Add(listView);
                tabControl.TabPages.Add(tabPage);
            }
        }

        private static string EscapeCsv(string value)
        {
            if (value == null)
                return string.Empty;
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            return value;
        }

        private void ExportToCSV(TabControl tabControl)
        {
            using (SaveFileDialog saveDialog = new SaveFileDialog())
            {
                saveDialog.Title = "Export Results";
                saveDialog.Filter = "CSV Files (*.csv)|*.csv";
                saveDialog.FileName = "DrawingCompareResults.csv";

                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    var sb = new System.Text.StringBuilder();
                    sb.AppendLine("Tab,Category,Property,Drawing 1,Drawing 2,Status");

                    foreach (TabPage tab in tabControl.TabPages)
                    {
                        ListView listView = tab.Controls.OfType<ListView>().FirstOrDefault();
                        if (listView != null)
                        {
                            foreach (ListViewItem item in listView.Items)
                            {
                                sb.AppendLine($"{EscapeCsv(tab.Text)},{EscapeCsv(item.Text)},{EscapeCsv(item.SubItems[1].Text)},{EscapeCsv(item.SubItems[2].Text)},{EscapeCsv(item.SubItems[3].Text)},{EscapeCsv(item.SubItems[4].Text)}");
                            }
                        }
                    }

                    System.IO.File.WriteAllText(saveDialog.FileName, sb.ToString());
                    MessageBox.Show("Exported successfully!", "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void ExportToExcel(TabControl tabControl)
        {
            using (SaveFileDialog saveDialog = new SaveFileDialog())
            {
                saveDialog.Title = "Export Results to Excel";
                saveDialog.Filter = "Excel Files (*.xlsx)|*.xlsx|Excel 2003 (*.xls)|*.xls";
                saveDialog.FileName = "DrawingCompareResults.xlsx";

                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    object excelApp = null;
                    object workbook = null;

                    try
                    {
                        // Try to get existing Excel instance or create new one
                        try
                        {
                            excelApp = System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                        }
                        catch
                        {
                            Type excelType = Type.GetTypeFromProgID("Excel.Application");
                            if (excelType == null)
                            {
                                MessageBox.Show("Excel is not installed on this computer.", "Excel Required",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }
                            excelApp = Activator.CreateInstance(excelType);
                        }

                        // Keep Excel hidden while the workbook is built
                        dynamic excel = excelApp;
                        excel.Visible = false;

                        // Create new workbook
                        workbook = excel.Workbooks.Add();
                        dynamic wb = workbook;

                        int sheetNumber = 1;

                        foreach (TabPage tab in tabControl.TabPages)
                        {
                            dynamic worksheet;

                            if (sheetNumber <= wb.Sheets.Count)
                            {
                                worksheet = wb.Sheets[sheetNumber];
                            }
                            else
                            {
                                worksheet = wb.Sheets.Add();
                            }

                            // Set sheet name (max 31 chars)
                            worksheet.Name = tab.Text.Length > 31 ? tab.Text.Substring(0, 31) : tab.Text;

                            int row = 1;

                            // Add title
                            worksheet.Cells[row, 1] = "Drawing Comparison Results - " + tab.Text;
                            dynamic titleCell = worksheet.Cells[row, 1];
                            titleCell.Font.Bold = true;
                            titleCell.Font.Size = 14;
                            row = row + 2;

                            // Add headers
                            string[] headers = { "Category", "Property", "Active Drawing", "Old Drawing", "Status" };
                            for (int i = 0; i < headers.Length; i++)
                            {
                                dynamic headerCell = worksheet.Cells[row, i + 1];
                                headerCell.Value = headers[i];
                                headerCell.Font.Bold = true;
                                headerCell.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(68, 114, 196));
                                headerCell.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.White);
                            }
                            row++;

                            // Add data from ListView
                            ListView listView = tab.Controls.OfType<ListView>().FirstOrDefault();
                            if (listView != null)
                            {
                                foreach (ListViewItem item in listView.Items)
                                {
                                    worksheet.Cells[row, 1] = item.Text;
                                    worksheet.Cells[row, 2] = item.SubItems[1].Text;
                                    worksheet.Cells[row, 3] = item.SubItems[2].Text;
                                    worksheet.Cells[row, 4] = item.SubItems[3].Text;
                                    worksheet.Cells[row, 5] = item.SubItems[4].Text;

                                    // Highlight changed rows
                                    if (item.SubItems[4].Text.Contains("Changed"))
                                    {
                                        for (int col = 1; col <= headers.Length; col++)
                                        {
                                            dynamic cell = worksheet.Cells[row, col];
                                            cell.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(255, 200, 124));
                                            cell.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(192, 0, 0));
                                        }
                                    }
                                    else
                                    {
                                        // Green for unchanged
                                        for (int col = 1; col <= headers.Length; col++)
                                        {
                                            dynamic cell = worksheet.Cells[row, col];
                                            cell.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(198, 239, 206));
                                        }
                                    }
                                    row++;
                                }

                                // Auto-fit columns
                                dynamic usedRange = worksheet.UsedRange;
                                usedRange.Columns.AutoFit();
                            }

                            sheetNumber++;
                        }

                        // Save workbook
                        wb.SaveAs(saveDialog.FileName);
                        wb.Close(false);

                        MessageBox.Show(
                            $"Exported successfully to:\n{saveDialog.FileName}",
                            "Export Complete",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);

                        // Ask if user wants to open the file
                        DialogResult openResult = MessageBox.Show(
                            "Would you like to open the file?",
                            "Open File?",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question);

                        if (openResult == DialogResult.Yes)
                        {
                            System.Diagnostics.Process.Start(saveDialog.FileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(
                            $"Error exporting to Excel:\n{ex.Message}",
                            "Export Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    finally
                    {
                        // Release COM objects
                        try
                        {
                            if (workbook != null)
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(workbook);
                            if (excelApp != null)
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
                        }
                        catch { }
                    }
                }
            }
        }
    }
}
