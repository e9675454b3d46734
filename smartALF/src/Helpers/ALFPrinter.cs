/*
 * Turns one test result into a PDF report and either opens it locally or uploads it. PrintReport
 * only shows the patient dialog. CreateHtml, CreateHtml_Revoloud and
 * CreateHtml_CombinedWithRevoloud each load HTML templates from the templates folder next to the
 * assembly and fill their $placeholders through Fill_HtmlString_WithData or
 * Fill_HtmlString_WithData_Revoloud. They then pass the page strings to RenderAndPrintHtml, which
 * prints each page to its own PDF in a headless Chrome driven by PuppeteerSharp and merges the
 * pages with Spire.Pdf into one file in the user's Personal folder. The browser download folder is
 * shared state: the render methods fill it, and Cleanup, scheduled once per process by
 * TriggerCleanup, prunes older browser copies from it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using smartALF.CustomUserControl;
using System.Threading;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Spire.Pdf;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Linq;
using smartALF.ALFSteps;
using System.Text;
using PuppeteerSharp;
using PuppeteerSharp.Media;
using Application = System.Windows.Application;

namespace smartALF.Helpers
{
   /// <summary>
   /// Static helper with no instance state; the only mutable static is the cleanup flag, so every
   /// report run works from the same fixed working folders under LocalApplicationData.
   /// </summary>
   internal static class ALFPrinter
   {
      /// <summary>
      /// HTML fragment for one row of the control list. Fill_HtmlString_WithData copies it once per
      /// control entry and replaces $marginTop, $audiobookTitle, $control_audiobook,
      /// $levelSelection and $control_level in the copy. The constant itself is never changed.
      /// </summary>
      private const string control = "\r\n               <div style=\"margin-top: $marginTop;\">\r\n                  <div style='display: inline-block; font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'>\r\n                      <span style='font-family: \"Open Sans\", Helvetica;font-weight: 400;color: #000000;font-size: 36px;letter-spacing: 0;'>$audiobookTitle</span> <span style=\"font-weight: 700;\">$control_audiobook</span>\r\n                  </div>\r\n                  <div style='display: inline-block; font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #000000; font-size: 48px; letter-spacing: 0; line-height: normal;'> | </div>\r\n                  <div style='display: inline-block; font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'>\r\n                      <span style='font-family: \"Open Sans\", Helvetica;font-weight: 400;color: #000000;font-size: 36px;letter-spacing: 0;'>$levelSelection</span> <span style=\"font-weight: 700;\">$control_level</span>\r\n                  </div>\r\n              </div>";

      /// <summary>
      /// Status icon put into $status_icon when the control list has entries. It is an inline SVG
      /// image in a data URI, so rendering it needs no file or network access.
      /// </summary>
      private const string greenCheck = "<img style=\"width: 58px; height: 43px; display: inline-block; margin-right: 40px;\" src=\"data:image/svg+xml;base64,PHN2ZyB3aWR0aD0iNTkiIGhlaWdodD0iNDQiIHZpZXdCb3g9IjAgMCA1OSA0NCIgZmlsbD0ibm9uZSIgeG1sbnM9Imh0dHA6Ly93d3cudzMub3JnLzIwMDAvc3ZnIj4KPHBhdGggZD0iTTE5Ljc4NjkgNDIuNTkyNEwwLjg1MjkwOCAyMy42NTc0QzAuNTgyMzUxIDIzLjM4NjkgMC4zNjc3MzEgMjMuMDY1NyAwLjIyMTMwNCAyMi43MTIzQzAuMDc0ODc3MiAyMi4zNTg4IC0wLjAwMDQ4ODI4MSAyMS45OCAtMC4wMDA0ODgyODEgMjEuNTk3NEMtMC4wMDA0ODgyODEgMjEuMjE0OCAwLjA3NDg3NzIgMjAuODM2IDAuMjIxMzA0IDIwLjQ4MjVDMC4zNjc3MzEgMjAuMTI5MSAwLjU4MjM1MSAxOS44MDc5IDAuODUyOTA4IDE5LjUzNzRMNC45NzI5MSAxNS40MjM0QzUuMjQzNDEgMTUuMTUyOCA1LjU2NDU2IDE0LjkzODIgNS45MTgwMiAxNC43OTE4QzYuMjcxNDggMTQuNjQ1NCA2LjY1MDMyIDE0LjU3IDcuMDMyOTEgMTQuNTdDNy40MTU1IDE0LjU3IDcuNzk0MzQgMTQuNjQ1NCA4LjE0Nzc5IDE0Ljc5MThDOC41MDEyNSAxNC45MzgyIDguODIyNCAxNS4xNTI4IDkuMDkyOTEgMTUuNDIzNEwyMS44NDY5IDI4LjE3MzRMNDkuMTY2OSAwLjg1MzM5NkM0OS40Mzc0IDAuNTgyODQgNDkuNzU4NiAwLjM2ODIyIDUwLjExMiAwLjIyMTc5M0M1MC40NjU1IDAuMDc1MzY1NyA1MC44NDQzIDAgNTEuMjI2OSAwQzUxLjYwOTUgMCA1MS45ODgzIDAuMDc1MzY1NyA1Mi4zNDE4IDAuMjIxNzkzQzUyLjY5NTMgMC4zNjgyMiA1My4wMTY0IDAuNTgyODQgNTMuMjg2OSAwLjg1MzM5Nkw1Ny40MDU5IDQuOTczNEM1Ny42NzY1IDUuMjQzOSA1Ny44OTExIDUuNTY1MDUgNTguMDM3NSA1LjkxODUxQzU4LjE4MzkgNi4yNzE5NyA1OC4yNTkzIDYuNjUwODEgNTguMjU5MyA3LjAzMzRDNTguMjU5MyA3LjQxNTk4IDU4LjE4MzkgNy43OTQ4MiA1OC4wMzc1IDguMTQ4MjhDNTcuODkxMSA4LjUwMTc0IDU3LjY3NjUgOC44MjI4OSA1Ny40MDU5IDkuMDkzNEwyMy45MDU5IDQyLjU5MzRDMjMuMzU5NSA0My4xMzk0IDIyLjYxODYgNDMuNDQ2IDIxLjg0NjIgNDMuNDQ1OEMyMS4wNzM4IDQzLjQ0NTYgMjAuMzMzIDQzLjEzODYgMTkuNzg2OSA0Mi41OTI0WiIgZmlsbD0iIzIxODMzRSIvPgo8L3N2Zz4K\" />";

      /// <summary>
      /// Status icon put into $status_icon when there are no control entries. It is an HTML
      /// character entity at 40px, so it renders from the font without an image.
      /// </summary>
      private const string redCross = "<span style='font-size:40px; margin-right: 40px;'>&#10060;</span>";

      /// <summary>
      /// Folder that BrowserFetcher downloads Chrome into. Cleanup scans it recursively for *.exe
      /// files, and the render methods search it for chrome.exe. It is computed once per process
      /// from LocalApplicationData.
      /// </summary>
      private static readonly string _path_workingDir_browser = Path.Combine(
         System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), 
         "Solbevo", "smartALF", "Print");
      /// <summary>
      /// Set by TriggerCleanup on its first call, so the cleanup of old browser folders is
      /// scheduled at most once per process, however many reports are printed.
      /// </summary>
      private static bool _wasCleanupDone = false;



      /// <summary>
      /// Starts a report by showing ReportPatientDialogWindow modally over MainScreen.Instance.
      /// When called on the dispatcher thread, it shows the dialog directly and returns early if
      /// has_saved is false. From any other thread it marshals the same dialog through
      /// Dispatcher.Invoke and blocks until the dialog closes; that branch does not read has_saved.
      /// All exceptions, including a null result, go to HandleLocalError and are not passed to the
      /// caller.
      /// </summary>
      public static async Task PrintReport(ResultData result)
      {
         try
         {
            ALFLogger.Log("Start building report - collecting settings data ...");

            // Called before the null check, so even a call that fails on null input still
            // schedules the one-time browser-folder cleanup.
            TriggerCleanup();

            // This throw happens inside the try, so a null result reaches the catch below and is
            // reported through HandleLocalError; the caller's await completes normally.
            if (result == null)
            {
               throw new ArgumentNullException("Result Data");
            }


            // ShowDialog must run on the thread that owns the WPF application. Comparing the
            // dispatcher's thread with the current one picks between calling it directly and
            // marshalling the call.
            if (Application.Current.Dispatcher.Thread == Thread.CurrentThread)
            {
               ReportPatientDialogWindow patientReportWindow = new ReportPatientDialogWindow(result)
               {
                  Owner = MainScreen.Instance,
                  WindowStartupLocation = WindowStartupLocation.CenterOwner
               };
               patientReportWindow.ShowDialog();
               // has_saved is read after ShowDialog returns, that is, after the user has closed
               // the dialog.
               if (!patientReportWindow.has_saved)
               {
                   return;
               }
            }
            else
            {
               // Invoke is synchronous: the calling background thread waits here until the dialog
               // closes on the UI thread.
               Application.Current.Dispatcher.Invoke(() =>
               {
                  ReportPatientDialogWindow patientReportWindow = new ReportPatientDialogWindow(result)
                  {
                     Owner = MainScreen.Instance,
                     WindowStartupLocation = WindowStartupLocation.CenterOwner
                  };
                  patientReportWindow.ShowDialog();
               });
            }
         }
         catch (Exception ex)
         {
            // Reports the failure locally with the context text and swallows it, so callers
            // awaiting PrintReport never see an exception from it.
            await Application.Current.HandleLocalError(ex, "while creating report");
         }
      }

      /// <summary>
      /// Builds the standard two-page report. It clears the printHtml working folder, fills both
      /// page templates with the same result and the same timestamp, writes each filled page to
      /// disk, and hands the in-memory strings to RenderAndPrintHtml with isCombinedReport false.
      /// isForCustomer only reaches the render step, where it picks the file name prefix and upload
      /// versus local open. Any failure is reported through HandleLocalError and is not rethrown.
      /// </summary>
      public static async Task CreateHtml(ResultData result, bool isForCustomer)
      {
         try
         {
            // Captured once, so the date on both pages and the date in the PDF file name come from
            // the same instant, even if the run crosses midnight.
            DateTime now = DateTime.Now;

            ALFLogger.Log("Building report: setting data available - start to generate page html documents ...");

            // Local working folder for the filled HTML pages. The three CreateHtml methods share
            // it, and each run empties it first.
            string workingFolder_html = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                "Solbevo", "smartALF", "printHtml");

            if (!Directory.Exists(workingFolder_html))
            {
               Directory.CreateDirectory(workingFolder_html);
            }

            // Clearing old files is best effort. A locked or undeletable file is only logged, and
            // report generation goes on; the files written below then overwrite same-named
            // leftovers through WriteAllText.
            try
            {
               var oldInternalFiles = Directory.GetFiles(workingFolder_html);
               if(oldInternalFiles != null)
               {
                  foreach(string oldFile in oldInternalFiles)
                  {
                     File.Delete(oldFile);
                  }
               }
            }
            catch (Exception e)
            {
               ALFLogger.Log("ALFPrinter.PrintReport: Error while deleting old internal HTML files: "
                  + e.FullMessage_ForLog());
            }

            // Paths are relative to the folder of the executing assembly, and the order here is
            // the page order of the final PDF.
            string[] reportTemplatePaths = new string[]
            {
                "templates/report_template_page_1.html",
                "templates/report_template_page_2.html",
            };

            // pageIndex numbers the HTML files written to disk, starting at 1; the rendered page
            // order comes from the order of the pages list.
            int pageIndex = 1;
            List<string> pages = new List<string>();
            foreach (string reportTemplatePath in reportTemplatePaths)
            {
               // Resolves each template against the assembly's directory rather than the current
               // working directory, so the lookup does not depend on where the process was
               // started. File.ReadAllText throws if a template is missing, and that throw ends
               // the whole run in the catch below.
               string currentTemplatePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), reportTemplatePath);
               string pageHtml = File.ReadAllText(currentTemplatePath);
               pageHtml = Fill_HtmlString_WithData(pageHtml, result, now);
               // Each filled page is also saved as smartALF_report_1.html, smartALF_report_2.html
               // and so on in printHtml. Rendering uses the strings in pages, not these files.
               string currentPageIndexPath = Path.Combine(workingFolder_html, $"smartALF_report_{pageIndex}.html");
               File.WriteAllText(currentPageIndexPath, pageHtml);
               pages.Add(pageHtml);
               pageIndex += 1;
            }

            ALFLogger.Log("Building report: Html is now rendered, printed and consolidated ...");
            // isCombinedReport is false, so the PDF name is chosen only by isForCustomer.
            await RenderAndPrintHtml(pages, now, isForCustomer, false);
            ALFLogger.Log("Building report: Browser closed - printing finished");
         }
         catch (Exception ex)
         {
            // Any exception, including one wrapped and rethrown by RenderAndPrintHtml, ends up
            // here and is reported, not propagated.
            await Application.Current.HandleLocalError(ex, "while creating report");
         }
      }

      /// <summary>
      /// Same pipeline as CreateHtml, but with a single template filled by
      /// Fill_HtmlString_WithData_Revoloud. It renders through RenderAndPrintHtml with
      /// isCombinedReport false, so the resulting PDF gets the same naming as the standard report.
      /// </summary>
      public static async Task CreateHtml_Revoloud(ResultData result, bool isForCustomer)
      {
         try
         {
            DateTime now = DateTime.Now;
            ALFLogger.Log("Building report Revoloud: setting data available - start to generate page html documents ...");

            string workingFolder_html = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                "Solbevo", "smartALF", "printHtml");

            if (!Directory.Exists(workingFolder_html))
            {
               Directory.CreateDirectory(workingFolder_html);
            }

            try
            {
               var oldInternalFiles = Directory.GetFiles(workingFolder_html);
               if (oldInternalFiles != null)
               {
                  foreach (string oldFile in oldInternalFiles)
                  {
                     File.Delete(oldFile);
                  }
               }
            }
            catch (Exception e)
            {
               ALFLogger.Log("ALFPrinter.PrintReport Revoloud: Error while deleting old internal HTML files: "
                  + e.FullMessage_ForLog());
            }

            // One template, so the loop below runs once and the PDF has one page.
            string[] reportTemplatePaths = new string[]
            {
                "templates/report_template_revoloud.html",
            };

            int pageIndex = 1;
            List<string> pages = new List<string>();
            foreach (string reportTemplatePath in reportTemplatePaths)
            {
               string currentTemplatePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), reportTemplatePath);
               string pageHtml = File.ReadAllText(currentTemplatePath);
               pageHtml = Fill_HtmlString_WithData_Revoloud(pageHtml, result, now);

               // The disk copy is named smartALF_Revoloud_report_1.html. It sits in the same
               // printHtml folder that was just emptied.
               string currentPageIndexPath = Path.Combine(workingFolder_html, $"smartALF_Revoloud_report_{pageIndex}.html");
               File.WriteAllText(currentPageIndexPath, pageHtml);
               pages.Add(pageHtml);
               pageIndex += 1;
            }

            ALFLogger.Log("Building report Revoloud: Html is now rendered, printed and consolidated ...");
            // This goes through the shared RenderAndPrintHtml; RenderAndPrintHtml_Revoloud, with
            // its own revoloud_ naming, is not used by this path.
            await RenderAndPrintHtml(pages, now, isForCustomer, false);
            ALFLogger.Log("Building report Revoloud: Browser closed - printing finished");
         }
         catch (Exception ex)
         {
            await Application.Current.HandleLocalError(ex, "while creating report");
         }
      }

      /// <summary>
      /// Builds one PDF with the two standard pages followed by the single page filled by
      /// Fill_HtmlString_WithData_Revoloud. All three pages share the same timestamp. Passing
      /// isCombinedReport true gives the file the Report_revoloud_ prefix.
      /// </summary>
      public static async Task CreateHtml_CombinedWithRevoloud(ResultData result, bool isForCustomer)
      {
         try
         {
            DateTime now = DateTime.Now;

            ALFLogger.Log("Building combined report: setting data available - start to generate page html documents ...");

            string workingFolder_html = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                "Solbevo", "smartALF", "printHtml");

            if (!Directory.Exists(workingFolder_html))
            {
               Directory.CreateDirectory(workingFolder_html);
            }

            try
            {
               var oldInternalFiles = Directory.GetFiles(workingFolder_html);
               if (oldInternalFiles != null)
               {
                  foreach (string oldFile in oldInternalFiles)
                  {
                     File.Delete(oldFile);
                  }
               }
            }
            catch (Exception e)
            {
               ALFLogger.Log("ALFPrinter.PrintReport: Error while deleting old internal HTML files: "
                  + e.FullMessage_ForLog());
            }

            // Same two templates, in the same order, as in CreateHtml, so the first two pages of
            // the combined PDF match the standard report.
            string[] reportTemplatePathes = new string[]
            {
                "templates/report_template_page_1.html",
                "templates/report_template_page_2.html",
            };

            List<string> pages = new List<string>();
            int pageIndex = 1;
            foreach (string reportTemplatePath in reportTemplatePathes)
            {
               string currentTemplatePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), reportTemplatePath);
               string pageHtml = File.ReadAllText(currentTemplatePath);
               pageHtml = Fill_HtmlString_WithData(pageHtml, result, now);
               string currentPageIndexPath = Path.Combine(workingFolder_html, $"smartALF_report_{pageIndex}.html");
               File.WriteAllText(currentPageIndexPath, pageHtml);
               pages.Add(pageHtml);
               pageIndex += 1;
            }

            // The extra page is loaded and filled outside the loop because it needs a different
            // fill method.
            string revoloudSingleReportTemplatePath = "templates/report_template_revoloud.html";
            string currentRevoloudSingleTemplatePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), revoloudSingleReportTemplatePath);
            string revoloudSingleReportHtml = File.ReadAllText(currentRevoloudSingleTemplatePath);
            revoloudSingleReportHtml = Fill_HtmlString_WithData_Revoloud(revoloudSingleReportHtml, result, now);
            // After the loop pageIndex is 3 for two templates, so this disk copy is
            // smartALF_Revoloud_report_3.html; the number continues the page sequence.
            string currentPageIndexPathRevoloudSingle = Path.Combine(workingFolder_html, $"smartALF_Revoloud_report_{pageIndex}.html");
            File.WriteAllText(currentPageIndexPathRevoloudSingle, revoloudSingleReportHtml);
            // Appended last, so it becomes the final page of the merged PDF.
            pages.Add(revoloudSingleReportHtml);

            ALFLogger.Log("Building combined report: Html is now rendered, printed and consolidated ...");
            // isCombinedReport true takes precedence for the file name. isForCustomer still
            // decides, inside RenderAndPrintHtml, whether the finished file is uploaded or opened.
            await RenderAndPrintHtml(pages, now, isForCustomer, true);
            ALFLogger.Log("Building combined report: Browser closed - printing finished");
         }
         catch (Exception ex)
         {
            await Application.Current.HandleLocalError(ex, "while creating combined report");
         }
      }

      /// <summary>
      /// Prints each HTML string to its own PDF page file and merges them. In order it: picks a
      /// non-existing output name in the Personal folder; empties the Pdfs working folder; makes
      /// sure a Chrome build is downloaded; launches it headless; renders every page with the same
      /// viewport and PDF options; merges the pages into the output; then uploads or opens the
      /// result. The browser is closed in finally. Any exception is wrapped with a fixed prefix and
      /// rethrown for the public callers to report.
      /// </summary>
      private static async Task RenderAndPrintHtml(
         IEnumerable<string> pageHtmls, DateTime now, 
         bool isForCustomer = false, bool isCombinedReport = false)
      {
         try
         {
            ALFLogger.Log("Building report: Creating files and folders.");
            string pdfFileNameBase;
            // Name precedence: combined beats customer, customer beats plain. The date uses a
            // fixed yyyy-MM-dd pattern, for example a plain report for a patient named Doe on the
            // 5th of March 2024 starts as Doe_2024-03-05_smartALF.pdf.
            if (isCombinedReport)
            {
               pdfFileNameBase = $"Report_revoloud_{Settings.patientName}_{now:yyyy-MM-dd}_smartALF.pdf";
            }
            else if (isForCustomer)
            {
               pdfFileNameBase = $"{PrinterLanguage.customerReport.GetText()}_{Settings.patientName}_{now:yyyy-MM-dd}_smartALF.pdf";
            }
            else
            {
               pdfFileNameBase = $"{Settings.patientName}_{now:yyyy-MM-dd}_smartALF.pdf";
            }

            // The final PDF goes straight into the user's Personal folder under the name chosen
            // above, not into a working folder.
            string output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), 
               pdfFileNameBase);

            // Collision loop. The first suffix tried is _1. Trace: Doe_2024-03-05_smartALF.pdf
            // exists, so the name becomes Doe_2024-03-05_smartALF_1.pdf and outputIndex becomes 2.
            // If that also exists, it becomes _2 and outputIndex 3. The loop stops at the first
            // name that does not exist, so existing reports are never overwritten.
            int outputIndex = 1;
            while (File.Exists(output))
            {
               string nextFileName;
               if (isCombinedReport)
               {
                  nextFileName = $"Report_revoloud_{Settings.patientName}_{now:yyyy-MM-dd}_smartALF_{outputIndex}.pdf";
               }
               else if (isForCustomer)
               {
                  nextFileName = $"{PrinterLanguage.customerReport.GetText()}_{Settings.patientName}_{now:yyyy-MM-dd}_smartALF_{outputIndex}.pdf";
               }
               else
               {
                  nextFileName = $"{Settings.patientName}_{now:yyyy-MM-dd}_smartALF_{outputIndex}.pdf";
               }

               output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), nextFileName);

               outputIndex++;
            }

            // Working folder for the per-page PDFs. It is shared with RenderAndPrintHtml_Revoloud,
            // and both write into it as page_1.pdf, page_2.pdf and so on.
            string path_workingDir_pagePdfs = Path.Combine(
               System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
               "Solbevo", "smartALF", "Pdfs");
            CreateDirectory(path_workingDir_pagePdfs);

            // Every file left from an earlier run is deleted before new pages are written, so this
            // run's page_N.pdf files start fresh. DeleteFile waits up to a second per file for the
            // deletion to show.
            string[] currentPagePdfs = Directory.GetFiles(path_workingDir_pagePdfs, "*", SearchOption.TopDirectoryOnly);
            if(currentPagePdfs != null)
            {
               foreach(string pdf in currentPagePdfs)
               {
                  if (!string.IsNullOrWhiteSpace(pdf))
                  {
                     DeleteFile(pdf);
                  }
               }
            }

            // The browser cache folder must exist before BrowserFetcher uses it as CacheDir.
            CreateDirectory(_path_workingDir_browser);
            BrowserFetcher browserFetcher = new BrowserFetcher()
            {
               CacheDir = _path_workingDir_browser
            };
            // DownloadAsync is awaited every run; the search below then looks for chrome.exe
            // anywhere under the cache folder, in any version subfolder.
            await browserFetcher.DownloadAsync();
            string[] chromeExeInstallFilePaths = Directory.GetFiles(_path_workingDir_browser, "chrome.exe", SearchOption.AllDirectories);
            DateTime endTime = DateTime.Now;
            // Polls every 10 ms for up to 30 seconds for chrome.exe to appear; past that the run
            // fails with an exception, which the catch below wraps. The Sleep blocks the current
            // thread during each pause.
            TimeSpan maxWaitTime = TimeSpan.FromSeconds(30);
            while (!chromeExeInstallFilePaths.HasContent())
            {
               Thread.Sleep(10);

               if((DateTime.Now - endTime) > maxWaitTime)
               {
                  throw new Exception($"Download of printing environment still not successful after {maxWaitTime} seconds.");
               }

               chromeExeInstallFilePaths = Directory.GetFiles(_path_workingDir_browser, "chrome.exe", SearchOption.AllDirectories);
            }

            ALFLogger.Log("Building report: Starting browser.");
            // Declared outside the try so the finally can close the browser when launch or
            // printing fails part way.
            IBrowser browser = null;
            try
            {
               // ExecutablePath takes the first chrome.exe found. With several downloaded versions
               // present, which one is first depends on Directory.GetFiles ordering.
               // DefaultViewport null leaves sizing to the explicit SetViewportAsync per page.
               LaunchOptions options = new LaunchOptions
               {
                  Headless = true,
                  DefaultViewport = null,
                  ExecutablePath = chromeExeInstallFilePaths[0],
               };
               browser = await Puppeteer.LaunchAsync(options);
               // One tab is reused for every page; each iteration replaces its content.
               IPage page = await browser.NewPageAsync();

               List<string> pdfPaths = new List<string>();
               int pageNumber = 1;
               // Pages are printed in the enumeration order of pageHtmls, and pdfPaths keeps that
               // order for the merge.
               foreach (string html in pageHtmls)
               {
                  ALFLogger.Log("Building report: Loading page " + pageNumber);

                  // Page files are numbered from 1 per run and overwrite nothing from earlier
                  // runs, because the folder was emptied above.
                  string path = Path.Combine(path_workingDir_pagePdfs, $"page_{pageNumber}.pdf");

                  // Viewport is set before content so layout happens at 2480 by 3508 pixels with
                  // scale factor 1. The Scale of 0.32 below prints that width at about 794 CSS
                  // pixels (2480 × 0.32 = 793.6).
                  await page.SetViewportAsync(new ViewPortOptions { Width = 2480, Height = 3508, DeviceScaleFactor = 1 });
                  // The HTML is set directly as page content, with no file URL, so the page has no
                  // base path; images in it must be inline data URIs or absolute addresses.
                  await page.SetContentAsync(html);
                  // Reads document.fonts.ready and then waits for network idle, so fonts and
                  // remote resources have a chance to load before the PDF is taken.
                  await page.EvaluateExpressionHandleAsync("document.fonts.ready");
                  await page.WaitForNetworkIdleAsync();
                  // Print media emulation is switched on after loading, so print CSS rules apply
                  // when PdfAsync renders.
                  await page.EmulateMediaTypeAsync(MediaType.Print);


                  ALFLogger.Log("Building report: Printing page " + pageNumber);
                  // A4 with 5 mm margins on all sides, backgrounds on (needed for the colored
                  // frequency boxes), and content scaled to 0.32.
                  await page.PdfAsync(path,
                     new PdfOptions
                     {
                        PrintBackground = true,
                        Scale = 0.32M,
                        Format = PaperFormat.A4,
                        MarginOptions = new MarginOptions
                        {
                           Top = "5mm",
                           Bottom = "5mm",
                           Left = "5mm",
                           Right = "5mm"
                        }
                     });
                  pdfPaths.Add(path);

                  pageNumber += 1;
               }
               ALFLogger.Log("Building report: Merging page pdfs.");
               // Spire.Pdf merges the page files in list order into the output path chosen
               // earlier. The page files stay in the Pdfs folder until the next run clears it.
               PdfDocument.MergeFiles(pdfPaths.ToArray(), output);

               ALFLogger.Log("Building report: Opening report.");
               // Customer reports are not opened locally: the merged file is uploaded through the
               // SignalR client on ALFPage.Instance, then the "report" template is sent. Both
               // calls need ALFPage.Instance and its _signalRClient to be set.
               if (isForCustomer)
               {
                  await ALFPage.Instance._signalRClient.UploadReportToServer(output);
                  await ALFPage.Instance._signalRClient.SendTemplate("report");
               }
               else
               {
                  // Local reports are handed to Process.Start with the PDF path, so whatever
                  // handles .pdf files on the machine opens it.
                  Process.Start(output);
               }
            }
            finally
            {
               // The browser is only non-null after LaunchAsync succeeded, so a launch failure
               // does not cause a second failure here.
               if (browser != null)
               {
                  await browser.CloseAsync();
               }
            }
         }
         catch (Exception ex)
         {
            // Every failure, including the download timeout and merge errors, is rethrown wrapped
            // with this prefix; the CreateHtml methods catch it and report it.
            throw new Exception("Printer.RenderAndPrintHtml error: ", ex);
         }
      }


      /// <summary>
      /// Same page-by-page render and merge as RenderAndPrintHtml, with its own naming: revoloud_
      /// after the customer-report label for customer reports, or as the name's prefix otherwise,
      /// and the date formatted with the invariant culture. It shares the Pdfs folder and the
      /// browser cache folder with RenderAndPrintHtml, so both rely on the same download and on the
      /// same page_N.pdf file names.
      /// </summary>
      private static async Task RenderAndPrintHtml_Revoloud(
         IEnumerable<string> pageHtmls, DateTime now, 
         bool isForCustomer = false)
      {
         try
         {
            ALFLogger.Log("Building report: Creating files and folders.");
            // The two branches differ only in the customer-report prefix. Example plain name:
            // revoloud_Doe_2024-03-05_smartALF.pdf.
            string output = "";
            if (isForCustomer)
            {
               output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), PrinterLanguage.customerReport.GetText() + "_revoloud_" + Settings.patientName + "_" + now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "_smartALF.pdf");
            }
            else
            {
               output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "revoloud_" + Settings.patientName + "_" + now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "_smartALF.pdf");
            }

            // Same collision scheme as RenderAndPrintHtml: the first free name among the base, _1,
            // _2 and so on is used, so an existing file is never overwritten.
            int num = 1;
            while (File.Exists(output))
            {
               if (isForCustomer)
               {
                  output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), PrinterLanguage.customerReport.GetText() + "_revoloud_" + Settings.patientName + "_" + now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "_smartALF_" + num + ".pdf");
               }
               else
               {
                  output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "revoloud_" + Settings.patientName + "_" + now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "_smartALF_" + num + ".pdf");
               }
               num++;
            }

            // Same shared Pdfs folder as RenderAndPrintHtml, cleared the same way before new pages
            // are written.
            string path_workingDir_pagePdfs = Path.Combine(
               System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
               "Solbevo", "smartALF", "Pdfs");
            CreateDirectory(path_workingDir_pagePdfs);

            string[] currentPagePdfs = Directory.GetFiles(path_workingDir_pagePdfs, "*", SearchOption.TopDirectoryOnly);
            if (currentPagePdfs != null)
            {
               foreach (string pdf in currentPagePdfs)
               {
                  if (!string.IsNullOrWhiteSpace(pdf))
                  {
                     DeleteFile(pdf);
                  }
               }
            }

            CreateDirectory(_path_workingDir_browser);
            BrowserFetcher browserFetcher = new BrowserFetcher()
            {
               CacheDir = _path_workingDir_browser
            };
            await browserFetcher.DownloadAsync();
            string[] chromeExeInstallFilePaths = Directory.GetFiles(_path_workingDir_browser, "chrome.exe", SearchOption.AllDirectories);
            DateTime endTime = DateTime.Now;
            TimeSpan maxWaitTime = TimeSpan.FromSeconds(30);
            // Same 30-second, 10-millisecond polling for chrome.exe, with a longer failure
            // message.
            while (!chromeExeInstallFilePaths.HasContent())
            {
               Thread.Sleep(10);

               if ((DateTime.Now - endTime) > maxWaitTime)
               {
                  throw new Exception($"Download of printing environment still not successful after {maxWaitTime} seconds. Perhaps try a few minutes later.");
               }

               chromeExeInstallFilePaths = Directory.GetFiles(_path_workingDir_browser, "chrome.exe", SearchOption.AllDirectories);
            }

            ALFLogger.Log("Building report: Starting browser.");
            IBrowser browser = null;
            try
            {
               LaunchOptions options = new LaunchOptions
               {
                  Headless = true,
                  DefaultViewport = null,
                  ExecutablePath = chromeExeInstallFilePaths[0],
               };
               browser = await Puppeteer.LaunchAsync(options);
               IPage page = await browser.NewPageAsync();

               List<string> pdfPaths = new List<string>();
               int pageNumber = 1;
               foreach (string html in pageHtmls)
               {
                  ALFLogger.Log("Building report: Loading page " + pageNumber);

                  string path = Path.Combine(path_workingDir_pagePdfs, $"page_{pageNumber}.pdf");

                  await page.SetViewportAsync(new ViewPortOptions { Width = 2480, Height = 3508, DeviceScaleFactor = 1 });
                  await page.SetContentAsync(html);
                  await page.EvaluateExpressionHandleAsync("document.fonts.ready");
                  await page.WaitForNetworkIdleAsync();
                  await page.EmulateMediaTypeAsync(MediaType.Print);


                  ALFLogger.Log("Building report: Printing page " + pageNumber);
                  await page.PdfAsync(path,
                     new PdfOptions
                     {
                        PrintBackground = true,
                        Scale = 0.32M,
                        Format = PaperFormat.A4,
                        MarginOptions = new MarginOptions
                        {
                           Top = "5mm",
                           Bottom = "5mm",
                           Left = "5mm",
                           Right = "5mm"
                        }
                     });
                  pdfPaths.Add(path);

                  pageNumber += 1;
               }
               ALFLogger.Log("Building report: Merging page pdfs.");
               PdfDocument.MergeFiles(pdfPaths.ToArray(), output);

               ALFLogger.Log("Building report: Opening report.");
               // Same split as RenderAndPrintHtml: upload and send the "report" template for
               // customers, otherwise open the file locally.
               if (isForCustomer)
               {
                  await ALFPage.Instance._signalRClient.UploadReportToServer(output);
                  await ALFPage.Instance._signalRClient.SendTemplate("report");
               }
               else
               {
                  Process.Start(output);
               }
            }
            finally
            {
               if(browser != null)
               {
                  await browser.CloseAsync();
               }
            }
         }
         catch (Exception ex)
         {
            throw new Exception("Printer.RenderAndPrintHtml error: ", ex);
         }
      }





      /// <summary>
      /// Creates the folder if it is missing, then polls every 10 ms for up to one second until
      /// Directory.Exists reports it. On timeout it stops waiting without an error, so callers go
      /// on even if the folder still cannot be seen. An existing folder returns at once.
      /// </summary>
      private static void CreateDirectory(string directoryPath)
      {
         if (!Directory.Exists(directoryPath))
         {
            Directory.CreateDirectory(directoryPath);
            DateTime t1 = DateTime.Now;
            TimeSpan maxWait = TimeSpan.FromSeconds(1);
            // Waits on existence because the next steps in the render methods list and write files
            // in the folder straight away.
            while (!Directory.Exists(directoryPath))
            {
               Thread.Sleep(10);
               if ((DateTime.Now - t1) > maxWait)
               {
                  break;
               }
            }
         }
      }

      /// <summary>
      /// Deletes an existing file, then polls every 10 ms for up to one second until File.Exists is
      /// false. A timeout is silent. File.Delete throwing, for example on a locked file, is not
      /// caught here and reaches the render method's catch.
      /// </summary>
      private static void DeleteFile(string path)
      {
         if (File.Exists(path))
         {
            File.Delete(path);
            DateTime t1 = DateTime.Now;
            TimeSpan maxWait = TimeSpan.FromSeconds(1);
            // The wait lets the next write of a page file with the same name start only after the
            // old one is gone, as far as File.Exists can tell.
            while (File.Exists(path))
            {
               Thread.Sleep(10);
               if ((DateTime.Now - t1) > maxWait)
               {
                  break;
               }
            }
         }
      }


      

      /// <summary>
      /// Fills an html string with data from a ResultData object.
      /// </summary>
      /// <param name="html">The html template which will be filled with data.</param>
      /// <param name="result">The ResultData object which provides the data.</param>
      /// <returns>The given html with data from the ResultData object.</returns>
      private static string Fill_HtmlString_WithData(string html, ResultData result, DateTime now)
      {
         // Fills the two standard page templates. Each placeholder is replaced everywhere it
         // occurs by string.Replace, in the order written, so when one token begins with another,
         // the longer one has to come first. Values come from application settings, the static
         // Settings patient fields, language texts, the logo helper, and result steps 3 to 6. Any
         // exception is wrapped with this method's name.
         try
         {
            // Company Informations
            html = html.Replace("$company_name", Properties.Settings.Default.CompanyName);
            // Settings values are inserted as they are, without HTML encoding, so characters like
            // < or & in company data reach the page as markup.
            html = html.Replace("$company_address", Properties.Settings.Default.CompanyAddress);
            html = html.Replace("$company_phone", Properties.Settings.Default.CompanyPhone);
            html = html.Replace("$company_email", Properties.Settings.Default.CompanyEmail);
            html = html.Replace("$company_web", Properties.Settings.Default.CompanyWeb);
            // The title placeholder starts with "$audiologist", so it is replaced before the name.
            html = html.Replace("$audiologistTitle", PrinterLanguage.audiologistTitle.GetText());
            html = html.Replace("$audiologist", Properties.Settings.Default.SignatureName);

            // Patient Informations
            html = html.Replace("$patient_name", Settings.patientName);
            // Patient fields come from the static Settings class, not from result, so the page
            // shows whichever patient is currently set there.
            html = html.Replace("$accession_number", Settings.accessionNumber);
            html = html.Replace("$sex", Settings.sex);
            html = html.Replace("$age", Settings.age);
            html = html.Replace("$years", PrinterLanguage.years.GetText());
            // "d" is the current culture's short date pattern, so the printed date follows the
            // machine's regional settings, unlike the fixed yyyy-MM-dd in the PDF file name.
            html = html.Replace("$date", now.ToString("d"));

            // Language Texts
            html = html.Replace("$YourALF", PrinterLanguage.yourALF.GetText());
            html = html.Replace("$FullName", PrinterLanguage.fullName.GetText());
            html = html.Replace("$accessionNumberTitle", PrinterLanguage.accessionNumberTitle.GetText());
            html = html.Replace("$basicInfo", PrinterLanguage.basicInfo.GetText());
            html = html.Replace("$testdate", PrinterLanguage.testdate.GetText());
            html = html.Replace("$report", PrinterLanguage.report.GetText());
            html = html.Replace("$thanksForHearingTest", PrinterLanguage.thanksForHearingTest.GetText());
            html = html.Replace("$hearingAidInfo", PrinterLanguage.hearingAidInfo.GetText());
            html = html.Replace("$testedTitle", PrinterLanguage.tested.GetText());
            html = html.Replace("$guideEar", PrinterLanguage.guideEar.GetText());
            html = html.Replace("$anchorComparisonTitle", PrinterLanguage.anchorComparisonTitle.GetText());
            html = html.Replace("$anchorComparisonSignal", PrinterLanguage.anchorComparisonSignal.GetText());
            html = html.Replace("$controlTitle", AlfMainStepLanguage.optionControl.GetText());
            html = html.Replace("$controlText", PrinterLanguage.controlText.GetText());
            html = html.Replace("$appointment", PrinterLanguage.appointment.GetText());
            html = html.Replace("$reminder", PrinterLanguage.reminder.GetText());
            html = html.Replace("$testCorrect", PrinterLanguage.testCorrect.GetText());
            html = html.Replace("$keepTrack", PrinterLanguage.keepTrack.GetText());
            // Step 5's signal duration is inserted verbatim here; the Step 4 duration further down
            // is shortened first.
            html = html.Replace("$signalDuration_step5", result.Step5.SignalDuration);
            html = html.Replace("$playbackDurationTitle_step5", PrinterLanguage.playbackRepeats5.GetText());

            // The logo is always placed 109 pixels high, with a width that keeps the image's
            // aspect ratio. Example: a 400 × 200 logo gives 109 × (400 / 200) = 218.
            double logoWidth = LogoHelper.LogoWidth;
            double logoHeight = LogoHelper.LogoHeight;
            double logoHtmlHeight = 109; // value fit for the html design
            // A LogoHeight of zero would make this division produce infinity or NaN.
            double logoHtmlWidth = logoHtmlHeight * (logoWidth / logoHeight);
            html = html.Replace("$logo_height", logoHtmlHeight.ToString());
            html = html.Replace("$logo_width", logoHtmlWidth.ToString());
            // Builds a full data URI, with the data:image/ prefix and the file extension as
            // subtype, so the template can use $logo_base64 directly as an image source.
            string logoBase64 = "data:image/" + LogoHelper.LogoFileExtension + ";base64," +
                Convert.ToBase64String(LogoHelper.LogoFileContent);
            html = html.Replace("$logo_base64", logoBase64);

            // ALF TEST
            string anchorsTested = "";

            // Builds the list of anchor frequencies. The first entry has no leading separator;
            // each later one starts with " | ". Example: AnchorFrequencies 500 and 1000 give the
            // anchor label with 1 and "500 Hz", then " | ", the label with 2 and "1000 Hz". With
            // an empty list only the playback part below is added.
            for (int i = 0; i < Settings.AnchorFrequencies.Count; i++)
            {
               if (i == 0)
               {
                  anchorsTested += $"<span style='font-family: \"Open Sans\", Helvetica;font-weight: 400;color: #000000;font-size: 36px;letter-spacing: 0;'>{AlfMainStepLanguage.testingAnchor.GetText()} {(i + 1)}: </span>\n<span style=\"font - weight: 700; \">{Settings.AnchorFrequencies[i]} Hz </span>";
               }
               else
               {
                  anchorsTested += $"<span style='font-family: \"Open Sans\", Helvetica;font-weight: 400;color: #000000;font-size: 36px;letter-spacing: 0;'> | {AlfMainStepLanguage.testingAnchor.GetText()} {(i + 1)}: </span>\n<span style=\"font - weight: 700; \">{Settings.AnchorFrequencies[i]} Hz </span>";
               }
            }
            {
               // Cuts the Step 4 duration before the localized seconds word and drops the
               // character just before it. Example: "3 seconds" with ButtonSecond "seconds" gives
               // index 2, Substring(0, 1) = "3", and Trim leaves "3". If the word is absent the
               // text is only trimmed.
               string step4_signalDuration = result.Step4.SignalDuration;
               string stepDurationSplitString = AlfStepFourLanguage.ButtonSecond.GetText();
               int stepDurationSplitIndex = step4_signalDuration.IndexOf(stepDurationSplitString);
               if (stepDurationSplitIndex >= 0)
               {
                  step4_signalDuration = step4_signalDuration.Substring(0, stepDurationSplitIndex - 1);
               }
               step4_signalDuration = step4_signalDuration.Trim();

               // The Step 4 duration is appended to the anchor line after a separator, with the
               // playbackRepeats5 label in front of it.
               anchorsTested += "<span style='font-family: \"Open Sans\", Helvetica;font-weight: 400;color: #000000;font-size: 36px;letter-spacing: 0;'> | "
                               + $"{PrinterLanguage.playbackRepeats5.GetText()} {step4_signalDuration}"
                               + "</span>";
            }
            html = html.Replace("$anchorsTested", anchorsTested);

            // Other Informations
            html = html.Replace("$ear_left_image", GetFileContent($"ear_left.base64.txt"));
            // The same CurrentDevice value goes into both the left and the right device
            // placeholder.
            html = html.Replace("$left_device", result.General.CurrentDevice);
            // The ear images are read as text from templates/ear_right.base64.txt and
            // ear_left.base64.txt through GetFileContent, which throws with the path if either
            // file is missing.
            html = html.Replace("$ear_right_image", GetFileContent("ear_right.base64.txt"));
            html = html.Replace("$right_device", result.General.CurrentDevice);
            html = html.Replace("$guiding_ear", result.Step3.GuidingEar);

            // Recommendation
            StringBuilder stringBuilder = new StringBuilder();
            // The control list is built only when ControlAudiobook has content. The loop then runs
            // over ControlLevel and indexes ControlAudiobook by the same i, so ControlAudiobook
            // needs at least as many entries as ControlLevel.
            if(result.Step6.ControlAudiobook.HasContent())
            {
               for (int i = 0; i < result.Step6.ControlLevel.Count; i++)
               {
                  // Only the first row gets a 40px top margin, which separates the list from what
                  // comes before it; later rows sit directly under each other.
                  string marginTop = i == 0 ? "40px" : "0px";
                  string temp = control
                      .Replace("$marginTop", marginTop)
                      .Replace("$audiobookTitle", PrinterLanguage.audiobookTitle.GetText())
                      .Replace("$control_audiobook", result.Step6.ControlAudiobook[i])
                      .Replace("$levelSelection", PrinterLanguage.levelSelection.GetText())
                      .Replace("$control_level", result.Step6.ControlLevel[i]);
                  stringBuilder.AppendLine(temp);
               }
               // Filled rows, the green check and the "done" text are inserted together, so status
               // and list always agree.
               html = html.Replace("$controlList", stringBuilder.ToString());
               html = html.Replace("$status_icon", greenCheck);
               html = html.Replace("$done", PrinterLanguage.done.GetText());
            }
            else
            {
               // Without control entries all three placeholders are still replaced: the list is
               // emptied and the red cross with "not done" text is shown, so no raw token is left.
               html = html.Replace("$controlList", "");
               html = html.Replace("$status_icon", redCross);
               html = html.Replace("$done", PrinterLanguage.notdone.GetText());
            }

            // Frequency comparison
            string cuContent = "";
            // These flags record whether any anchor-comparison block was produced. They later
            // decide the section headings and whether the marked expanded/reduced part stays.
            bool expandedContentPresent = false;
            bool reducedContentPresent = false;

            string greenHexColor;
            {
               // The colors come from WPF application resources, so the report uses the same green
               // and red as the UI. FindResource throws if a key is missing, and the cast needs a
               // SolidColorBrush. Alpha is dropped; for example R=16, G=200, B=32 becomes
               // "#10C820".
               var greenResource = (SolidColorBrush)Application.Current.FindResource("CustomGreenColor");
               greenHexColor = $"#{greenResource.Color.R:X2}{greenResource.Color.G:X2}{greenResource.Color.B:X2}";
            }
            string redHexColor;
            {
               var redResource = (SolidColorBrush)Application.Current.FindResource("CustomRedColor");
               redHexColor = $"#{redResource.Color.R:X2}{redResource.Color.G:X2}{redResource.Color.B:X2}";
            }


            // 15 KU
            if (result.Step4.MadeTests_15_KU_expanded.Any(part => part.UsedFrequencies.Count > 0))
            {
               // Setting the flag here, before the loop, is enough: the Any check above has proven
               // at least one part produces a row.
               expandedContentPresent = true;

               // Block header for the 15 level with the quiet label, followed by an opening
               // wrapper div that the "</div>" after the loop closes.
               cuContent += "<div style=\"margin-top: 40px; margin-left: 134px;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.quiet.GetText() +" " + PrinterLanguage.cu.GetText() + " 15 </div></div>" +
                  "<div style=\"margin-left: 134px; margin-top: 50px;\">";
               // Parts without used frequencies are skipped, so only anchors that produced results
               // get a row.
               foreach (var part in result.Step4.MadeTests_15_KU_expanded)
               {
                  if (part.UsedFrequencies.Count > 0)
                  {
                     // Each row opens with a grey box for the anchor frequency and a "vs." label;
                     // the frequency boxes follow in the same flex row.
                     cuContent += "<div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 162px; height: 65px; top: 0; left: 0; background-color: #707070; text-align: center; justify-content: center; border-radius: 9%;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #ffffff; font-size: 32px; letter-spacing: 0; line-height: 65px; text-align: center; justify-content: center;'>" + part.AnchorFrequency + " Hz</div></div><div style='margin-left: 1%; display: inline-block; font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #707070; font-size: 36px; letter-spacing: 0; line-height: 65px;'>vs.</div>";
                     // Counts the boxes in the current row, with the anchor counting as 1. A break
                     // comes when the count passes 10. The first row holds the anchor and 10
                     // frequency boxes (count 2 to 11). After a break the count restarts at 0 and
                     // the new row begins with a 230px spacer, so later rows hold 11 boxes (count
                     // 1 to 11).
                     int newLineCount = 1;

                     // With ShowAllFrequenciesInReport every frequency of the part is shown, green
                     // when it is in UsedFrequencies and red otherwise; without it only used ones
                     // are shown, all green.
                     if (Properties.Settings.Default.ShowAllFrequenciesInReport)
                     {
                        foreach (string frequency in part.AllFrequencies)
                        {
                           newLineCount++;
                           string color;
                           // Contains matches the frequency strings exactly, so a used frequency
                           // formatted differently from its AllFrequencies entry would be drawn
                           // red.
                           if (part.UsedFrequencies.Contains(frequency))
                           {
                              color = greenHexColor;
                           }
                           else
                           {
                              color = redHexColor;
                           }
                           cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                           // The row break closes the current flex row and opens a new one with a
                           // 230px spacer in place of the anchor and "vs.", so wrapped boxes line
                           // up under the first frequency box.
                           if (newLineCount > 10)
                           {
                              newLineCount = 0;
                              cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                           }
                        }
                     }
                     else
                     {
                        foreach (string frequency in part.UsedFrequencies)
                        {
                           newLineCount++;
                           cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                           if (newLineCount > 10)
                           {
                              newLineCount = 0;
                              cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                           }
                        }

                     }

                     // Closes the row the part opened, or the last row a break opened, so every
                     // part leaves balanced row divs.
                     cuContent += "</div>";
                  }
               }
               cuContent += "</div>";
            }
            // Replaced even when empty, which removes the token when no part had results.
            html = html.Replace("$leise_frequencies_expanded", cuContent);

            // 25 KU
            cuContent = "";
            // Same block structure as for the 15 level, with the medium label and 25, going into
            // $mittel_frequencies_expanded.
            if (result.Step4.MadeTests_25_KU_expanded.Any(part => part.UsedFrequencies.Count > 0))
            {
               expandedContentPresent = true;

               cuContent += "<div style=\"margin-top: 40px; margin-left: 134px;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.medium.GetText() + " " + PrinterLanguage.cu.GetText() + " 25 </div><p style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'></div>" +
                  "<div style=\"margin-left: 134px; margin-top: 50px;\">";
               foreach (var part in result.Step4.MadeTests_25_KU_expanded)
               {
                  if (part.UsedFrequencies.Count > 0)
                  {
                     cuContent += "<div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 162px; height: 65px; top: 0; left: 0; background-color: #707070; text-align: center; justify-content: center; border-radius: 9%;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #ffffff; font-size: 32px; letter-spacing: 0; line-height: 65px; text-align: center; justify-content: center;'>" + part.AnchorFrequency + " Hz</div></div><div style='margin-left: 1%; display: inline-block; font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #707070; font-size: 36px; letter-spacing: 0; line-height: 65px;'>vs.</div>";
                     int newLineCount = 1;
                     if (Properties.Settings.Default.ShowAllFrequenciesInReport)
                     {
                        foreach (string frequency in part.AllFrequencies)
                        {
                           newLineCount++;
                           string color;
                           if (part.UsedFrequencies.Contains(frequency))
                           {
                              color = greenHexColor;
                           }
                           else
                           {
                              color = redHexColor;
                           }
                           cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                           if (newLineCount > 10)
                           {
                              newLineCount = 0;
                              cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                           }
                        }
                     }
                     else
                     {
                        foreach (string frequency in part.UsedFrequencies)
                        {
                           newLineCount++;
                           cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                           if (newLineCount > 10)
                           {
                              newLineCount = 0;
                              cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                           }
                        }
                     }
                     cuContent += "</div>";
                  }
               }
               cuContent += "</div>";
            }
            html = html.Replace("$mittel_frequencies_expanded", cuContent);

            // 35 KU
            cuContent = "";
            // Same block structure again, with the loud label and 35, going into
            // $laut_frequencies_expanded.
            if (result.Step4.MadeTests_35_KU_expanded.Any(part => part.UsedFrequencies.Count > 0))
            {
               expandedContentPresent = true;

               cuContent += "<div style=\"margin-top: 40px; margin-left: 134px;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.loud.GetText() + " " + PrinterLanguage.cu.GetText() + " 35 </div></div>" +
                  "<div style=\"margin-left: 134px; margin-top: 50px;\">";
               foreach (var part in result.Step4.MadeTests_35_KU_expanded)
               {
                  if (part.UsedFrequencies.Count > 0)
                  {
                     cuContent += "<div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 162px; height: 65px; top: 0; left: 0; background-color: #707070; text-align: center; justify-content: center; border-radius: 9%;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #ffffff; font-size: 32px; letter-spacing: 0; line-height: 65px; text-align: center; justify-content: center;'>" + part.AnchorFrequency + " Hz</div></div><div style='margin-left: 1%; display: inline-block; font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #707070; font-size: 36px; letter-spacing: 0; line-height: 65px;'>vs.</div>";
                     int newLineCount = 1;
                     if (Properties.Settings.Default.ShowAllFrequenciesInReport)
                     {
                        foreach (string frequency in part.AllFrequencies)
                        {
                           newLineCount++;
                           string color;
                           if (part.UsedFrequencies.Contains(frequency))
                           {
                              color = greenHexColor;
                           }
                           else
                           {
                              color = redHexColor;
                           }
                           cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                           if (newLineCount > 10)
                           {
                              newLineCount = 0;
                              cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                           }
                        }
                     }
                     else
                     {
                        foreach (string frequency in part.UsedFrequencies)
                        {
                           newLineCount++;
                           cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                           if (newLineCount > 10)
                           {
                              newLineCount = 0;
                              cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                           }
                        }
                     }
                     cuContent += "</div>";
                  }
               }
               cuContent += "</div>";
            }
            html = html.Replace("$laut_frequencies_expanded", cuContent);


            // Revoloud modes
            #region Revoloud modes
            if (ALFPage.Instance._hasTwoFrequencyModes)
            {
               // 15 KU
               cuContent = "";
               // The reduced blocks are built only when ALFPage.Instance._hasTwoFrequencyModes is
               // true; they use the same layout and wrapping as the expanded ones, but read the
               // _reduced test lists and set reducedContentPresent.
               if (result.Step4.MadeTests_15_KU_reduced.Any(part => part.UsedFrequencies.Count > 0))
               {
                  reducedContentPresent = true;

                  cuContent += "<div style=\"margin-top: 40px; margin-left: 134px;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.quiet.GetText() + " " + PrinterLanguage.cu.GetText() + " 15 </div></div>" +
                     "<div style=\"margin-left: 134px; margin-top: 50px;\">";
                  foreach (var part in result.Step4.MadeTests_15_KU_reduced)
                  {
                     if (part.UsedFrequencies.Count > 0)
                     {
                        cuContent += "<div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 162px; height: 65px; top: 0; left: 0; background-color: #707070; text-align: center; justify-content: center; border-radius: 9%;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #ffffff; font-size: 32px; letter-spacing: 0; line-height: 65px; text-align: center; justify-content: center;'>" + part.AnchorFrequency + " Hz</div></div><div style='margin-left: 1%; display: inline-block; font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #707070; font-size: 36px; letter-spacing: 0; line-height: 65px;'>vs.</div>";
                        int newLineCount = 1;
                        if (Properties.Settings.Default.ShowAllFrequenciesInReport)
                        {
                           foreach (string frequency in part.AllFrequencies)
                           {
                              newLineCount++;
                              string color;
                              if (part.UsedFrequencies.Contains(frequency))
                              {
                                 color = greenHexColor;
                              }
                              else
                              {
                                 color = redHexColor;
                              }
                              cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                              if (newLineCount > 10)
                              {
                                 newLineCount = 0;
                                 cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                              }
                           }
                        }
                        else
                        {
                           foreach (string frequency in part.UsedFrequencies)
                           {
                              newLineCount++;
                              cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                              if (newLineCount > 10)
                              {
                                 newLineCount = 0;
                                 cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                              }
                           }
                        }
                        cuContent += "</div>";
                     }
                  }
                  cuContent += "</div>";
               }
               html = html.Replace("$leise_frequencies_reduced", cuContent);

               // 25 KU
               cuContent = "";
               if (result.Step4.MadeTests_25_KU_reduced.Any(part => part.UsedFrequencies.Count > 0))
               {
                  reducedContentPresent = true;

                  cuContent += "<div style=\"margin-top: 40px; margin-left: 134px;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.medium.GetText() + " " + PrinterLanguage.cu.GetText() + " 25 </div><p style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'></div>" +
                     "<div style=\"margin-left: 134px; margin-top: 50px;\">";
                  foreach (var part in result.Step4.MadeTests_25_KU_reduced)
                  {
                     if (part.UsedFrequencies.Count > 0)
                     {
                        cuContent += "<div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 162px; height: 65px; top: 0; left: 0; background-color: #707070; text-align: center; justify-content: center; border-radius: 9%;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #ffffff; font-size: 32px; letter-spacing: 0; line-height: 65px; text-align: center; justify-content: center;'>" + part.AnchorFrequency + " Hz</div></div><div style='margin-left: 1%; display: inline-block; font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #707070; font-size: 36px; letter-spacing: 0; line-height: 65px;'>vs.</div>";
                        int newLineCount = 1;
                        if (Properties.Settings.Default.ShowAllFrequenciesInReport)
                        {
                           foreach (string frequency in part.AllFrequencies)
                           {
                              newLineCount++;
                              string color;
                              if (part.UsedFrequencies.Contains(frequency))
                              {
                                 color = greenHexColor;
                              }
                              else
                              {
                                 color = redHexColor;
                              }
                              cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                              if (newLineCount > 10)
                              {
                                 newLineCount = 0;
                                 cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                              }
                           }
                        }
                        else
                        {
                           foreach (string frequency in part.UsedFrequencies)
                           {
                              newLineCount++;
                              cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                              if (newLineCount > 10)
                              {
                                 newLineCount = 0;
                                 cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                              }
                           }
                        }
                        cuContent += "</div>";
                     }
                  }
                  cuContent += "</div>";
               }
               html = html.Replace("$mittel_frequencies_reduced", cuContent);

               // 35 KU
               cuContent = "";
               if (result.Step4.MadeTests_35_KU_reduced.Any(part => part.UsedFrequencies.Count > 0))
               {
                  reducedContentPresent = true;

                  cuContent += "<div style=\"margin-top: 40px; margin-left: 134px;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.loud.GetText() + " " + PrinterLanguage.cu.GetText() + " 35 </div></div>" +
                     "<div style=\"margin-left: 134px; margin-top: 50px;\">";
                  foreach (var part in result.Step4.MadeTests_35_KU_reduced)
                  {
                     if (part.UsedFrequencies.Count > 0)
                     {
                        cuContent += "<div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 162px; height: 65px; top: 0; left: 0; background-color: #707070; text-align: center; justify-content: center; border-radius: 9%;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #ffffff; font-size: 32px; letter-spacing: 0; line-height: 65px; text-align: center; justify-content: center;'>" + part.AnchorFrequency + " Hz</div></div><div style='margin-left: 1%; display: inline-block; font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #707070; font-size: 36px; letter-spacing: 0; line-height: 65px;'>vs.</div>";
                        int newLineCount = 1;
                        if (Properties.Settings.Default.ShowAllFrequenciesInReport)
                        {
                           foreach (string frequency in part.AllFrequencies)
                           {
                              newLineCount++;
                              string color;
                              if (part.UsedFrequencies.Contains(frequency))
                              {
                                 color = greenHexColor;
                              }
                              else
                              {
                                 color = redHexColor;
                              }
                              cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                              if (newLineCount > 10)
                              {
                                 newLineCount = 0;
                                 cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                              }
                           }
                        }
                        else
                        {
                           foreach (string frequency in part.UsedFrequencies)
                           {
                              newLineCount++;
                              cuContent += "<div style=\"margin-left: 1%; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                              if (newLineCount > 10)
                              {
                                 newLineCount = 0;
                                 cuContent += "</div> <div style=\"width: 100%; display: flex; flex-direction: row; margin-top: 30px\"><div style=\"display: inline-block; width: 230px; height: 65px;\"></div>";
                              }
                           }
                        }
                        cuContent += "</div>";
                     }
                  }
                  cuContent += "</div>";
               }
               // Each reduced placeholder is replaced even when its block is empty.
               html = html.Replace("$laut_frequencies_reduced", cuContent);
            }
            else
            {
               // In single-mode the reduced tokens are still blanked, so they never appear as raw
               // text in the printed page.
               html = html.Replace("$laut_frequencies_reduced", "");
               html = html.Replace("$leise_frequencies_reduced", "");
               html = html.Replace("$mittel_frequencies_reduced", "");
            }
            #endregion


            // An empty heading when no expanded block was produced; otherwise the frequencyBands
            // text filled with the count of _frequencies_expanded on ALFPage.Instance.
            if (!expandedContentPresent)
            {
               html = html.Replace("$anchorComparisonExpandedFrequencies", "");
            }
            else
            {
               // The count comes from ALFPage.Instance, not from result, so the heading reflects
               // the frequency set currently loaded there.
               html = html.Replace(
                  "$anchorComparisonExpandedFrequencies",
                  AlfPageLanguage.frequencyBands.GetText()
                  .FormatWith(ALFPage.Instance._frequencies_expanded.Count));
            }

            // Same rule for the reduced heading, using the count of _frequencies_reduced.
            if (!reducedContentPresent)
            {
               html = html.Replace("$anchorComparisonReducedFrequencies", "");
            }
            else
            {
               html = html.Replace(
                  "$anchorComparisonReducedFrequencies",
                  AlfPageLanguage.frequencyBands.GetText()
                  .FormatWith(ALFPage.Instance._frequencies_reduced.Count));
            }

            // The part between the REMOVE markers is kept only when both expanded and reduced
            // blocks have content; otherwise it is cut out, markers included.
            if (!(expandedContentPresent && reducedContentPresent))
            {
               // Remove expanded/reduced part
               int startTagIndex = html.IndexOf("<!--REMOVE_START-->");
               // Example: start marker at 100 and end marker at 400 give endTagIndex 400 + 17 =
               // 417, and Remove cuts 317 characters from index 100.
               int endTagIndex = html.IndexOf("<!--REMOVE_END-->") + "<!--REMOVE_END-->".Length;
               // Removal is skipped when the start marker is missing or the computed end is not
               // after it.
               if (startTagIndex >= 0 && endTagIndex > startTagIndex)
               {
                  html = html.Remove(startTagIndex, endTagIndex - startTagIndex);
               }
            }



            // Binaural signal
            string binauralTitle = "";
            // The binaural heading block shows two explanation paragraphs and a line with Step 5's
            // play pattern and signal duration; all of them are inserted without HTML encoding.
            binauralTitle += "<div style=\"margin-left: 134px; margin-top: 80px;\"><div><div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 48px; letter-spacing: 0; line-height: normal;'>" 
               + AlfMainStepLanguage.optionBinaural.GetText() + "</div><div><p style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #707070; font-size: 36px; letter-spacing: 0; line-height: normal; margin-top: 40px;'>"
               + PrinterLanguage.explanationBinaural_1.GetText() + "</p><p style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #707070; font-size: 36px; letter-spacing: 0; line-height: normal;'>"
               + PrinterLanguage.explanationBinaural_2.GetText() + "</p></div></div><p style='font-family: \"Open Sans\", Helvetica; font-weight: 400; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal; margin-top: 40px; margin-bottom: 40px;'><span style='font-family: \"Open Sans\", Helvetica;font-weight: 400;color: #000000;font-size: 36px;letter-spacing: 0;'>" + PrinterLanguage.playPattern.GetText() + ":</span> <span style=\"font-weight: 700;\">" + result.Step5.PlayPattern_Binaural + "</span> <span style='font-family: \"Open Sans\", Helvetica;font-weight: 400;color: #000000;font-size: 36px;letter-spacing: 0;'>" + PrinterLanguage.playbackRepeats5.GetText() + "</span> <span style=\"font-weight: 700;\">" + result.Step5.SignalDuration + "</span></p>";
            html = html.Replace("$binaural_title", binauralTitle);

            // The two flags are reset and reused for the binaural headings, so they no longer
            // describe the anchor-comparison blocks above.
            cuContent = "";
            expandedContentPresent = false;
            reducedContentPresent = false;
            // 15 KU last signal freq
            if (result.Step5.UsedFrequencies_15KU_expanded.HasContent())
            {
               // Each of the three levels adds its own header and boxes only when its used list
               // has content. The boxes flow inline without row counting, so the page width alone
               // decides wrapping.
               expandedContentPresent = true;

               cuContent += "<div style=\"margin-top: 40px;\"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.quiet.GetText() + " " + PrinterLanguage.cu.GetText() + " 15 </div></div>";

               // Same show-all rule as above: all frequencies colored by membership in the used
               // list, or only used ones in green.
               if (Properties.Settings.Default.ShowAllFrequenciesInReport)
               {
                  foreach (string frequency in result.Step5.AllFrequencies_15KU_expanded)
                  {
                     string color;
                     if (result.Step5.UsedFrequencies_15KU_expanded.Contains(frequency))
                     {
                        color = greenHexColor;
                     }
                     else
                     {
                        color = redHexColor;
                     }
                     cuContent += "<div style=\"margin-right: 1%;  margin-top: 40px; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                  }
               }
               else
               {
                  foreach (string frequency in result.Step5.UsedFrequencies_15KU_expanded)
                  {
                     cuContent += "<div style=\"margin-right: 1%;  margin-top: 40px; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                  }
               }
            }

            // 25 KU last signal freq
            if (result.Step5.UsedFrequencies_25KU_expanded.HasContent())
            {
               expandedContentPresent = true;

               cuContent += "<div style=\"margin-top: 40px; \"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.medium.GetText() + " " + PrinterLanguage.cu.GetText() + " 25 </div></div>";

               if (Properties.Settings.Default.ShowAllFrequenciesInReport)
               {
                  foreach (string frequency in result.Step5.AllFrequencies_25KU_expanded)
                  {
                     string color;
                     if (result.Step5.UsedFrequencies_25KU_expanded.Contains(frequency))
                     {
                        color = greenHexColor;
                     }
                     else
                     {
                        color = redHexColor;
                     }
                     cuContent += "<div style=\"margin-right: 1%; margin-top: 40px; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                  }
               }
               else
               {
                  foreach (string frequency in result.Step5.UsedFrequencies_25KU_expanded)
                  {
                     cuContent += "<div style=\"margin-right: 1%; margin-top: 40px; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                  }
               }
            }

            // 35 KU last signal freq
            if (result.Step5.UsedFrequencies_35KU_expanded.HasContent())
            {
               expandedContentPresent = true;

               cuContent += "<div style=\"margin-top: 40px; \"><div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.loud.GetText() + " " + PrinterLanguage.cu.GetText() + " 35 </div></div>";

               if (Properties.Settings.Default.ShowAllFrequenciesInReport)
               {
                  foreach (string frequency in result.Step5.AllFrequencies_35KU_expanded)
                  {
                     string color;
                     if (result.Step5.UsedFrequencies_35KU_expanded.Contains(frequency))
                     {
                        color = greenHexColor;
                     }
                     else
                     {
                        color = redHexColor;
                     }
                     cuContent += "<div style=\"margin-right: 1%;  margin-top: 40px; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                  }
               }
               else
               {
                  foreach (string frequency in result.Step5.UsedFrequencies_35KU_expanded)
                  {
                     cuContent += "<div style=\"margin-right: 1%;  margin-top: 40px; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                  }
               }
            }
            // This "</div>" is appended even when no level added anything, so
            // $binaural_frequencies_expanded is never replaced by an empty string.
            cuContent += "</div>";
            html = html.Replace("$binaural_frequencies_expanded", cuContent);



            // 15 KU last signal freq - REDUCED
            cuContent = "";
            // Reduced binaural frequencies follow only in two-mode setups; the wrapper div opened
            // here gives all three levels the 134px left margin and is closed at the end.
            if (ALFPage.Instance._hasTwoFrequencyModes)
            {
               cuContent += "<div style='margin-left:134px'>";
               // Unlike the expanded section, each level here opens a margin-top div and closes it
               // after its header, so the boxes sit under it inside the outer wrapper.
               if (result.Step5.UsedFrequencies_15KU_reduced.HasContent())
               {
                  reducedContentPresent = true;
                  cuContent += "<div style=\"margin-top:40px\">";

                  cuContent += "<div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.quiet.GetText() + " " + PrinterLanguage.cu.GetText() + " 15 </div></div>";

                  if (Properties.Settings.Default.ShowAllFrequenciesInReport)
                  {
                     foreach (string frequency in result.Step5.AllFrequencies_15KU_reduced)
                     {
                        string color;
                        if (result.Step5.UsedFrequencies_15KU_reduced.Contains(frequency))
                        {
                           color = greenHexColor;
                        }
                        else
                        {
                           color = redHexColor;
                        }
                        cuContent += "<div style=\"margin-right: 1%;  margin-top: 40px; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                     }
                  }
                  else
                  {
                     foreach (string frequency in result.Step5.UsedFrequencies_15KU_reduced)
                     {
                        cuContent += "<div style=\"margin-right: 1%;  margin-top: 40px; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                     }
                  }
               }

               // 25 KU last signal freq -REDUCED
               if (result.Step5.UsedFrequencies_25KU_reduced.HasContent())
               {
                  reducedContentPresent = true;
                  cuContent += "<div style=\"margin-top:40px\">";
                  cuContent += "<div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.medium.GetText() + " " + PrinterLanguage.cu.GetText() + " 25 </div></div>";

                  if (Properties.Settings.Default.ShowAllFrequenciesInReport)
                  {
                     foreach (string frequency in result.Step5.AllFrequencies_25KU_reduced)
                     {
                        string color;
                        if (result.Step5.UsedFrequencies_25KU_reduced.Contains(frequency))
                        {
                           color = greenHexColor;
                        }
                        else
                        {
                           color = redHexColor;
                        }
                        cuContent += "<div style=\"margin-right: 1%; margin-top: 40px; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                     }
                  }
                  else
                  {
                     foreach (string frequency in result.Step5.UsedFrequencies_25KU_reduced)
                     {
                        cuContent += "<div style=\"margin-right: 1%; margin-top: 40px; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                     }
                  }
               }

               // 35 KU last signal freq - REDUCED
               if (result.Step5.UsedFrequencies_35KU_reduced.HasContent())
               {
                  reducedContentPresent = true;
                  cuContent += "<div style=\"margin-top:40px\">";
                  cuContent += "<div style='font-family: \"Open Sans\", Helvetica; font-weight: 700; color: #000000; font-size: 36px; letter-spacing: 0; line-height: normal;'> " + CommonLangauge.loud.GetText() + " " + PrinterLanguage.cu.GetText() + " 35 </div></div>";

                  if (Properties.Settings.Default.ShowAllFrequenciesInReport)
                  {
                     foreach (string frequency in result.Step5.AllFrequencies_35KU_reduced)
                     {
                        string color;
                        if (result.Step5.UsedFrequencies_35KU_reduced.Contains(frequency))
                        {
                           color = greenHexColor;
                        }
                        else
                        {
                           color = redHexColor;
                        }
                        cuContent += "<div style=\"margin-right: 1%;  margin-top: 40px; display: inline-block; background-color: " + color + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                     }
                  }
                  else
                  {
                     foreach (string frequency in result.Step5.UsedFrequencies_35KU_reduced)
                     {
                        cuContent += "<div style=\"margin-right: 1%;  margin-top: 40px; display: inline-block; background-color: " + greenHexColor + "; width: 162px; height: 65px; top: 0; left: 242px; border-radius: 9%;\"><div style='text-align: center; font-family: \"Open Sans\", Helvetica; font-weight: 400;color: #ffffff;font-size: 32px;letter-spacing: 0;line-height: 65px;'>" + frequency + " Hz</div></div>";
                     }
                  }
               }

               // Closes the 134px wrapper even when no reduced level had content, so in two-mode
               // setups the placeholder gets at least the empty wrapper.
               cuContent += "</div>";
               html = html.Replace("$binaural_frequencies_reduced", cuContent);
            }
            else
            {
               // In single-mode the reduced binaural token is blanked instead.
               html = html.Replace("$binaural_frequencies_reduced", "");
            }
            



            // Binaural headings follow the same rule as the anchor-comparison ones, but read the
            // flags set by the binaural blocks.
            if (!expandedContentPresent)
            {
               html = html.Replace("$binauralExpandedFrequencies", "");
            }
            else
            {
               html = html.Replace(
                  "$binauralExpandedFrequencies",
                  AlfPageLanguage.frequencyBands.GetText()
                  .FormatWith(ALFPage.Instance._frequencies_expanded.Count));
            }

            if (!reducedContentPresent)
            {
               html = html.Replace("$binauralReducedFrequencies", "");
            }
            else
            {
               html = html.Replace(
                  "$binauralReducedFrequencies",
                  AlfPageLanguage.frequencyBands.GetText()
                  .FormatWith(ALFPage.Instance._frequencies_reduced.Count));
            }


            // Tokens not handled above are left as they are in the returned HTML.
            return html;
         }
         catch (Exception ex)
         {
            // Wraps any failure, keeping the original as the inner exception; the CreateHtml
            // methods' catch reports it.
            throw new Exception("Printer.Fill_HtmlString_WithData error: ", ex);
         }
      }




      /// <summary>
      /// Get the content of a file, which is placed in the "templates" folder next to the assembly.
      /// </summary>
      /// <param name="fileName">The name of the file.</param>
      /// <returns>The content of the given file.</returns>
      private static string GetFileContent(string fileName)
      {
         // Declared outside the try so the error message can include the resolved path; it stays
         // null if the combine itself fails.
         string path = null;
         try
         {
            // Always looks in the templates subfolder of the assembly's folder, whatever the
            // current directory is.
            path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "templates", fileName);

            // The explicit existence check gives a FileNotFoundException with the path, which the
            // catch then wraps together with the file name.
            if (!File.Exists(path))
            {
               throw new FileNotFoundException("File does not exist.", path);
            }
            return File.ReadAllText(path);
         }
         catch (Exception ex)
         {
            throw new Exception("Error loading file \"" + fileName + "\"" + Environment.NewLine
               + "   (using path \"" + path + "\"):" + Environment.NewLine
               + "   ", ex);
         }
      }

      /// <summary>
      /// Fills the single-page template. Header, patient, logo and common texts are filled the same
      /// way as in Fill_HtmlString_WithData, with yourRevoloud as the $YourALF title. It then fills
      /// one color and one icon placeholder pair per entry of result.Revoloud.Colors, the legend
      /// icons and the level and band labels. Any exception is wrapped with this method's name.
      /// </summary>
      private static string Fill_HtmlString_WithData_Revoloud(string html, ResultData result, DateTime now)
      {
         try
         {
            // Company Informations
            html = html.Replace("$company_name", Properties.Settings.Default.CompanyName);
            html = html.Replace("$company_address", Properties.Settings.Default.CompanyAddress);
            html = html.Replace("$company_phone", Properties.Settings.Default.CompanyPhone);
            html = html.Replace("$company_email", Properties.Settings.Default.CompanyEmail);
            html = html.Replace("$company_web", Properties.Settings.Default.CompanyWeb);
            // As in the standard fill, $audiologistTitle must be replaced before $audiologist,
            // because the shorter token is a prefix of the longer one.
            html = html.Replace("$audiologistTitle", PrinterLanguage.audiologistTitle.GetText());
            html = html.Replace("$audiologist", Properties.Settings.Default.SignatureName);

            // Patient Informations
            html = html.Replace("$patient_name", Settings.patientName);
            html = html.Replace("$accession_number", Settings.accessionNumber);
            html = html.Replace("$sex", Settings.sex);
            html = html.Replace("$age", Settings.age);
            html = html.Replace("$years", PrinterLanguage.years.GetText());
            html = html.Replace("$date", now.ToString("d"));

            // Language Texts
            html = html.Replace("$YourALF", PrinterLanguage.yourRevoloud.GetText());
            html = html.Replace("$FullName", PrinterLanguage.fullName.GetText());
            html = html.Replace("$accessionNumberTitle", PrinterLanguage.accessionNumberTitle.GetText());
            html = html.Replace("$basicInfo", PrinterLanguage.basicInfo.GetText());
            html = html.Replace("$testdate", PrinterLanguage.testdate.GetText());
            html = html.Replace("$report", PrinterLanguage.report.GetText());
            html = html.Replace("$thanksForHearingTest", PrinterLanguage.thanksForHearingTest.GetText());
            html = html.Replace("$hearingAidInfo", PrinterLanguage.hearingAidInfo.GetText());
            html = html.Replace("$controlTitle", AlfMainStepLanguage.optionControl.GetText());
            html = html.Replace("$controlText", PrinterLanguage.controlText.GetText());
            html = html.Replace("$appointment", PrinterLanguage.appointment.GetText());
            html = html.Replace("$reminder", PrinterLanguage.reminder.GetText());
            html = html.Replace("$testCorrect", PrinterLanguage.testCorrect.GetText());
            html = html.Replace("$keepTrack", PrinterLanguage.keepTrack.GetText());

            // Same 109-pixel logo height and aspect-ratio width as the standard report.
            double logoWidth = LogoHelper.LogoWidth;
            double logoHeight = LogoHelper.LogoHeight;
            double logoHtmlHeight = 109; // value fit for the html design
            double logoHtmlWidth = logoHtmlHeight * (logoWidth / logoHeight);
            html = html.Replace("$logo_height", logoHtmlHeight.ToString());
            html = html.Replace("$logo_width", logoHtmlWidth.ToString());
            string logoBase64 = "data:image/" + LogoHelper.LogoFileExtension + ";base64," +
                Convert.ToBase64String(LogoHelper.LogoFileContent);
            html = html.Replace("$logo_base64", logoBase64);



            // Revoloud:

            html = html.Replace("$RevoloudIcon", GetBas64Code("Revoloud/revoloud_Logo_RGB.png"));

            // One template cell per array entry: cell i gets $cell-i_color and $cell-i_icon. The
            // trailing _color or _icon keeps, for example, $cell-1_color from matching inside
            // $cell-10_color. Cells in the template beyond the array length keep their tokens.
            int[] revoloud_cell_colors = result.Revoloud.Colors;
            // The empty icon is read once and reused for every cell and legend entry when symbols
            // are off.
            string empty_base64 = GetBas64Code("Revoloud/data/map_icons/empty.png");
            for (int i = 0; i < revoloud_cell_colors.Length; i++)
            {
               // get cell color & icon code string from cell color code
               var codes = GetColorCodeString(revoloud_cell_colors[i]);

               // Item1 is the hex color from GetColorCodeString; a code outside 1 to 6 gives the
               // grey default.
               html = html.Replace($"$cell-{i}_color", codes.Item1);

               // In the report the cells can show a symbol or will remain empty (giving a impression of a certain congruency of the colors)
               if (Properties.Settings.Default.RevoloudShowSymbols)
               {
                  // GetBas64Code returns bare Base64 without a data: prefix, unlike $logo_base64.
                  // Each cell reads its icon file again, so a grid with many cells reads the same
                  // few files many times.
                  html = html.Replace($"$cell-{i}_icon", GetBas64Code(codes.Item2));
               }
               else
               {
                  html = html.Replace($"$cell-{i}_icon", empty_base64);
               }
            }

            // The legend icons follow the same RevoloudShowSymbols setting as the cells, so legend
            // and grid either both show symbols or both show the empty image.
            if (Properties.Settings.Default.RevoloudShowSymbols)
            {
               // Using symbols
               html = html.Replace("$extremlyloudIcon", GetBas64Code("Revoloud/data/map_icons/extremly_loud.png"));
               html = html.Replace("$muchlouderIcon", GetBas64Code("Revoloud/data/map_icons/much_louder.png"));
               html = html.Replace("$slightlylouderIcon", GetBas64Code("Revoloud/data/map_icons/slightly_loud.png"));
               html = html.Replace("$normalIcon", GetBas64Code("Revoloud/data/map_icons/normal.png"));
               html = html.Replace("$slightlysofterIcon", GetBas64Code("Revoloud/data/map_icons/slightly_softer.png"));
               html = html.Replace("$muchsofterIcon", GetBas64Code("Revoloud/data/map_icons/much_softer.png"));
            }
            else
            {
               // Using no symbols (with congruency of the cells)
               html = html.Replace("$extremlyloudIcon", empty_base64);
               html = html.Replace("$muchlouderIcon", empty_base64);
               html = html.Replace("$slightlylouderIcon", empty_base64);
               html = html.Replace("$normalIcon", empty_base64);
               html = html.Replace("$slightlysofterIcon", empty_base64);
               html = html.Replace("$muchsofterIcon", empty_base64);
            }

            // Color and level picture text descriptions
            html = html.Replace("$rv-loud", CommonLangauge.loud.GetText());
            // $rv-middles must be replaced before $rv-middle, because the shorter token is a
            // prefix of it; reversed, "$rv-middles" would become the medium text followed by "s".
            html = html.Replace("$rv-middles", RevoloudUserControlLanguage.middleFreq.GetText());
            html = html.Replace("$rv-middle", CommonLangauge.medium.GetText());
            html = html.Replace("$rv-quiet", CommonLangauge.quiet.GetText());
            html = html.Replace("$rv-lows", RevoloudUserControlLanguage.lowFreq.GetText());
            html = html.Replace("$rv-highs", RevoloudUserControlLanguage.highFreq.GetText());
            html = html.Replace("$rv-wideband", RevoloudUserControlLanguage.wideBand.GetText());

            // The section title comes from RevoloudLanguage and is unrelated to the $report
            // heading.
            html = html.Replace("$revoloudTitle", RevoloudLanguage.loudnessPerceptionComparison.GetText());

            // New color and level picture text descriptions for revoloud
            html = html.Replace("$rv-extremlyloud", CommonLangauge.extremelyLoud.GetText());
            html = html.Replace("$rv-muchlouder", RevoloudUserControlLanguage.muchLouder.GetText());
            html = html.Replace("$rv-slightlylouder", RevoloudUserControlLanguage.slightlyLouder.GetText());
            html = html.Replace("$rv-normal", RevoloudUserControlLanguage.normal.GetText());
            html = html.Replace("$rv-slightlysofter", RevoloudUserControlLanguage.slightlySofter.GetText());
            html = html.Replace("$rv-muchsofter", RevoloudUserControlLanguage.muchSofter.GetText());



            // Only the placeholders listed here are replaced; the standard report's step data is
            // not used in this page.
            return html;
         }
         catch (Exception ex)
         {
            throw new Exception("Printer.Fill_HtmlString_WithData_Revoloud error: ", ex);
         }
      }

      /// <summary>
      /// Reads a file and returns its bytes as bare Base64 text. A relative path is resolved
      /// against the executing assembly's folder, so "Revoloud/data/map_icons/empty.png" is read
      /// from beside the program. A missing file makes ReadAllBytes throw, which ends the fill in
      /// its catch.
      /// </summary>
      private static string GetBas64Code(string path)
      {
         if (!Path.IsPathRooted(path))
         {
            // Possibily path to file in docs written only relative to this assembly
            path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), path);
         }
         byte[] logoData = File.ReadAllBytes(path);
         string logoBase64 = Convert.ToBase64String(logoData);
         return logoBase64;
      }

      /// <summary>
      /// Get the color code and the picture URL depending on the color integer code
      /// </summary>
      /// <param name="colorCode">The color code</param>
      /// <returns>A tuple of the color code, and the picture URL</returns>
      internal static (string, string) GetColorCodeString(int colorCode)
      {
         // Maps a cell's numeric level to its fill color and icon path, from 1 (much softer)
         // through 3 (normal) to 6 (extremely loud). Any other value, for example 0 or 7, gives
         // light grey and the empty icon. The icon paths are relative and meant for GetBas64Code.
         switch (colorCode)
         {
            case 1:
               return ("#4e6ca8", "Revoloud/data/map_icons/much_softer.png");
            case 2:
               return ("#9bb7e9", "Revoloud/data/map_icons/slightly_softer.png");
            case 3:
               return ("#8acca3", "Revoloud/data/map_icons/normal.png");
            case 4:
               return ("#f8d08c", "Revoloud/data/map_icons/slightly_loud.png");
            case 5:
               return ("#ffa3a8", "Revoloud/data/map_icons/much_louder.png");
            case 6:
               return ("#cc3239", "Revoloud/data/map_icons/extremly_loud.png");
            default:
               return ("#dddddd", "Revoloud/data/map_icons/empty.png");
         }
      }




      /// <summary>
      /// Schedules Cleanup once per process. The flag is set before scheduling, so a later call
      /// never schedules it again, even if the first cleanup fails. TimeExecutionHelper gets a
      /// 20-second span.
      /// </summary>
      private static void TriggerCleanup()
      {
         if (!_wasCleanupDone)
         {
            _wasCleanupDone = true;
            TimeExecutionHelper.ExecuteOnce_InSeconds(Cleanup, null, TimeSpan.FromSeconds(20));
         }
      }

      /// <summary>
      /// Removes outdated browser downloads. It groups every *.exe under the browser folder by the
      /// calendar date of its last write, keeps the folders whose executables belong to the newest
      /// date, and deletes every folder holding an executable from an older date, recursively.
      /// Example: executables written on two different days mean the folders of the older day's
      /// executables are deleted. All errors are only logged.
      /// </summary>
      private static void Cleanup()
      {
         try
         {
            // SortedDictionary orders the date keys ascending, which makes Last() the newest date
            // below.
            SortedDictionary<DateTime, List<FileInfo>> browserExeFilesByDate = new SortedDictionary<DateTime, List<FileInfo>>();

            // GetFiles throws if the browser folder does not exist yet, for example before the
            // first download; the catch then only logs it.
            DirectoryInfo dir_printing = new DirectoryInfo(_path_workingDir_browser);
            foreach (FileInfo localExeFile in dir_printing.GetFiles("*.exe", SearchOption.AllDirectories))
            {
               // Only the date part counts, so executables written on the same day, at any time,
               // fall into the same group and are all kept when that day is the newest.
               DateTime currentDate = localExeFile.LastWriteTime.Date;
               if (!browserExeFilesByDate.ContainsKey(currentDate))
               {
                  browserExeFilesByDate.Add(currentDate, new List<FileInfo>());
               }
               browserExeFilesByDate[currentDate].Add(localExeFile);
            }

            if (browserExeFilesByDate.HasContent())
            {

               // Taking the newest date from the sorted keys means at least one group always
               // survives, so a browser remains for the next report.
               DateTime mostRecentExeFileDate = browserExeFilesByDate.Last().Key;
               List<string> browserFoldersToBeDeleted = new List<string>();
               foreach (var kvPair in browserExeFilesByDate)
               {
                  // Folders are collected without duplicates, so a folder with several old
                  // executables is deleted only once.
                  if (kvPair.Key != mostRecentExeFileDate)
                  {
                     foreach (FileInfo localExeFile in kvPair.Value)
                     {
                        // The folder deleted is the executable's own directory, not the top-level
                        // version folder under the browser folder.
                        string subFolderPath = Path.GetDirectoryName(localExeFile.FullName);
                        if (!browserFoldersToBeDeleted.Contains(subFolderPath))
                        {
                           browserFoldersToBeDeleted.Add(subFolderPath);
                        }
                     }
                  }
               }

               if (browserFoldersToBeDeleted.HasContent())
               {
                  // Strips the browser folder path plus one separator character so the log shows
                  // paths relative to it. Example: a folder path 20 characters longer than
                  // _path_workingDir_browser is logged as its last 19 characters.
                  int browserFoldersPrefixLength = _path_workingDir_browser.Length + 1; // One character for path delimiter
                  string[] browserFoldersRelativeToPrintDir = browserFoldersToBeDeleted
                     .Select(pth => pth.Substring(browserFoldersPrefixLength))
                     .ToArray();
                  ALFLogger.Log(
                     $"ALFPrinter.Cleanup: Will delete these old browser folders: \"{string.Join("\", \"", browserFoldersRelativeToPrintDir)}\".");

                  foreach (string browserFolderPath in browserFoldersToBeDeleted)
                  {
                     // Recursive delete. If one folder fails, for example because a running
                     // browser locks a file, the loop stops and the rest are left for a later run,
                     // since the catch only logs.
                     Directory.Delete(browserFolderPath, true);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // Cleanup runs apart from any report, so its failures are logged and never surface to
            // the user.
            ALFLogger.Log("ALFPrinter.Cleanup error (while deleting old printing files): " + ex.FullMessage_ForLog());
         }
      }
   }
}
