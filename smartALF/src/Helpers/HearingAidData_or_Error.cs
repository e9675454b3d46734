/*
 * Carries the outcome of loading one configuration file: its name and kind, plus either the parsed
 * data or the exception that stopped the load.
 */
using System;


namespace smartALF.Helpers
{
	public class HearingAidData_or_Error
	{
        public readonly string FileName;
        public readonly Enm_HearingAid_FileType FileType;

        public readonly HearingAidData Data;
        public readonly Exception Error;

        public HearingAidData_or_Error(
            string fileName,
            Enm_HearingAid_FileType fileType,
            HearingAidData data,
            Exception error)
            {
            FileName = fileName;
            FileType = fileType;

            Data = data;
            Error = error;
            }

        /// <summary>
        /// LoadDataFromFile sets exactly one of Data and Error, so this separates its two outcomes.
        /// </summary>
        public bool IsSuccessful()
            {
            return
                ((Data != null) && (Error == null));
            }
	    }
    }
