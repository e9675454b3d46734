/*
 * Defines a step contract whose only member is a readable and writable active flag.
 */
using NAudio.Wave;

using smartALF.Helpers;
using smartALF.Hardware;
using smartALF.Model;
using smartALF.Properties;

namespace smartALF.ALFSteps
{
    public interface IALFStep
    {
        bool IsActive { get; set; }
    }
}
