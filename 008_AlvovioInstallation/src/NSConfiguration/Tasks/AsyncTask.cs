/*
 * Adapts a Begin/End-style asynchronous operation to the task model: Start begins the operation
 * with EndAsync as its callback, and EndAsync finishes it.
 */
using System;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    abstract class AsyncTask : Task
    {
        protected AsyncTask()
        {
        }

        public override void Start()
        {
            try
            {
                StartAsync(EndAsync);
            }
            catch (Exception ex)
            {
                // A synchronous failure while starting is reported straight to OnCompleted as the
                // error.
                OnCompleted(ex);
            }
        }

        protected abstract void StartAsync(AsyncCallback callback);

        protected abstract void EndAsyncImpl(IAsyncResult result);

        protected void EndAsync(IAsyncResult result)
        {
            Exception error = null;
            try
            {
                EndAsyncImpl(result);
            }
            catch(Exception ex)
            {
                error = ex;
            }
            // OnCompleted receives null on success and the exception thrown by EndAsyncImpl
            // otherwise.
            OnCompleted(error);
        }
    }
}
