/*
 * Describes one job entry from the repository by ID, description and date, and declares the
 * delegate types that ProfViewHost uses for its events and native callbacks.
 */
using System;

namespace FendeVel.Unity.ProfView
{
    public class ProfViewRunInfo
    {
        // 
        // ID for this job entry in the repository
        // 
        private int id;

        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        // 
        // Description for this job entry.
        // 
        private string description;

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }


        // 
        // Date string.
        // 
        private string date;

        public string Date
        {
            get
            {
                return date;
            }
            set
            {
                date = value;
            }
        }


        // 
        // Date in Datetime format.
        // 
        private System.DateTime dateObject;

        /// <summary>
        /// Stored apart from Date with no syncing, so setting one leaves the other unchanged.
        /// </summary>
        public System.DateTime DateObject
        {
            get
            {
                return dateObject;
            }
            set
            {
                dateObject = value;
            }
        }
    }

    public delegate void ProfViewWindowCreatedEventHandler();
    public delegate void DeleteHistoryEventHandler();
    /// <summary>
    /// Takes no arguments so the native viewer can call it through the pointer from
    /// Marshal.GetFunctionPointerForDelegate; ProfViewHost keeps the instance in a field so it is
    /// not collected while the pointer is held.
    /// </summary>
    public delegate void DeleteHistoryCallbackDelegate();
    public delegate void GetAuthSvrCredsDelegate();
    /// <summary>
    /// Handlers fill in the passed object, and the host reads the values back after the call.
    /// </summary>
    public delegate void GetAuthSvrCredsEventHandler(ProfViewAuthSvrInfo creds);
}
