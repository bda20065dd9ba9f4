/*
 * Builds the print preview, page setup and print dialogs around one PrintDocument and preselects
 * A4 paper when the printer lists it. Initialize runs from the constructor and again from
 * ShowPrintPreview when a dialog is missing. Each run replaces every dialog and the document, so
 * handlers attached to the old document are not carried over to the new one.
 */
using System;
using System.Windows.Forms;


using System.Drawing.Printing;

namespace norvoTia.Professional
{
    public class PrinterAttribute
    {
        /// <summary>
        /// Paper size in hundredths of an inch, as PaperSize reports it; A4 gives about 827 by
        /// 1169.
        /// </summary>
        internal int paperWidth;

        internal int paperHeight;

        internal PrintPreviewDialog previewDialog;

        internal PageSetupDialog setupDialog;
        public PageSetupDialog setupDlg
        {
            get { return setupDialog; }
        }

        internal PrintDialog printDialog;
        public PrintDialog printDlg
        {
            get { return printDialog; }
        }

        internal PrintDocument document;

        internal double scale;
        
        public void Initialize()
        {
            previewDialog = new PrintPreviewDialog();
            setupDialog = new PageSetupDialog();
            printDialog = new PrintDialog();

            document = new PrintDocument();
            document.DocumentName = "Print Image";

            // Preview and page setup work on this same document, so page settings chosen in setup
            // apply to the preview.
            previewDialog.Document = document;
            setupDlg.Document = document;
            printDlg.AllowSelection = true;
            printDlg.AllowSomePages = true;
            setupDlg.AllowMargins = false;
            int count = setupDlg.PrinterSettings.PaperSizes.Count;
            PrinterSettings.PaperSizeCollection printerSize = setupDlg.PrinterSettings.PaperSizes;
            // Takes the first A4 entry and stops; an entry that throws is skipped, and with no A4
            // entry the printer's default size stays.
            for (int i = 0; i < count; i++)
            {
                try
                {
                    if (printerSize[i].Kind == PaperKind.A4)//auto selection of A4 paper
                    {
                        document.DefaultPageSettings.PaperSize = setupDlg.PrinterSettings.PaperSizes[i];
                        break;
                    }
                }
                catch (Exception) 
                {
                }
            }
            try
            {
                // Read after the A4 search so these match the chosen size; a failure is logged and
                // leaves the previous values.
                paperWidth = document.DefaultPageSettings.PaperSize.Width;
                paperHeight = document.DefaultPageSettings.PaperSize.Height;
            }
            catch (Exception e1) { new norvoTia.Diagnostics.BugLogger(e1);}
        }

    #region =========================================================================================================== PrinterAttribute construct with document
        private norvoTiaCtrl ctrl;
        
        public PrinterAttribute(norvoTiaCtrl d)
        {
            this.ctrl = d;
            Initialize();
        }
    #endregion

        public void ShowPrintPreview(norvoTia.Utility.sdBox box)
        {
            if (previewDialog == null || setupDlg == null)
            {
                Initialize();
            }
            // The preview itself is produced by the control, using the given box.
            ctrl.ShowPrintPreview(box);
        }
    }
}
