/*
 * A do-nothing IProgress that Progress.GetProgress returns when progress is suppressed or no root
 * exists. Every method is empty and every property keeps its default (0, null or false), so
 * callers can use it like a real node, including in a using block, and it never changes
 * Progress._current.
 */
using System;

namespace Alvovio.Installation.Model
{
    public class ProgressStub : IProgress
    {
        /// <summary>
        /// A single shared instance; the private constructor prevents other instances.
        /// </summary>
        private static readonly ProgressStub _inst = new ProgressStub();

        private ProgressStub()
        {
        }

        public static ProgressStub Instance
        {
            get { return _inst; }
        }

        #region IProgress Members

        public double Value { get; private set; }
        public double Max { get; private set; }
        public double Step { get; private set; }
        public string Message { get; private set; }
        public bool Completed { get; private set; }

        public void Increment(int stepCount)
        {
        }

        public void IncrementByValue(double value)
        {
        }

        public void IncrementCurrent(double value)
        {
        }

        public void Increment()
        {
        }

        public void SetCurrent(double value)
        {
        }

        public void SetStepsCount(int count)
        {
        }

        public void Reset()
        {
        }

        public void SetMessage(string message)
        {
        }

        public void Complete()
        {
        }

        public void Dispose()
        {
        }

        #endregion
    }
}
