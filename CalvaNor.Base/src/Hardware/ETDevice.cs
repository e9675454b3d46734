/*
 * Serializable record of a device's name and Guid id. Describe gives the quoted name followed by
 * the id, and ToString wraps that as ETDevice (...).
 */
using System;
using System.Runtime.Serialization;

namespace CalvaNor.Hardware
{
    [DataContract]
    public class ETDevice
    {
        [DataMember]
        public readonly string Name;
        [DataMember]
        public readonly Guid Id;


        public ETDevice(string name, Guid id)
        {
            this.Name = name;
            this.Id = id;
        }


        public string Describe()
        {
            return $"\"{this.Name}\" {this.Id}";
        }


        public override string ToString()
        {
            return $"{nameof(ETDevice)} ({this.Describe()})";
        }
    }
}
