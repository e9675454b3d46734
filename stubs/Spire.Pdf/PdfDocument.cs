// Stand-in for Spire.Pdf's PdfDocument (the library is not served): only MergeFiles, which
// smartALF's report printer calls. The merge itself is done by PDFsharp.
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Spire.Pdf
{
    public class PdfDocument
    {
        /// <summary>
        /// Writes one PDF to outputFile that holds all pages of the input files, in the given order.
        /// An existing output file is written over.
        /// </summary>
        public static void MergeFiles(string[] inputFiles, string outputFile)
        {
            using (var output = new PdfSharp.Pdf.PdfDocument())
            {
                foreach (var file in inputFiles)
                {
                    using (var input = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                    {
                        foreach (PdfPage page in input.Pages)
                        {
                            output.AddPage(page);
                        }
                    }
                }
                output.Save(outputFile);
            }
        }
    }
}
