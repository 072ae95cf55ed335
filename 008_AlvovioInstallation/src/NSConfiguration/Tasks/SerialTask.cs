/*
 * Base for tasks whose work is an awaitable StartImpl. Start yields first so its caller returns
 * before the work runs, then reports any exception through OnCompleted.
 */
using System;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    abstract class SerialTask : Task
    {
        public override async void Start()
        {
            Exception error = null;
            try
            {
                await System.Threading.Tasks.Task.Yield();
                await StartImpl();
            }
            catch (Exception ex)
            {
                error = ex;
            }
            OnCompleted(error);
        }

        protected abstract System.Threading.Tasks.Task StartImpl();
    }
}
