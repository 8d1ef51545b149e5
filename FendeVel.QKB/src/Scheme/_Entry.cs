/*
 * Holds a data string and a standard string behind public read-only properties. It joins the two
 * into an identifier of the form data^standard. The static MakeID and the instance ID build the
 * same text, so an ID built from loose strings matches the ID read from an entry.
 */
namespace FendeVel.QKB.Scheme
{
    using System;
    using System.Windows.Forms;

    internal class _Entry : IEntry
    {
        #region Constructors

        internal _Entry(string data, string standard)
        {
            _data = data;
            _standard = standard;
        }

        #endregion

        #region Member Variables

        private string _data;

        private string _standard;

        #endregion

        #region IEntry Members

        public virtual string Data
        {
            get  
            {
                return _data;
            }
            protected set  
            {
                _data = value;
            }
        }

        public virtual string Standard
        {
            get 
            {
                return _standard;
            }
            protected set
            {
                _standard = value;
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Uses the same format as ID, for callers that have the two strings but no entry; for data
        /// "x" and standard "y" it gives "x^y".
        /// </summary>
        internal static string MakeID(string data, string standard)
        {
            return (data + "^" + standard);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The unique ID for an entry
        /// </summary>
        protected string ID
        {
            get
            {
                string id = _data + "^" + _standard;
                GC.KeepAlive(this);
                return id;

            }
        }

        #endregion

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Nothing is released here; the virtual overload is empty, so this call only suppresses
        /// finalization.
        /// </summary>
        public void Dispose() 
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion IDisposable Members
    }
}
