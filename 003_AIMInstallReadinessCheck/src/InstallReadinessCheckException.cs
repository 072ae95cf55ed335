using System;

namespace AIM_InstallReadinessCheck
{
    /// <summary>
    /// A readiness check could not be compiled, run or fixed.
    /// </summary>
    [Serializable]
    public class InstallReadinessCheckException : Exception
    {
        public InstallReadinessCheckException(string message)
            : base(message)
        {
        }

        public InstallReadinessCheckException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
