using System;
using System.Diagnostics;
using TToolsCOMLib;

namespace BraveLix
{
    /// <summary>
    /// Maps session events onto a ProgressDialog, which exists only between Start and End.
    /// </summary>
    public class ProgressBar
    {
        private ProgressDialog Dialog = null;
        private bool IsStarted = false;

        public ProgressBar()
        {
            IsStarted = false;
        }

        public void Start()
        {
            try
            {
                Dialog = new ProgressDialog();
                Dialog.Start();

                IsStarted = true;
            }
            catch (Exception e)
            {
                // After a failed Start, IsStarted stays false, and SetPercent and SetText do
                // nothing until a successful Start.
                Trace.Message("--->" + e.Message);
            }
        }

        public void End()
        {
            if (IsStarted)
            {
                IsStarted = false;
                Dialog.Stop();
            }
            Dialog = null;
        }

        public void SetPercent(int percent)
        {
            if (!IsStarted)
                return;

            Dialog.Progress(percent);
            // Reaching the bar maximum closes and drops the dialog. Any later SetPercent is
            // ignored until a new Start.
            if (percent == Dialog.GetMaxValue())
                End();
        }

        public void SetText(string text)
        {
            if (!IsStarted)
                return;

            Dialog.SetText(text);
        }

        //event handlers
        public void OnSessionFinished(int arg)
        {
            End();
        }

        public void OnSessionProgress(int arg)
        {
            SetPercent(arg);
        }

        public void OnSessionStarted(Object arg)
        {
            Start();
        }

        public void OnSessionStatus(string arg)
        {
            SetText(arg);
        }
    }
}
