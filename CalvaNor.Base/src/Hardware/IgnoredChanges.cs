using CalvaNor.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvaNor.Hardware
{
    public static class ChangeHelper
    {
        #region UI - ChangeError
        public static string GetChangeError_ForUI(this Exception ex)
        {
            if (ex == null)
                return "No information on the error";

            if (ex is IVolumeChangeIgnoredException)
                return ex.Message;

            return ex.FullMessage_ForUI();
        }
        public static string GetChangeError_ForLog(this Exception ex)
        {
            if (ex == null)
                return "No information on the error";

            if (ex is IVolumeChangeIgnoredException)
                return ex.Message;

            return ex.FullMessage_ForLog();
        }
        #endregion

        #region Changes
        public static ResetChange_And_Value<TVolume> Get_ResetChange_and_Volume<TVolume>
        (this System.Collections.ObjectModel.ReadOnlyCollection<IChange> changes_toReset,
            Enm_DeviceType desiredType, string desiredDeviceName,
            Enm_SubDeviceType desiredDeviceSubtype, string desiredSubDeviceName = null,
            Enm_PartDeviceTyp desiredPartDeviceType = Enm_PartDeviceTyp.None, string desiredPartDeviceName = null,
            double? desiredMinimum = null, double? desiredMaximum = null )
            where TVolume : struct
        {
            try
            {
                if (changes_toReset == null)
                    return null;

                // find change
                Change<TVolume>
                change = changes_toReset.GetSuitable<TVolume>(desiredType, desiredDeviceName,
                                                        desiredDeviceSubtype, desiredSubDeviceName,
                                                        desiredPartDeviceType, desiredPartDeviceName);
                if (change == null)
                {
                    SCLogger.Log(
                          $"ChangeHelper.Get_ResetChange_and_Volume<{typeof(TVolume).Name}> " +
                          $"- Warning: Could not find a suitable change" + Environment.NewLine +
                          $"   - for {desiredType} \"{desiredDeviceName}\" " +
                          $"-> {desiredDeviceSubtype} \"{desiredSubDeviceName}\" " +
                          $"-> {desiredPartDeviceType} \"{desiredPartDeviceName}\" " +
                          $"among these {changes_toReset.GetLength()} changes: " + Environment.NewLine +
                          $"   {(string.Join(separator: Environment.NewLine + "   ", values: changes_toReset.Select(  ch => ch.Describe()  )))}");
                    return null;
                }

                // was reset allready?
                if (change.Get_HasBeenReset())
                    return null;

                // success
                if (change is SuccessfulChange<TVolume> s_change)
                {
                    TVolume oldVolume = (s_change).OldVolume;
                    return new ResetChange_And_Value<TVolume>(change, oldVolume);
                }

                // nothing was required
                if (change is NoChangeRequired<TVolume> n_change)
                {
                    TVolume newAndOldVolume = n_change.NewAndOldVolume;
                    return new ResetChange_And_Value<TVolume>(change, newAndOldVolume);
                }

                // failed 
                if (change is FailedChange<TVolume> f_change)
                {
                    var oldAndNewVolume = f_change.OldAndNewVolume;
                    if (oldAndNewVolume.IsValid(min: desiredMinimum, max: desiredMaximum))
                        return new ResetChange_And_Value<TVolume>(change, oldAndNewVolume);
                    else
                        return null;
                }

                throw new NotSupportedException("The type " + change.GetType().Name + " of the found change is not supported"
                                              + " (" + change.GetType().FullName + ").");

            }
            catch (Exception ex)
            {
                SCLogger.Log(
                    $"ChangeHelper.Get_ResetChange_and_Volume<{typeof(TVolume).Name}> " +
                    $"- error while searching for suiting change - will return NULL:" + 
                    $"{Environment.NewLine}   - for {desiredType} \"{desiredDeviceName}\" " +
                    $"-> {desiredDeviceSubtype} \"{desiredSubDeviceName}\" " +
                    $"-> {desiredPartDeviceType} \"{desiredPartDeviceName}\"" + Environment.NewLine + 
                    $"   Error details: {ex.FullMessage_ForLog()}");
                return null;
            }
        }

        public static Change<TVolume> GetSuitable<TVolume>
        (this System.Collections.ObjectModel.ReadOnlyCollection<IChange> changes,
            Enm_DeviceType deviceType, string deviceName,
            Enm_SubDeviceType subDeviceType, string subDeviceName,
            Enm_PartDeviceTyp partDeviceType, string partDeviceName)
        {
            if (changes == null)
                return null;
                        
            // select fitting changes and cast them
            Change<TVolume>[] suitableChanges = changes

                                    // Filter out all different types of changes; !!! changes is allways ready only collection !!!
                                    .Where(ä => ä is Change<TVolume>)                  

                                    // cast type
                                    .Select( ä => (Change<TVolume>) ä)            

                                    // changes are allready completed and are list of changes to be reset
                                    .ToArray()                                    

                                    // filter by target
                                    .Where(ä => ä.DeviceType       == deviceType
                                             && ä.DeviceName.IsSameName(deviceName)
                                             && ä.SubDeviceType    == subDeviceType
                                             && ä.SubDeviceName.IsSameName(subDeviceName)
                                             && ä.PartDeviceType   == partDeviceType
                                             && ä.PartDeviceName.IsSameName(partDeviceName) )
                                    
                                    // create array
                                    .ToArray();  
            
            // return first "perfect" match
            if (suitableChanges.Length == 1)
                return  suitableChanges[0];

            // no match at all
            if (suitableChanges.Length <  1)
                return null;

            // there were suitable matches - will take a look on priority
            // 1) find changes, which were already succeeded...
            var @change = suitableChanges.Where(ä => ä is ISuccessfulChange).FirstOrDefault();
            if (@change != null)
                return @change;

            // 2) find changes, which required no changes...
            @change = suitableChanges.Where(ä => ä is INoChangeRequired).FirstOrDefault();
            if (@change != null)
                return @change;

            @change = suitableChanges.FirstOrDefault();
            if (@change != null)
                return @change;

            return null;
        }

        public static bool IsSameName(this string name, string name_to_compare)
        {
            bool name_isEmpty   = string.IsNullOrWhiteSpace(name);
            bool name2_isEmpty  = string.IsNullOrWhiteSpace(name_to_compare);
                        
            if ( name_isEmpty &&  name2_isEmpty)
                return true;

            if ( name_isEmpty || name2_isEmpty)
                return false;

            return string.Equals(name, name_to_compare, comparisonType: StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsValid<TVolume>(this TVolume volume, double? min = null, double? max = null)
            where TVolume : struct
        {
            try
            {
                // bool is valid
                if (volume is bool) return true | !true;

                // numerics
                try {
                    double d_Volume = Convert.ToDouble(volume, provider: System.Globalization.CultureInfo.InvariantCulture);

                    // no NaN
                    if (double.IsNaN(d_Volume) ) return false;

                    // no Infinity
                    if (double.IsInfinity(d_Volume) ) return false;

                    if (min != null && d_Volume < min) return false;

                    if (max != null && d_Volume > max) return false;

                    return true;
                }
                catch { }

                throw new NotSupportedException("Der Typ " + typeof(TVolume).Name + " wird nicht unterstützt" +
                    " (" + typeof(TVolume).FullName + ").");
                   
            }
            catch (Exception ex)
            {
                SCLogger.Log($"ChangeHelper.IsValid error ({typeof(TVolume).Name} {volume}): {ex.FullMessage_ForLog()}");
                throw new Exception($"Could not clarify, if volume is valid: ", ex);
            }
        }

        public static bool HasError(this System.Collections.Generic.IEnumerable<IChange> changes)
        {
            if (changes == null)
                return false;

            foreach (var change in changes)
            {
                if (change is IFailedChange)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the most important type of change among the given changes
        /// </summary>
        public static Enm_TypeOfChange GetMostImportant_TypeOfChange(this System.Collections.Generic.IEnumerable<IChange> changes)
        {
            try
            {
                if (changes == null)
                    throw new ArgumentNullException("Changes");

                return changes.Where(ch => (ch != null))
                              .Select(ch => ch.TypeOfChange_  )
                              .GetMostImportant();
            }
            catch (Exception ex)
            {
                throw new Exception("ChangeHelper.GetMostImportant_TypeOfChange (changes) error: ", ex);
            }
        }
        /// <summary>
        /// Returns the most important of the given types of change
        /// </summary>
        public static Enm_TypeOfChange GetMostImportant(this System.Collections.Generic.IEnumerable<Enm_TypeOfChange> typesOfChange)
        {
            try
            {
                if (typesOfChange == null)
                    throw new ArgumentNullException("Types of change list");

                Enm_TypeOfChange? most_important_type = null;

                foreach (var type in typesOfChange)
                    if (!most_important_type.HasValue)
                        most_important_type = type;
                    else if ( IsMoreImportantThan_or_AsImportantAs(type, most_important_type.Value))
                        most_important_type = type;

                if (!most_important_type.HasValue)
                    throw new ArgumentNullException("Types of change list");

                return most_important_type.Value;
            }
            catch (Exception ex)
            {
                throw new Exception("ChangeHelper.GetMostImportant (type of change) error: ", ex);
            }
        }
        public static bool IsMoreImportantThan_or_AsImportantAs(this Enm_TypeOfChange typeOfChange, Enm_TypeOfChange other_typeOfChange)
        {
            try
            {
                if (!typeOfChange.IsValidEnumValue())
                    throw new ArgumentException($"First type of change ({typeOfChange}) is invalid.");

                if (!other_typeOfChange.IsValidEnumValue())
                    throw new ArgumentException($"Second type of change ({other_typeOfChange}) is invalid.");

                return (int)typeOfChange >= (int)other_typeOfChange;  // enums are sorted in order of ascending importance
            }
            catch (Exception ex)
            {
                throw new Exception($"ChangeHelper.IsMoreImportantThan_or_AsImportantAs " +
                     $"(type of change - {typeOfChange} than {other_typeOfChange}): ", ex);
            }
        }
        public static CalvaNor.FaçadeHelper.Enm_SC_Result GetSCResult(this Enm_TypeOfChange changeType_with_partial_setVolume_error)
        {
            try
            {
                switch (changeType_with_partial_setVolume_error)
                {
                    case Enm_TypeOfChange.MasterMute:  return  CalvaNor.FaçadeHelper.Enm_SC_Result.Master_Mute_SetVolume_ERROR;
                    case Enm_TypeOfChange.MasterVolume:  return  CalvaNor.FaçadeHelper.Enm_SC_Result.Master_Volume_SetVolume_ERROR;

                    case Enm_TypeOfChange.ChannelVolume:  return  CalvaNor.FaçadeHelper.Enm_SC_Result.Channel_Volume_SetVolume_ERROR;

                    case Enm_TypeOfChange.SessionMute:  return  CalvaNor.FaçadeHelper.Enm_SC_Result.Session_Mute_SetVolume_ERROR;
                    case Enm_TypeOfChange.SessionVolume:  return  CalvaNor.FaçadeHelper.Enm_SC_Result.Session_Volume_SetVolume_ERROR;

                    case Enm_TypeOfChange.SessionChannelVolume:  return  CalvaNor.FaçadeHelper.Enm_SC_Result.Session_Channel_Volume_SetVolume_ERROR;
                }
                throw new ArgumentException($"Given type of change ({changeType_with_partial_setVolume_error}) is invalid.");
            }
            catch (Exception ex) {
                throw new Exception($"ChangeHelper.GetSCResult error ({changeType_with_partial_setVolume_error}): ", ex);
            }
        }
        #endregion

        #region ResetChange_And_Volume
        public static IChange GetChange<TValue>(this ResetChange_And_Value<TValue> changeAndValue)
        {
            if (changeAndValue == null)
                return null;

            return changeAndValue.ResetChange;
        }
        #endregion

        #region DummyChange
        public static DummyChange<TVolume> GetDummyChange<TVolume>()
        {
            return DummyChange<TVolume>.GetInstance<TVolume>();
        }
        #endregion
    }
    public class ResetChange_And_Value<TValue>
    {
        public readonly IChange ResetChange;
        public readonly TValue Value;

        public ResetChange_And_Value(IChange resetChange, TValue value)
        {
            this.ResetChange = resetChange;
            this.Value = value;
        }
    }

    public class ChangeComparer_ByTypeOfChange : IComparer<IChange>
    {
        public static readonly ChangeComparer_ByTypeOfChange INSTANCE = new ChangeComparer_ByTypeOfChange();

        private const int FIRST_MORE_IMPORTANT_RESULT = -1;
        private const int SECOND_MORE_IMPORTANT_RESULT = 1;

        public int Compare(IChange first, IChange second)
        {
            try
            {
                if (first == second)
                    return 0;  // they are reference equal - they are definllively both the same change

                bool firstIsNull = (first == null),
                     secondIsNull = (second == null);

                if ( firstIsNull)
                    return SECOND_MORE_IMPORTANT_RESULT;

                if (secondIsNull )
                    return FIRST_MORE_IMPORTANT_RESULT;

                if ( first.TypeOfChange_.IsMoreImportantThan_or_AsImportantAs( second.TypeOfChange_ ) )
                    return second.TypeOfChange_.IsMoreImportantThan_or_AsImportantAs( first.TypeOfChange_ ) ? 0 : FIRST_MORE_IMPORTANT_RESULT;
                else
                    return SECOND_MORE_IMPORTANT_RESULT;
            }
            catch (Exception ex) {
                throw new Exception($"ChangeComparer_ByTypeOfChange.Compare error ({first} against {second}): ", ex);
            }
        }
    }

}
