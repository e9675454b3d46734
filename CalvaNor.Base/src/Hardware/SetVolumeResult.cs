using System.Runtime.Serialization;


namespace CalvaNor.Hardware
{
    /// <summary>
    /// The structure returned after a volume change has been requested.
    /// </summary>
    [DataContract]
    public class SetVolumeResult
    {
        /// <summary>
        /// The list of changes that the soundcard thinks it has performed.
        /// </summary>
        [DataMember]
        public readonly IChange[] Changes;
        /// <summary>
        /// The changes performed while resetting earlier changes.
        /// </summary>
        [DataMember]
        public readonly IChange[] ResetChanges;
        /// <summary>
        /// Null if there was no error, else an error message.
        /// </summary>
        [DataMember]
        public readonly string Error;


        /// <summary>
        /// Stores the arrays as given. Callers have to handle null or empty Changes and
        /// ResetChanges themselves.
        /// </summary>
        public SetVolumeResult(IChange[] changes, IChange[] resetChanges, string error)
        {
            this.Changes = changes;
            this.ResetChanges = resetChanges;
            this.Error = error;
        }
    }
}
