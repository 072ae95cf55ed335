using System;

namespace Alvovio.Installation
{
  /// <summary>
  /// Status report holding task progress and a message.
  /// </summary>
  public class StatusChangedEventArgs : EventArgs
  {
    private readonly string _message;
    /// <summary>
    /// Progress is a percentage from 0 to 100. It is not checked here.
    /// </summary>
    private readonly double _progress;

    /// <summary>
    /// Creates a status report from a progress percentage and a message.
    /// </summary>
    public StatusChangedEventArgs(double progress, string message)
    {
      _progress = progress;
      _message = message;
    }

    /// <summary>
    /// Get current task progress, value is in percentage from 0 to 100.
    /// </summary>
    public double Progress
    {
      get { return _progress; }
    }

    /// <summary>
    /// Get message text. Could be null.
    /// </summary>
    public string Message
    {
      get { return _message; }
    }
  }
}
