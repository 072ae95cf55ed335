/*
 * Finds and toggles Windows scheduled tasks through the COM Task Scheduler interfaces declared
 * below. The constructor gets an ITaskScheduler from a TaskScheduler instance and keeps it in one
 * field that both public methods share. GetTasksByApplicationName enumerates every task name in
 * batches, then activates each task and keeps those whose application name contains the given
 * text. EnableTask activates one task by name, flips its Disabled flag, and writes the change back
 * to the task's file, lifting and restoring that file's attributes around the save. After Dispose
 * the shared field is null, so both methods throw InvalidOperationException.
 */
namespace Alvovio.Installation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    internal partial class WinTaskScheduler : IDisposable
    {
        /// <summary>
        /// Shared by both public methods, each of which checks it for null before use. It is null
        /// when the object from the constructor does not implement ITaskScheduler, or after
        /// Dispose.
        /// </summary>
        private ITaskScheduler m_taskScheduler;

        public WinTaskScheduler()
        {
            // The `as` cast gives null instead of throwing, so a failed cast only surfaces later
            // as the InvalidOperationException in the public methods.
            this.m_taskScheduler = new TaskScheduler() as ITaskScheduler;
        }

        /// <summary>
        /// Works in two passes: it first gathers all task names from the enumerator, then activates
        /// each one and reads its application name. A task matches when that name is non-empty and
        /// contains requiredAppName, ignoring case through ToLower. A null requiredAppName throws
        /// NullReferenceException once any task has an application name. An empty one matches every
        /// task whose application name is non-empty.
        /// </summary>
        public IList<string> GetTasksByApplicationName(string requiredAppName)
        {
            IEnumWorkItems workItems;
            IntPtr namesBuffer = IntPtr.Zero;
            int pceltFetched = 0;
            // The loop below ends when a call to Next returns fewer names than this. For example,
            // 230 tasks give batches of 100, 100 and 30, and the short batch of 30 ends the loop.
            int batchSize = 100;
            List<string> allTaskNames = new List<string>();
            if (this.m_taskScheduler == null)
            {
                throw new InvalidOperationException("Failed to initialize the ITaskScheduler interface");
            }
            this.m_taskScheduler.Enum(out workItems);
            do
            {
                // Next fills namesBuffer with a CoTaskMem array of pceltFetched pointers, each
                // pointing to a Unicode task name. Both the array and each string are freed below.
                workItems.Next(batchSize, out namesBuffer, out pceltFetched);
                int index = pceltFetched;
                // The pointer array is read from its last slot to its first. Within each batch,
                // names therefore land in allTaskNames in reverse order, and the result list keeps
                // that order.
                while (index > 0)
                {
                    // The predecrement turns the count into a zero-based slot index. The offset is
                    // scaled by IntPtr.Size, so the same code reads 4- or 8-byte pointers.
                    IntPtr namePtr = Marshal.ReadIntPtr(namesBuffer, (--index) * IntPtr.Size);
                    string taskName = Marshal.PtrToStringUni(namePtr);
                    // The name is copied into a managed string first, so the native string can be
                    // freed at once.
                    Marshal.FreeCoTaskMem(namePtr);
                    allTaskNames.Add(taskName);
                }
                // Runs once per batch, after every string pointer in the array has been freed.
                Marshal.FreeCoTaskMem(namesBuffer);
            }
            while (pceltFetched == batchSize);
            List<string> matchingTaskNames = new List<string>();
            foreach (string taskName in allTaskNames)
            {
                object ppUnk = null;
                // GenerateGuidForType returns the Guid attribute placed on ITask, which is the
                // interface id that Activate is asked for.
                Guid riid = Marshal.GenerateGuidForType(typeof(ITask));
                this.m_taskScheduler.Activate(taskName, ref riid, out ppUnk);
                // Tasks whose activated object is not an ITask are skipped rather than raising an
                // error.
                ITask task = ppUnk as ITask;
                if (task != null)
                {
                    string applicationName;
                    task.GetApplicationName(out applicationName);
                    // Both sides are lowered, so "APP" matches an application path ending in
                    // "myapp.exe". An empty or null application name never matches.
                    if (!(string.IsNullOrEmpty(applicationName) || !applicationName.ToLower().Contains(requiredAppName.ToLower())))
                    {
                        matchingTaskNames.Add(taskName);
                    }
                }
            }
            return matchingTaskNames;
        }

        /// <summary>
        /// Sets or clears only the Disabled bit and keeps all other flags. It then saves the task
        /// through its IPersistFile interface. The task's file attributes are set to Normal for the
        /// save, then put back with Archive added.
        /// </summary>
        public void EnableTask(string taskName, bool enabled)
        {
            if (this.m_taskScheduler == null)
            {
                throw new InvalidOperationException("Failed to initialize the ITaskScheduler interface");
            }
            object ppUnk = null;
            Guid riid = Marshal.GenerateGuidForType(typeof(ITask));
            this.m_taskScheduler.Activate(taskName, ref riid, out ppUnk);
            ITask task = ppUnk as ITask;
            TaskFlags flags;
            // For example, flags 0x14 (Disabled plus StartOnlyIfIdle) become 0x10 when enabling.
            // Flags 0x10 become 0x14 when disabling.
            task.GetFlags(out flags);
            if (enabled)
            {
                task.SetFlags(flags & ~TaskFlags.Disabled);
            }
            else
            {
                task.SetFlags(flags | TaskFlags.Disabled);
            }
            // The activated task object also implements IPersistFile, which gives both the path of
            // its file on disk and the Save call that writes the new flags.
            IPersistFile file = (IPersistFile) task;
            string taskFilePath;
            file.GetCurFile(out taskFilePath);
            FileAttributes originalAttributes;
            try
            {
                // The original attributes are captured before they are replaced, so they can be
                // put back after the save.
                originalAttributes = File.GetAttributes(taskFilePath);
                // Resetting to Normal clears attributes such as ReadOnly or Hidden, which could
                // otherwise block the save.
                File.SetAttributes(taskFilePath, FileAttributes.Normal);
            }
            catch (FileNotFoundException)
            {
                // If the file does not exist yet, it is treated as having had Normal attributes.
                originalAttributes = FileAttributes.Normal;
            }
            // Passing null saves to the object's current file, the same path read above. The false
            // argument leaves that path unchanged as the current file.
            file.Save(null, false);
            // Archive is added on top of whatever attributes were restored, so the file always
            // ends up marked for archiving.
            originalAttributes |= FileAttributes.Archive;
            File.SetAttributes(taskFilePath, originalAttributes);
        }

        /// <summary>
        /// Only clears the shared field, which makes later calls to either public method throw
        /// InvalidOperationException.
        /// </summary>
        public void Dispose()
        {
            this.m_taskScheduler = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A class, not a struct, with sequential layout: eight 16-bit fields in the order of the
        /// Win32 SYSTEMTIME. It is passed to the run-time methods of the work-item interfaces, so
        /// the field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SystemTime
        {
            public short year;
            public short month;
            public short dayOfWeek;
            public short day;
            public short hour;
            public short minute;
            public short second;
            public short milliseconds;

            /// <summary>
            /// Formats as day/month/year followed by hour:minute:second, using the current culture
            /// for each number. dayOfWeek and milliseconds are left out.
            /// </summary>
            public override string ToString()
            {
                return ("[SYSTEMTIME: " + this.day.ToString(CultureInfo.CurrentCulture) + "/" + this.month.ToString(CultureInfo.CurrentCulture) + "/" + this.year.ToString(CultureInfo.CurrentCulture) + " " + this.hour.ToString(CultureInfo.CurrentCulture) + ":" + this.minute.ToString(CultureInfo.CurrentCulture) + ":" + this.second.ToString(CultureInfo.CurrentCulture) + "]");
            }
        }

        /// <summary>
        /// The daily member of the trigger union holds a single unsigned 16-bit interval in days.
        /// </summary>
        public struct Daily
        {
            [MarshalAs(UnmanagedType.U2)]
            public short daysInterval;
        }

        /// <summary>
        /// With InterfaceIsIUnknown, the declaration order of these methods is the native vtable
        /// order. Reordering, inserting or removing a method shifts every call after it to the
        /// wrong slot.
        /// </summary>
        [Guid("148BD528-A2AB-11CE-B11F-00AA00530503"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IEnumWorkItems
        {
            /// <summary>
            /// With PreserveSig on a void method, the HRESULT is dropped instead of raised as an
            /// exception. GetTasksByApplicationName therefore relies on the fetched count to detect
            /// the end of the enumeration.
            /// </summary>
            [PreserveSig]
            void Next([In, MarshalAs(UnmanagedType.U4)] int celt, out IntPtr names, [MarshalAs(UnmanagedType.U4)] out int fetched);
            void Skip([In, MarshalAs(UnmanagedType.I4)] int celt);
            void Reset();
            void Clone([MarshalAs(UnmanagedType.Interface)] out WinTaskScheduler.IEnumWorkItems enumWorkItems);
        }

        /// <summary>
        /// COM interop does not carry inherited vtable slots into a derived interface. These same
        /// methods are repeated at the start of ITask, in the same order.
        /// </summary>
        [Guid("a6b952f0-a4b1-11d0-997d-00aa006887ec"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IScheduledWorkItem
        {
            void CreateTrigger([MarshalAs(UnmanagedType.U2)] out short newTrigger, [MarshalAs(UnmanagedType.Interface)] out WinTaskScheduler.ITaskTrigger trigger);
            void DeleteTrigger([In, MarshalAs(UnmanagedType.U2)] short trigger);
            void GetTriggerCount([MarshalAs(UnmanagedType.U2)] out short count);
            void GetTrigger([In, MarshalAs(UnmanagedType.U2)] short trigger, [MarshalAs(UnmanagedType.Interface)] out WinTaskScheduler.ITaskTrigger taskTrigger);
            void GetTriggerString([In, MarshalAs(UnmanagedType.U2)] short trigger, [MarshalAs(UnmanagedType.LPWStr)] out string triggerString);
            void GetRunTimes([In, MarshalAs(UnmanagedType.Struct)] WinTaskScheduler.SystemTime begin, [In, MarshalAs(UnmanagedType.Struct)] WinTaskScheduler.SystemTime end, ref short count, out IntPtr taskTimes);
            void GetNextRunTime([In, Out, MarshalAs(UnmanagedType.Struct)] ref WinTaskScheduler.SystemTime nextRun);
            void SetIdleWait([In, MarshalAs(UnmanagedType.U2)] short idleMinutes, [In, MarshalAs(UnmanagedType.U2)] short deadlineMinutes);
            void GetIdleWait([MarshalAs(UnmanagedType.U2)] out short idleMinutes, [MarshalAs(UnmanagedType.U2)] out short deadlineMinutes);
            void Run();
            void Terminate();
            void EditWorkItem([In, MarshalAs(UnmanagedType.U4)] int parent, [In, MarshalAs(UnmanagedType.U4)] int reserved);
            void GetMostRecentRunTime([In, Out, MarshalAs(UnmanagedType.Struct)] ref WinTaskScheduler.SystemTime lastRun);
            void GetStatus([MarshalAs(UnmanagedType.Error)] out int status);
            void GetExitCode([MarshalAs(UnmanagedType.U4)] out int exitCode);
            void SetComment([In, MarshalAs(UnmanagedType.LPWStr)] string comment);
            void GetComment([MarshalAs(UnmanagedType.LPWStr)] out string comment);
            void SetCreator([In, MarshalAs(UnmanagedType.LPWStr)] string creator);
            void GetCreator([MarshalAs(UnmanagedType.LPWStr)] out string creator);
            void SetWorkItemData([In, MarshalAs(UnmanagedType.U2)] short bytes, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1, SizeParamIndex=0)] byte[] data);
            void GetWorkItemData([MarshalAs(UnmanagedType.U2)] out short bytes, out IntPtr data);
            void SetErrorRetryCount([In, MarshalAs(UnmanagedType.U2)] short retryCount);
            void GetErrorRetryCount([MarshalAs(UnmanagedType.U2)] out short retryCount);
            void SetErrorRetryInterval([In, MarshalAs(UnmanagedType.U2)] short retryInterval);
            void GetErrorRetryInterval([MarshalAs(UnmanagedType.U2)] out short retryInterval);
            void SetFlags([In, MarshalAs(UnmanagedType.U4)] WinTaskScheduler.TaskFlags flags);
            void GetFlags([MarshalAs(UnmanagedType.U4)] out WinTaskScheduler.TaskFlags flags);
            void SetAccountInformation([In, MarshalAs(UnmanagedType.LPWStr)] string accountName, [In, MarshalAs(UnmanagedType.LPWStr)] string password);
            void GetAccountInformation([MarshalAs(UnmanagedType.LPWStr)] out string accountName);
        }

        /// <summary>
        /// ITask's first methods copy IScheduledWorkItem slot for slot, because its native vtable
        /// begins with them. The task-specific methods follow from SetApplicationName onward.
        /// </summary>
        [Guid("148BD524-A2AB-11CE-B11F-00AA00530503"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ITask
        {
            void CreateTrigger([MarshalAs(UnmanagedType.U2)] out short newTrigger, [MarshalAs(UnmanagedType.Interface)] out WinTaskScheduler.ITaskTrigger trigger);
            void DeleteTrigger([In, MarshalAs(UnmanagedType.U2)] short trigger);
            void GetTriggerCount([MarshalAs(UnmanagedType.U2)] out short count);
            void GetTrigger([In, MarshalAs(UnmanagedType.U2)] short trigger, [MarshalAs(UnmanagedType.Interface)] out WinTaskScheduler.ITaskTrigger taskTrigger);
            void GetTriggerString([In, MarshalAs(UnmanagedType.U2)] short trigger, [MarshalAs(UnmanagedType.LPWStr)] out string triggerString);
            void GetRunTimes([In, MarshalAs(UnmanagedType.Struct)] WinTaskScheduler.SystemTime begin, [In, MarshalAs(UnmanagedType.Struct)] WinTaskScheduler.SystemTime end, [In, Out, MarshalAs(UnmanagedType.U2)] ref short count, out IntPtr taskTimes);
            void GetNextRunTime([In, Out, MarshalAs(UnmanagedType.Struct)] ref WinTaskScheduler.SystemTime nextRun);
            void SetIdleWait([In, MarshalAs(UnmanagedType.U2)] short idleMinutes, [In, MarshalAs(UnmanagedType.U2)] short deadlineMinutes);
            void GetIdleWait([MarshalAs(UnmanagedType.U2)] out short idleMinutes, [MarshalAs(UnmanagedType.U2)] out short deadlineMinutes);
            void Run();
            void Terminate();
            void EditWorkItem([In, MarshalAs(UnmanagedType.U4)] int parent, [In, MarshalAs(UnmanagedType.U4)] int reserved);
            void GetMostRecentRunTime([In, Out, MarshalAs(UnmanagedType.Struct)] ref WinTaskScheduler.SystemTime lastRun);
            void GetStatus([MarshalAs(UnmanagedType.Error)] out int status);
            void GetExitCode([MarshalAs(UnmanagedType.U4)] out int exitCode);
            void SetComment([In, MarshalAs(UnmanagedType.LPWStr)] string comment);
            void GetComment([MarshalAs(UnmanagedType.LPWStr)] out string comment);
            void SetCreator([In, MarshalAs(UnmanagedType.LPWStr)] string creator);
            void GetCreator([MarshalAs(UnmanagedType.LPWStr)] out string creator);
            void SetWorkItemData([In, MarshalAs(UnmanagedType.U2)] short bytes, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1, SizeParamIndex=0)] byte[] data);
            void GetWorkItemData([MarshalAs(UnmanagedType.U2)] out short bytes, out IntPtr data);
            void SetErrorRetryCount([In, MarshalAs(UnmanagedType.U2)] short retryCount);
            void GetErrorRetryCount([MarshalAs(UnmanagedType.U2)] out short retryCount);
            void SetErrorRetryInterval([In, MarshalAs(UnmanagedType.U2)] short retryInterval);
            void GetErrorRetryInterval([MarshalAs(UnmanagedType.U2)] out short retryInterval);
            void SetFlags([In, MarshalAs(UnmanagedType.U4)] WinTaskScheduler.TaskFlags flags);
            void GetFlags([MarshalAs(UnmanagedType.U4)] out WinTaskScheduler.TaskFlags flags);
            void SetAccountInformation([In, MarshalAs(UnmanagedType.LPWStr)] string accountName, [In, MarshalAs(UnmanagedType.LPWStr)] string password);
            void GetAccountInformation([MarshalAs(UnmanagedType.LPWStr)] out string accountName);
            /// <summary>
            /// The first task-specific slot. GetApplicationName is the one read when matching tasks
            /// by application.
            /// </summary>
            void SetApplicationName([In, MarshalAs(UnmanagedType.LPWStr)] string applicationName);
            void GetApplicationName([MarshalAs(UnmanagedType.LPWStr)] out string applicationName);
            void SetParameters([In, MarshalAs(UnmanagedType.LPWStr)] string parameters);
            void GetParameters([MarshalAs(UnmanagedType.LPWStr)] out string parameters);
            void SetWorkingDirectory([In, MarshalAs(UnmanagedType.LPWStr)] string workingDirectory);
            void GetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] out string workingDirectory);
            void SetPriority([In, MarshalAs(UnmanagedType.U4)] WinTaskScheduler.TaskPriority priority);
            void GetPriority([MarshalAs(UnmanagedType.U4)] out WinTaskScheduler.TaskPriority priority);
            void SetTaskFlags([In, MarshalAs(UnmanagedType.U4)] int flags);
            void GetTaskFlags([MarshalAs(UnmanagedType.U4)] out int flags);
            void SetMaxRunTime([In, MarshalAs(UnmanagedType.U4)] int maxRunTime);
            void GetMaxRunTime([MarshalAs(UnmanagedType.U4)] out int maxRunTime);
        }

        /// <summary>
        /// Enum feeds the name batching in GetTasksByApplicationName. Activate turns a task name
        /// into an object of the requested interface, used by both public methods.
        /// </summary>
        [Guid("148BD527-A2AB-11CE-B11F-00AA00530503"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ITaskScheduler
        {
            void SetTargetComputer([In, MarshalAs(UnmanagedType.LPWStr)] string computer);
            void GetTargetComputer([MarshalAs(UnmanagedType.LPWStr)] out string computer);
            void Enum([MarshalAs(UnmanagedType.Interface)] out WinTaskScheduler.IEnumWorkItems enumTasks);
            /// <summary>
            /// Not marked PreserveSig, so a failing HRESULT, such as an unknown task name, is
            /// raised as an exception instead of returning a null object.
            /// </summary>
            void Activate([In, MarshalAs(UnmanagedType.LPWStr)] string name, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object unk);
            void Delete([In, MarshalAs(UnmanagedType.LPWStr)] string name);
            void NewWorkItem([In, MarshalAs(UnmanagedType.LPWStr)] string taskName, [In] ref Guid rclsid, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object unk);
            void AddWorkItem([In, MarshalAs(UnmanagedType.LPWStr)] string taskName, [In, MarshalAs(UnmanagedType.Interface)] WinTaskScheduler.IScheduledWorkItem workItem);
        }

        /// <summary>
        /// Gets and sets a TaskTrigger by reference, so the struct layout below must match the
        /// native one field for field.
        /// </summary>
        [Guid("148BD52B-A2AB-11CE-B11F-00AA00530503"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ITaskTrigger
        {
            /// <summary>
            /// The trigger is passed by reference in both directions, so the native side both reads
            /// and writes the struct.
            /// </summary>
            void SetTrigger([In, Out, MarshalAs(UnmanagedType.Struct)] ref WinTaskScheduler.TaskTrigger trigger);
            void GetTrigger([In, Out, MarshalAs(UnmanagedType.Struct)] ref WinTaskScheduler.TaskTrigger trigger);
            void GetTriggerString([MarshalAs(UnmanagedType.LPWStr)] out string trigger);
        }

        /// <summary>
        /// The unsigned field widths here set how much room this member takes in the
        /// TriggerTypeData union.
        /// </summary>
        public struct MonthlyDate
        {
            [MarshalAs(UnmanagedType.U4)]
            public int days;
            [MarshalAs(UnmanagedType.U2)]
            public short months;
        }

        /// <summary>
        /// Three unsigned 16-bit fields, laid out after one another in this order.
        /// </summary>
        public struct MonthlyDow
        {
            [MarshalAs(UnmanagedType.U2)]
            public short whichWeek;
            [MarshalAs(UnmanagedType.U2)]
            public short daysOfTheWeek;
            [MarshalAs(UnmanagedType.U2)]
            public short months;
        }

        /// <summary>
        /// Bit values combine with OR. EnableTask uses only Disabled and carries the other bits
        /// over unchanged.
        /// </summary>
        [Flags, Serializable]
        public enum TaskFlags
        {
            Interactive = 0x1,
            DeleteWhenDone = 0x2,
            /// <summary>
            /// The single bit that EnableTask sets or clears.
            /// </summary>
            Disabled = 0x4,
            StartOnlyIfIdle = 0x10,
            KillOnIdleEnd = 0x20,
            DontStartIfOnBatteries = 0x40,
            KillIfGoingOnBatteries = 0x80,
            RunOnlyIfDocked = 0x100,
            Hidden = 0x200,
            RunIfConnectedToInternet = 0x400,
            RestartOnIdleResume = 0x800,
            SystemRequired = 0x1000,
            RunOnlyIfLoggedOn = 0x2000
        }

        /// <summary>
        /// Declared with Flags, and passed as an unsigned 32-bit value by SetPriority and
        /// GetPriority.
        /// </summary>
        [Flags, Serializable]
        public enum TaskPriority
        {
            Normal = 0x20,
            Idle = 0x40,
            High = 0x80,
            Realtime = 0x100
        }

        /// <summary>
        /// The field order and the U2/U4 widths define the native layout read and written by
        /// ITaskTrigger. Changing either shifts every field that follows.
        /// </summary>
        public struct TaskTrigger
        {
            [MarshalAs(UnmanagedType.U2)]
            public short triggerSize;
            [MarshalAs(UnmanagedType.U2)]
            public short reserved1;
            [MarshalAs(UnmanagedType.U2)]
            public short beginYear;
            [MarshalAs(UnmanagedType.U2)]
            public short beginMonth;
            [MarshalAs(UnmanagedType.U2)]
            public short beginDay;
            [MarshalAs(UnmanagedType.U2)]
            public short endYear;
            [MarshalAs(UnmanagedType.U2)]
            public short endMonth;
            [MarshalAs(UnmanagedType.U2)]
            public short endDay;
            [MarshalAs(UnmanagedType.U2)]
            public short startHour;
            [MarshalAs(UnmanagedType.U2)]
            public short startMinute;
            [MarshalAs(UnmanagedType.U4)]
            public int minutesDuration;
            [MarshalAs(UnmanagedType.U4)]
            public int minutesInterval;
            [MarshalAs(UnmanagedType.U4)]
            public WinTaskScheduler.TaskTriggerFlags flags;
            public WinTaskScheduler.TaskTriggerType triggerType;
            /// <summary>
            /// A union in which all variants start at offset zero. Writing one variant overwrites
            /// the bytes of the others.
            /// </summary>
            public WinTaskScheduler.TriggerTypeData type;
            [MarshalAs(UnmanagedType.U2)]
            public short reserved2;
            [MarshalAs(UnmanagedType.U2)]
            public short randomMinutesInterval;
        }

        /// <summary>
        /// Bit values for the flags field of TaskTrigger, marshaled there as an unsigned 32-bit
        /// value.
        /// </summary>
        [Flags, Serializable]
        public enum TaskTriggerFlags
        {
            HasEndDate = 0x1,
            KillAtDurationEnd = 0x2,
            Disabled = 0x4
        }

        /// <summary>
        /// No explicit values are given, so members number from 0 (Once) to 7 (AtLogon). Inserting
        /// or reordering members changes the values sent to native code.
        /// </summary>
        [Serializable]
        public enum TaskTriggerType
        {
            Once,
            Daily,
            Weekly,
            MonthlyDate,
            MonthlyDow,
            OnIdle,
            AtSystemStart,
            AtLogon
        }

        /// <summary>
        /// Explicit layout with every field at FieldOffset 0. The struct's size is that of its
        /// largest variant.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct TriggerTypeData
        {
            [FieldOffset(0)]
            public WinTaskScheduler.Daily daily;
            [FieldOffset(0)]
            public WinTaskScheduler.Weekly weekly;
            [FieldOffset(0)]
            public WinTaskScheduler.MonthlyDate monthlyDate;
            [FieldOffset(0)]
            public WinTaskScheduler.MonthlyDow monthlyDow;
        }

        /// <summary>
        /// Two unsigned 16-bit fields, laid out after one another in this order.
        /// </summary>
        public struct Weekly
        {
            [MarshalAs(UnmanagedType.U2)]
            public short weeksInterval;
            [MarshalAs(UnmanagedType.U2)]
            public short daysOfTheWeek;
        }
    }
}
