/*
 * Holds a command name with its arguments, exposing them as a read-only wrapper that still
 * reflects later changes to the list passed in.
 */
using System.Collections.Generic;

namespace Alvovio.Installation
{
    public class CommandOption
    {
        string _cmd;
        List<string> _args;

        public CommandOption(string cmd, List<string> args)
        {
            _cmd = cmd;
            _args = args;
        }

        public string Command
        {
            get { return _cmd; }
        }

        public IList<string> Arguments
        {
            get { return _args.AsReadOnly(); }
        }
    }
}
