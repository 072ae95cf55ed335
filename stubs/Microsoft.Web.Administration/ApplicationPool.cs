// Stands in for Microsoft.Web.Administration.ApplicationPool: its runtime state and the Start, Stop and
// Recycle commands. Recycling needs a started pool (IIS answers 0x80070426 otherwise); each recycle is
// counted in the pool's "recycles" attribute.
using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ApplicationPool
    {
        private readonly ServerManager _manager;
        private readonly XElement _element;

        internal ApplicationPool(ServerManager manager, XElement element)
        {
            _manager = manager;
            _element = element;
        }

        public string Name
        {
            get { return (string)_element.Attribute("name"); }
        }

        public ObjectState State
        {
            get
            {
                ObjectState state;
                // The state comes from the pool's state attribute in the file, and a missing or
                // unknown value gives Stopped; IIS instead reports the pool's live runtime state.
                return Enum.TryParse((string)_element.Attribute("state"), out state) ? state : ObjectState.Stopped;
            }
        }

        public ObjectState Start()
        {
            // This only records Started in the file; unlike IIS, it starts no worker process.
            return SetState(ObjectState.Started);
        }

        public ObjectState Recycle()
        {
            if (State != ObjectState.Started)
                throw new COMException("The service has not been started. (Exception from HRESULT: 0x80070426)", unchecked((int)0x80070426));
            _manager.ApplyRuntimeChange(Name, pool =>
            {
                pool.SetAttributeValue("recycles", (int?)pool.Attribute("recycles") + 1 ?? 1);
                _element.SetAttributeValue("recycles", (int)pool.Attribute("recycles"));
            });
            return State;
        }

        private ObjectState SetState(ObjectState state)
        {
            _manager.ApplyRuntimeChange(Name, pool => pool.SetAttributeValue("state", state));
            _element.SetAttributeValue("state", state);
            return state;
        }
    }
}
