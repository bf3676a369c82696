/*
 * Compares two Inventor drawing documents and returns a flat list of CompareResult rows, each
 * holding a category, a property, one value per drawing and a tab name, while putting the
 * differing objects of the first drawing into a red highlight set. Compare finds or opens both
 * documents and records the first drawing's active sheet. It then runs document-wide summaries
 * (sheet count, iProperties, and totals for notes, parts lists and tables), followed by
 * CompareSheetPairs, which pairs sheets by index and compares dimensions, notes and parts-list
 * cells. Highlighted objects are stored per 1-based sheet index of the first drawing, and only the
 * current target sheet's objects sit in the live HighlightSet, which is recreated whenever that
 * target changes. Failures are caught at several levels: a failing section adds an "Error" row,
 * and a failing item is skipped.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Inventor;

namespace DrawingCompare
{
    /// <summary>
    /// Record pairing an Inventor object with whether its color was overridden and its original
    /// red, green and blue components, each a byte from 0 to 255.
    /// </summary>
    public class ColorBackup
    {
        public object InventorObject { get; set; }
        public bool WasOverridden { get; set; }
        public byte OriginalRed { get; set; }
        public byte OriginalGreen { get; set; }
        public byte OriginalBlue { get; set; }
    }

    public class DrawingComparer
    {
        /// <summary>
        /// Application handle used to find and open documents, create colors and refresh the active
        /// view; it is set once in the constructor.
        /// </summary>
        private Inventor.Application m_app;
        /// <summary>
        /// Emptied at the start of every Compare and by ClearHighlights.
        /// </summary>
        private List<ColorBackup> m_colorBackups = new List<ColorBackup>();
        /// <summary>
        /// Live highlight set on the first drawing; it holds only objects recorded for
        /// m_activeHighlightSheetIndex and is replaced with a new set, not reused, whenever the
        /// target sheet changes.
        /// </summary>
        private HighlightSet m_highlightSet;

        // Track which sheet each highlighted object belongs to
        private Dictionary<int, List<object>> m_highlightedObjectsBySheet = new Dictionary<int, List<object>>();
        /// <summary>
        /// Set by Compare to the first drawing; ReHighlight creates its new highlight set on this
        /// document and does nothing while it is null.
        /// </summary>
        private DrawingDocument m_activeDoc;   // the currently compared document
        /// <summary>
        /// 1-based, matching doc1.Sheets indexing and the keys of m_highlightedObjectsBySheet;
        /// AddHighlightForSheet pushes an object into the live set only when its sheet index equals
        /// this value.
        /// </summary>
        private int m_activeHighlightSheetIndex = 1; // sheet index for NEW highlights
        /// <summary>
        /// Deduplicated with Contains, so an object recorded on several passes is listed once here
        /// even though it may also appear under a sheet key.
        /// </summary>
        private List<object> m_highlightedObjects = new List<object>(); // all highlighted objects across sheets

        /// <summary>
        /// Only stores the application; no document is touched until Compare is called.
        /// </summary>
        public DrawingComparer(Inventor.Application app)
        {
            m_app = app;
        }

        /// <summary>
        /// The first path is the drawing that gets highlighted and whose sheets drive the per-sheet
        /// loop; the second is only read. Per-sheet tab names label them Rev1 and Rev0
        /// respectively. Exceptions inside the body become an "Error" row, so callers receive a
        /// list rather than an exception.
        /// </summary>
        public List<CompareResult> Compare(string drawing1Path, string drawing2Path)
        {
            var results = new List<CompareResult>();
            // Resets state from any previous Compare so highlights from an earlier pair do not
            // leak into this one; the highlight set itself is replaced further down rather than
            // cleared here.
            m_colorBackups.Clear();
            m_highlightedObjects.Clear();
            m_highlightedObjectsBySheet.Clear();

            DrawingDocument doc1 = null;
            DrawingDocument doc2 = null;
            // These flags decide in the finally block whether a document is closed, so a drawing
            // the user already had open is left open.
            bool doc1WasOpen = false;
            bool doc2WasOpen = false;

            try
            {
                // Check if documents are already open
                foreach (Document doc in m_app.Documents)
                {
                    // Paths match ordinally and case-insensitively. If both paths name the same
                    // file, doc1 and doc2 are the same document and both are marked as already
                    // open. A matching document that is not a drawing makes the cast throw, which
                    // ends in the outer catch as a single "Error" row.
                    if (doc.FullFileName.Equals(drawing1Path, StringComparison.OrdinalIgnoreCase))
                    {
                        doc1 = (DrawingDocument)doc;
                        doc1WasOpen = true;
                    }
                    if (doc.FullFileName.Equals(drawing2Path, StringComparison.OrdinalIgnoreCase))
                    {
                        doc2 = (DrawingDocument)doc;
                        doc2WasOpen = true;
                    }
                }

                // Open documents if not already open
                if (doc1 == null)
                {
                    // Opened with OpenVisible set to false, so the drawing loads without getting
                    // its own window.
                    doc1 = (DrawingDocument)m_app.Documents.Open(drawing1Path, false);
                }
                if (doc2 == null)
                {
                    doc2 = (DrawingDocument)m_app.Documents.Open(drawing2Path, false);
                }

                // Store reference to active document for ReHighlight()
                m_activeDoc = doc1;

                // Make active drawing document
                try { doc1.Activate(); } catch { }

                // Determine which sheet the user last had active — highlighted boxes land here
                int activeSheetIndex = 1; // default fallback
                // Any failure while reading the active sheet leaves the fallback index 1 in place.
                try
                {
                    Sheet activeSheet = doc1.ActiveSheet;
                    if (activeSheet != null)
                    {
                        // Finds the active sheet's position by comparing COM references across the
                        // 1-based Sheets collection. For example, with three sheets and the second
                        // one active, activeSheetIndex becomes 2.
                        for (int i = 1; i <= doc1.Sheets.Count; i++)
                        {
                            if (doc1.Sheets[i] == activeSheet)
                            {
                                activeSheetIndex = i;  // 1-based index matches loop below
                                break;
                            }
                        }
                    }
                }
                catch { }

                // Store it so AddHighlight() can target the right sheet
                m_activeHighlightSheetIndex = activeSheetIndex;

                // Create highlight set
                m_highlightSet = doc1.CreateHighlightSet();
                // Opaque pure red (255, 0, 0, opacity 1.0); ReHighlight and
                // RebuildHighlightSetForSheet build the same color, so every recreated set looks
                // identical.
                m_highlightSet.Color = m_app.TransientObjects.CreateColor(255, 0, 0, 1.0);

                // Compare different aspects
                CompareSheets(doc1, doc2, results);
                // CompareTitleBlock has to run before CompareSheetPairs. Its note highlights go
                // through AddHighlight, which targets m_activeHighlightSheetIndex, and that index
                // still equals the user's sheet only until CompareSheetPairs begins retargeting it
                // one sheet at a time.
                CompareTitleBlock(doc1, doc2, results, activeSheetIndex);
                CompareAnnotations(doc1, doc2, results, activeSheetIndex);
                ComparePartsLists(doc1, doc2, results);
                CompareGeneralTables(doc1, doc2, results);
                // Runs last because it switches doc1's active sheet and the highlight target for
                // each sheet, then restores both to activeSheetIndex before returning.
                CompareSheetPairs(doc1, doc2, results, activeSheetIndex);

                // Refresh active view so box-frame highlights appear immediately
                m_app.ActiveView.Update();
            }
            catch (Exception ex)
            {
                // Reached when opening, casting, activating or creating the highlight set fails.
                // Rows already added are kept, and this row is appended after them.
                results.Add(new CompareResult
                {
                    Category = "Error",
                    Property = "Compare Failed",
                    Value1 = ex.Message,
                    Value2 = "",
                    TabName = "General"
                });
            }
            finally
            {
                // Close only the documents that were opened here
                if (doc1 != null && !doc1WasOpen)
                {
                    // Close(true) skips saving, so nothing done to a drawing opened here is
                    // written back to its file.
                    doc1.Close(true);
                }
                if (doc2 != null && !doc2WasOpen)
                {
                    doc2.Close(true);
                }
            }

            // Rows keep their insertion order: document summaries first, then per-sheet rows
            // starting with the user's active sheet.
            return results;
        }
        /// <summary>
        /// Empties and drops the live set and the color backups but keeps
        /// m_highlightedObjectsBySheet and m_activeDoc, so ReHighlight can still rebuild the boxes
        /// later. Every exception, including one from the view update, is swallowed.
        /// </summary>
        public void ClearHighlights()
        {
            try
            {
                if (m_highlightSet != null)
                {
                    m_highlightSet.Clear();
                    m_highlightSet = null;
                }
                m_colorBackups.Clear();
                m_app.ActiveView.Update();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recreates the red highlight boxes for the currently active
        /// highlight sheet only.
        /// </summary>
        public void ReHighlight()
        {
            // Rebuilds from the record for m_activeHighlightSheetIndex, which after Compare is the
            // sheet the user had active, because CompareSheetPairs restores it before returning.
            try
            {
                // Clear old highlight set
                if (m_highlightSet != null)
                {
                    try { m_highlightSet.Clear(); } catch { }
                    m_highlightSet = null;
                }

                // On each early return below, m_highlightSet stays null, so nothing is highlighted
                // until the next rebuild.
                if (m_activeDoc == null) return;

                List<object> objects;
                // A sheet key is only created when something was recorded on that sheet, so a
                // sheet with no differences has no key.
                if (!m_highlightedObjectsBySheet.TryGetValue(m_activeHighlightSheetIndex, out objects))
                    return; // no highlights for this sheet, nothing to do

                if (objects == null || objects.Count == 0) return;

                // Recreate and populate with the active sheet's objects only
                m_highlightSet = m_activeDoc.CreateHighlightSet();
                m_highlightSet.Color = m_app.TransientObjects.CreateColor(255, 0, 0, 1.0);

                foreach (object obj in objects)
                {
                    try
                    {
                        // Objects that can no longer be added, for example because they were
                        // deleted since Compare, are skipped one by one so the remaining objects
                        // still show.
                        m_highlightSet.AddItem(obj);
                    }
                    catch (COMException) { }
                    catch (Exception) { }
                }

                // Refreshes the view so the recreated boxes appear without waiting for the next
                // redraw.
                m_app.ActiveView.Update();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Core anchor — records an object against the sheet it was found on,
        /// adds it to the live HighlightSet if it's on the active sheet,
        /// and keeps m_highlightedObjects in sync.
        /// </summary>
        private void AddHighlightForSheet(object inventorObject, int sheetIndex)
        {
            // Null objects are ignored, so callers can pass lookups that may have failed without
            // checking them first.
            if (inventorObject == null) return;
            try
            {
                // Track per-sheet
                if (!m_highlightedObjectsBySheet.ContainsKey(sheetIndex))
                    m_highlightedObjectsBySheet[sheetIndex] = new List<object>();
                // Contains keeps each sheet's list free of repeats when the same object is
                // recorded by more than one comparison.
                if (!m_highlightedObjectsBySheet[sheetIndex].Contains(inventorObject))
                    m_highlightedObjectsBySheet[sheetIndex].Add(inventorObject);

                // Keep global list in sync
                if (!m_highlightedObjects.Contains(inventorObject))
                    m_highlightedObjects.Add(inventorObject);

                // Only add to the *active* HighlightSet if this is the current sheet
                if (sheetIndex == m_activeHighlightSheetIndex && m_highlightSet != null)
                {
                    // Objects on other sheets are only recorded; they join a live set later, when
                    // RebuildHighlightSetForSheet or ReHighlight targets their sheet.
                    try { m_highlightSet.AddItem(inventorObject); } catch (COMException) { }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Convenience wrapper — targets the currently active highlight sheet.
        /// Used by the title block comparison.
        /// </summary>
        private void AddHighlight(object inventorObject)
        {
            // The sheet comes from m_activeHighlightSheetIndex at the time of the call, so the
            // result depends on when this is called relative to CompareSheetPairs.
            AddHighlightForSheet(inventorObject, m_activeHighlightSheetIndex);
        }

        /// <summary>
        /// Adds three rows whether or not the values differ: the sheet counts, and the size and
        /// name of each drawing's first sheet. Size goes through ToString, so it appears as the
        /// enum member's name.
        /// </summary>
        private void CompareSheets(DrawingDocument doc1, DrawingDocument doc2, List<CompareResult> results)
        {
            results.Add(new CompareResult
            {
                Category = "Sheets",
                Property = "Sheet Count",
                Value1 = doc1.Sheets.Count.ToString(),
                Value2 = doc2.Sheets.Count.ToString(),
                TabName = "General"
            });

            // The first-sheet rows are skipped when either drawing has no sheets, so accessing
            // Sheets[1] cannot fail on an empty collection.
            if (doc1.Sheets.Count > 0 && doc2.Sheets.Count > 0)
            {
                Sheet sheet1 = doc1.Sheets[1];
                Sheet sheet2 = doc2.Sheets[1];

                results.Add(new CompareResult
                {
                    Category = "Sheets",
                    Property = "Sheet 1 Size",
                    Value1 = sheet1.Size.ToString(),
                    Value2 = sheet2.Size.ToString(),
                    TabName = "General"
                });

                results.Add(new CompareResult
                {
                    Category = "Sheets",
                    Property = "Sheet 1 Name",
                    Value1 = sheet1.Name,
                    Value2 = sheet2.Name,
                    TabName = "General"
                });
            }
        }

        /// <summary>
        /// Reads fixed property names from two property sets and adds one row per name, whether the
        /// values match or not. A property missing from either drawing only drops that name, but a
        /// missing property set ends the method with an "Error" row. Any mismatch highlights every
        /// note on the user's active sheet.
        /// </summary>
        private void CompareTitleBlock(DrawingDocument doc1, DrawingDocument doc2, List<CompareResult> results, int activeSheetIndex)
        {
            try
            {
                PropertySet props1 = doc1.PropertySets["Inventor Summary Information"];
                PropertySet props2 = doc2.PropertySets["Inventor Summary Information"];

                string[] propertyNames = { "Title", "Author", "Subject", "Keywords" };

                bool titleBlockDiff = false;

                foreach (string propName in propertyNames)
                {
                    try
                    {
                        // A null property value becomes an empty string, so a null and an empty
                        // value count as equal.
                        string value1 = props1[propName].Value?.ToString() ?? "";
                        string value2 = props2[propName].Value?.ToString() ?? "";

                        results.Add(new CompareResult
                        {
                            Category = "Title Block",
                            Property = propName,
                            Value1 = value1,
                            Value2 = value2,
                            TabName = "General"
                        });

                        // Ordinal string comparison, so differences in case or whitespace count as
                        // changes.
                        if (value1 != value2)
                        {
                            titleBlockDiff = true;
                        }
                    }
                    catch { }
                }

                // Add iProperties comparison
                PropertySet designTracking1 = doc1.PropertySets["Design Tracking Properties"];
                // If this lookup throws, the Summary Information rows already added stay in
                // results, and the Error row follows them.
                PropertySet designTracking2 = doc2.PropertySets["Design Tracking Properties"];

                string[] titleBlockProps = { "Part Number", "Description", "Revision", "Designer", "Engineer", "Company" };

                foreach (string propName in titleBlockProps)
                {
                    try
                    {
                        string value1 = designTracking1[propName].Value?.ToString() ?? "";
                        string value2 = designTracking2[propName].Value?.ToString() ?? "";

                        results.Add(new CompareResult
                        {
                            Category = "Title Block",
                            Property = propName,
                            Value1 = value1,
                            Value2 = value2,
                            TabName = "General"
                        });

                        if (value1 != value2)
                        {
                            titleBlockDiff = true;
                        }
                    }
                    catch { }
                }

                // Highlight all notes on the active sheet when anything in the title block changed.
                if (titleBlockDiff && activeSheetIndex <= doc1.Sheets.Count)
                {
                    try
                    {
                        // Only the upper bound is checked here; Compare passes a value of at least
                        // 1, since it defaults to 1 and otherwise comes from a 1-based loop.
                        Sheet callerSheet = doc1.Sheets[activeSheetIndex];
                        int noteCount = callerSheet.DrawingNotes.Count;
                        for (int i = 1; i <= noteCount; i++)
                        {
                            // Each note is highlighted on its own, so one note that cannot be
                            // added does not stop the others.
                            try { AddHighlight(callerSheet.DrawingNotes[i]); }
                            catch { }
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                results.Add(new CompareResult
                {
                    Category = "Title Block",
                    Property = "Error",
                    Value1 = ex.Message,
                    Value2 = "",
                    TabName = "General"
                });
            }
        }

        /// <summary>
        /// Adds a single row with the note totals summed over all sheets; for example, sheets
        /// holding 3 and 2 notes give 5. The totals do not reveal which notes changed.
        /// </summary>
        private void CompareAnnotations(DrawingDocument doc1, DrawingDocument doc2, List<CompareResult> results, int activeSheetIndex)
        {
            try
            {
                int totalNotes1 = 0;
                int totalNotes2 = 0;

                foreach (Sheet sheet in doc1.Sheets)
                {
                    totalNotes1 += sheet.DrawingNotes.Count;
                }

                foreach (Sheet sheet in doc2.Sheets)
                {
                    totalNotes2 += sheet.DrawingNotes.Count;
                }

                results.Add(new CompareResult
                {
                    Category = "Annotations",
                    Property = "Total Notes Count",
                    Value1 = totalNotes1.ToString(),
                    Value2 = totalNotes2.ToString(),
                    TabName = "General"
                });

                // Note: actual diff + highlight is done per-sheet in CompareSheetPairs().
                // This function only logs summary counts so user knows a mismatch exists.
            }
            catch (Exception ex)
            {
                results.Add(new CompareResult
                {
                    Category = "Annotations",
                    Property = "Error",
                    Value1 = ex.Message,
                    Value2 = "",
                    TabName = "General"
                });
            }
        }

        /// <summary>
        /// Sums the parts lists over every sheet of each drawing into one row shown on the "Parts
        /// List &amp; Tables" tab.
        /// </summary>
        private void ComparePartsLists(DrawingDocument doc1, DrawingDocument doc2, List<CompareResult> results)
        {
            try
            {
                int partsListCount1 = 0;
                int partsListCount2 = 0;

                foreach (Sheet sheet in doc1.Sheets)
                {
                    partsListCount1 += sheet.PartsLists.Count;
                }

                foreach (Sheet sheet in doc2.Sheets)
                {
                    partsListCount2 += sheet.PartsLists.Count;
                }

                results.Add(new CompareResult
                {
                    Category = "Parts List",
                    Property = "Total Parts List Count",
                    Value1 = partsListCount1.ToString(),
                    Value2 = partsListCount2.ToString(),
                    TabName = "Parts List & Tables"
                });

                // Note: actual row-level diff + per-row highlight is done per-sheet in CompareSheetPairs().
                // This function only logs summary counts so user knows a mismatch exists.
            }
            catch (Exception ex)
            {
                results.Add(new CompareResult
                {
                    Category = "Parts List",
                    Property = "Error",
                    Value1 = ex.Message,
                    Value2 = "",
                    TabName = "Parts List & Tables"
                });
            }
        }

        /// <summary>
        /// Counts CustomTables across all sheets and adds one summary row. The table contents are
        /// not compared anywhere in this class.
        /// </summary>
        private void CompareGeneralTables(DrawingDocument doc1, DrawingDocument doc2, List<CompareResult> results)
        {
            try
            {
                int tableCount1 = 0;
                int tableCount2 = 0;

                foreach (Sheet sheet in doc1.Sheets)
                {
                    tableCount1 += sheet.CustomTables.Count;
                }

                foreach (Sheet sheet in doc2.Sheets)
                {
                    tableCount2 += sheet.CustomTables.Count;
                }

                results.Add(new CompareResult
                {
                    Category = "General Tables",
                    Property = "Table Count",
                    Value1 = tableCount1.ToString(),
                    Value2 = tableCount2.ToString(),
                    TabName = "Parts List & Tables"
                });
            }
            catch (Exception ex)
            {
                results.Add(new CompareResult
                {
                    Category = "General Tables",
                    Property = "Error",
                    Value1 = ex.Message,
                    Value2 = "",
                    TabName = "Parts List & Tables"
                });
            }
        }
        /// -------------------------------------------------------
        /// Compare a pair of corresponding sheets between doc1 and
        /// doc2, and emit results + highlights anchored to THAT sheet.
        /// -------------------------------------------------------
        private void CompareSheetPairs(DrawingDocument doc1, DrawingDocument doc2, List<CompareResult> results, int activeSheetIndex)
        {
            // Any exception not caught by a per-sheet helper ends the whole loop and adds one
            // "Sheet Comparison" error row; sheets already processed keep their rows and
            // highlights.
            try
            {
                // Build a sheet-comparison order: active sheet FIRST, then everything else.
                if (activeSheetIndex < 1 || activeSheetIndex > doc1.Sheets.Count)
                    activeSheetIndex = 1; // safety fallback

                // Builds the visiting order with the user's sheet first. For example, with three
                // sheets and sheet 2 active, the order is [2, 1, 3].
                List<int> compareOrder = new List<int>();
                compareOrder.Add(activeSheetIndex);
                for (int i = 1; i <= doc1.Sheets.Count; i++)
                {
                    if (i != activeSheetIndex) compareOrder.Add(i);
                }

                // Sheets of doc1 beyond doc2's count are still activated and have their highlight
                // set rebuilt, but they get no rows.
                foreach (int sheetIndex1 in compareOrder)
                {
                    // Ensure doc1 sheet is ACTIVE during this iteration
                    EnsureSheetActive(doc1, sheetIndex1);

                    // Rebuild the highlight set for this sheet
                    RebuildHighlightSetForSheet(doc1, sheetIndex1);

                    // Compare this doc1 sheet against the doc2 sheet at the same index, if doc2 has one
                    int sheetIndex2 = sheetIndex1;
                    // Sheets are paired strictly by position, so renaming or reordering sheets in
                    // either drawing changes which sheets get compared.
                    if (sheetIndex2 <= doc2.Sheets.Count)
                    {
                        Sheet sheet1 = doc1.Sheets[sheetIndex1];
                        Sheet sheet2 = doc2.Sheets[sheetIndex2];

                        // For example, sheet 2 produces the tab "Sheet2Rev1 vs Sheet2Rev0"; all
                        // rows for this pair share that tab.
                        string tabName = $"Sheet{sheetIndex1}Rev1 vs Sheet{sheetIndex2}Rev0";

                        // Self-label the comparison row with real sheet names
                        results.Add(new CompareResult { Category = "Sheet Properties", Property = "Sheet Name", Value1 = sheet1.Name, Value2 = sheet2.Name, TabName = tabName });
                        results.Add(new CompareResult { Category = "Sheet Properties", Property = "Sheet Size", Value1 = sheet1.Size.ToString(), Value2 = sheet2.Size.ToString(), TabName = tabName });

                        // Within a tab, rows follow this call order: sheet properties, then
                        // dimensions, then notes, then parts lists.
                        CompareDimensionsForSheet(doc1, doc2, results, sheetIndex1, sheetIndex2, tabName);
                        CompareAnnotationsForSheet(doc1, doc2, results, sheetIndex1, sheetIndex2, tabName);
                        ComparePartsListsForSheet(doc1, doc2, results, sheetIndex1, sheetIndex2, tabName);
                    }
                }

                // Put doc1 back on the ACTIVE sheet the user was originally working on.
                EnsureSheetActive(doc1, activeSheetIndex);
                // Leaves the live set holding only the objects recorded for the user's sheet,
                // matching what ReHighlight will rebuild later.
                RebuildHighlightSetForSheet(doc1, activeSheetIndex);
                m_app.ActiveView.Update();
            }
            catch (Exception ex)
            {
                results.Add(new CompareResult { Category = "Sheet Comparison", Property = "Error", Value1 = ex.Message, Value2 = "", TabName = "General" });
            }
        }

        /// <summary>
        /// Activate a sheet by index on a document (bring it to focus for highlight).
        /// </summary>
        private void EnsureSheetActive(DrawingDocument doc, int sheetIndex)
        {
            // An out-of-range index throws at the lookup and is swallowed. The sheet is activated
            // and the view refreshed only when it is not already the active sheet.
            try
            {
                Sheet sheet = doc.Sheets[sheetIndex];
                if (doc.ActiveSheet != sheet)
                {
                    sheet.Activate();
                    m_app.ActiveView.Update();
                }
            }
            catch { }
        }

        /// <summary>
        /// Recreate the HighlightSet and re-add all objects recorded for a given sheet.
        /// Used to keep highlights isolated per sheet.
        /// </summary>
        private void RebuildHighlightSetForSheet(DrawingDocument doc, int sheetIndex)
        {
            // Sets the target index before creating the new set. If the creation fails, the target
            // is still updated and m_highlightSet stays null, so later objects are recorded in the
            // dictionary but not shown until the next rebuild.
            try
            {
                if (m_highlightSet != null)
                {
                    m_highlightSet.Clear();
                    m_highlightSet = null;
                }

                // Store who to target for new highlights
                m_activeHighlightSheetIndex = sheetIndex;

                m_highlightSet = doc.CreateHighlightSet();
                m_highlightSet.Color = m_app.TransientObjects.CreateColor(255, 0, 0, 1.0);

                List<object> objects;
                if (m_highlightedObjectsBySheet.TryGetValue(sheetIndex, out objects))
                {
                    foreach (object obj in objects)
                    {
                        // Objects recorded earlier for this sheet are added back one at a time,
                        // and any that fail are skipped.
                        try { m_highlightSet.AddItem(obj); } catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Per-sheet parts list comparison — uses sheetIndex1 to anchor highlights to doc1's sheet.
        /// </summary>
        private void ComparePartsListsForSheet(DrawingDocument doc1, DrawingDocument doc2, List<CompareResult> results, int sheetIndex1, int sheetIndex2, string tabName)
        {
            // Pairs parts lists by position on the two sheets. For each common pair it compares
            // the row and column counts, the column titles and the cells. Extra lists or rows are
            // reported as present or not present. Only rows of doc1 are highlighted.
            try
            {
                Sheet sheet1 = doc1.Sheets[sheetIndex1];
                Sheet sheet2 = doc2.Sheets[sheetIndex2];

                int partsList1Count = sheet1.PartsLists.Count;
                int partsList2Count = sheet2.PartsLists.Count;

                results.Add(new CompareResult
                {
                    Category = "Parts List",
                    Property = "Parts List Count",
                    Value1 = partsList1Count.ToString(),
                    Value2 = partsList2Count.ToString(),
                    TabName = tabName
                });

                // Compare up to the shared minimum count
                int compareCount = Math.Min(partsList1Count, partsList2Count);

                // Each parts list is handled inside its own try block, so a failure in one list
                // adds a row naming that list and the next list is still compared.
                for (int i = 1; i <= compareCount; i++)
                {
                    try
                    {
                        PartsList pl1 = sheet1.PartsLists[i];
                        PartsList pl2 = sheet2.PartsLists[i];

                        // Label the row so it's clear which parts list number we're looking at
                        string labelPrefix = partsList1Count > 1 ? $"Parts List {i} – " : "";

                        // Row counts must match exactly or something was added/deleted
                        int rows1 = pl1.PartsListRows.Count;
                        // Both count rows are added even when the counts are equal, so every
                        // compared list shows its counts.
                        int rows2 = pl2.PartsListRows.Count;

                        results.Add(new CompareResult
                        {
                            Category = "Parts List",
                            Property = labelPrefix + "Row Count",
                            Value1 = rows1.ToString(),
                            Value2 = rows2.ToString(),
                            TabName = tabName
                        });

                        // Column count must also match
                        int cols1 = pl1.PartsListColumns.Count;
                        int cols2 = pl2.PartsListColumns.Count;

                        results.Add(new CompareResult
                        {
                            Category = "Parts List",
                            Property = labelPrefix + "Column Count",
                            Value1 = cols1.ToString(),
                            Value2 = cols2.ToString(),
                            TabName = tabName
                        });

                        // Compare column titles (names & order must match)
                        List<string> colNames1 = GetColumnNames(pl1);
                        List<string> colNames2 = GetColumnNames(pl2);

                        // Titles are compared only across the columns both lists have, so extra
                        // columns show up only as a difference in the Column Count row.
                        int colComparisonMax = Math.Min(cols1, cols2);
                        for (int c = 1; c <= colComparisonMax; c++)
                        {
                            try
                            {
                                string name1 = (cols1 >= c) ? pl1.PartsListColumns[c].Title : "(none)";
                                string name2 = (cols2 >= c) ? pl2.PartsListColumns[c].Title : "(none)";

                                // A title row is added only when the titles differ.
                                if (name1 != name2)
                                {
                                    results.Add(new CompareResult
                                    {
                                        Category = "Parts List",
                                        Property = string.Format("{0}Column {1} Title", labelPrefix, c),
                                        Value1 = name1,
                                        Value2 = name2,
                                        TabName = tabName
                                    });
                                }
                            }
                            catch { }
                        }

                        // Compare each row cell by cell
                        int compareRows = Math.Min(rows1, rows2);
                        // Cells are paired by row position and column position. Inserting a row
                        // near the top therefore shifts every later pair and reports each of them
                        // as changed.
                        for (int r = 1; r <= compareRows; r++)
                        {
                            try
                            {
                                PartsListRow row1 = pl1.PartsListRows[r];
                                PartsListRow row2 = pl2.PartsListRows[r];

                                bool rowHasDiff = false;

                                for (int c = 1; c <= colComparisonMax; c++)
                                {
                                    try
                                    {
                                        string cell1 = GetCellValue(row1, c);
                                        string cell2 = GetCellValue(row2, c);

                                        if (cell1 != cell2)
                                        {
                                            // The column label comes from doc1's titles; "Col n"
                                            // is used only when the title list is shorter than the
                                            // column index.
                                            string colName = (c <= colNames1.Count) ? colNames1[c - 1] : string.Format("Col {0}", c);
                                            results.Add(new CompareResult
                                            {
                                                Category = "Parts List",
                                                Property = string.Format("{0}Row {1} – {2}", labelPrefix, r, colName),
                                                Value1 = cell1,
                                                Value2 = cell2,
                                                TabName = tabName
                                            });
                                            // Marks the row so it is highlighted once, however
                                            // many of its cells differ.
                                            rowHasDiff = true;
                                        }
                                    }
                                    catch { }
                                }

                                // Highlight the whole row on doc1
                                if (rowHasDiff)
                                {
                                    // The whole doc1 PartsListRow object is highlighted and
                                    // recorded under doc1's sheet index.
                                    try { AddHighlightForSheet(row1, sheetIndex1); } catch { }
                                }
                            }
                            catch { }
                        }

                        // Doc1 has more rows than doc2 → those are extra rows
                        if (rows1 > rows2)
                        {
                            // Each trailing doc1 row gets one "(added)" row per column and is
                            // highlighted. For example, with 5 rows against 3, rows 4 and 5 are
                            // reported.
                            for (int r = rows2 + 1; r <= rows1; r++)
                            {
                                try
                                {
                                    PartsListRow row1 = pl1.PartsListRows[r];

                                    for (int c = 1; c <= cols1; c++)
                                    {
                                        try
                                        {
                                            string colName = (c <= colNames1.Count) ? colNames1[c - 1] : string.Format("Col {0}", c);
                                            string cellVal = GetCellValue(row1, c);
                                            results.Add(new CompareResult
                                            {
                                                Category = "Parts List",
                                                Property = string.Format("{0}Row {1} – {2} (added)", labelPrefix, r, colName),
                                                Value1 = cellVal,
                                                Value2 = "(not present)",
                                                TabName = tabName
                                            });
                                        }
                                        catch { }
                                    }
                                    // Highlight the entire extra row on doc1
                                    try { AddHighlightForSheet(row1, sheetIndex1); } catch { }
                                }
                                catch { }
                            }
                        }

                        // Doc2 has more rows than doc1 → those are missing rows
                        if (rows2 > rows1)
                        {
                            // Trailing doc2 rows are reported as "(removed)", using doc2's column
                            // titles. They are not highlighted, because highlights exist only on
                            // doc1.
                            for (int r = rows1 + 1; r <= rows2; r++)
                            {
                                try
                                {
                                    PartsListRow row2 = pl2.PartsListRows[r];

                                    for (int c = 1; c <= cols2; c++)
                                    {
                                        try
                                        {
                                            string colName = (c <= colNames2.Count) ? colNames2[c - 1] : string.Format("Col {0}", c);
                                            string cellVal = GetCellValue(row2, c);
                                            results.Add(new CompareResult
                                            {
                                                Category = "Parts List",
                                                Property = string.Format("{0}Row {1} – {2} (removed)", labelPrefix, r, colName),
                                                Value1 = "(not present)",
                                                Value2 = cellVal,
                                                TabName = tabName
                                            });
                                        }
                                        catch { }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Adds an error row naming the parts list by its 1-based position on the
                        // sheet.
                        results.Add(new CompareResult
                        {
                            Category = "Parts List",
                            Property = string.Format("Parts List {0} Error", i),
                            Value1 = ex.Message,
                            Value2 = "",
                            TabName = tabName
                        });
                    }
                }

                // If counts differ overall, note it as a top-level flag too
                if (partsList1Count > partsList2Count)
                {
                    // For example, three lists against one adds "Parts List 2" and "Parts List 3"
                    // rows marked Present / Not present; the extra lists themselves are not
                    // highlighted.
                    for (int i = partsList2Count + 1; i <= partsList1Count; i++)
                    {
                        results.Add(new CompareResult
                        {
                            Category = "Parts List",
                            Property = string.Format("Parts List {0}", i),
                            Value1 = "Present",
                            Value2 = "Not present",
                            TabName = tabName
                        });
                    }
                }
                else if (partsList2Count > partsList1Count)
                {
                    for (int i = partsList1Count + 1; i <= partsList2Count; i++)
                    {
                        results.Add(new CompareResult
                        {
                            Category = "Parts List",
                            Property = string.Format("Parts List {0}", i),
                            Value1 = "Not present",
                            Value2 = "Present",
                            TabName = tabName
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                results.Add(new CompareResult
                {
                    Category = "Parts List",
                    Property = "Error",
                    Value1 = ex.Message,
                    Value2 = "",
                    TabName = tabName
                });
            }
        }

        /// <summary>
        /// Extract column titles from a parts list as an ordered list.
        /// </summary>
        private List<string> GetColumnNames(PartsList pl)
        {
            // Returns the titles in column order, so position c-1 matches 1-based column c. A
            // title that cannot be read, or is null, becomes "Col n" so the positions stay
            // aligned.
            var names = new List<string>();
            try
            {
                for (int i = 1; i <= pl.PartsListColumns.Count; i++)
                {
                    try
                    {
                        names.Add(pl.PartsListColumns[i].Title ?? string.Format("Col {0}", i));
                    }
                    catch
                    {
                        names.Add(string.Format("Col {0}", i));
                    }
                }
            }
            catch { }
            // Returns an empty list when reading the column count fails; callers then fall back to
            // "Col n" labels.
            return names;
        }

        /// <summary>
        /// Extract a cell value as a trimmed string.
        /// </summary>
        private string GetCellValue(PartsListRow row, int colIndex)
        {
            // Reads a cell through the row's 1-based column indexer and trims the text. A failed
            // read returns "", so an unreadable cell compares equal to a blank one.
            try
            {
                return row[colIndex].Value?.ToString()?.Trim() ?? "";
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Per-sheet dimension comparison.
        /// </summary>
        private void CompareDimensionsForSheet(DrawingDocument doc1, DrawingDocument doc2, List<CompareResult> results, int sheetIndex1, int sheetIndex2, string tabName)
        {
            try
            {
                // Each drawing formats values with its own default display length units. If the
                // two drawings use different units, equal model values can still produce different
                // strings and be reported.
                UnitsOfMeasure units1 = doc1.UnitsOfMeasure;
                UnitsOfMeasure units2 = doc2.UnitsOfMeasure;

                Sheet sheet1 = doc1.Sheets[sheetIndex1];
                Sheet sheet2 = doc2.Sheets[sheetIndex2];

                // Collect all dimensions from both sheets
                List<DrawingDimension> dims1 = CollectAllDimensions(sheet1);
                // The two collected lists are 0-based, unlike the 1-based Inventor collections
                // they come from.
                List<DrawingDimension> dims2 = CollectAllDimensions(sheet2);

                results.Add(new CompareResult
                {
                    Category = "Dimensions",
                    Property = "Dimension Count",
                    Value1 = dims1.Count.ToString(),
                    Value2 = dims2.Count.ToString(),
                    TabName = tabName
                });

                // Compare common dimensions by index
                int compareCount = Math.Min(dims1.Count, dims2.Count);

                // Dimensions are paired by collection order, so adding or removing one early in
                // the list shifts every later pair and can report a chain of differences.
                for (int i = 0; i < compareCount; i++)
                {
                    try
                    {
                        DrawingDimension dim1 = dims1[i];
                        DrawingDimension dim2 = dims2[i];

                        // Values are compared as formatted strings, so a change smaller than the
                        // displayed precision is not detected.
                        string value1 = units1.GetStringFromValue(dim1.ModelValue, UnitsTypeEnum.kDefaultDisplayLengthUnits);
                        string value2 = units2.GetStringFromValue(dim2.ModelValue, UnitsTypeEnum.kDefaultDisplayLengthUnits);

                        if (value1 != value2)
                        {
                            results.Add(new CompareResult
                            {
                                Category = "Dimensions",
                                Property = string.Format("Dimension {0} Value", i + 1),
                                Value1 = value1,
                                Value2 = value2,
                                TabName = tabName
                            });

                            // Anchor highlight to doc1 sheet
                            try
                            {
                                // Only the doc1 dimension is highlighted; the row label uses its
                                // 1-based position, i + 1.
                                AddHighlightForSheet(dim1, sheetIndex1);
                            }
                            catch { }
                        }
                    }
                    catch { }
                }

                // Dimensions missing from doc2 — highlight the extra doc1 ones
                if (dims1.Count > dims2.Count)
                {
                    // Surplus doc1 dimensions are highlighted without rows of their own; the Count
                    // Mismatch row below is their only entry in results.
                    for (int i = dims2.Count; i < dims1.Count; i++)
                    {
                        try { AddHighlightForSheet(dims1[i], sheetIndex1); } catch { }
                    }
                }

                // Count mismatch, summary flag
                if (dims1.Count != dims2.Count)
                {
                    // Added only when the counts differ, on top of the Dimension Count row that is
                    // always added.
                    results.Add(new CompareResult
                    {
                        Category = "Dimensions",
                        Property = "Count Mismatch",
                        Value1 = string.Format("{0} dimensions", dims1.Count),
                        Value2 = string.Format("{0} dimensions", dims2.Count),
                        TabName = tabName
                    });
                }
            }
            catch (Exception ex)
            {
                results.Add(new CompareResult
                {
                    Category = "Dimensions",
                    Property = "Error",
                    Value1 = ex.Message,
                    Value2 = "",
                    TabName = tabName
                });
            }
        }

        /// <summary>
        /// Per-sheet annotation/note comparison — anchored to sheetIndex1.
        /// </summary>
        private void CompareAnnotationsForSheet(DrawingDocument doc1, DrawingDocument doc2, List<CompareResult> results, int sheetIndex1, int sheetIndex2, string tabName)
        {
            // Pairs notes by position on the two sheets and compares them as strings. A differing
            // note, or one present only in doc1, is highlighted; notes present only in doc2 show
            // up just in the Note Count row.
            try
            {
                Sheet sheet1 = doc1.Sheets[sheetIndex1];
                Sheet sheet2 = doc2.Sheets[sheetIndex2];

                int notes1Count = sheet1.DrawingNotes.Count;
                int notes2Count = sheet2.DrawingNotes.Count;

                results.Add(new CompareResult
                {
                    Category = "Annotations",
                    Property = "Note Count",
                    Value1 = notes1Count.ToString(),
                    Value2 = notes2Count.ToString(),
                    TabName = tabName
                });

                // Only positions both sheets have are compared text to text.
                int compareCount = Math.Min(notes1Count, notes2Count);

                for (int i = 1; i <= compareCount; i++)
                {
                    try
                    {
                        DrawingNote note1 = sheet1.DrawingNotes[i];
                        DrawingNote note2 = sheet2.DrawingNotes[i];

                        string text1 = note1.FormattedText;
                        string text2 = note2.FormattedText;

                        if (text1 != text2)
                        {
                            results.Add(new CompareResult
                            {
                                Category = "Annotations",
                                Property = string.Format("Note {0}", i),
                                Value1 = text1,
                                Value2 = text2,
                                TabName = tabName
                            });

                            // The row label "Note n" uses the 1-based position within the sheet's
                            // DrawingNotes collection.
                            try { AddHighlightForSheet(note1, sheetIndex1); } catch { }
                        }
                    }
                    catch { }
                }

                if (notes1Count > notes2Count)
                {
                    // Surplus doc1 notes are highlighted without a row each; for example, 4 notes
                    // against 2 highlights notes 3 and 4.
                    for (int i = notes2Count + 1; i <= notes1Count; i++)
                    {
                        try { AddHighlightForSheet(sheet1.DrawingNotes[i], sheetIndex1); } catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                results.Add(new CompareResult
                {
                    Category = "Annotations",
                    Property = "Error",
                    Value1 = ex.Message,
                    Value2 = "",
                    TabName = tabName
                });
            }
        }

        /// <summary>
        /// Extract all dimensions from a sheet.
        /// </summary>
        private List<DrawingDimension> CollectAllDimensions(Sheet sheet)
        {
            // Copies the sheet's dimensions into a 0-based list. A dimension that cannot be read
            // is skipped, which shifts the positions of the ones after it.
            List<DrawingDimension> dims = new List<DrawingDimension>();

            try
            {
                DrawingDimensions drawingDims = sheet.DrawingDimensions;
                for (int i = 1; i <= drawingDims.Count; i++)
                {
                    try
                    {
                        dims.Add(drawingDims[i]);
                    }
                    catch { }
                }
            }
            catch { }

            // Returns an empty list if the DrawingDimensions collection itself cannot be read, so
            // that sheet reports zero dimensions.
            return dims;
        }
    }
}
