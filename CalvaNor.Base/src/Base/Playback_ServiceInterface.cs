/*
 * Declares two WCF service contracts. The effects contract takes a step and an array of soundcards
 * and returns a SetEffectsResult. The ET contract lists devices, selects them, sets the volume of
 * one device and soundcard, switches the primary soundcard, resets the Windows standard device and
 * reports the start of an operation lock. Each contract also has a TestOp and a Finish operation.
 */
using System;
using CalvaNor.FaçadeHelper;
using CalvaNor.Hardware;
using System.Collections.ObjectModel;
using System.Security.AccessControl;
using System.ServiceModel;

namespace CalvaNor.Base {
    [ServiceContract]
    public interface I_CalvaNor_Effects_Service {

        [OperationContract]
        string TestOp(string arg);

        [OperationContract]
        SetEffectsResult SetEffects(Enm_Step step, EffectsSoundcard[] soundcards);

        [OperationContract]
        void Finish();
    }

    [ServiceContract]
    public interface I_CalvaNor_ET_Service {

        [OperationContract]
        TestOpResult TestOp(string arg);

        [OperationContract]
        GetDevicesResult GetDevices();

        [OperationContract]
        void SetSelectedDevices(ETDevice[] selectedDevices, bool wait_until_device_set, TimeSpan maxWaitTime);

        /// <summary>
        /// changesToReset is declared over IChange, so the serializer must know the concrete
        /// generic change types listed here. Only the UInt32, Boolean and Single instantiations are
        /// registered, so a change over any other value type cannot travel through this operation.
        /// </summary>
        [OperationContract]
        [ServiceKnownType(typeof(NoChangeRequired<UInt32>))]
        [ServiceKnownType(typeof(NoChangeRequired<Boolean>))]
        [ServiceKnownType(typeof(NoChangeRequired<Single>))]
        [ServiceKnownType(typeof(SuccessfulChange<UInt32>))]
        [ServiceKnownType(typeof(SuccessfulChange<Boolean>))]
        [ServiceKnownType(typeof(SuccessfulChange<Single>))]
        [ServiceKnownType(typeof(FailedChange<UInt32>))]
        [ServiceKnownType(typeof(FailedChange<Boolean>))]
        [ServiceKnownType(typeof(FailedChange<Single>))]
        SetVolumeResult SetVolume(ETDevice device, Enm_VolumeType volumeType, Single volumePercent,
            bool callIsForFinishing, int soundcardNumber,
            ReadOnlyCollection<IChange> changesToReset = null);

        [OperationContract]
        SetPrimarySoundcardResult SetPrimarySoundcard(int newPrimarySoundcardNo, bool wait_until_device_set, TimeSpan maxWaitTime);

        [OperationContract]
        void OpLock_Started_Async(Enm_OpLock_Type opLockType, string opLockName);

        [OperationContract]
        bool ResetWindowsStandardDevice(bool wait_until_device_set, TimeSpan maxWaitTime);

        [OperationContract]
        void Finish();

    }
}
