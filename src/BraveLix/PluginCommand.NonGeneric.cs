/*
 * Serves as an abstract command base. Its constructor registers each instance with a
 * PluginExtension. CallExecute runs Execute only while that extension has a current context, then
 * hands the resulting action chain to that context. CanExecuteChanged is raised only on demand.
 */
using System;
using Acap = System.Windows.Input;
using System.Runtime.InteropServices;

namespace BraveLix
{
    /// <summary>
    /// <para>ICommandにバインドされるクラスです。</para>
    /// </summary>
    [Guid("892C4C8C-26FE-4090-AC89-437B5680F816")]
    public abstract class PluginCommand
    {
        private PluginExtension Extension;

        /// <summary>
        /// ファイル操作から呼び出される処理本体です。
        /// </summary>
        /// <param name="parameter"></param>
        public abstract void Execute(object parameter, out CommandActionChain result);

        /// <summary>
        /// ファイル操作が実行可能であるかを取得します。
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="extension"></param>
        public PluginCommand(PluginExtension extension)
        {
            this.Extension = extension;
            // Registration runs in the base constructor, before any derived constructor body, so
            // the extension sees the command before derived fields are set.
            this.Extension.RegisterPluginCommand(this);
        }

        public void RaiseCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }

        public void CallExecute(object parameter)
        {
            // With no current context, Execute is never invoked and the call silently does
            // nothing.
            if (this.Extension.CurrentContext == null)
            {
                return;
            }

            CommandActionChain commandResult = null;
            this.Execute(parameter, out commandResult);
            // Whatever chain Execute assigned, null included, is passed to the context unchecked.
            this.Extension.CurrentContext.ProcessCommandResult(commandResult);
        }

        public bool CallCanExecute(object parameter)
        {
            return this.CanExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;
    }
}
