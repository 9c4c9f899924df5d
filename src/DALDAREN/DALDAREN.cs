using System;
using System.Reflection;
using AxSHDocVw;
using MSHTML;
namespace DALDAREN
{
    [CLSCompliant(false)]
    public sealed class lwBrowser : AxSHDocVw.AxWebBrowser
    {
        public MSHTML.IHTMLDocument2 doc;
        /// <summary>
        /// Opens the empty document that clear, writeln and close write to. The navigation may
        /// finish after this returns, so clear reads the document again while doc is null.
        /// </summary>
        public void StartWithEmptyDocument()
        {
            object o = Missing.Value;
            Navigate("about:blank", ref o, ref o, ref o, ref o);
            doc = base.Document as MSHTML.IHTMLDocument2;
        }


        public void clear()
        {
            if (doc == null) doc = base.Document as MSHTML.IHTMLDocument2;
            doc.clear();
        }

        public void writeln(string s)
        {
            doc.writeln(s);
        }

        public void close()
        {
            doc.close();
        }

        /// <summary>
        /// Always returns true, whatever the event.
        /// </summary>
        public bool WheelClickEventHandler(MSHTML.IHTMLEventObj e)
        {
            return true;
        }
    }

    public sealed class lwIHTMLDocument2
    {
        public interface IHTMLDocument2
        {
            void clear();
            void writeln(String Data);
            void close();
        }
    }

}
