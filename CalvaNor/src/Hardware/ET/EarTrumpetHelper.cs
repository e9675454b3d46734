using CalvaNor.Base;
using CalvaNor.EarTrumpet;
using EarTrumpet.DataModel;
using EarTrumpet.DataModel.Audio;
using EarTrumpet.DataModel.WindowsAudio;
using EarTrumpet.DataModel.WindowsAudio.Internal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace CalvaNor.Hardware.ET
{
   /// <summary>
   /// Static helper around the EarTrumpet audio model. Initialize must run once and succeed before
   /// DeviceSet can be read; IsInitializationFinished reports when it has.
   /// </summary>
   public static class EarTrumpetHelper
   {


		 // Das ist das Ergebnis von EarTrumpetHelper.Initialize, wird über EarTrumpetHelper.DeviceSet bereitgestellt.
		 // So lange das null ist, ist die EarTrumpetHelper-Initialisierung offenbar noch nicht abgeschlossen.
		 private static EarTrumpetDeviceSet _deviceSet = null;


		 // Das ist das Ergebnis von EarTrumpetHelper.Initialize, wird über EarTrumpetHelper.DeviceSet bereitgestellt.
		 public static EarTrumpetDeviceSet DeviceSet
      {
         get
         {
            try
            {
					// A null set means Initialize has not finished or has failed. Both cases throw
					// here rather than hand out null.
					if (_deviceSet == null)
					{	// Fehler! Die Methode wurde zu früh aufgerufen - die Initialisierung ist noch in Bearbeitung, der DeviceSet ist offenbar noch nicht vorbereitet.
						throw new InvalidOperationException("The method has been called too early - device set hasn't been prepared yet in initialization, or initialization failed.");
					}
					return _deviceSet;
				}
            catch (Exception ex)
            {
               // Every failure, including the early-call case above, reaches the caller wrapped in
               // a plain Exception, with the original error as the inner exception.
               throw new Exception("EarTrumpetHelper.get_DeviceSet error: ", ex);
            }
         }
      }



      /// <summary>
      /// This becomes true only after the device set has been assigned, which is the last step of a
      /// successful Initialize.
      /// </summary>
      public static bool IsInitializationFinished => _deviceSet != null;




		// Hier werden die (einmaligen) Vorbereitungen für den Zugriff auf die PC-Soundkartenliste zusammen gefasst
		public static void Initialize()
      {
         try
         {
            // The timestamps taken here and after each step feed the duration log at the end.
            DateTime startTime = DateTime.Now;

            // AudioDeviceManager für die Soundkarte im PC anfordern
            IAudioDeviceManager devManager1 = WindowsAudioFactory.Create(AudioDeviceKind.Playback);  //ACHTUNG! Das kann auch null sein, also den Fall abfangen!
				if (devManager1 == null)
				{
					throw new Exception("Windows-Audio-Factory has not created an AudioDeviceManager.");
				}
				// Only the concrete AudioDeviceManager offers WaitAsync_ForLoaded, so the
				// interface returned by the factory must be this type.
				var devManager2 = devManager1 as AudioDeviceManager;
				if (devManager2 == null)
				{
					throw new Exception("Windows-Audio-Factory has created an AudioDeviceManager of the wrong type: {0} instead of {1}.".FormatWith(devManager1.GetType(), typeof(AudioDeviceManager)));
				}

				// 1. PC-Soundhardware ist verfügbar
				DateTime time1 = DateTime.Now;

            // DataModel-Struktur des AudioDeviceManagers in mehreren Tasks initialisieren und darauf warten
            var loadTask = devManager2.WaitAsync_ForLoaded();
            // Result blocks until loading completes. A failure inside the task surfaces here as an
            // AggregateException and ends in the catch below.
            var devManager3 = loadTask.Result;	// Wenn der anonyme Task fehlschlägt, hier eine Exception werfen
				// The device set is built from devManager2, so the loaded result must be that same
				// instance and not merely an equal one.
				if (object.ReferenceEquals(devManager3, devManager2) == false)
				{
					throw new Exception("AudioDeviceManager.WaitAsync_ForLoaded has returned the wrong AudioDeviceManager.");
				}
				
 
            // 2. Aus DataModel wurden Task-Anweisungen gestartet, um die PC-Soundkartenliste lokal abzulegen
            DateTime time2 = DateTime.Now;

            // Jetzt liegen die in Windows vorhandenen Soundkarten mit allen ihren Eigenschaften in der Datenstruktur vor.
            // Die soweit gelieferten Soundkarten-Datenstrukturen werden aufgerufen.
            var realDevices1 = devManager2.Devices.ToArray() ?? new IAudioDevice[0];
            // Devices of any other implementation are silently dropped. Only AudioDevice instances
            // can be wrapped in EarTrumpetDevice.
            var realDevices2 = realDevices1.Where(dev => dev is AudioDevice).Select(dev => (AudioDevice)dev);
            AudioDevice[] realDevices = realDevices2.Where(dev => dev != null).ToArray();
            // When nothing usable remains, the message distinguishes two cases: devices of the
            // wrong type (a developer error) and no devices at all (a user-facing error).
            if (realDevices.HasElements() == false)
            {	// Fehler:	es gibt keine für Ausgabe verwendbare Soundkarte in Windows!
               var invalidDevices = realDevices1.Where(dev => dev != null).ToArray();
               if (invalidDevices.HasElements() == true)
               {
                  // Die gefundenen Soundkartenobjekte sind vom falschen Typ! Diese Exception ist für Entwickler gedacht.
                  throw new NotSupportedException("The available audio devices don't have the required type {0}, but {1}."
                     .FormatWith(
                        typeof(AudioDevice),
                        String.Join(", ", invalidDevices.Select(obj => obj.GetType()).Distinct())
                     )
                  );
               }
               else
               {
					   // Von Windows wurde keine Standard-Soundkarte gemeldet! (Diese Exception ist für Endbenutzer gedacht.)
                  throw new Exception("No audio device for playback found.");
               }
            }

				EarTrumpetDevice[] earTrumpetDevices = realDevices.Select(realDevice => { return new EarTrumpetDevice(realDevice); }).ToArray();
				// This is assigned only after every device has been wrapped, so readers never see
				// a partly built set.
				_deviceSet = new EarTrumpetDeviceSet(new ReadOnlyCollection<EarTrumpetDevice>(earTrumpetDevices), devManager2);

				DateTime time3 = DateTime.Now;

				// The durations split as manager creation (start to time1), loading (time1 to
				// time2), and wrapping plus set creation (time2 to time3).
				SCLogger.Log("EarTrumpetHelper.Initialize finished successfully - Durations: " +
					  "all {0}".FormatWith((time3 - startTime).Describe()) +
					  $"{Environment.NewLine}   " +
					  "Creating Manager {0}, Creating Devices {1}, Creating Device Set {2}.".FormatWith((time1 - startTime).Describe(), (time2 - time1).Describe(), (time3 - time2).Describe()) +
					  $"{Environment.NewLine}   Found devices:" +
					  $"{Environment.NewLine}   " +
					  String.Join(Environment.NewLine + "   ", earTrumpetDevices.Select(ger => ger.DescribeShort())) +
					  ""
				);
			}
         catch (Exception ex)
         {
            String message = "EarTrumpetHelper.Initialize error (Audio functions via EarTrumpet will not be available): ";
            SCLogger.Log(message + ex.FullMessage_ForLog());
            // The failure is logged here and also rethrown, so a caller that catches it should not
            // log it a second time.
            throw new Exception(message, ex);
         }
      }




      // Prüft, ob alle bool-Elemente in der Auflistung true sind.
      // Wenn die Auflistung leer oder null ist, wird true geliefert.
      public static bool AllTrue(this IEnumerable<bool> boolListe)
      {
         // Returns on the first false. A null or empty sequence yields true.
         if (boolListe != null)
         {
            foreach (bool b in boolListe)
            {
               if (b == false)
               {
                  return false;
               }
            }
         }

         return true;
      }


		// Extrahiert relevanten Teil des AudioDevice.Id (GUID). Wenn AudioDevice.Id 
		// einen normalen Guid-Text enthält, bleibt der unverändert.
		// Aber in Simulationen und in diesem Programm wird Id anderweitig verwendet, 
		// z.B. vor der GUID noch ein {...}-Block und ein Punkt gesetzt.
		public static Guid GetDeviceId(this IAudioDevice audioDevice)
      {
         try
         {
            string text = audioDevice.Id;
            // The '}' is searched for only after the '{'. If there is no closing brace, the text
            // is left unchanged.
            int openIndex = text.IndexOf('{');
            if (openIndex >= 0)
            {   // Sc_#.{...}. entfernen - es steht nur die GUID drin
               int closeIndex = text.IndexOf('}', openIndex + 1);
               if (closeIndex >= 0)
               {
                  text = text.Substring(closeIndex + 1);
               }
            }
            // Only the first dot is cut, together with everything before it. For example,
            // "{x}.GUID" becomes "GUID", and a plain GUID without a dot passes unchanged.
            int pointIndex = text.IndexOf('.');
            if (pointIndex >= 0)
            {
               text = text.Substring(pointIndex + 1);
            }
            Guid guid;
            if (Guid.TryParse(text, out guid))
            {
               return guid;
            }
            else
            {
               // A null audioDevice or a null Id also ends up in the catch below and is wrapped
               // the same way.
               throw new NotSupportedException("Failed to extract GUID Id from Id-Text \"" + audioDevice.Id + "\"");
            }
         }
         catch (Exception ex)
         {
            throw new Exception("EarTrumpetHelper.GetDeviceId error: ", ex);
         }
      }


      // Kurzbeschreibung für Test- und Anzeigezwecke
      public static string Describe(this IAudioDevice device)
      {
         if (device == null)
         {
            return "NULL device";
         }

         // Reading DisplayName or Id may throw. A fixed fallback text is returned, so describing a
         // device never throws.
         try
         {
            return device.DisplayName + " (" + device.Id + ")";
         }
         catch (Exception ex)
         {
            SCLogger.Log("EarTrumpetHelper.Describe (AudioDevice) error: " + ex.FullMessage_ForLog());
            return "audio device";
         }
      }


      // Kurzbeschreibung für Test- und Anzeigezwecke
      public static string Describe(this IAudioDeviceManager manager)
      {
         try
         {
            // This check is placed inside the try because manager.Kind may throw. Such an error is
            // logged, and a fallback text is returned.
            if (manager == null)
            {
               return "NULL manager";
            }
            return "manager for kind " + manager.Kind;
         }
         catch (Exception ex)
         {
            SCLogger.Log("EarTrumpetHelper.Describe (AudioDeviceManager) error: " + ex.FullMessage_ForLog());
            return "audio device manager";
         }
      }
   }




}
