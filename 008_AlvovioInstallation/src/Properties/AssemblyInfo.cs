using System.Runtime.CompilerServices;

// The automation console shares the installer's start (command options, console events).
[assembly: InternalsVisibleTo("SimConsole")]
