/*
 * Immutable event payload that pairs an arbitrary object with an integer and a text, all set once
 * in the constructor and exposed read-only.
 */
using System;

namespace BraveLix
{
    public class CommandResultEventArgs : EventArgs
    {
        int m_Param;
        string m_Text;
        object m_Object;

        public CommandResultEventArgs(object obj, int param, string text)
        {
            m_Param = param;
            m_Text = text;
            m_Object = obj;
        }

        public int Param
        {
            get { return m_Param; }
        }

        public string Text
        {
            get { return m_Text; }
        }

        public object Object
        {
            get { return m_Object; }
        }
    }
}
