/*
 * Holds one parsed hearing-aid configuration: manufacturers with their models, a frequency table,
 * anchor values, audiobooks, licence names and release details. The constructor rejects null
 * manufacturer, table and anchor maps, wraps each map in a read-only view, and rethrows any
 * failure wrapped in an exception that names the constructor. After construction only Audiobooks
 * can change, through SetAudiobooks, which swaps in a whole new read-only view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace smartALF.Helpers
{
    public class HearingAidData
        {
        /// <summary>
        /// List of Manufacturers by companies
        /// </summary>
        public readonly ReadOnlyDictionary<string, ReadOnlyDictionary<string, string>> ActiveManufacturerList;
        /// <summary>
        /// Table of frequencies according to xml's 4th definition
        /// </summary>
        public readonly ReadOnlyDictionary<string, string> TableData;
        /// <summary>
        /// Data Anchor according to xml's 1st definition
        /// </summary>
        public readonly ReadOnlyDictionary<string, string> AnchorData;
        /// <summary>
        /// Language dependent audiobooks according to xml's 5th definition
        /// </summary>
        public ReadOnlyDictionary<string, string> Audiobooks { get; private set; }

        /// <summary>
        /// Revoloud licenses according to xml's section "RevoloudLicense"
        /// </summary>
        public readonly List<string> RevoloudLicenses;

        /// <summary>
        /// Release details are stored here without checks; LoadDataFromFile has already required a
        /// dot in the version, "//" in the link and an integer length.
        /// </summary>
        public readonly string Version;
        public readonly string InternetAddressInstallation;
        public readonly int InstallationFileLength;

        public HearingAidData(
                Dictionary<string, Dictionary<string, string>> activeManufacturerList,
                Dictionary<string, string> tableData,
                Dictionary<string, string> anchorData,
                Dictionary<string, string> audiobooks,
                List<string> revoloudLicences,
                string version,
                string internetAddressInstallation,
                int installationFileLength)
            {
            try
                {
                // These checks run before any field is set, so a missing map fails early.
                // Audiobooks has no explicit check, but a null there makes the ReadOnlyDictionary
                // constructor throw, and the catch below wraps that too.
                if (activeManufacturerList == null)
                    { throw new ArgumentNullException("Active manufacturer list"); }
                if (tableData == null)
                    { throw new ArgumentNullException("Table data"); }
                if (anchorData == null)
                    { throw new ArgumentNullException("Anchor data"); }

                // The outer map is rebuilt so that each manufacturer's model map can be wrapped as
                // well. ReadOnlyDictionary is a view over the given dictionary, so later changes
                // to the caller's inner dictionaries stay visible through these fields.
                Dictionary<string, ReadOnlyDictionary<string, string>> arDictTemp = new Dictionary<string, ReadOnlyDictionary<string, string>>();
                foreach (KeyValuePair<string, Dictionary<string, string>> keyval in activeManufacturerList)
                    { arDictTemp.Add(keyval.Key, new ReadOnlyDictionary<string, string>(keyval.Value)); }

                ActiveManufacturerList = new ReadOnlyDictionary<string, ReadOnlyDictionary<string, string>>(arDictTemp);
                TableData = new ReadOnlyDictionary<string, string>(tableData);
                AnchorData =  new ReadOnlyDictionary<string, string>(anchorData);
                Audiobooks = new ReadOnlyDictionary<string, string>(audiobooks);
                // The licence list is kept by reference and is not wrapped, so it can still be
                // changed through this field or through the caller's list.
                RevoloudLicenses = revoloudLicences;

                Version = version;
                InternetAddressInstallation = internetAddressInstallation;
                InstallationFileLength = installationFileLength;
                }
            catch (Exception exc)
                {
                throw new Exception(
                        "HearingAidData.Constructor error: ",
                        exc);
                }
            }

        /// <summary>
        /// Replaces the whole audiobook map in one assignment; a null argument makes the
        /// ReadOnlyDictionary constructor throw before the assignment, so the old map stays in
        /// place.
        /// </summary>
        public void SetAudiobooks(Dictionary<string, string> newAudiobooks)
            {
            Audiobooks = new ReadOnlyDictionary<string, string>(newAudiobooks);
            }
        }

    }
