using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Processor architecture a package is built for; Any runs on both.
    /// </summary>
    [Flags]
    public enum ProcessorType
    {
        X86 = 0x1,
        X64 = 0x2,
        Any = 0x4
    }
}
