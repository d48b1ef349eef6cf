/*
 * Defines an exception type for HtmlEditor errors on top of ApplicationException, whose
 * constructors pass an optional message and inner exception straight to the base.
 */
using System;
using System.Security.Permissions;


namespace branolix.Common.Gui.HtmlEditor
{
    public class HtmlEditorException : ApplicationException
    {
        public HtmlEditorException()
        {
        }

        public HtmlEditorException( string message )
            : base( message )
        {
        }

        public HtmlEditorException( string message, Exception inner )
            : base( message, inner )
        {
        }
    }
}
