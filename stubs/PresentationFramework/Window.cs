// Stands in for WPF's PresentationFramework.dll (System.Windows.Window, System.Windows.Controls.UserControl), which Mono lacks, at run time
// only: the installer names Window in the signatures of its prompts (SimApplicationContext.PromptUser,
// PromptEventArgs) and Mono cannot load those methods without the type. Programs are compiled against
// the real reference assembly; this one is put beside them when they run under Mono. No window opens.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    /// <summary>A WPF window; only its type is used (a prompt's parent, always null under Mono).</summary>
    public class Window
    {
    }
}

namespace System.Windows.Controls
{
    /// <summary>A WPF page's base; only its type is used (WizardManager's typeof(step) loads step classes
    /// whose fields are WPF pages). No page is created under Mono.</summary>
    public class UserControl
    {
    }
}
