/*
 * Pauses or resumes NS activities on request, logging the action. As a MarshalByRefObject it can
 * be called by reference across application domains.
 */
using System;
using Alvovio.Installation.Logging;
using Alvovio.Installation.PlatformInterface;

namespace Alvovio.Installation
{
    [Serializable]
    public class PauseActivitiesHelper : MarshalByRefObject
    {
        public PauseActivitiesHelper()
        {
        }

        /// <summary>
        /// Pauses or resumes all NS activities based on the parameter.
        /// </summary>
        public void SetPauseActivities(bool pause)
        {
            try
            {
                if (pause)
                {
                    LogActivity.ReportInfo("Pausing NS activities...");
                    Utils.PauseNSActitvities();
                }
                else
                {
                    LogActivity.ReportInfo("Resuming NS activities...");
                    Utils.ResumeNSActitvities();
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the caller carries on whether or not the
                // pause or resume succeeded.
                LogActivity.ReportException("Unable to pause or resume NS activities (this is normal if NS is not yet installed).", ex);
            }
        }
    }
}
