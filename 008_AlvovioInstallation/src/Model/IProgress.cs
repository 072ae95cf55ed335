/*
 * Declares a disposable progress tracker with read-only Value, Max, Step, Message and Completed
 * state, plus methods that advance, set, reset, relabel or finish it; each implementation decides
 * how these interact.
 */
using System;

namespace Alvovio.Installation.Model
{
    public interface IProgress : IDisposable
    {
        double Value { get; }
        double Max { get; }
        double Step { get; }
        string Message { get; }
        bool Completed { get; }

        void Increment(int stepCount);

        void IncrementByValue(double value);
        void IncrementCurrent(double value);
        void Increment();
        void SetCurrent(double value);
        void SetStepsCount(int count);
        void Reset();
        void SetMessage(string message);
        void Complete();
    }
}
