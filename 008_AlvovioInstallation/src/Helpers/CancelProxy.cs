using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Alvovio.Installation.WPF;

namespace Alvovio.Installation.Helpers
{
    /// <summary>
    /// Wraps a worker object so that, once the user cancels the busy dialog, its next call
    /// throws OperationCanceledException instead of running (e.g. the database checks behind
    /// "Verifying database connection").
    /// </summary>
    public class CancelProxy : RealProxy
    {
        private readonly MarshalByRefObject _target;

        private CancelProxy(MarshalByRefObject target) : base(target.GetType())
        {
            _target = target;
        }

        public static T Wrap<T>(T target) where T : MarshalByRefObject
        {
            return (T)new CancelProxy(target).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            if (BusyDialog.CancelRequested)
            {
                return new ReturnMessage(new OperationCanceledException(), call);
            }
            object[] args = call.Args;
            try
            {
                object result = call.MethodBase.Invoke(_target, args);
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
        }
    }
}
