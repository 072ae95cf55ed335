/*
 * Provides hierarchical progress reporting. A root Progress wraps an IProgress<IProgress> reporter
 * with a range of 0 to MAX, and nested GetProgress calls create children whose range is a slice of
 * the current node. Each change in a child is passed up as a delta until the root reports itself.
 * A single static _current tracks the innermost node, so nodes must be disposed in reverse order
 * of creation: Dispose completes the node, filling its slice of the parent, and makes the parent
 * current again.
 */
using System;
using System.Runtime.Remoting.Messaging;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.Model
{
    public class Progress : IProgress
    {
        public const double MAX = 100;

        /// <summary>
        /// Shared by every caller in the process; GetProgress sets it and Dispose restores it.
        /// </summary>
        private static IProgress _current;

        private readonly string _creationStack;
        private readonly double _max;
        private readonly IProgress _parent;
        private readonly IProgress<IProgress> _progress;

        private string _message;
        private double _step;
        private double _value;

        private Progress(IProgress<IProgress> progress) : this()
        {
            _progress = progress;
            _max = MAX;
        }

        private Progress(IProgress parent, double max) : this()
        {
            _parent = parent;
            _max = max;
        }

        private Progress()
        {
            _creationStack = Environment.StackTrace;
        }

        public double Value
        {
            get { return _value; }
            private set
            {
                // The delta is computed before clamping, so the parent moves by the requested
                // amount even when this node's own value is capped.
                double delta = value - _value;
                _value = Math.Max(0, Math.Min(Max, value));
                if (_parent != null)
                    _parent.IncrementByValue(delta);
                else
                    ReportProgress();
            }
        }

        public double Max
        {
            get { return _max; }
        }

        public double Step
        {
            get { return _step; }
        }

        public string Message
        {
            get { return _message; }
            private set
            {
                _message = value;
                if (_parent != null)
                    _parent.SetMessage(Message);
                else
                    ReportProgress();
            }
        }

        public bool Completed
        {
            get { return _value >= _max; }
        }

        /// <summary>
        /// Has no effect until SetStepsCount has set _step.
        /// </summary>
        public void Increment(int stepCount)
        {
            Value += stepCount*_step;
        }

        public void Increment()
        {
            Value += _step;
        }

        public void IncrementByValue(double value)
        {
            Value += value;
        }

        public void IncrementCurrent(double value)
        {
            Value += value*Max/MAX;
        }

        /// <summary>
        /// The argument is a percentage of MAX; for example, Max 20 and SetCurrent(50) give a Value
        /// of 10.
        /// </summary>
        public void SetCurrent(double value)
        {
            Value = value*Max/MAX;
        }

        /// <summary>
        /// Splits the remaining range into steps; for example, Max 100, Value 40 and count 3 give a
        /// step of 20. The call is ignored for a count of zero or less, or when the node is already
        /// full.
        /// </summary>
        public void SetStepsCount(int count)
        {
            if (count > 0 && _max - _value > 0)
                _step = (_max - _value)/count;
        }

        public void Reset()
        {
            _step = 0;
            _message = string.Empty;
            Value = 0;
        }

        public void SetMessage(string message)
        {
            Message = message;
        }

        public void Complete()
        {
            SetCurrent(MAX);
        }

        public void Dispose()
        {
            Complete();
            // For a root, _parent is null, so afterwards no node is current.
            _current = _parent;
        }

        private void ReportProgress()
        {
            _progress.Report(this);
        }

        public static IDisposable Supress()
        {
            return new SupressProgress();
        }

        /// <summary>
        /// With a step set on the current node, the child spans exactly one step. Otherwise it gets
        /// maxPart of the current Max minus the value already reached; for example, Max 100, Value
        /// 30 and maxPart 1 give 70.
        /// </summary>
        public static IProgress GetProgress(double maxPart = 1, IProgress<IProgress> progress = null)
        {
            if (SupressProgress.Supressed())
                return ProgressStub.Instance;

            IProgress current = Progress._current;
            if (current == null && progress == null)
            {
                LogActivity.ReportProfile("Progress cannot be created, stack:" + Environment.StackTrace);
                return ProgressStub.Instance;
            }

            IProgress progressObj;
            if (progress != null)
            {
                if (current != null)
                    LogActivity.ReportWarning("Current progress was overriden, new stack:" + Environment.StackTrace + (current is Progress ? "\r\ncurrent stack:" + ((Progress) current)._creationStack : string.Empty));
                progressObj = new Progress(progress);
            }
            else
                progressObj = current.Step > 0 ? new Progress(current, current.Step) : new Progress(current, current.Max*maxPart - current.Value);

            Progress._current = progressObj;
            return progressObj;
        }

        #region Nested type: SupressProgress

        private class SupressProgress : IDisposable
        {
            private readonly bool _first;

            /// <summary>
            /// Only the outermost instance in a logical call context sets the slot and clears it on
            /// dispose, so nested suppressions end with the outer one.
            /// </summary>
            public SupressProgress()
            {
                if (!Supressed())
                {
                    _first = true;
                    CallContext.LogicalSetData("supress_progress", new object());
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                if (_first)
                    CallContext.FreeNamedDataSlot("supress_progress");
            }

            #endregion

            public static bool Supressed()
            {
                return CallContext.LogicalGetData("supress_progress") != null;
            }
        }

        #endregion
    }
}
