/*
 * Keeps a device's display name and GUID, checks them once at construction and never changes them
 * afterwards, and builds the text used in log messages. Derived classes override Describe to add
 * detail, and ToString picks that up through the virtual call.
 */
using CalvaNor.Base;

namespace CalvaNor.Hardware
{
    public class Device
    {
        public readonly string Name;



        public readonly System.Guid Id;




        /// <summary>
        /// Rejects a blank or whitespace-only name and, unless shallAccept_emptyId is true, an
        /// empty Guid. Each failure is rethrown as a plain Exception with the ArgumentNullException
        /// inside, so callers must look at InnerException to tell the cases apart.
        /// </summary>
        public Device(string name, System.Guid id, bool shallAccept_emptyId = false)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new System.ArgumentNullException($"name");
                }

                if (shallAccept_emptyId == false
                    &&
                    id == System.Guid.Empty)
                {
                    throw new System.ArgumentNullException($"id");
                }


                Name = name;

                Id = id;
            }
            catch (System.Exception excep)
            {
                throw new System.Exception($"Device.Constructor error: ", excep);
            }
        }


        public virtual string Describe()
        {
            return $"\"{Name}\" ({Id})";
        }

        public override string ToString()
        {
            // Describe is virtual, so a subclass override also changes this text.
            return $"Device ({Describe()})";
        }
    }
}
