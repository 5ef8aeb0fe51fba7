using System;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TV4DatabasePrinter
{
    /// <summary>
    /// How a page is printed.
    /// </summary>
    [Flags]
    public enum TPrintOptions
    {
        None = 0,
        /// <summary>Landscape pages.</summary>
        TO_LANDSCAPE = 1,
        /// <summary>The header names the current user level.</summary>
        userLevelDesc = 2
    }

    /// <summary>
    /// Prints views and parameter lists of a module through the WPF print dialog.
    /// </summary>
    public class CTV4DatabasePrinter
    {
        /// <summary>
        /// False prints on the default printer without asking.
        /// </summary>
        public bool showPrintDialog { get; set; } = true;

        /// <summary>
        /// Prints an element, scaled to fit one page, under a header naming the module.
        /// </summary>
        public void print(FrameworkElement a_content, CTV4BaseDatabase a_database, TPrintOptions a_options)
        {
            // A null dialog means the user cancelled, so nothing is printed.
            PrintDialog tmpDialog = getDialog(a_options);
            if (tmpDialog == null)
            {
                return;
            }
            Size tmpPage = new Size(tmpDialog.PrintableAreaWidth, tmpDialog.PrintableAreaHeight);
            if (a_content.Parent != null || VisualTreeHelper.GetParent(a_content) != null)
            {
                // An element with a parent (one on screen) stays in its place: a picture of it in
                // its size is printed instead.
                a_content = new Border { Width = a_content.ActualWidth, Height = a_content.ActualHeight,
                    Background = new VisualBrush(a_content) { ViewboxUnits = BrushMappingMode.Absolute, Viewbox = new Rect(a_content.RenderSize) } };
            }
            // Measuring with unlimited space gives the element's natural size, which is the size
            // to be scaled.
            a_content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size tmpSize = a_content.DesiredSize;
            // The scale is capped at 1, so content is only ever shrunk, never enlarged.
            // Math.Max(1, ...) keeps an empty element from dividing by zero. The 60 units of
            // height are left for the header and the panel margins. Example: a 760×1060 printable
            // area and a 1520×400 element give min(760/1520, 1000/400) = 0.5.
            double fScale = Math.Min(1.0, Math.Min(tmpPage.Width / Math.Max(1, tmpSize.Width), (tmpPage.Height - 60) / Math.Max(1, tmpSize.Height)));
            DockPanel tmpPanel = new DockPanel { Margin = new Thickness(20) };
            TextBlock tmpHeader = new TextBlock { Text = getHeader(a_database, a_options), FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 10) };
            DockPanel.SetDock(tmpHeader, Dock.Top);
            tmpPanel.Children.Add(tmpHeader);
            // LayoutTransform, unlike RenderTransform, makes the layout use the scaled size.
            // Left/top alignment keeps the border from being stretched to the page.
            tmpPanel.Children.Add(new Border { Child = a_content, LayoutTransform = new ScaleTransform(fScale, fScale), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top });
            // The panel is never shown on screen, so it has to be measured and arranged by hand
            // before PrintVisual can render it.
            tmpPanel.Measure(tmpPage);
            tmpPanel.Arrange(new Rect(tmpPage));
            tmpDialog.PrintVisual(tmpPanel, a_database.applicationTitle);
        }

        /// <summary>
        /// Prints a directory straight from the database: its parameter list.
        /// </summary>
        public void print(CTV4Directory a_directory, CTV4BaseDatabase a_database, TPrintOptions a_options)
        {
            // The root is prepended so that the root directory itself can also be found. First
            // throws InvalidOperationException when the directory is not in the current tree.
            IBaseDirectoryTreeNode tmpNode = a_database.currentTreeTable.rootNode.getAllTreeNodesInDirectory(true).Prepend(a_database.currentTreeTable.rootNode)
                .OfType<IBaseDirectoryTreeNode>().First(n => n.treeItemDirectory == a_directory);
            FlowDocument tmpDocument = createDocument(tmpNode, null, null);
            // FirstBlock is never null here, because createDocument always adds at least the
            // directory heading.
            tmpDocument.Blocks.InsertBefore(tmpDocument.Blocks.FirstBlock, new Paragraph(new Run(getHeader(a_database, a_options))) { FontWeight = FontWeights.Bold });
            printDocument(tmpDocument, getDialog(a_options), a_database.applicationTitle);
        }

        /// <summary>
        /// Prints the parameter list of a directory and everything below it, with the project data.
        /// </summary>
        public void print(IBaseDirectoryTreeNode a_node, CTroProjectData a_projectData, ITV4ParameterImageProvider a_images)
        {
            // The directory name serves as the print job title, and the page is always portrait.
            printDocument(createDocument(a_node, a_projectData, a_images), getDialog(TPrintOptions.None), a_node.treeItemDirectory.name);
        }

        private PrintDialog getDialog(TPrintOptions a_options)
        {
            PrintDialog tmpDialog = new PrintDialog();
            if ((a_options & TPrintOptions.TO_LANDSCAPE) != 0)
            {
                tmpDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
            }
            // With showPrintDialog false, the dialog is returned unshown and its printable area is
            // the default printer's. ShowDialog returns bool?, and only true counts as confirmed.
            return !showPrintDialog || tmpDialog.ShowDialog() == true ? tmpDialog : null;
        }

        private static string getHeader(CTV4BaseDatabase a_database, TPrintOptions a_options)
        {
            string strHeader = a_database.applicationTitle + ", " + a_database.versionTable.currentVersionName + ", " + DateTime.Now.ToString("g");
            if ((a_options & TPrintOptions.userLevelDesc) != 0)
            {
                // ids and names are parallel arrays. A user level missing from ids makes the index
                // -1, and the lookup throws.
                strHeader += ", " + a_database.currentLevelTable.names[Array.IndexOf(a_database.currentLevelTable.ids, a_database.userLevel)];
            }
            return strHeader;
        }

        private static void printDocument(FlowDocument a_document, PrintDialog a_dialog, string a_strTitle)
        {
            if (a_dialog == null)
            {
                return;
            }
            // The page size follows the chosen printer. An infinite ColumnWidth keeps the
            // FlowDocument from splitting the page into several columns.
            a_document.PageWidth = a_dialog.PrintableAreaWidth;
            a_document.PageHeight = a_dialog.PrintableAreaHeight;
            a_document.PagePadding = new Thickness(40);
            a_document.ColumnWidth = double.PositiveInfinity;
            a_dialog.PrintDocument(((IDocumentPaginatorSource)a_document).DocumentPaginator, a_strTitle);
        }

        private static FlowDocument createDocument(IBaseDirectoryTreeNode a_node, CTroProjectData a_projectData, ITV4ParameterImageProvider a_images)
        {
            FlowDocument tmpDocument = new FlowDocument { FontFamily = new FontFamily("Segoe UI"), FontSize = 11 };
            if (a_projectData != null)
            {
                tmpDocument.Blocks.Add(new Paragraph(new Run(string.Join("\n", a_projectData.projectName, a_projectData.location, a_projectData.author,
                    a_projectData.description, a_projectData.lastModifiedTime.ToString("g")))));
            }
            addDirectory(tmpDocument, a_node, a_images, 0);
            return tmpDocument;
        }

        private static void addDirectory(FlowDocument a_document, IBaseDirectoryTreeNode a_node, ITV4ParameterImageProvider a_images, int a_nDepth)
        {
            // Headings shrink from 14 points to 11 at depth 3 and below, and they indent 10 units
            // per level. Example: depth 2 gives 12 points and a 20-unit indent.
            a_document.Blocks.Add(new Paragraph(new Run(a_node.treeItemDirectory.name)) { FontWeight = FontWeights.Bold, FontSize = 14 - Math.Min(a_nDepth, 3), Margin = new Thickness(a_nDepth * 10, 10, 0, 2) });
            Table tmpTable = new Table { Margin = new Thickness(a_nDepth * 10, 0, 0, 0), CellSpacing = 0 };
            TableRowGroup tmpRows = new TableRowGroup();
            tmpTable.RowGroups.Add(tmpRows);
            // Directories are skipped here; each one gets its own heading and table below.
            foreach (IBaseTreeNode tmpNode in a_node.getAllTreeNodesInDirectory(false).Where(n => n.isItemVisible && n.treeItemType != TTreeItemTypes.TTI_DIRECTORY))
            {
                TableRow tmpRow = new TableRow();
                if (tmpNode.treeItemType == TTreeItemTypes.TTI_SEPARATOR)
                {
                    // The separator spans all four columns: image, name, value and unit.
                    tmpRow.Cells.Add(new TableCell(new Paragraph(new Run(tmpNode.treeItemSeparator.currentLanguageName)) { FontStyle = FontStyles.Italic }) { ColumnSpan = 4 });
                }
                else
                {
                    IBaseParameter tmpParameter = tmpNode.treeItemParameter;
                    ImageSource tmpImage = a_images == null ? null : a_images.getParameterImage(tmpNode);
                    // The image cell is added even when there is no image, so the columns stay
                    // aligned.
                    tmpRow.Cells.Add(new TableCell(new BlockUIContainer(new Image { Source = tmpImage, Width = 12, Height = 12 })));
                    foreach (string strText in new[] { tmpParameter.name, tmpParameter.getProcessed(), tmpParameter.unit })
                    {
                        tmpRow.Cells.Add(new TableCell(new Paragraph(new Run(strText))));
                    }
                }
                tmpRows.Rows.Add(tmpRow);
            }
            // Only the image column gets a fixed width; the text columns keep the default width.
            tmpTable.Columns.Add(new TableColumn { Width = new GridLength(20) });
            a_document.Blocks.Add(tmpTable);
            // Subdirectories follow after the parent's table, each one level deeper.
            foreach (IBaseDirectoryTreeNode tmpChild in a_node.getAllTreeNodesInDirectory(false).OfType<IBaseDirectoryTreeNode>().Where(n => n.isItemVisible))
            {
                addDirectory(a_document, tmpChild, a_images, a_nDepth + 1);
            }
        }
    }
}
