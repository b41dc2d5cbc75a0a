/*
 * Gives view models a helper that runs a Rhino command by name through a command-line script.
 */
using Rhino;

namespace RhinoTool.UI.Core
{
    public abstract class PluginViewModelBase : ViewModelBase
    {
        /// <summary>
        /// The text passed is "! _" plus the name and a trailing space; false turns off echo.
        /// </summary>
        protected void RunCmd(string commandName) => RhinoApp.RunScript($"! _{commandName} ", false);
    }
}
