using System;



namespace BraveLix
{
    /// <summary>
    /// Specifies method used to run the command
    /// </summary>
    public delegate void ActionFunc(CommandContext context, Object parameters, out PluginCommandResult result);
}
