/*
 * Collects extension helpers used across the app: exception text for logs and touch dialogs,
 * global and local error handling routed through the WPF dispatcher, message boxes that also log,
 * checked numeric conversions, statistics over number arrays, enum validity checks and dictionary
 * shortcuts. Error paths go from an exception through FullMessage_ForLog and FullMessage_ForUI
 * into the Handle*Error methods. Those methods write to ALFLogger first and then show a
 * TouchMessageBox on the dispatcher thread of the given object. The only shared mutable state is
 * the enum-value cache, which is guarded by its own lock object; the other members work on their
 * arguments alone.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using smartALF.CustomUiControls;
using System.Text;
using System.Threading.Tasks;
using System.Collections;

namespace smartALF.Helpers
{
	/// <summary>
	/// Many public helpers catch failures and rethrow a new Exception whose message names the
	/// helper, keeping the original as InnerException, so a log entry shows which helper failed.
	/// </summary>
	public static class SmartAlfExtensions
	{
		public static readonly Point POINT_0 = new Point(0, 0);

		/// <summary>
		/// Guards creation of and lookups in _validEnumValues, so concurrent IsValid calls for a
		/// new enum type cannot add the same key twice.
		/// </summary>
		private static readonly object _validEnumValues_lock = new object();
		/// <summary>
		/// Maps each enum type to a List&lt;T&gt; of its defined values; it is created on the first
		/// IsValid call and entries are only added, never cleared.
		/// </summary>
		private static Dictionary<Type, System.Collections.IList> _validEnumValues = null;


		/// <summary>
		/// Null or whitespace-only format strings come back unchanged without calling
		/// string.Format, so they never throw; any other string still throws FormatException if a
		/// placeholder such as "{1}" has no matching argument.
		/// </summary>
		public static string FormatWith(this string s, params object[] parameters)
		{
			if (string.IsNullOrWhiteSpace(s)) return s;

			return string.Format(s, parameters);
		}

		/// <summary>
		/// Returns true at the first non-null element and stops enumerating there; an empty
		/// sequence, a null reference or a sequence of nulls all give false.
		/// </summary>
		public static bool HasContent(this System.Collections.IEnumerable enumerable)
		{
			if (enumerable == null)
				return false;

			foreach (object obj in enumerable)
			{
				if (obj != null) return true;
			}
			return false;
		}

		/// <summary>
		/// Exception.ToString gives type, message, inner exceptions and stack trace, which is the
		/// full text the log needs; a null exception yields a fixed placeholder instead of
		/// throwing.
		/// </summary>
		public static string FullMessage_ForLog(this Exception exception)
		{
			try
			{
				if (exception == null) return "(no error details)";
				return exception.ToString();
			}
			catch (Exception ex)
			{
				// ToString can throw from overridden members; then the failure is logged and the
				// bare Message is used, with a constant string as the last resort if logging fails
				// too.
				try
				{
					ALFLogger.Log("SmartAlfExtensions.FullMessage_ForLog error: " + ex);
					return (exception == null) ? "NULL-Exception" : exception.Message;
				}
				catch
				{
					return "(SmartAlfExtensions.FullMessage_ForLog failed)";
				}
			}
		}

		/// <summary>
		/// Builds one readable text from the whole InnerException chain. Example with defaults: an
		/// InvalidOperationException "Load failed" wrapping an IOException "Disk full" gives
		/// "IOException: Disk full", a new line, then " &lt;-- InvalidOperationException: Load
		/// failed", each entry possibly followed by tab-indented Help, Source and Method lines.
		/// </summary>
		public static string FullMessage_ForUI(this Exception exception, bool withInnermostExceptionFirst = true, bool withNewLine_betweenExceptions = true, bool withSeparatorString = true, string separatorString = null)
		{
			try
			{
				if (exception == null) return "NULL-Exception";

				// The arrow points from cause to effect: innermost-first lists use " <-- " and
				// outermost-first lists use " --> ". An explicit separator, even an empty one, is
				// kept.
				if (separatorString == null)
				{
					if (withInnermostExceptionFirst)
						separatorString = " <-- ";
					else
						separatorString = " --> ";
				}

				var exList = GetAllInnerExceptions(exception, withInnermostExceptionFirst);

				// FormatWith turns null arguments into empty text, so the separator is a newline
				// plus arrow, only one of the two, or empty when both flags are false.
				string general_separator = FormatWith("{0}{1}", withNewLine_betweenExceptions ? Environment.NewLine : null, withSeparatorString ? separatorString : null);
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				bool is_firstException = true;
				foreach (var ex in exList)
				{
					// The separator goes before every entry except the first, so there is never a
					// trailing separator to trim.
					if (!is_firstException) sb.Append(general_separator);

					Attach_ExceptionDescription_ToString(ex, sb);

					is_firstException = false;
				}

				return sb.ToString();

			}
			catch (Exception ex)
			{
				try
				{
					ALFLogger.Log("SmartAlfExtensions.FullMessage_ForUI error: " + ex);
					return (exception == null) ? "NULL-Exception" : exception.Message;
				}
				catch
				{
					return "(SmartAlfExtensions.FullMessage_ForUI failed)";
				}
			}
		}
		/// <summary>
		/// Appends one exception's description: the type name (left out for plain
		/// System.Exception), the message, optional Help, Source and Method lines, and, for
		/// exceptions whose Source is not smartALF, the first smartALF stack frame as Original
		/// Source.
		/// </summary>
		private static void Attach_ExceptionDescription_ToString(Exception ex, System.Text.StringBuilder b)
		{
			if (ex.GetType() != typeof(System.Exception))
			{
				b.Append(ex.GetType().Name);
				b.Append(": ");
			}

			b.Append(ex.Message);

			bool exHasHelp = !string.IsNullOrWhiteSpace(ex.HelpLink);
			bool exHasSource = !string.IsNullOrWhiteSpace(ex.Source);
			bool exHasTarget = ex.TargetSite != null;

			bool isOwnSource = false;
			// Only the exact Source text "smartALF" counts as the app's own code; any other source
			// triggers the stack-trace search below.
			if (exHasSource && ex.Source == "smartALF")
				isOwnSource = true;
			else
				isOwnSource = false;

			if (exHasHelp)
			{
				b.AppendLine();
				b.Append("\tHelp: \"");
				b.Append(ex.HelpLink);
				b.Append("\"");
			}

			if (exHasSource)
			{
				b.AppendLine();
				b.Append("\tSource: \"");
				b.Append(ex.Source);
				b.Append("\"");
			}

			if (exHasTarget)
			{
				b.AppendLine();
				b.Append("\tMethod: ");
				// Prefixes the declaring type name and strips "System." namespaces, e.g. "Void
				// Open(System.String)" declared on type Port becomes "Port: Void Open(String)".
				b.AppendFormat("{0}{1}", ex.TargetSite.DeclaringType != null ? ex.TargetSite.DeclaringType.Name + ": " : null, ex.TargetSite.ToString().Replace("System.", null));
			}

			if (exHasSource && !isOwnSource)
			{
				// den exception StackTrace in smartALF durchsuchen ob der Source gefunden wird (hiermit kann der Fehler einfacher gesucht werden)
				// syntax-beispiele:
				//     bei smartALFCore.TouchSensionV1.TouchHardware.ReassignSerialNumbers() in ...\TouchSensionV1\TouchHardware.cs:Zeile 1491.
				//     at SignalRLibV1.SignalRServerClient.<DoControls>d__12.MoveNext(out string result) in ...\SignalRV1\SignalRServerClient.cs:line 175

				string[] parts = ex.StackTrace.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
				// Takes the first stack line that mentions smartALF; stack traces list the
				// throwing frame first, so this is the deepest app frame on the path into the
				// foreign code.
				string location = null;
				if (parts != null)
				{
					foreach (var part in parts)
					{
						if (part.Contains("smartALF"))
						{
							location = part;
							break;
						}
					}
				}

				if (!string.IsNullOrWhiteSpace(location))
				{
					location = location.Trim();

					int pos = location.IndexOf(" in ");
					if (pos >= 0)
						location = location.Substring(0, pos).Trim();

					if (location.StartsWith("at"))
						location = location.Substring(2).Trim();
					else if (location.StartsWith("bei"))       // DE version
						location = location.Substring(3).Trim();

					location = location.Replace("smartALF.", null);

					if (!string.IsNullOrWhiteSpace(location))
					{
						b.AppendLine();
						b.Append("\tOriginal Source: ");
						b.Append(location);
					}
				}
			}
		}

		/// <summary>
		/// Walks the chain through InnerException only, outermost first, then reverses on request;
		/// e.g. A wrapping B wrapping C gives [A, B, C] or, innermost first, [C, B, A]. A null
		/// exception gives an empty list.
		/// </summary>
		public static List<Exception> GetAllInnerExceptions(this Exception ex, bool withInnermostExceptionFirst)
		{
			List<Exception> lst = new List<Exception>();

			if (ex != null)
			{
				for (Exception ex_inner = ex; ex_inner != null; ex_inner = ex_inner.InnerException)
				{
					lst.Add(ex_inner);
				}
			}

			if (withInnermostExceptionFirst)
				lst.Reverse();

			return lst;
		}

		/// <summary>
		/// Never returns normally. The generic return type lets a throw stand where an expression
		/// of type T is expected, e.g. return ex.ThrowAs&lt;int&gt;();. A null argument throws a
		/// new Exception that names T.
		/// </summary>
		public static T ThrowAs<T>(this Exception ex)
		{
			if (ex != null) throw ex;
			else throw new Exception("Unknown error - SmartAlfExtensions.ThrowAs<" + typeof(T).Name + "> was not provided with exception.");
		}

		/// <summary>
		/// FullMessage_ForLog and FullMessage_ForUI both accept a null exception, so both texts are
		/// built even when ex is null.
		/// </summary>
		public static System.Windows.Threading.DispatcherOperation HandleGlobalError(this System.Windows.Threading.DispatcherObject dObj, Exception ex, string errorDetails = null)
		{
			return HandleGlobalErrorInternal(dObj, ex.FullMessage_ForLog(), ex.FullMessage_ForUI(true, true, true), errorDetails);
		}
		public static System.Windows.Threading.DispatcherOperation HandleGlobalError(this System.Windows.Threading.DispatcherObject dObj, string strError, string errorDetails = null)
		{
			return HandleGlobalErrorInternal(dObj, strError, strError, errorDetails);
		}
		/// <summary>
		/// Logs synchronously, then queues a dialog at ApplicationIdle priority that ends the
		/// process with exit code 0 once the user confirms. The caller gets the queued
		/// DispatcherOperation and keeps running until the dispatcher reaches it; if setting up the
		/// call fails, null is returned.
		/// </summary>
		private static System.Windows.Threading.DispatcherOperation HandleGlobalErrorInternal(this System.Windows.Threading.DispatcherObject dObj, string strErrorLog, string strErrorUI, string errorDetails)
		{
			string title;
			try
			{
				// With errorDetails "DB" the title reads "smartALF Error DB - App must close".
				title = string.IsNullOrWhiteSpace(errorDetails) ? "smartALF Error - App must close" : FormatWith("smartALF Error {0} - App must close", errorDetails);

				ALFLogger.Log(title + ":" + Environment.NewLine + "\t" + strErrorLog);

				return dObj.Dispatcher.BeginInvoke((Action)(() =>
				{
					TouchMessageBox.Show(strErrorUI, TouchMessageBoxButton.OK, title);
					Environment.Exit(0);
				}), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
			}
			catch (Exception ex)
			{
				try
				{
					ALFLogger.Log("SmartAlfExtensions.HandleGlobalError error (will return NULL instead of DispatcherOperation):" + Environment.NewLine + "   " + ex.FullMessage_ForLog());
				}
				catch { }
				return null;
			}
		}

		public static TouchMessageBoxResult HandleGlobalError_WithQuestion(this System.Windows.Threading.DispatcherObject dObj, Exception ex, string strDescription_whatDoesNotWork_ifContinued, string titleDetails = null)
		{
			return HandleGlobalError_WithQuestion_Internal(dObj, ex.FullMessage_ForLog(), ex.FullMessage_ForUI(true, true, true), strDescription_whatDoesNotWork_ifContinued, titleDetails);
		}
		public static TouchMessageBoxResult HandleGlobalError_WithQuestion(this System.Windows.Threading.DispatcherObject dObj, string strError, string strDescription_whatDoesNotWork_ifContinued, string titleDetails = null)
		{
			return HandleGlobalError_WithQuestion_Internal(dObj, strError, strError, strDescription_whatDoesNotWork_ifContinued, titleDetails);
		}
		/// <summary>
		/// Unlike the fatal variant, this blocks the calling thread with Dispatcher.Invoke until
		/// the user answers. Yes returns Yes and the app goes on; any other answer shows the error
		/// again and calls Environment.Exit, which does not return, so Yes is the only result a
		/// caller ever receives.
		/// </summary>
		private static TouchMessageBoxResult HandleGlobalError_WithQuestion_Internal(this System.Windows.Threading.DispatcherObject dObj, string strErrorLog, string strErrorUI, string strDescription_whatDoesNotWork_ifContinued, string titleDetails)
		{
			string strErrorMessage;
			string title;
			try
			{
				title = "smartALF Error " + titleDetails + " - App must continue with error or close";

				// The text ends with "Error details: " so that the error text follows it directly,
				// both in the dialog and in the log entry.
				strErrorMessage = "Shall app continue with error (yes) or close (no) ?" + Environment.NewLine +
										 "Due to the error, these problems would occur:" + Environment.NewLine +
										 strDescription_whatDoesNotWork_ifContinued + Environment.NewLine + "Error details: ";

				ALFLogger.Log(title + ":" + Environment.NewLine + strErrorMessage + strErrorLog);

				return dObj.Dispatcher.Invoke(() =>
				{
					if (string.IsNullOrWhiteSpace(titleDetails))
						titleDetails = null;
					else
						titleDetails = " " + titleDetails;

					var res = TouchMessageBox.Show(strErrorMessage + strErrorUI, TouchMessageBoxButton.YesNo, title);

					ALFLogger.Log(string.Format("-> Result of question to user: {0}", res));

					if (res == TouchMessageBoxResult.Yes)
						return res;
					else
					{
						TouchMessageBox.Show(strErrorUI, TouchMessageBoxButton.OK, title);
						Environment.Exit(0);
						return res;
					}

				});
			}
			catch (Exception ex)
			{
				// Any failure here, including one raised while invoking the dialog, terminates the
				// process, so the return after Environment.Exit is never reached.
				ALFLogger.Log("SmartAlfExtensions.HandleGlobalError_WithQuestion error (will return None): " + ex.FullMessage_ForLog());
				Environment.Exit(0);
				return TouchMessageBoxResult.None;
			}
		}

		public static System.Windows.Threading.DispatcherOperation HandleLocalError(this System.Windows.Threading.DispatcherObject dObj, Exception ex, string errorDetails = null, bool isWarning = false)
		{
			return HandleLocalErrorInternal(dObj, ex.FullMessage_ForLog(), ex.FullMessage_ForUI(true, true, true), errorDetails, isWarning);
		}
		public static System.Windows.Threading.DispatcherOperation HandleLocalError(this System.Windows.Threading.DispatcherObject dObj, string strError, string errorDetails = null, bool isWarning = false)
		{
			return HandleLocalErrorInternal(dObj, strError, strError, errorDetails, isWarning);
		}
		/// <summary>
		/// Same pattern as the fatal handler but without ending the process: log first, then queue
		/// an OK dialog at ApplicationIdle and return its operation, or null if queuing fails.
		/// </summary>
		private static System.Windows.Threading.DispatcherOperation HandleLocalErrorInternal(this System.Windows.Threading.DispatcherObject dObj, string strErrorLog, string strErrorUI, string errorDetails, bool isWarning)
		{
			string title;
			try
			{
				string wordKind = isWarning ? "Warning" : "Error";
				// The placeholder order puts the kind first: errorDetails "Import" with isWarning
				// true gives "smartALF Warning Import".
				title = string.IsNullOrWhiteSpace(errorDetails) ? FormatWith("smartALF {0}", wordKind) : FormatWith("smartALF {1} {0}", errorDetails, wordKind);

				ALFLogger.Log(title + ":" + Environment.NewLine + "\t" + strErrorLog);

				return dObj.Dispatcher.BeginInvoke((Action)(() =>
				{
					TouchMessageBox.Show(strErrorUI, TouchMessageBoxButton.OK, title);
				}), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
			}
			catch (Exception ex)
			{
				try
				{
					ALFLogger.Log("SmartAlfExtensions.HandleLocalError error (will return NULL instead of DispatcherOperation):" + Environment.NewLine + "   " + ex.FullMessage_ForLog());
				}
				catch { }
				return null;
			}
		}

		/// <summary>
		/// Shows a standard WPF MessageBox synchronously on the dispatcher thread, passing the
		/// default result, then logs the message together with the chosen answer.
		/// </summary>
		public static MessageBoxResult _ShowMessageBoxWithResult(this System.Windows.Threading.DispatcherObject dObj, string message, MessageBoxButton button, MessageBoxImage image, MessageBoxResult result, string titleAddon = null)
		{
			// Dispatcher.Invoke with a delegate returns object, hence the cast; the title is
			// "smartALF", or "smartALF " followed by the addon.
			var result_MessageBoxResult = (MessageBoxResult)dObj.Dispatcher.Invoke(
								new Func<string, MessageBoxButton, MessageBoxImage, MessageBoxResult, string, MessageBoxResult>((msg, btn, img, rslt, ttl) => { return MessageBox.Show(msg, ttl, btn, img, rslt, MessageBoxOptions.DefaultDesktopOnly); }),
								message, button, image, result, string.IsNullOrWhiteSpace(titleAddon) ? "smartALF" : "smartALF " + titleAddon);

			// MessageBoxImage.Asterisk has the same value as Information, so both leave the log
			// text without a prefix. Example: addon "Setup", image Warning and answer Yes from
			// YesNo log "Setup Warning: text", a new line, then "Yes (selected from YesNo)".
			if (image != MessageBoxImage.Asterisk)
			{
				message = image.ToString() + ": " + message;
			}
			if (!string.IsNullOrWhiteSpace(titleAddon))
			{
				message = titleAddon + " " + message;
			}

			message += string.Format("{0}{1} (selected from {2})", Environment.NewLine, result_MessageBoxResult, button);
			ALFLogger.Log(message);
			return result_MessageBoxResult;
		}
		/// <summary>
		/// Touch variant of the method above: TouchMessageBox shows the message, the buttons and
		/// the title, and the log line is built from image, addon and answer in the same way.
		/// </summary>
		public static TouchMessageBoxResult ShowMessageBoxWithResult(this System.Windows.Threading.DispatcherObject dObj, string message, TouchMessageBoxButton button, MessageBoxImage image, MessageBoxResult result, string titleAddon = null)
		{
			var result_TouchMessageBoxResult = (TouchMessageBoxResult)dObj.Dispatcher.Invoke(
								new Func<string, TouchMessageBoxButton, MessageBoxImage, MessageBoxResult, string, TouchMessageBoxResult>((msg, btn, img, rslt, ttl) => { return TouchMessageBox.Show(msg, btn, ttl); }),
								message, button, image, result, string.IsNullOrWhiteSpace(titleAddon) ? "smartALF" : "smartALF " + titleAddon);

			if (image != MessageBoxImage.Asterisk)
			{
				message = image.ToString() + ": " + message;
			}
			if (!string.IsNullOrWhiteSpace(titleAddon))
			{
				message = titleAddon + " " + message;
			}

			message += string.Format("{0}{1} (selected from {2})", Environment.NewLine, result_TouchMessageBoxResult, button);
			ALFLogger.Log(message);
			return result_TouchMessageBoxResult;
		}

		/// <summary>
		/// The dialog is queued with BeginInvoke and the method returns at once without waiting for
		/// it, so the log entry may be written before the dialog appears.
		/// </summary>
		public static void ShowMessageBox(this System.Windows.Threading.DispatcherObject dObj, string message, MessageBoxImage image = MessageBoxImage.Asterisk, string titleAddon = null)
		{
			dObj.Dispatcher.BeginInvoke(new Action<string, string, MessageBoxImage>((titl, msg, img) => { TouchMessageBox.Show(msg, TouchMessageBoxButton.OK, titl); }),
										string.IsNullOrWhiteSpace(titleAddon) ? "smartALF" : "smartALF " + titleAddon, message, image);

			// The log prefix combines addon and image name, e.g. addon "Setup" and image Error
			// give "Setup Error: text"; with neither, only the text is logged.
			string messageAddon = titleAddon;

			if (image != MessageBoxImage.Asterisk)
			{
				if (messageAddon == null)
					messageAddon = image.ToString();
				else
					messageAddon += " " + image.ToString();
			}

			if (string.IsNullOrWhiteSpace(messageAddon))
				ALFLogger.Log(message);
			else
				ALFLogger.Log(messageAddon + ": " + message);
		}

		/// <summary>
		/// Returns the child's top-left corner in its visual parent's coordinates; a null child, a
		/// parent that is not a UIElement, or any failure yields (0,0).
		/// </summary>
		public static Point GetLocationInParent(this UIElement child)
		{
			try
			{
				if (child == null)
					return new Point(0, 0);

				var parent = VisualTreeHelper.GetParent(child) as UIElement;
				if (parent == null) return default(Point);
				return child.TranslatePoint(new Point(0, 0), parent);
			}
			catch (Exception ex)
			{
				string child_strg = (child == null) ? "NULL" : child.GetType().Name;
				ALFLogger.Log("SmartAlfExtensions.GetLocationInParent error (for " + child_strg + ") - will return NULL:" + Environment.NewLine + "   " + ex.FullMessage_ForLog());
				return new Point(0, 0);
			}
		}

		/// <summary>
		/// Null becomes an empty string instead of a NullReferenceException.
		/// </summary>
		public static string ToStringE(this object obj)
		{
			if (obj == null) return string.Empty;
			return obj.ToString();
		}

		/// <summary>
		/// Joins with separatorNormal, but an item that arrives after groupSize items have been
		/// counted is followed by separatorSpecial, and the count restarts. Example: a,b,c,d,e with
		/// groupSize 2, "," and ";" gives "a,b,c;d,e", so each special separator follows groupSize
		/// + 1 items.
		/// </summary>
		public static string GroupedJoin(this IEnumerable<string> strings, string separatorNormal, string separatorSpecial, int groupSize)
		{
			try
			{
				if (strings == null)
					return string.Empty;

				if (separatorNormal == null) separatorNormal = string.Empty;
				if (separatorSpecial == null) separatorSpecial = string.Empty;
				if (groupSize < 1) groupSize = 1;

				StringBuilder sb = new StringBuilder();

				int i = 0;
				bool isStand_bySEparatorSpecial = false;
				foreach (var str in strings)
				{
					if (i < groupSize)
					{
						sb.Append(str);
						sb.Append(separatorNormal);

						isStand_bySEparatorSpecial = false;
						i++;
					}
					else
					{
						sb.Append(str);
						sb.Append(separatorSpecial);

						isStand_bySEparatorSpecial = true;
						i = 0;
					}
				}

				// Only the separator after the last item is removed, using the length of whichever
				// kind was appended last.
				if (sb.Length > 0)
				{	
					var separatorLength = isStand_bySEparatorSpecial ? separatorSpecial.Length : separatorNormal.Length;
					sb.Remove(sb.Length - separatorLength, separatorLength);
				}

				return sb.ToString();
			}
			catch (Exception ex)
			{
				// On failure the method falls back to one item per line instead of throwing.
				ALFLogger.Log("SmartAlfExtensions.GroupedJoin (for strings) error - join strings by NewLine: " + ex.FullMessage_ForLog());
				if (strings.HasContent())
					return string.Join(Environment.NewLine, strings);
				else
					return string.Empty;
			}
		}

		/// <summary>
		/// Reads a registry value that must be stored as a 32-bit integer. The uint default is
		/// reinterpreted bitwise, so 4294967295 becomes -1. A missing value yields that default;
		/// any other stored type, such as a string or a 64-bit value, throws with strError as the
		/// message prefix.
		/// </summary>
		public static int ReadIntValue(this Microsoft.Win32.RegistryKey regKey, string name, string strError, uint defaultValue)
		{
			if (string.IsNullOrWhiteSpace(strError)) strError = "Reading unsigned integer from registry failed";
			if (regKey == null) throw new Exception(FormatWith("{0} - not registry key was given.", strError));
			if (string.IsNullOrWhiteSpace(name)) throw new Exception(FormatWith("{0} - no value name was given.", strError));

			object regvalue;
			try
			{
				regvalue = regKey.GetValue(name, unchecked((int)defaultValue));
			}
			catch (Exception ex)
			{
				throw new Exception(FormatWith("{0} - error reading value: ", strError), ex);
			}

			if (!(regvalue is int))
			{
				throw new Exception(FormatWith("{1} - value is not unsigned integer, but {0}.", (regvalue == null) ? "NULL" : regvalue.GetType().Name, strError));
			}

			return (int)regvalue;
		}

		/// <summary>
		/// Returns a new array without the matching elements and leaves the input untouched. By
		/// default only full matches under comparisonType are dropped; with the partial flag, any
		/// element containing compareString is dropped, e.g. removing "log" from ["a.log", "log",
		/// "b"] leaves ["b"].
		/// </summary>
		public static string[] Remove(this string[] array, string compareString, bool removeAlso_ifOnlyPartOfStringContained = false, StringComparison comparisonType = StringComparison.InvariantCulture)
		{
			if (array == null) return null;

			var resultList = new List<string>();

			if (removeAlso_ifOnlyPartOfStringContained)
			{
				foreach (var str in array)
				{
					if (!str.Contains(compareString, comparisonType))
						resultList.Add(str);
				}
			}
			else
			{
				foreach (var str in array)
				{
					if (!string.Equals(compareString, str, comparisonType))
						resultList.Add(str);
				}
			}

			return resultList.ToArray();
		}

		/// <summary>
		/// comparisonType chooses an ordinal or culture-aware substring test. A null str gives
		/// false, and an empty compareString matches any non-null string because IndexOf returns 0.
		/// </summary>
		public static bool Contains(this string str, string compareString, StringComparison comparisonType)
		{
			if (str == null) return false;

			return str.IndexOf(compareString, comparisonType) >= 0;
		}

		/// <summary>
		/// Blocks until the task ends; GetAwaiter().GetResult() rethrows the task's first exception
		/// itself, not the AggregateException that Wait() would throw.
		/// </summary>
		public static void WaitAndUnwrapException(this System.Threading.Tasks.Task task)
		{
			if (task == null)
				throw new ArgumentNullException("Task", "SmartAlfExtensions.WaitAndUnwrapException (Task) has been called without task.");

			task.GetAwaiter().GetResult();
		}

		public static T WaitAndUnwrapException<T>(this System.Threading.Tasks.Task<T> task)
		{
			if (task == null)
				throw new ArgumentNullException("Task", "SmartAlfExtensions.WaitAndUnwrapException (Task<T>) has been called without task.");

			return task.GetAwaiter().GetResult();
		}

		/// <summary>
		/// Lists only non-zero components. Example: 1 day, 2 hours, 0 minutes, 5 seconds, 250 ms
		/// and 5000 extra ticks give "1 day 2 hours 5 seconds 250.5 Ms", with the decimal mark of
		/// the current culture. A zero span gives "Time span 0".
		/// </summary>
		public static string Describe(this TimeSpan timeSpan)
		{
			List<string> descrLst = new List<string>();

			System.Text.StringBuilder description = new System.Text.StringBuilder();

			// TimeSpan has:  Days, Hours, Milliseconds, Minutes, Seconds, Ticks

			int timed = timeSpan.Days;
			int timeh = timeSpan.Hours;
			int timem = timeSpan.Minutes;
			int times = timeSpan.Seconds;


			if (timed > 0)
			{
				descrLst.Add(timed.ToString() + ((timed > 1) ? " days" : " day"));
			}
			if (timeh > 0)
			{
				descrLst.Add(timeh.ToString() + ((timeh > 1) ? " hours" : " hour"));
			}
			if (timem > 0)
			{
				descrLst.Add(timem.ToString() + ((timem > 1) ? " minutes" : " minute"));
			}
			if (times > 0)
			{
				descrLst.Add(times.ToString() + ((times > 1) ? " seconds" : " second"));
			}

			double milliseconds = timeSpan.Milliseconds;

			// Ticks below one millisecond become a fraction, e.g. 5000 remaining ticks add 0.5 ms.
			long ticksremain = timeSpan.Ticks % 10000; // there are 10,000 ticks (1 ms) per millisecond

			if (ticksremain > 0)
			{
				milliseconds += ((double)ticksremain) / 10000;
			}

			// In a negative span every component and the tick remainder are negative, so none pass
			// the > 0 checks and the result is "Time span 0".
			if (milliseconds > 0)
			{
				descrLst.Add(milliseconds.ToString() + " Ms");
			}

			string strg;
			if (descrLst.Count < 1)
				strg = "Time span 0";
			else
				strg = string.Join(" ", descrLst);

			return strg;
		}

		/// <summary>
		/// These conversions widen without loss, and the culture argument has no effect when
		/// converting between numeric types.
		/// </summary>
		public static double ToDouble(this float f)
		{
			return Convert.ToDouble(f, System.Globalization.CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Narrowing to float rounds to single precision; values beyond float's range become
		/// infinity instead of throwing.
		/// </summary>
		public static float ToFloat(this double d)
		{
			return Convert.ToSingle(d, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static double ToDouble(this int n)
		{
			return Convert.ToDouble(n, System.Globalization.CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Integers above 2^24 (16777216) may not fit exactly in a float, e.g. 16777217 becomes
		/// 16777216.
		/// </summary>
		public static float ToFloat(this int n)
		{
			return Convert.ToSingle(n, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static double ToDouble(this uint n)
		{
			return Convert.ToDouble(n, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static float ToFloat(this uint n)
		{
			return Convert.ToSingle(n, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static double ToDouble(this short n)
		{
			return Convert.ToDouble(n, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static float ToFloat(this short n)
		{
			return Convert.ToSingle(n, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static double ToDouble(this ushort n)
		{
			return Convert.ToDouble(n, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static float ToFloat(this ushort n)
		{
			return Convert.ToSingle(n, System.Globalization.CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Convert.ToByte throws OverflowException outside 0..255; that failure is rethrown
		/// wrapped, with the value in the message.
		/// </summary>
		public static byte ToByte(this int n)
		{
			try
			{
				return Convert.ToByte(n, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("SmartAlfExtensions.ToByte error: Failed to convert Int32 {0} to byte: ", n), ex);
			}
		}
		public static int ToInt32(this byte bt)
		{
			return Convert.ToInt32(bt, System.Globalization.CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Values above int.MaxValue (2147483647) overflow and are rethrown wrapped.
		/// </summary>
		public static int ToInt32(this uint n)
		{
			try
			{
				return Convert.ToInt32(n, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("SmartAlfExtensions.ToInt32 error: Failed to convert UInt32 {0}: ", n), ex);
			}
		}
		/// <summary>
		/// Negative inputs such as -1 overflow and are rethrown wrapped.
		/// </summary>
		public static uint ToUInt32(this int n)
		{
			try
			{
				return Convert.ToUInt32(n, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("SmartAlfExtensions.ToUInt32 error: Failed to convert Int32 {0}: ", n), ex);
			}
		}
		/// <summary>
		/// Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4; NaN, infinities
		/// and results outside int's range throw OverflowException, which is rethrown wrapped.
		/// </summary>
		public static int RoundToInt32(this double dn)
		{
			try
			{
				return Convert.ToInt32(Math.Round(dn), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("SmartAlfExtensions.RoundToInt32 error: Failed to convert {0}: ", dn), ex);
			}
		}
		/// <summary>
		/// Uses the same rounding; inputs that round below zero, such as -0.6, overflow, and for
		/// any negative input the message gives that as the reason.
		/// </summary>
		public static uint RoundToUint32(this double dn)
		{
			try
			{
				return Convert.ToUInt32(Math.Round(dn), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				string negDesc = (dn < 0) ? " because this number is negative" : null;
				throw new Exception(string.Format("SmartAlfExtensions.RoundToUint32 error: Failed to convert {0}{1}: ", dn, negDesc), ex);
			}
		}
		/// <summary>
		/// Accepts results in -32768..32767 after rounding; anything else is rethrown wrapped.
		/// </summary>
		public static short RoundToInt16(this double dn)
		{
			try
			{
				return Convert.ToInt16(Math.Round(dn), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("SmartAlfExtensions.RoundToInt16 error: Failed to convert {0}: ", dn), ex);
			}
		}
		/// <summary>
		/// Unlike the other rounding helpers, this one also logs the wrapped exception before
		/// throwing it.
		/// </summary>
		public static ushort RoundToUint16(this double dn)
		{
			try
			{
				return Convert.ToUInt16(Math.Round(dn), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				string negDesc = (dn < 0) ? " because this number is negative" : null;
				var ex2= new Exception(string.Format("SmartAlfExtensions.RoundToUint16 error: Failed to convert {0}{1}: ", dn, negDesc), ex);
				ALFLogger.Log(ex2.FullMessage_ForLog());
				throw ex2;
			}
		}

		/// <summary> This method returns, if a value is inside of the given bounds (including the bounds).
		/// If the parameters min or max contradict, their values will simply be switched. </summary>
		public static bool IsInBounds(this double d, double min, double max)
		{
			// If the given double is NAN:
			if (double.IsNaN(d)) return false;

			// If max is smaller than min, switch their values.
			if (max < min)
			{
				// After the swap, IsInBounds(5, 10, 0) behaves like IsInBounds(5, 0, 10) and
				// returns true.
				var v = max;
				max = min;
				min = v;
			}

			// Is d in bounds?
			if ((d < min) || (d > max)) return false;
			else return true;
		}

		/// <summary> This method returns, if a value is inside of the given bounds (including the bounds).
		/// If the parameters min or max contradict, their values will simply be switched. </summary>
		public static bool IsInBounds(this float f, float min, float max)
		{
			// If the given float is NAN:
			if (float.IsNaN(f)) return false;

			// If max is smaller than min, switch their values.
			if (max < min)
			{
				// Example: 1.5f with bounds 2 and 1 is checked against 1..2 after the swap and is
				// in bounds.
				var v = max;
				max = min;
				min = v;
			}

			// Is f in bounds?
			if ((f < min) || (f > max)) return false;
			else return true;
		}

		#region --- Arrays ---

		/// <summary>
		/// A null collection counts as 0, which lets Append treat a null array as empty.
		/// </summary>
		public static int GetLength<T>(this ICollection<T> list)
		{
			if (list == null) return 0;
			else return list.Count;
		}

		/// <summary>
		/// Computes the mean, the population variance (divided by N, not N - 1) and its square
		/// root. Example: [2, 4, 6] gives average 4, variance 8/3 ≈ 2.667 and standard deviation ≈
		/// 1.633. An empty or null sequence leads to an ArgumentNullException, wrapped. The
		/// sequence is enumerated several times, so it must yield the same items each time.
		/// </summary>
		public static void Get_Average_Variance_StdDeviation(this IEnumerable<double> list, out double average, out double variance, out double stdDeviation)
		{
			try
			{
				if (!list.HasContent()) throw new ArgumentNullException("List");

				var average_ = list.Average();
				average = average_;

				var variance_ = list.Select((x) => ((x - average_) * (x - average_))).Sum() / list.Count();
				variance = variance_;

				var stdDeviation_ = Math.Sqrt(variance_);
				stdDeviation = stdDeviation_;
			}
			catch (Exception ex)
			{
				throw new Exception("SmartAlfExtensions.Get_Average_Variance_StdDeviation error: ", ex);
			}
		}

		/// <summary>
		/// Goes through the given array and searches the last index before the array reaches a row of zeros. (Will also work, if there are more zeros at the end of the array.)
		/// </summary>
		/// <param name="list"></param>
		/// <returns>If found, the index of the last non-null value. If no non-null value was found (not even at index 0), it will return -1.</returns>
		public static int Get_Last_NonNull_Index(this IList<double> list)
		{
			if (list == null) return -1;

			for (int index = list.Count - 1; index >= 0; index--)
			{
				// Any value other than exactly 0 counts, including NaN and negative numbers; e.g.
				// [1, 0, 2, 0, 0] returns 2 and [0, 0] returns -1.
				if (list[index] != 0) return index;
			}

			return -1;
		}

		/// <summary> Analyzes the given array of numbers and reports several properties directly to the app log of ALF. </summary>
		/// <param name="method">Just a string description for the method, which calls this method.</param>
		/// <param name="description">Just a description string for the given array of numbers.</param>
		public static void ReportNumberData(this double[] array, string method, string description)
		{
			// Trailing zeros are cut before the statistics so that padding does not affect them:
			// [3, 5, 0, 0] becomes [3, 5], giving average 4, variance 1 and standard deviation 1.
			// An all-zero array keeps its full length. Errors, including a null array, are logged
			// and never thrown.
			try
			{

				int last_NonNull_Index = array.Get_Last_NonNull_Index();
				double average, variance, stdDeviation;

				if (last_NonNull_Index >= 0)
				{
					double[] temp_array = new double[last_NonNull_Index + 1];
					Array.Copy(array, 0, temp_array, 0, last_NonNull_Index + 1);
					array = temp_array;
				}

				array.Get_Average_Variance_StdDeviation(out average, out variance, out stdDeviation);

				ALFLogger.Log(string.Format("{0}: Properties of number data [{1}]:{2}\tAverage: {3}, Std Deviation: {4}, Variance: {5}", method, description, Environment.NewLine, average, stdDeviation, variance));
			}
			catch (Exception ex)
			{
				ALFLogger.Log("SmartAlfExtensions.ReportNumberData error: " + ex.FullMessage_ForLog() + ".");
			}
		}

		/// <summary>
		/// A null sequence gives an empty array; each short is widened to double.
		/// </summary>
		public static double[] ToDoubleArray(this IEnumerable<short> numbers)
		{
			return (numbers ?? new short[0]).Select((n) => n.ToDouble()).ToArray();
		}

		/// <summary>
		/// Returns a new array of the old length plus numberOfElements, with the old items copied
		/// and the added slots filled with value. Example: [1, 2].Append(7, 3) gives [1, 2, 7, 7,
		/// 7]. A null array counts as empty. When value equals default(T) the fill loop is skipped,
		/// since a new array already holds defaults. Value types that IsEqual does not list make
		/// the call throw.
		/// </summary>
		public static T[] Append<T>(this T[] array, T value, int numberOfElements)
		{
			try
			{
				int size = array.GetLength();

				int newSize = size + numberOfElements;
				T[] newArray = new T[newSize];

				bool value_is_default = IsEqual(value, default(T));

				if (value_is_default && numberOfElements > 0 && array != null)
				{
					array.Initialize();
				}

				if (size > 0)
				{
					array.CopyTo((Array)newArray, 0);
				}

				if (!value_is_default && numberOfElements > 0)
				{
					for (int i = size; i < newSize; i++)
					{
						newArray[i] = value;
					}
				}

				return newArray;

			}
			catch (Exception ex)
			{
				throw new Exception("SmartAlfExtensions.Append (Array) error: ", ex);
			}
		}

		/// <summary>
		/// Strings compare case-insensitively under the invariant culture. The listed primitives
		/// and common structs use ==, enums use Equals and reference types use object.Equals. Any
		/// other struct throws NotSupportedException, wrapped. Because float and double use ==, NaN
		/// never equals NaN here.
		/// </summary>
		public static bool IsEqual<T>(T value1, T value2)
		{
			try
			{
				var type = typeof(T);

				if (type == typeof(string))
				{
					// string
					string s1 = (string)((object)value1);
					string s2 = (string)((object)value2);

					return string.Equals(s1, s2, StringComparison.InvariantCultureIgnoreCase);
				}
				else if (type.IsValueType)
				{
					// value-type
					object o1 = value1;
					object o2 = value2;

					if (type == typeof(int))
						return ((int)o1) == ((int)o2);
					else if (type == typeof(uint))
						return ((uint)o1) == ((uint)o2);
					else if (type == typeof(float))
						return ((float)o1) == ((float)o2);
					else if (type == typeof(double))
						return ((double)o1) == ((double)o2);
					else if (type == typeof(decimal))
						return ((decimal)o1) == ((decimal)o2);
					else if (type == typeof(short))
						return ((short)o1) == ((short)o2);
					else if (type == typeof(ushort))
						return ((ushort)o1) == ((ushort)o2);
					else if (type == typeof(byte))
						return ((byte)o1) == ((byte)o2);
					else if (type == typeof(sbyte))
						return ((sbyte)o1) == ((sbyte)o2);
					else if (type == typeof(TimeSpan))
						return ((TimeSpan)o1) == ((TimeSpan)o2);
					else if (type == typeof(DateTime))
						return ((DateTime)o1) == ((DateTime)o2);
					else if (type == typeof(Guid))
						return ((Guid)o1) == ((Guid)o2);
					else if (type == typeof(char))
						return ((char)o1) == ((char)o2);
					else if (type.IsEnum)
						return o1.Equals(o2);
					else throw new NotSupportedException("Comparing value type " + type.Name + " is not supported.");

				}
				else
				{
					return object.Equals(value1, value2);
				}

			}
			catch (Exception ex)
			{
				throw new Exception("SmartAlfExtensions.IsEqual error: ", ex);
			}
		}

		#endregion --- Arrays ---

		#region --- Enumerations ---

		/// <summary>
		/// True only if the value is one of the enum's declared members; a combined flag value that
		/// is not itself declared returns false. Enum.GetValues runs once per enum type, and its
		/// result is reused from the cache.
		/// </summary>
		public static bool IsValid<T>(this T enumValue) where T : System.Enum
		{
			try
			{
				Type enumType = typeof(T);

				List<T> validValues;
				lock (_validEnumValues_lock)
				{
					if (_validEnumValues == null)
						_validEnumValues = new Dictionary<Type, System.Collections.IList>();

					if (!_validEnumValues.ContainsKey(enumType))
						_validEnumValues.Add(enumType, new List<T>((T[])Enum.GetValues(enumType)));

					// The cast holds because each entry is created as List<T> for exactly that T;
					// the list is read after the lock is released and is never changed after
					// creation.
					validValues = (List<T>)_validEnumValues[enumType];
				}

				return validValues.Contains(enumValue);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("SmartAlfExtensions.IsValid (emumeration value) error ({0}):", enumValue), ex);
			}
		}

		#endregion --- Enumerations ---

		#region	--- Collections ---

		/// <summary>
		/// Compares added and removed items as multisets and ignores nulls: each added item cancels
		/// one equal removed item. Example: added [A] and removed [A] give false; added [A, B] and
		/// removed [A] give true. A null argument returns has_emptyArg_change.
		/// </summary>
		public static bool HasChange(this SelectionChangedEventArgs e, bool has_emptyArg_change = false)
		{
			if (e == null) return has_emptyArg_change;

			List<object> oldItems = new List<object>();
			List<object> newItems = new List<object>();

			if (e.AddedItems != null)
				foreach (var item in e.AddedItems)
				{
					if (item != null)
						newItems.Add(item);
				}

			if (e.RemovedItems != null)
				foreach (var item in e.RemovedItems)
				{
					if (item != null)
						oldItems.Add(item);
				}

			foreach (var newItem in newItems)
			{
				if (oldItems.Contains(newItem))
					oldItems.Remove(newItem);
				else
					return true;
			}

			if (oldItems.Count != 0) return true;

			return false;
		}
		/// <summary>
		/// Returns the first added item, or null when there is no event argument or nothing was
		/// added.
		/// </summary>
		public static object GetFirstNewItem(this SelectionChangedEventArgs e)
		{
			if (e == null) return null;
			if (e.AddedItems == null) return null;
			if (e.AddedItems.Count < 1) return null;
			return e.AddedItems[0];
		}

		/// <summary>
		/// Inserts or overwrites; failures such as a null dictionary or a null key are rethrown
		/// wrapped with the method name.
		/// </summary>
		public static void AddOrSet<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue value)
		{
			try
			{
				if (dict == null) throw new ArgumentNullException("Dictionary");

				if (dict.ContainsKey(key))
				{
					dict[key] = value;
				}
				else
				{
					dict.Add(key, value);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("SmartAlfExtensions.AddOrSet (dictionary) error: ", ex);
			}
		}

		/// <summary>
		/// Creates the inner dictionary on first use of key1, then inserts or overwrites key2; e.g.
		/// setting (1, "a", 5) on an empty outer dictionary yields {1: {"a": 5}}.
		/// </summary>
		public static void AddOrSet<TKey1, TKey2, TValue>(this IDictionary<TKey1, Dictionary<TKey2, TValue>> dict, TKey1 key1, TKey2 key2, TValue value)
		{
			try
			{
				if (dict == null) throw new ArgumentNullException("Dictionary");

				if (!dict.ContainsKey(key1))
				{
					dict.Add(key1, new Dictionary<TKey2, TValue>());
				}

				var dict2 = dict[key1];
				if (dict2.ContainsKey(key2))
				{
					dict2[key2] = value;
				}
				else
				{
					dict2.Add(key2, value);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("SmartAlfExtensions.AddOrSet (double dictionary) error: ", ex);
			}
		}

		/// <summary>
		/// Returns default(TValue), such as null, 0 or false, for a missing key instead of throwing
		/// KeyNotFoundException.
		/// </summary>
		public static TValue GetFor<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
		{
			try
			{
				if (dict == null) throw new ArgumentNullException("Dictionary");

				if (dict.ContainsKey(key))
				{
					return dict[key];
				}
				else
				{
					return default(TValue);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("SmartAlfExtensions.GetFor (dictionary) error: ", ex);
			}
		}

		/// <summary>
		/// A missing outer key and a missing inner key both give default(TValue); unlike AddOrSet,
		/// this never adds to the outer dictionary.
		/// </summary>
		public static TValue GetFor<TKey1, TKey2, TValue>(this IDictionary<TKey1, Dictionary<TKey2, TValue>> dict, TKey1 key1, TKey2 key2)
		{
			try
			{
				if (dict == null) throw new ArgumentNullException("Dictionary");

				if (!dict.ContainsKey(key1))
				{
					return default(TValue);
				}

				var dict2 = dict[key1];
				if (dict2.ContainsKey(key2))
				{
					return dict2[key2];
				}
				else
				{
					return default(TValue);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("SmartAlfExtensions.GetFor (double dictionary) error: ", ex);
			}
		}

		/// <summary>
		/// Keeps the larger value per key: an absent key is added, and an existing one is replaced
		/// only when the new value is strictly greater. Comparisons with NaN are false, so a NaN
		/// never replaces a stored value and a stored NaN is never replaced.
		/// </summary>
		public static void AddIfMax(this IDictionary<int, double> dict, int key, double value)
		{
			try
			{
				if (dict == null) throw new ArgumentNullException("dictionary");

				if (dict.ContainsKey(key))
				{
					double val = dict[key];
					if (value > val)
					{
						dict[key] = value;
					}
				}
				else
				{
					dict.Add(key, value);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("SmartAlfExtensions.AddIfMax error: ", ex);
			}
		}

		#endregion --- Collections ---
	}
}
