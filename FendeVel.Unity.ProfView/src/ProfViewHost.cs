using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace FendeVel.Unity.ProfView
{
    public unsafe partial class ProfViewHost : HwndHost, IKeyboardInputSink
    {

        // 
        // Pointers to the necessary CProfViewView object
        // 
        private CProfViewView* mMainDialog;

        //
        // Delegate for the delete history functionality
        //
        DeleteHistoryCallbackDelegate deleteHistoryDelegate;
        /// <summary>
        /// Held in fields so the delegate instances stay reachable while anything outside the host
        /// still refers to them.
        /// </summary>
        GetAuthSvrCredsDelegate authSvrCredsDelegate;

        public event ProfViewWindowCreatedEventHandler OnProfViewWindowCreated;
        public event DeleteHistoryEventHandler DeleteHistoryEvent;
        public event GetAuthSvrCredsEventHandler GetAuthSvrCreds;

        // 
        // Default "public" constructor
        // 
        public ProfViewHost()
        {
            // Null until a viewer window has been created for this host.
            mMainDialog = null;
        }

        /// <summary>
        /// Destroys the viewer's window and releases the viewer, once: Dispose runs this before
        /// base.Dispose reaches DestroyWindowCore, which then finds nothing left to do.
        /// </summary>
        private void OnDisposing()
        {
            if (mMainDialog != null)
            {
                mMainDialog->DestroyWindow();
                CProfViewView.Delete(mMainDialog);
                mMainDialog = null;
            }
        }

        /// <summary>
        /// Makes the viewer under the parent window, hands it the delete-history and credentials
        /// callbacks, and returns its window.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            mMainDialog = CProfViewView.New();
            IntPtr hwnd = mMainDialog->Create(hwndParent.Handle);

            deleteHistoryDelegate = new DeleteHistoryCallbackDelegate(DeleteHistory);
            mMainDialog->SetDeleteHistoryCallback(Marshal.GetFunctionPointerForDelegate(deleteHistoryDelegate));
            authSvrCredsDelegate = new GetAuthSvrCredsDelegate(GetAuthSvrCredentials);
            mMainDialog->SetAuthSvrCredsCallback(Marshal.GetFunctionPointerForDelegate(authSvrCredsDelegate));

            raise_OnProfViewWindowCreated();
            return new HandleRef(this, hwnd);
        }

        /// <summary>
        /// On the finalizer path only this runs, so it destroys the window itself.
        /// </summary>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            OnDisposing();
        }

        /// <summary>
        /// Asks the handlers of GetAuthSvrCreds to fill in the credentials, and hands the viewer
        /// what they filled in.
        /// </summary>
        private void GetAuthSvrCredentials()
        {
            ProfViewAuthSvrInfo creds = new ProfViewAuthSvrInfo();
            raise_GetAuthSvrCreds(creds);
            mMainDialog->SetAuthSvrCreds(creds.UserID, creds.Password);
        }

        protected void raise_OnProfViewWindowCreated()
        {
            // Copying the event to a local first means a handler removed on another thread between
            // the null check and the call cannot cause a null dereference.
            ProfViewWindowCreatedEventHandler handler = OnProfViewWindowCreated;
            if (handler != null)
            {
                handler();
            }
        }

        protected void raise_DeleteHistoryEvent()
        {
            DeleteHistoryEventHandler handler = DeleteHistoryEvent;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Handlers receive the same creds object, so values one handler sets are visible to later
        /// handlers and to the caller.
        /// </summary>
        protected void raise_GetAuthSvrCreds(ProfViewAuthSvrInfo creds)
        {
            GetAuthSvrCredsEventHandler handler = GetAuthSvrCreds;
            if (handler != null)
            {
                handler(creds);
            }
        }

        /// <summary>
        /// Only raises DeleteHistoryEvent; with no subscriber nothing happens.
        /// </summary>
        private void DeleteHistory()
        {
            raise_DeleteHistoryEvent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally makes base disposal run even if OnDisposing throws.
                try
                {
                    OnDisposing();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Finalizer path: managed cleanup in OnDisposing is skipped.
                base.Dispose(false);
            }
        }
    }
}
