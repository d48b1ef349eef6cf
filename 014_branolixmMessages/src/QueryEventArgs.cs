/*
 * Event data for a query: the raiser sets Query, and a handler can put its answer in Result.
 */
#region Using Directives

using System;

#endregion

namespace branolix.m.Messages
{
    public class QueryEventArgs : EventArgs
    {
        private string _Query;
        private object _Result;

        #region ctor

        public QueryEventArgs()
            : base()
        {
        }

        #endregion

        #region Public Properties

        public string Query
        {
            get { return _Query; }
            set { _Query = value; }
        }

        /// <summary>
        /// Typed as object, so the raiser has to cast the result and check it for null when no
        /// handler answered.
        /// </summary>
        public object Result
        {
            get { return _Result; }
            set { _Result = value; }
        }

        #endregion
    }
}
