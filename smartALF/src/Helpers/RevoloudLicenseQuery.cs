/*
 * Decides whether a device serial number holds a Revoloud licence by loading every device
 * attribute from the OData service, keeping product 14988 and matching the serial with leading '#'
 * ignored. It returns true only when the first match has Revoloud equal to -1. When no row
 * matches, it logs this, reports the device to the server through the SignalR client and returns
 * false. A temporary connection is opened if the server has not started yet. Any other failure is
 * rethrown with a generic database query message.
 */
using smartALF.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace smartALF.Helpers
{
    public static class RevoloudLicenseQuery
    {
        public static async Task<bool> hasRevoloudLicense(string snr)
        {
            try
            {
                var client = new MyFactoryOdataClient("ODATA_USER_PLACEHOLDER", "ODATA_PASSWORD_PLACEHOLDER");
                var all = await client.GetAllAsync();

                var filtered = all.Where(d => d.ProductID == 14988).ToList();
                // Leading '#' is trimmed on both sides, so "#12345" matches "12345"; a null
                // DeviceNumber never matches, and a null snr throws and ends up in the outer
                // catch.
                var filteredSnr = filtered.Where(d => (d.DeviceNumber?.TrimStart('#')) == snr.TrimStart('#')).ToList();

                if (filteredSnr.Count == 0)
                {
                    ALFLogger.Log("Das Gerät wurde nicht in der myFactory Datenbank gefunden. Es wird als keine Lizenz vorhanden gewretet. Das Gerät wird auf dem Server in der entsprechenden Datenbank hinterlegt");

                    try // Speicherung des Geräts in die Datenbank auf dem Server
                    {
                        // The server is given MainScreen.serialnumber, not the snr argument.
                        if(ALFPage.Instance.ServerStarted) // Server läuft bereits
                        {
                            await ALFPage.Instance._signalRClient.WriteDeviceNotInDatabase(MainScreen.serialnumber);
                        }
                        else // Server ist noch im Startvorgang
                        {
                            await ALFPage.Instance.StartAndConnectSignalRServer(false); // Neuen kurzzeitigen Serveraufbau
                            await ALFPage.Instance._signalRClient.WriteDeviceNotInDatabase(MainScreen.serialnumber); // Gerät in die Datenbank auf dem Server hinterlegen
                            await ALFPage.Instance.StopAndDisconnectSignalRServer(); // Server anhalten
                        }
                    }
                    catch (Exception ex)
                    {
                        // Server-side failures are only logged, so the method still returns false
                        // for an unknown device.
                        ALFLogger.Log("Fehler beim speichern in DataErrorsChangedEventArgs Datenbank auf dem Server:", new[] { ex.ToString() });
                    }

                    return false;
                }

                // If several rows share the serial, only the first one in feed order decides.
                var first = filteredSnr.First();

                if (first.Revoloud == -1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Datenbankabfrage mit REST-API fehlgeschlagen.", ex);
            }
        }
    }
}
